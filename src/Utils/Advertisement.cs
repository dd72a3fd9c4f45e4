/*
 * Reports a click on the VIP entry to the advertisement API. It sends APP.AdvertiseCode with event
 * "click" and position "vip", and returns the request task without awaiting it.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using ralrinia.Api;
using ralrinia.Common;

namespace ralrinia.Utils
{
    public class Advertisement
    {
        /// <summary>
        /// 上报会员入口的点击
        /// </summary>
        public static Task<JObject> AdClickVip()
        {
            return RequestApi.Advertisement(new JObject
            {
                { "code", APP.AdvertiseCode },
                { "event", "click" },
                { "position", "vip" }
            });
        }
    }
}
