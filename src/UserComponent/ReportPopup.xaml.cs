/*
 * Report popup. Submit trims the entered text, rejects empty input and sends the text through
 * SendAdvice. A status of "0" counts as success: the text box is cleared and the popup closes
 * through MainWindow. On failure the typed text stays in place so it can be submitted again.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;

namespace ralrinia.UserComponent
{
    /// <summary>
    /// 举报合成内容
    /// </summary>
    public partial class ReportPopup : UserControl
    {
        public ReportPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 提交举报
        /// </summary>
        private async void Submit(object sender, RoutedEventArgs e)
        {
            string text = content.Text.Trim();
            if ("" == text)
            {
                MessageBox.Show("请输入举报内容");
                return;
            }

            // 请求期间不能重复提交
            submit.IsEnabled = false;
            JObject result;
            try
            {
                result = await RequestApi.SendAdvice(new JObject { { "content", text } });
            }
            catch (Exception ex)
            {
                MessageBox.Show("提交失败：" + ex.Message);
                return;
            }
            finally
            {
                // The finally block re-enables the button in every case: after success, after an
                // error, and after the early return inside catch.
                submit.IsEnabled = true;
            }

            // A null result or a missing status also counts as failure. The popup then shows the
            // server message if there is one, or a default text.
            if ("0" != result?["status"]?.ToString())
            {
                MessageBox.Show(result?["message"]?.ToString() ?? "提交失败");
                return;
            }
            MessageBox.Show("举报已提交");
            content.Text = "";
            MainWindow.Instance.CloseReportPopup();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseReportPopup();
        }
    }
}
