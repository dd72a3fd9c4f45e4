/*
 * Code-behind for the QR-code login overlay. When it is shown without a ticket, it fetches a QR
 * image and a ticket. A two-second DispatcherTimer then asks the server whether that ticket has
 * been scanned. On success the returned user is saved through UserInfoView.SaveUser, polling
 * stops, and MainWindow closes the overlay and updates the login status. The ticket is kept across
 * shows until Clear_wxLoginQrcode discards it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ralrinia.Api;

namespace ralrinia.Views
{
    /// <summary>
    /// 微信扫码登录：显示二维码，定时查询扫码结果
    /// </summary>
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so the tick handler can touch controls and the
        /// polling flag without locking.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        /// <summary>
        /// 当前二维码的票据，null 表示还没有二维码
        /// </summary>
        private string ticket;
        /// <summary>
        /// Set while a status query is outstanding, so slow responses do not pile up overlapping
        /// requests.
        /// </summary>
        private bool polling;

        public LoginView()
        {
            InitializeComponent();
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// 每次浮层加到界面上时触发：没有二维码就先取一个，然后开始轮询
        /// </summary>
        private async void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ticket == null)
            {
                // Declared outside the try so the server's message can still be shown after a
                // failure.
                JObject res = null;
                try
                {
                    res = await RequestApi.WxLoginQrcode(new JObject());
                    if (res != null && "0" == (string)res["status"])
                    {
                        qrImage.Source = new BitmapImage(new Uri((string)res["qrcodeUrl"]));
                        // The ticket is set last, so a response with an unusable image URL throws
                        // first, leaves ticket null, and is reported below.
                        ticket = (string)res["ticket"];
                    }
                }
                catch (Exception)
                {
                }
                if (ticket == null)
                {
                    // A network exception leaves res null, so the generic message is shown.
                    MessageBox.Show((string)res?["message"] ?? "获取登录二维码失败，请检查网络");
                    return;
                }
            }
            // 取码期间浮层可能已被关闭
            if (IsLoaded)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// ShowVipPopup 移除登录浮层时不调用 CloseLogin，离开界面时也停止轮询
        /// </summary>
        private void LoginView_Unloaded(object sender, RoutedEventArgs e)
        {
            Timer_Stop();
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            // 上一次查询未返回时跳过本次
            if (polling)
            {
                return;
            }
            polling = true;
            JObject res = null;
            try
            {
                res = await RequestApi.GetWxLoginInfo(new JObject { { "ticket", ticket } });
            }
            catch (Exception)
            {
            }
            // Cleared before the checks below, so whatever the outcome, the next tick can query
            // again.
            polling = false;
            // 未扫码或请求失败时继续轮询；查询期间已停止则不再处理
            if (!timer.IsEnabled || res == null || "0" != (string)res["status"])
            {
                return;
            }
            // The user is saved before the overlay closes, so ChangeLoginStatus reads the new
            // settings.
            UserInfoView.SaveUser(res["user"]);
            Timer_Stop();
            MainWindow.Instance.CloseLogin();
            MainWindow.Instance.ChangeLoginStatus();
        }

        /// <summary>
        /// 停止轮询
        /// </summary>
        public void Timer_Stop()
        {
            timer.Stop();
        }

        /// <summary>
        /// 丢弃当前二维码，下次打开时重新获取
        /// </summary>
        public void Clear_wxLoginQrcode()
        {
            // With ticket null, the next Loaded fetches a fresh code.
            ticket = null;
            qrImage.Source = null;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseLogin();
        }
    }
}
