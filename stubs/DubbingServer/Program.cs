// Stand-in for the dubbing back end behind src/Api/RequestApi.cs (the real one can't be had).
// Speaks RequestApi's four request paths with the project's own AesUtil/DesUtil and serves its files at GET /files/<name>.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ralrinia.Utils;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace DubbingServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            if (args.Length > 1) Handlers.Release = args[1];
            Start(port);
            Console.WriteLine("DubbingServer listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/ and answers on pool threads; Stop() or Close() the result to end it.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { break; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListenerContext context)
        {
            try
            {
                string raw = context.Request.RawUrl;
                if (context.Request.HttpMethod == "GET" && raw.StartsWith("/files/"))
                {
                    byte[] file = Handlers.GetFile(Uri.UnescapeDataString(raw.Substring(7)));
                    if (file == null) Send(context, 404, "text/plain", "not found");
                    else Send(context, 200, ContentType(raw), file);
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string host = "http://" + context.Request.Url.Authority;
                if (raw.Contains("/bizad/"))
                {
                    Send(context, 200, "application/json", "{\"message\":\"ok\"}");
                    return;
                }
                string c = raw.Contains("c=") ? raw.Replace("c=", "|").Split('|')[1].Split('&')[0] : "";
                // the machine id: "&d=..." in the path or the query string (the works urls have none)
                int at = raw.IndexOf("&d=", StringComparison.Ordinal);
                string d = at < 0 ? "" : raw.Substring(at + 3).Split('&')[0];
                if (raw.Contains("/wintts/tts/api/"))
                {
                    string key = "winp" + c;
                    for (int i = 0; i < d.Length; i += 4) key += d[i];
                    JObject answer;
                    try { answer = Handlers.Synth(JObject.Parse(AesUtil.Decrypt(body, key, "")), host); }
                    catch (Exception e) { answer = Handlers.Fail(e.Message); }
                    if (answer["code"] != null)
                        Send(context, 200, "application/json", Json(answer));
                    else
                        Send(context, 200, "application/json", Json(new JObject { { "code", "200" }, { "data", AesUtil.Encrypt(Json(answer), key, "") } }));
                }
                else if (raw.Contains("/share/share/"))
                {
                    string key = "my" + c + "wi";
                    JObject answer = Handlers.Works(JObject.Parse(DesUtil.Decrypt(body, key)));
                    Send(context, 200, "application/json", Json(new JObject { { "data", DesUtil.Encrypt(Json(answer), key) } }));
                }
                else
                {
                    string key = c + (d.Length >= 16 ? "" + d[3] + d[7] + d[11] + d[15] : "");
                    JObject answer = Handlers.Data(JObject.Parse(DesUtil.Decrypt(body, key)), host);
                    Send(context, 200, "text/html", DesUtil.Encrypt(Json(answer), key));
                }
            }
            catch (Exception e)
            {
                try { Send(context, 400, "text/plain", "bad request: " + e.Message); } catch (Exception) { }
            }
        }

        private static string Json(JObject o) => o.ToString(Formatting.None);

        private static string ContentType(string name) =>
            name.EndsWith(".wav") ? "audio/wav" : name.EndsWith(".mp3") ? "audio/mpeg" : name.EndsWith(".mp4") ? "video/mp4"
            : name.EndsWith(".png") ? "image/png" : "application/octet-stream";

        private static void Send(HttpListenerContext context, int status, string type, string text)
        {
            Send(context, status, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerContext context, int status, string type, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
