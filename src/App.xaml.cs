/*
 * Runs when the application starts. It first stores a new machine id setting if none is saved.
 * Then, if a first command-line argument is given, it rewrites the four APP base addresses so that
 * each one keeps its path but takes that argument as its scheme and host. The rebasing sits in a
 * separate method that is not inlined, so APP is first touched only after the machine id exists.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using ralrinia.Common;
using ralrinia.Utils;

namespace ralrinia
{
    /// <summary>
    /// 启动：没有机器码时生成一个；第一个命令行参数为后端地址时，四个入口指向它（主机之后的路径不变）
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // 必须在首次使用 APP 之前，APP.MachineId 在首次使用时读取
            if (UserInfo.GetSettingString("machineId").Length == 0)
            {
                // The "N" format gives 32 hex digits without hyphens. Because of the empty check
                // above, an existing id is never replaced.
                UserInfo.UpdateSettingString("machineId", Guid.NewGuid().ToString("N"));
            }

            if (e.Args.Length > 0)
            {
                PointAt(e.Args[0]);
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// 首次使用 APP 的地方；单独成方法且不内联，编译 OnStartup 时不会提前初始化 APP
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PointAt(string host)
        {
            APP.BaseUrl_data = Rebase(APP.BaseUrl_data, host);
            APP.BaseUrl_mainData = Rebase(APP.BaseUrl_mainData, host);
            APP.Share_mainData = Rebase(APP.Share_mainData, host);
            APP.BaseUrl_advertisement = Rebase(APP.BaseUrl_advertisement, host);
        }

        private static string Rebase(string url, string host)
        {
            return host.TrimEnd('/') + new Uri(url).AbsolutePath.TrimEnd('/');
        }
    }
}
