extern alias server;

using Newtonsoft.Json.Linq;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;

namespace ralrinia.Tests
{
    /// <summary>
    /// The program's own RequestApi against the stand-in back end (stubs/DubbingServer), started in this process.
    /// </summary>
    public class BackEndTests : IDisposable
    {
        private readonly HttpListener listener;
        private readonly string host;
        private readonly KeptSettings kept = new KeptSettings("machineId", "time_diff", "userid");

        public BackEndTests()
        {
            // Before APP is first used: APP.MachineId is read from this setting once.
            if (UserInfo.GetSettingString("machineId").Length != 32)
            {
                UserInfo.UpdateSettingString("machineId", Guid.NewGuid().ToString("N"));
            }
            // Binding port 0 makes the system pick a free port; the probe is stopped right away so
            // the server can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Start returns once the listener is running, and each request is answered on a pool
            // thread, so the tests can call it at once.
            listener = server::DubbingServer.Program.Start(port);
            host = "http://127.0.0.1:" + port;
            PointAppAtServer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // APP is first used here, after the machine id is stored
        private void PointAppAtServer()
        {
            APP.MachineId = UserInfo.GetSettingString("machineId"); // the same, even if another test used APP first
            APP.BaseUrl_data = host;
            APP.BaseUrl_mainData = host;
            // Serve sends requests whose path contains /share/share/ to the works handler and the
            // rest to the data or tts handlers, so this url decides how works requests are
            // handled.
            APP.Share_mainData = host + "/share/share";
        }

        public void Dispose()
        {
            // Closing the listener makes the accept loop's GetContext throw, which ends that
            // background thread.
            listener.Close();
            kept.Dispose();
        }

        [Fact]
        public async Task UpdateCheckThenAnchorListThroughTheTimeDiffPath()
        {
            // the start's update check is the first request: it fetches the server's timestamp and keeps the difference
            Request.RequestCount = 0;
            JObject control = await RequestApi.GrayControl(null);
            Assert.Equal("0", control["status"].ToString());
            string[] newVersion = control["newversioncode"].ToString().Split('|');
            Assert.Equal(2, newVersion.Length);
            Assert.Equal("1.1.7", newVersion[0]);
            Assert.StartsWith(host + "/", newVersion[1]);
            // The server runs on this machine's clock, so the stored difference stays within a few
            // units of zero.
            Assert.InRange(int.Parse(UserInfo.GetSettingString("time_diff")), -5, 5);

            // a later request stamps itself with time_diff
            Assert.True(Request.RequestCount > 0);
            JObject response = await RequestApi.getAnchorDatas(null);
            Assert.Equal("0", response["status"].ToString());
            List<DubbingAnchorModel> anchors = ((JArray)response["anchors"]).ToObject<List<DubbingAnchorModel>>();
            Assert.NotEmpty(anchors);
            Assert.Contains(anchors, a => a.issvip == "1");
            Assert.Contains(anchors, a => a.emotions != null && a.emotions.Count > 0);
            // Icons are links to the server's own GET /files/ path on this host.
            Assert.All(anchors, a => Assert.StartsWith(host + "/files/", a.icon));
        }

        [Fact]
        public async Task WorksRoundTrip()
        {
            // A fresh user id on each run leaves this user with no earlier works, which
            // Assert.Single and the final Assert.Empty depend on.
            UserInfo.UpdateSettingString("userid", "test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            JObject saved = await RequestApi.managerUserWorks(new JObject
            {
                { "anchorId", "tx_101018" }, { "anchorName", "智靖" }, { "speed", "0" },
                { "text", "你好，世界。" }, { "url", host + "/files/none.wav" }
            });
            Assert.Equal("0", saved["status"].ToString());
            string id = saved["id"].ToString();

            JObject listed = await RequestApi.getUserWorks_new(null);
            JObject work = Assert.Single((JArray)listed["works"]) as JObject;
            Assert.Equal(id, work["id"].ToString());
            Assert.Equal("你好，世界。", work["text"].ToString());

            JObject deleted = await RequestApi.deleteWorks(new JObject { { "id", id } });
            Assert.Equal("0", deleted["status"].ToString());
            // After the delete, a second listing for the same user returns no works.
            Assert.Empty((JArray)(await RequestApi.getUserWorks_new(null))["works"]);
        }
    }
}
