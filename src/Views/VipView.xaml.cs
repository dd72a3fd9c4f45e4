using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ralrinia.Api;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 会员：VIP、SVIP、字符包的商品与扫码支付
    /// </summary>
    public partial class VipView : UserControl
    {
        /// <summary>
        /// 供支付二维码浮层关闭时停止轮询
        /// </summary>
        public static VipView Instance { get; private set; }

        private readonly DispatcherTimer payTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        private string orderId;
        /// <summary>
        /// 每次停止轮询加一，请求返回时据此判断期间是否已关闭或换了订单
        /// </summary>
        private int payRound;
        private bool polling;
        /// <summary>
        /// 商品列表的请求序号，只显示最后一次请求的结果
        /// </summary>
        private int listRound;
        /// <summary>
        /// 打开后已由 ShowSvip / ShowCharacterPack 选了标签，Loaded 时不再显示 VIP
        /// </summary>
        private bool picked;

        public VipView()
        {
            InitializeComponent();
            Instance = this;
            payTimer.Tick += PayTimer_Tick;
        }

        private void VipView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!picked)
            {
                ShowVip(null, null);
            }
        }

        private void VipView_Unloaded(object sender, RoutedEventArgs e)
        {
            picked = false;
        }

        private void ShowVip(object sender, RoutedEventArgs e)
        {
            vipTab.IsChecked = true;
            ShowProducts(() => RequestApi.queryProductInfo(new JObject { { "type", "vip" } }));
        }

        /// <summary>
        /// 显示 SVIP 商品
        /// </summary>
        public void ShowSvip(object sender, RoutedEventArgs e)
        {
            svipTab.IsChecked = true;
            ShowProducts(() => RequestApi.queryProductInfo(new JObject { { "type", "svip" } }));
        }

        /// <summary>
        /// 显示字符包
        /// </summary>
        public void ShowCharacterPack(object sender, RoutedEventArgs e)
        {
            packTab.IsChecked = true;
            ShowProducts(() => RequestApi.queryTextPackage(new JObject()));
        }

        private async void ShowProducts(Func<Task<JObject>> query)
        {
            picked = true;
            int round = ++listRound;
            products.ItemsSource = null;
            JObject res = null;
            try
            {
                res = await query();
            }
            catch (Exception)
            {
            }
            if (round != listRound)
            {
                return;
            }
            if (res == null || "0" != (string)res["status"])
            {
                MessageBox.Show((string)res?["message"] ?? "获取商品失败，请检查网络");
                return;
            }
            products.ItemsSource = res["products"]?.Select(p => new { id = (string)p["id"], name = (string)p["name"], price = "¥" + p["price"] }).ToList();
        }

        private void PayWx(object sender, RoutedEventArgs e)
        {
            Pay("0", (sender as FrameworkElement).Tag as string);
        }

        private void PayAli(object sender, RoutedEventArgs e)
        {
            Pay("1", (sender as FrameworkElement).Tag as string);
        }

        /// <summary>
        /// 取支付二维码并开始查询订单；payWay "0" 微信，"1" 支付宝
        /// </summary>
        private async void Pay(string payWay, string productId)
        {
            if (UserInfo.GetSettingString("userid") == "")
            {
                MainWindow.Instance.ShowLoginPopup(null, null);
                return;
            }
            StopPayPolling();
            int round = payRound;
            MainWindow.Instance.ShowPayRQCodeLoadingPopup(payWay, "");
            JObject param = new JObject { { "productId", productId } };
            JObject res = null;
            BitmapImage qrcode = null;
            try
            {
                res = await ("0" == payWay ? RequestApi.getWXPayBarcode(param) : RequestApi.aliPayQRcode(param));
                if (res != null && "0" == (string)res["status"])
                {
                    qrcode = new BitmapImage(new Uri((string)res["qrcodeUrl"]));
                }
            }
            catch (Exception)
            {
            }
            // 取码期间支付浮层已被关闭
            if (round != payRound)
            {
                return;
            }
            if (qrcode == null)
            {
                MainWindow.Instance.ClosePayRQCodePopup();
                MessageBox.Show((string)res?["message"] ?? "获取支付二维码失败，请检查网络");
                return;
            }
            MainWindow.Instance.ShowPayRQCodePopup(qrcode);
            orderId = (string)res["orderId"];
            payTimer.Start();
        }

        private async void PayTimer_Tick(object sender, EventArgs e)
        {
            // 上一次查询未返回时跳过本次
            if (polling)
            {
                return;
            }
            polling = true;
            int round = payRound;
            JObject res = null;
            try
            {
                res = await RequestApi.getPaymentInfo(new JObject { { "orderId", orderId } });
            }
            catch (Exception)
            {
            }
            polling = false;
            // 未支付或请求失败时继续轮询
            if (round != payRound || res == null || "0" != (string)res["status"] || "1" != (string)res["paid"])
            {
                return;
            }
            MainWindow.Instance.ClosePayRQCodePopup();
            OrderFinish();
        }

        /// <summary>
        /// 停止查询订单（支付二维码浮层关闭时调用）
        /// </summary>
        public void StopPayPolling()
        {
            payTimer.Stop();
            orderId = null;
            payRound++;
        }

        /// <summary>
        /// 支付完成：停止查询，从后台刷新会员信息，更新登录状态并关闭
        /// </summary>
        public async void OrderFinish()
        {
            StopPayPolling();
            await UserInfoView.RefreshUser();
            MainWindow.Instance.ChangeLoginStatus();
            MainWindow.Instance.CloseVip();
            MessageBox.Show("支付成功");
        }

        private void ShowRights(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowRightsPopup();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseVip();
        }
    }
}
