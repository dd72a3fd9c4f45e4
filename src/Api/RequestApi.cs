/*
 * Sends the client's API calls to several backends and turns each reply into a JObject. Each
 * RequestApi method builds an endpoint URL whose c= value is a numeric command code, then passes
 * it with a command name and parameters to one of five Request helpers. The helpers differ in how
 * they encrypt: AES for the synth backend, DES for the data and works backends, and none for
 * advertisements. Every helper wraps the parameters with Param.requestParam. The encrypting
 * helpers derive their key from the URL's c= code, and all but requestWorks add characters of the
 * stored machineId setting. Request.request also keeps a server-clock offset in settings, which it
 * fetches through GetTimestamp on its first call.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ralrinia.Common;
using ralrinia.Utils;

namespace ralrinia.Api
{
    /// <summary>
    /// Stateless HTTP helpers. Each call creates its own HttpClient, posts one encrypted or plain
    /// JSON body, and parses the reply, so nothing is shared between calls except RequestCount and
    /// the user settings.
    /// </summary>
    public class Request
    {
        private ICallback _callback;

        /// <summary>
        /// Counts calls to request. While it is zero, the next request call first asks the server
        /// for its time; after that, the stored time_diff is reused. Setting it back to zero forces
        /// a fresh sync.
        /// </summary>
        public static int RequestCount = 0;

        /// <summary>
        /// 请求平台数据
        /// </summary>
        /// <param name="requestUrl">接口url</param>
        /// <param name="cmd">cmd参数值</param>
        /// <param name="param">其他参数</param>
        /// <returns></returns>
        public static async Task<JObject> requestSynth(string requestUrl, string cmd, JObject param)
        {
            // Synth calls always send "0" as the timestamp; only request computes a real one.
            JObject jsonObj = Param.requestParam(cmd, param, "0");
            using var httpClient = new HttpClient(new HttpClientHandler { Proxy = null });
            string jsonstring = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj);
            // Pulls the command code out of the URL by turning "c=" into a separator and cutting
            // at the next '&'. For example, ".../api/c=1014&v=2.2..." gives "1014". A URL without
            // "c=" makes index [1] throw.
            string code = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            string machineid = "";
            string aeskey = "";
            // The first synth call on a machine with no stored machineId creates one and saves it,
            // so later calls and the other helpers read the same value.
            if (UserInfo.GetSettingString("machineId").Length > 0)
            {
                machineid = UserInfo.GetSettingString("machineId");
            }
            else
            {
                // Format "N" yields 32 hex digits with no dashes. This length is what the fixed
                // character positions in request and requestTimeStamp rely on.
                machineid = Guid.NewGuid().ToString("N");
                UserInfo.UpdateSettingString("machineId", machineid);
            }

            // Takes every fourth character starting at index 0. A 32-character id gives the 8
            // characters at indices 0, 4, …, 28.
            for (int i = 0; i < machineid.Length; i += 4)
            {
                aeskey += machineid[i];
            }
            // AES key = WinKeyPreFix + command code + the 8 sampled characters, for example prefix
            // + "1014" + 8 characters. The same key must decrypt the reply's data field below.
            var stringContent = new StringContent(AesUtil.Encrypt(jsonstring, APP.WinKeyPreFix + code + aeskey, ""), Encoding.UTF8, "application/json");
            var httpResponse = await httpClient.PostAsync(requestUrl, stringContent);
            // The reply is a plain JSON envelope. Only its data field is encrypted.
            JObject response = JObject.Parse(httpResponse.Content.ReadAsStringAsync().Result);

            // Any envelope whose code is present and not "200" is treated as an error: its message
            // is shown in an OK/Cancel box and null is returned. An envelope with no code field
            // falls through to decryption.
            if (response.ContainsKey("code") && "200" != response["code"].ToString())
            {
                if(MessageBox.Show(response["message"].ToString(), "提示", MessageBoxButton.OKCancel)== MessageBoxResult.OK)
                {
                        // The character-pack popup appears only when the user presses OK, the
                        // message contains both fixed substrings, and either vipStatus or isinsvip
                        // is "1". It is found by scanning open windows for the MainWindow
                        // instance.
                        if (response["message"].ToString().Contains("字符") && response["message"].ToString().Contains("购买"))
                        {
                            if (UserInfo.GetSettingString("vipStatus") == "1" || UserInfo.GetSettingString("isinsvip") == "1")
                            {
                                (Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow).ShowVipPopup_CharacterPack();
                        }
                        }
                }
                // Callers must check for null; no exception signals a server-side failure.
                return null;
            }
            // Decrypts data with the same key used for the request body and parses the result as
            // the returned object.
            return JObject.Parse(AesUtil.Decrypt(response["data"].ToString(), APP.WinKeyPreFix + code + aeskey, ""));
        }

        public static async Task<JObject> request(string requestUrl, string cmd, JObject param)
        {
            string timestamp = "0";
            // The first call syncs with the server clock. GetTimestamp goes through
            // requestTimeStamp, which leaves RequestCount alone, so this does not recurse back
            // into request.
            if (RequestCount == 0)
            {
                JObject timeJson = await RequestApi.GetTimestamp(null);
                int serverTime = Convert.ToInt32(timeJson["timestamp"].ToString());
                int sysTime = (int)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                // The offset is server seconds minus local seconds. For example, server 1000 and
                // local 990 store time_diff "10". The local count subtracts 1970-01-01 from
                // DateTime.Now, so any time-zone gap is folded into this difference.
                int timeDiff = serverTime - sysTime;
                timestamp = serverTime.ToString();
                UserInfo.UpdateSettingString("time_diff", timeDiff.ToString());
            }
            else
            {
                int sysTime = (int)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                int timeDiff = Convert.ToInt32(UserInfo.GetSettingString("time_diff"));
                // Later calls estimate server time as local seconds plus the stored offset.
                // Continuing the example, local 1500 sends "1510".
                timestamp = (sysTime + timeDiff).ToString();
            }


            JObject jsonObj = Param.requestParam(cmd, param, timestamp);
            // The count is raised only after the timestamp is chosen, so only the very first call
            // pays for the extra round trip.
            RequestCount++;
            using var httpClient = new HttpClient(new HttpClientHandler { Proxy = null });
            string jsonstring = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj);
            string machineid = UserInfo.GetSettingString("machineId");
            // Reads characters 3, 7, 11 and 15 of machineId, so the stored id must have at least
            // 16 characters. requestSynth creates it when missing; this method does not.
            string deskey = machineid[3] + "" + machineid[7] + "" + machineid[11] + "" + machineid[15];
            // DES key = command code + the 4 sampled characters, for example "1102" + 4
            // characters. The whole body is ciphertext, sent as text/html.
            var stringContent = new StringContent(DesUtil.Encrypt(jsonstring, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + deskey), Encoding.UTF8, "text/html");

            var httpResponse = await httpClient.PostAsync(requestUrl, stringContent);
            // Unlike requestSynth, the entire response body is ciphertext under the same key, with
            // no envelope and no error-code check.
            return (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(DesUtil.Decrypt(httpResponse.Content.ReadAsStringAsync().Result, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + deskey));
        }

        /// <summary>
        /// 请求作品数据
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="cmd"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async Task<JObject> requestWorks(string requestUrl, string cmd, JObject param)
        {
            // Works calls also send "0" as the timestamp and use a DES key built only from the
            // command code.
            JObject jsonObj = Param.requestParam(cmd, param, "0");
            using var httpClient = new HttpClient();
            string jsonstring = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj);
            string code = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            // The key wraps the code in fixed letters, so c=1001 gives "my1001wi". No machineId is
            // involved.
            string deskey = "my" + code + "wi";
            var stringContent = new StringContent(DesUtil.Encrypt(jsonstring, deskey), Encoding.UTF8, "application/json");
            var httpResponse = await httpClient.PostAsync(requestUrl, stringContent);
            JObject response = JObject.Parse(httpResponse.Content.ReadAsStringAsync().Result);
            // The reply is an envelope whose data field is decrypted. There is no code check here,
            // so a missing data field throws.
            string data = response["data"].ToString();

            return (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(DesUtil.Decrypt(data, deskey));
        }

        public static async Task<JObject> requestAdvertisement(string requestUrl, string cmd, JObject param)
        {
            // Sends the wrapped parameters unencrypted, and the URL is never parsed for a c= code.
            JObject jsonObj = Param.requestParam(cmd, param, "0");
            using var httpClient = new HttpClient();
            string jsonstring = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj);
            var stringContent = new StringContent(jsonstring, Encoding.UTF8, "application/json");
            var httpResponse = await httpClient.PostAsync(requestUrl, stringContent);
            JObject response = JObject.Parse(httpResponse.Content.ReadAsStringAsync().Result);
            string data = response["message"].ToString();
            return null;
        }

        public static async Task<JObject> requestTimeStamp(string requestUrl, string cmd, JObject param)
        {
            // Same encryption and machineId key as request but with timestamp "0" and no
            // RequestCount update, which lets request call it during its own time sync.
            JObject jsonObj = Param.requestParam(cmd, param, "0");
            using var httpClient = new HttpClient(new HttpClientHandler { Proxy = null });
            string jsonstring = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj);
            string machineid = UserInfo.GetSettingString("machineId");
            // Same 16-character precondition on machineId as in request.
            string deskey = machineid[3] + "" + machineid[7] + "" + machineid[11] + "" + machineid[15];
            var stringContent = new StringContent(DesUtil.Encrypt(jsonstring, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + deskey), Encoding.UTF8, "text/html");
            var httpResponse = await httpClient.PostAsync(requestUrl, stringContent);
            return (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(DesUtil.Decrypt(httpResponse.Content.ReadAsStringAsync().Result, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + deskey));
        }
    }

    /// <summary>
    /// Thin wrappers that pick the backend base URL, command code, version, command name and the
    /// Request helper for each operation. URL query values carry APP.TimeStamp and APP.MachineId
    /// separately from the encrypted body.
    /// </summary>
    public class RequestApi
    {
        //合成音频
        public static Task<JObject> Synth(JObject param)
        {
            // Synth-backend endpoints use a fixed "2.2" version and a path with no '?', yet the c=
            // code is still found by requestSynth's string split.
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1014&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "synthV2", param);
        }

        //字幕文本转算音频，下载为mp3，给参数用于生成视频
        public static Task<JObject> SynthUrlApi(JObject param)
        {
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1002&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "addMusic", param);
        }

        public static Task<JObject> SplitText(JObject param)
        {
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1012&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "splitText", param);
        }

        public static Task<JObject> GetLrc(JObject param)
        {
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1013&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "createLrc", param);
        }

        public static Task<JObject> ConnectAudio(JObject param)
        {
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1017&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "connectAudio", param);
        }

        public static Task<JObject> GenerateMp4(JObject param)
        {
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1004&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "generateMp4", param);
        }

        //获取播音员分类
        public static Task<JObject> getAnchorType(JObject param)
        {
            // Data-backend endpoints go through request, so the first of any of them triggers the
            // server time sync.
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1102&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetAnchorTypeV2", param);
        }

        //获取播音员列表
        public static Task<JObject> getAnchorDatas(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1101&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetAnchorDetailV2", param);
        }

        /// <summary>
        /// 音乐库背景音乐
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static Task<JObject> queryOnlineMusicList(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1018&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "QueryOnlineMusicList", param);
        }


        /// <summary>
        /// 获取文案库文案
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static Task<JObject> getTemplateDatas(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1025&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetTextSamples", param);
        }

        /// <summary>
        /// oss上传文件
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static Task<JObject> uploadFileToOss(JObject param)
        {
            // Unlike the other synth-backend calls, this one sends APP.Version instead of the
            // fixed "2.2".
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1003&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "uploadFileToOss", param);
        }

        /// <summary>
        /// 获取作品列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static Task<JObject> getUserWorks_new(JObject param)
        {
            // Works endpoints append "/c=…" directly to Share_mainData, and requestWorks keys DES
            // from that code.
            return Request.requestWorks(APP.Share_mainData + "/c=1001&v=3.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "queryShareByUser", param);
        }

        /// <summary>
        /// 保存作品
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static Task<JObject> managerUserWorks(JObject param)
        {
            // This URL and the delete URL below carry no d= machine id, while the query above
            // does.
            return Request.requestWorks(APP.Share_mainData + "/c=2001&v=3.2&t=" + APP.TimeStamp + "&a=winpeiyin", "saveWork", param);
        }

        /// <summary>
        /// 删除作品
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static Task<JObject> deleteWorks(JObject param)
        {
            return Request.requestWorks(APP.Share_mainData + "/c=2003&v=3.2&t=" + APP.TimeStamp + "&a=winpeiyin", "delWork", param);
        }

        public static Task<JObject> getBills(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1030&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetBills", param);
        }

        public static Task<JObject> SendInvoice(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1138&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "SendInvoice", param);
        }

        public static Task<JObject> sendAuthCode(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1057&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "SendAuthCode", param);
        }

        public static Task<JObject> WxLoginQrcode(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1158&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "WxLoginQrcode", param);
        }

        public static Task<JObject> GetWxLoginInfo(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1160&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetWxLoginInfo", param);
        }

        public static Task<JObject> thirdPartyLogin2(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1096&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "ThirdPartyLogin", param);
        }

        public static Task<JObject> thirdPartyLogin(JObject param)
        {
            // Same code 1096 and command as thirdPartyLogin2, so both produce identical requests.
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1096&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "ThirdPartyLogin", param);
        }

        public static Task<JObject> getPaymentInfo(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1042&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetPaymentInfo", param);
        }

        public static Task<JObject> getWXPayBarcode(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1157&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "WXPayWin", param);
        }

        public static Task<JObject> aliPayQRcode(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1156&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "AliPayQRcode", param);
        }

        public static Task<JObject> queryProductInfo(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1041&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "QueryProductInfo", param);
        }

        public static Task<JObject> queryTextPackage(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1124&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "QueryTextPackage", param);
        }


        public static Task<JObject> getCouponInfo(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1080&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "CouponInfo", param);
        }

        public static Task<JObject> VideoParse(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1108&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "VideoParse", param);
        }

        public static Task<JObject> GetTemplateTypes(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1026&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetTextSampleType", param);
        }

        public static Task<JObject> GrayControl(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1076&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GrayControlV2", param);
        }

        public static Task<JObject> Advertisement(JObject param)
        {
            // The advertisement base URL is used as is, with no query values appended.
            return Request.requestAdvertisement(APP.BaseUrl_advertisement, "Advertisement", param);
        }

        public static Task<JObject> GetTimestamp(JObject param)
        {
            // Must stay on requestTimeStamp. Routing it through request would call GetTimestamp
            // again while RequestCount is still zero.
            return Request.requestTimeStamp(APP.BaseUrl_data + "/api/api.php?c=1114&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetTimestamp", param);
        }

        public static Task<JObject> SmallTools(JObject param)
        {
            // Goes through requestSynth, so a non-200 reply shows a message box and yields null.
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1005&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "smallTools", param);
        }

        public static Task<JObject> Md5modify(JObject param)
        {
            return Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1010&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "md5modify", param);
        }

        public static Task<JObject> videoParse(JObject param)
        {
            // Identical URL, code 1108 and command to VideoParse above.
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1108&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "VideoParse", param);
        }

        public static Task<JObject> GetRealAnchorDetail(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1084&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "GetRealAnchorDetail", param);
        }

        public static Task<JObject> WXRealVoiceOrder(JObject param)
        {
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1087&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "WXRealVoiceOrder", param);
        }

        public static Task<JObject> SendAdvice(JObject param)
        {
            // Like the other data-backend calls, the reply is the whole decrypted body, and the
            // caller gets any server error inside that object rather than as null.
            return Request.request(APP.BaseUrl_data + "/api/api.php?c=1088&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId, "SendAdvice", param);
        }
    }
}
