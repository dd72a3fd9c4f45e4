/*
 * Code-behind for the personal-centre overlay, plus shared helpers for the user record. SaveUser
 * copies a fixed list of fields from a server user object into settings. RefreshUser fetches that
 * object for the stored userid, and LoginView also calls SaveUser after a QR login. The tabs
 * switch pages through ShowPage: the profile reads settings, the orders are fetched again each
 * time their tab is checked, and account settings show the machine id.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 个人中心：个人信息、我的订单、账号设置
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        /// <summary>
        /// 后台 user 的字段，与设置键同名
        /// </summary>
        private static readonly string[] userKeys = { "userid", "userName", "userImage", "sid", "telephone", "vipStatus", "isinsvip",
            "vipendtime", "svipendtime", "upsvipmonths", "viptextnum", "freetextnum", "viptextsize", "freetextsize" };

        public UserInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 把后台返回的 user 存入设置（登录与刷新共用）；会员状态只从这里写入
        /// </summary>
        public static void SaveUser(JToken user)
        {
            foreach (string key in userKeys)
            {
                // Every key is written, so a field missing from the response, or a null user, sets
                // its setting to "" instead of keeping the old value; each write rewrites the
                // settings file, once per key.
                UserInfo.UpdateSettingString(key, (string)user?[key] ?? "");
            }
        }

        /// <summary>
        /// 按已登录的 userid 向后台取回用户信息并存入设置，失败时提示并返回 false
        /// </summary>
        public static async Task<bool> RefreshUser()
        {
            JObject res = null;
            try
            {
                // Only the stored userid is sent; if no user is stored, it goes out as "".
                res = await RequestApi.thirdPartyLogin2(new JObject { { "userid", UserInfo.GetSettingString("userid") } });
            }
            catch (Exception)
            {
            }
            // Exceptions were swallowed above, so a network error arrives here as a null res and
            // shows the generic message.
            if (res == null || "0" != (string)res["status"])
            {
                MessageBox.Show((string)res?["message"] ?? "获取用户信息失败，请检查网络");
                return false;
            }
            SaveUser(res["user"]);
            return true;
        }

        /// <summary>
        /// 刷新用户信息后重新显示个人信息
        /// </summary>
        public async void FlushUserInfo()
        {
            // Without a logged-in userid there is nothing to refresh, and the page is left as it
            // is.
            if (UserInfo.GetSettingString("userid") == "")
            {
                return;
            }
            if (await RefreshUser())
            {
                // Calling the handler directly both switches to the profile tab and redraws it
                // from the settings just saved.
                RadioButton1_Checked(null, null);
            }
        }

        private void ShowPage(RadioButton tab, UIElement page)
        {
            // Checking the tab here keeps the radio buttons in step when a page is opened from
            // code.
            tab.IsChecked = true;
            // The pages are compared by reference, so exactly one of the three is visible
            // afterwards.
            page1.Visibility = page == page1 ? Visibility.Visible : Visibility.Collapsed;
            bills.Visibility = page == bills ? Visibility.Visible : Visibility.Collapsed;
            page4.Visibility = page == page4 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 个人信息
        /// </summary>
        public void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage(tab1, page1);
            nameText.Text = "用户名：" + UserInfo.GetSettingString("userName");
            idText.Text = "用户ID：" + UserInfo.GetSettingString("userid");
            string vip = UserInfo.GetSettingString("vipendtime");
            string svip = UserInfo.GetSettingString("svipendtime");
            // An empty end time, as SaveUser writes for a missing field, is shown as not opened.
            vipText.Text = "VIP到期时间：" + ("" == vip ? "未开通" : vip);
            svipText.Text = "SVIP到期时间：" + ("" == svip ? "未开通" : svip);
        }

        /// <summary>
        /// 我的订单
        /// </summary>
        public async void RadioButton2_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage(tab2, bills);
            // Cleared first, so an old list is not shown while loading or after a failure.
            bills.ItemsSource = null;
            JObject res = null;
            try
            {
                res = await RequestApi.getBills(new JObject());
            }
            catch (Exception)
            {
            }
            if (res == null || "0" != (string)res["status"])
            {
                MessageBox.Show((string)res?["message"] ?? "获取订单失败，请检查网络");
                return;
            }
            // Each bill becomes an anonymous object for binding: a price of 9.9 displays as
            // "¥9.9", and only a paid value of "1" shows as paid. A missing bills field leaves the
            // list null.
            bills.ItemsSource = res["bills"]?.Select(b => new
            {
                name = (string)b["productName"],
                price = "¥" + b["price"],
                time = (string)b["time"],
                paid = "1" == (string)b["paid"] ? "已支付" : "未支付"
            }).ToList();
        }

        /// <summary>
        /// 账号设置
        /// </summary>
        public void RadioButton4_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage(tab4, page4);
            // Shows the stored machine id, the same value Param.requestParam sends with each
            // request.
            machineIdText.Text = UserInfo.GetSettingString("machineId");
        }

        private void LoginOut(object sender, RoutedEventArgs e)
        {
            // Logging out is left to MainWindow; this overlay is closed afterwards.
            MainWindow.Instance.LoginOut(null, null);
            MainWindow.Instance.CloseUserInfo();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseUserInfo();
        }
    }
}
