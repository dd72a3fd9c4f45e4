/*
 * Parses a pasted video share link. The trimmed text goes to VideoParse while the loading overlay
 * shows. On a status of "0" with a url field, the file at that url is saved as 视频.mp4 through
 * FileSaveUtil.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using ralrinia.Api;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 去水印：解析视频分享链接，下载无水印视频
    /// </summary>
    public partial class Watermarkc : UserControl
    {
        public Watermarkc()
        {
            InitializeComponent();
        }

        private async void Parse(object sender, RoutedEventArgs e)
        {
            string text = link.Text.Trim();
            if (text.Length == 0)
            {
                MessageBox.Show("请粘贴视频分享链接");
                return;
            }
            JObject result = null;
            string error = "解析失败";
            MainWindow.Instance.ShowLoading();
            try
            {
                result = await RequestApi.VideoParse(new JObject { { "link", text } });
            }
            catch (Exception ex)
            {
                // 后台不可用等
                error += "：" + ex.Message;
            }
            finally
            {
                MainWindow.Instance.CloseLoading();
            }
            // An exception leaves result null, so this branch shows the error text with the
            // exception message appended. A server reply with any other status shows its own
            // message instead.
            if (result?["status"]?.ToString() != "0" || result["url"] == null)
            {
                MessageBox.Show(result?["message"]?.ToString() ?? error);
                return;
            }
            await FileSaveUtil.SaveUrl(result["url"].ToString(), "视频.mp4");
        }
    }
}
