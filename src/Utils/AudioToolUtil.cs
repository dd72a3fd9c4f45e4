/*
 * Shared flow for the small-tool pages. Pick fills a path array from a file dialog. Run uploads
 * each path as base64 through uploadFileToOss, passes the collected addresses to a request
 * function (built by Tool, or Md5 itself), and saves the file named in the reply. Upload and
 * processing each show their own MainWindow overlay, closed in finally blocks, and an exception in
 * either stage ends in a single message box. Url turns each reply into an address; a null address
 * means the request has already reported its failure.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using ralrinia.Api;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ralrinia.Utils
{
    /// <summary>
    /// 小工具页共用的步骤：选择文件、上传、请求处理、保存结果
    /// </summary>
    public class AudioToolUtil
    {
        /// <summary>
        /// Filter strings use the OpenFileDialog form: display text, then '|', then patterns
        /// separated by ';'.
        /// </summary>
        public const string Audio = "音频文件|*.mp3;*.wav;*.m4a;*.aac;*.flac;*.wma";
        public const string Video = "视频文件|*.mp4;*.mov;*.avi;*.flv;*.mkv";
        public const string Any = "所有文件|*.*";

        /// <summary>
        /// 选择本地文件并在 shown 显示文件名；add 为 true 时可多选并追加在 files 之后；取消时返回原来的 files
        /// </summary>
        public static string[] Pick(string filter, TextBlock shown, string[] files, bool add = false)
        {
            var dialog = new OpenFileDialog { Filter = filter, Multiselect = add };
            if (dialog.ShowDialog() != true)
            {
                return files;
            }
            // Example: with files [a], add true and a dialog result of [b, c], the result is [a,
            // b, c]. With add false, the dialog result replaces files.
            files = add && files != null ? files.Concat(dialog.FileNames).ToArray() : dialog.FileNames;
            // The text block shows only file names, one per line, not full paths.
            shown.Text = string.Join("\n", files.Select(Path.GetFileName));
            return files;
        }

        /// <summary>
        /// 小工具请求：type 为工具名，value 为它的参数
        /// </summary>
        public static Func<JArray, Task<JObject>> Tool(string type, string value)
        {
            return urls => RequestApi.SmallTools(new JObject { { "type", type }, { "urls", urls }, { "value", value } });
        }

        /// <summary>
        /// MD5 修改请求，取第一个文件的地址
        /// </summary>
        public static Task<JObject> Md5(JArray urls)
        {
            return RequestApi.Md5modify(new JObject { { "url", urls[0] } });
        }

        /// <summary>
        /// 上传 paths 的文件，把得到的地址交给 ask，再保存回答 "url" 的文件；ext 为保存的扩展名，null 时同第一个文件。
        /// 未选择文件、请求失败或出错时提示，不保存
        /// </summary>
        public static async Task Run(string[] paths, Func<JArray, Task<JObject>> ask, string ext = null)
        {
            // Any null entry, such as from a page whose second picker was never used, counts as no
            // selection.
            if (paths == null || paths.Length == 0 || paths.Contains(null))
            {
                MessageBox.Show("请先选择文件");
                return;
            }
            string url;
            try
            {
                var urls = new JArray();
                MainWindow.Instance.ShowLoadingUpload();
                try
                {
                    foreach (string path in paths)
                    {
                        // The file is read off the UI thread. The whole file is held in memory,
                        // and its base64 text is about a third larger.
                        byte[] bytes = await Task.Run(() => File.ReadAllBytes(path));
                        url = Url(await RequestApi.uploadFileToOss(new JObject { { "fileName", Path.GetFileName(path) }, { "data", Convert.ToBase64String(bytes) } }));
                        if (url == null)
                        {
                            // A null address ends the run without a further message, and the
                            // finally block still closes the upload overlay.
                            return;
                        }
                        urls.Add(url);
                    }
                }
                finally
                {
                    MainWindow.Instance.CloseLoadingUpload();
                }
                MainWindow.Instance.ShowLoading();
                try
                {
                    url = Url(await ask(urls));
                }
                finally
                {
                    MainWindow.Instance.CloseLoading();
                }
            }
            catch (Exception ex)
            {
                // 后台不可用等
                MessageBox.Show("处理失败：" + ex.Message);
                return;
            }
            if (url != null)
            {
                // Example: for paths[0] "voice.wav", ext null saves the result as "voice_处理后.wav",
                // and ext ".mp3" saves it as "voice_处理后.mp3".
                await FileSaveUtil.SaveUrl(url, Path.GetFileNameWithoutExtension(paths[0]) + "_处理后" + (ext ?? Path.GetExtension(paths[0])));
            }
        }

        /// <summary>
        /// 回答里的 "url"；请求失败时为 null（请求已提示），回答缺少地址时抛出
        /// </summary>
        private static string Url(JObject result)
        {
            // ?? binds tighter than ?:, so a non-null reply without a url throws. Run's catch then
            // shows that as a processing failure.
            return result == null ? null : result["url"]?.ToString() ?? throw new Exception("未返回文件地址");
        }
    }
}
