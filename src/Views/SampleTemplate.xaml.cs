/*
 * Code-behind for the template picker. On its first successful show it loads the templates through
 * DubbingAnchor.Query. Using a template sends its text and anchor to the workspace delegates,
 * after making sure the cached anchor list is current, and then closes the picker.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Models;

namespace ralrinia.Views
{
    /// <summary>
    /// 模板：每个模板是一段文案和为它选的主播，使用时两者都交给工作台
    /// </summary>
    public partial class SampleTemplate : UserControl
    {
        public SampleTemplate()
        {
            // MainWindow 在构造函数里创建本控件，所以这里不发请求，显示时（Loaded）再加载
            InitializeComponent();
        }

        private async void SampleTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            // 只加载一次，失败时下次显示再试
            if (samples.ItemsSource == null)
            {
                // Query returns null on failure, so the next show tries again.
                samples.ItemsSource = await DubbingAnchor.Query(() => RequestApi.getTemplateDatas(new JObject { { "type", "template" } }), "samples");
            }
        }

        /// <summary>
        /// 使用模板：工作台填入文本，再按 id 与名称在 "AnchorDatas" 里找到主播并切换
        /// </summary>
        private async void UseTemplate(object sender, RoutedEventArgs e)
        {
            JObject sample = (sender as FrameworkElement).DataContext as JObject;
            // 工作台从 "AnchorDatas" 查主播，还没有（或版本已变）时先获取
            await DubbingAnchor.UpdateAnchorDatas();
            Delegate_Text.Get?.Invoke(sample["text"]?.ToString() ?? "");
            // A missing anchorId or anchorName arrives as null, because ToString is reached only
            // when the token exists.
            Delegate_Anchor.Get?.Invoke(new Edit_Anchor(sample["anchorId"]?.ToString(), sample["anchorName"]?.ToString()));
            MainWindow.Instance.CloseSampleTemplate();
        }

        private void ClosePopup(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseSampleTemplate();
        }
    }
}
