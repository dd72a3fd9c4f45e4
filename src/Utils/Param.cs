/*
 * Builds the JSON body of a request from the command, its parameters (an empty object when null),
 * the caller's timestamp, identifiers read from stored settings, and the app's platform and
 * version.
 */
using Newtonsoft.Json.Linq;
using ralrinia.Common;

namespace ralrinia.Utils
{
    public class Param
    {
        /// <summary>
        /// 请求参数：命令、参数、时间戳与请求者（机器码、用户、会话、平台、版本）
        /// </summary>
        public static JObject requestParam(string cmd, JObject param, string timestamp)
        {
            return new JObject
            {
                { "cmd", cmd },
                { "param", param ?? new JObject() },
                { "timestamp", timestamp },
                { "machineId", UserInfo.GetSettingString("machineId") },
                { "userId", UserInfo.GetSettingString("userid") },
                { "sid", UserInfo.GetSettingString("sid") },
                { "platform", APP.Platform },
                { "version", APP.Version }
            };
        }
    }
}
