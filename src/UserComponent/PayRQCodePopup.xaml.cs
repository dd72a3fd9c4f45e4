/*
 * Payment QR code popup. Its close handler first stops the membership page's order polling, when
 * that page instance exists, and then asks MainWindow to close the popup.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Views;

namespace ralrinia.UserComponent
{
    /// <summary>
    /// 支付二维码
    /// </summary>
    public partial class PayRQCodePopup : UserControl
    {
        public PayRQCodePopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 关闭时同时停止会员页对订单的查询
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            VipView.Instance?.StopPayPolling();
            MainWindow.Instance.ClosePayRQCodePopup();
        }
    }
}
