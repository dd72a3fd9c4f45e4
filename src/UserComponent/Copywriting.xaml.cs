/*
 * Copy-text library control. On load it fetches the category list once; each category selection
 * fetches that category's samples; using a sample sends its text through Delegate_Text and closes
 * the control through MainWindow. Both requests go through DubbingAnchor.Query, which takes a
 * request factory and a name. The layout depends on whether copywritingTop is visible, which is
 * how the overlay use is told apart from the page use.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Views;

namespace ralrinia.UserComponent
{
    /// <summary>
    /// 文案库：文案分类与所选分类的文案，使用时把文案交给工作台。浮层，菜单 13 也把它作为页面打开
    /// </summary>
    public partial class Copywriting : UserControl
    {
        public Copywriting()
        {
            // MainWindow 在构造函数里创建浮层实例，所以这里不发请求，显示时（Loaded）再加载
            InitializeComponent();
        }

        private async void Copywriting_Loaded(object sender, RoutedEventArgs e)
        {
            if (copywritingTop.Visibility != Visibility.Visible)
            {
                // 作为页面：不要遮罩，铺满
                cover.Background = null;
                // NaN means automatic size, so the panel stretches to fill its container instead
                // of keeping a fixed size.
                panel.Width = panel.Height = double.NaN;
            }

            // 分类只加载一次，失败时下次显示再试
            if (types.ItemsSource == null)
            {
                types.ItemsSource = await DubbingAnchor.Query(() => RequestApi.GetTemplateTypes(new JObject()), "types");
                // Setting index 0 raises Types_SelectionChanged, which loads the samples of the
                // first category.
                types.SelectedIndex = 0;
            }
        }

        private async void Types_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            JObject type = types.SelectedItem as JObject;
            // Clearing the list first stops the previous category's samples from showing while the
            // new request runs.
            samples.ItemsSource = null;
            if (type == null)
            {
                return;
            }
            // If the category has no id field, type["id"]?.ToString() sends null as the type
            // value.
            JArray datas = await DubbingAnchor.Query(() => RequestApi.getTemplateDatas(new JObject { { "type", type["id"]?.ToString() } }), "samples");
            // 等待期间换了分类时丢弃这次结果
            if (types.SelectedItem == type)
            {
                samples.ItemsSource = datas;
            }
        }

        /// <summary>
        /// 使用文案：工作台填入文本并显示工作台
        /// </summary>
        private void UseSample(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is expected to be the sample JObject. A sample
            // without a text field sends an empty string.
            JObject sample = (sender as FrameworkElement).DataContext as JObject;
            Delegate_Text.Get?.Invoke(sample["text"]?.ToString() ?? "");
            MainWindow.Instance.CloseCopywriting();
        }

        private void ClosePopup(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.CloseCopywriting();
        }
    }
}
