/*
 * Code-behind for the anchor picker. On each show it loads the category list once, then makes sure
 * the full anchor list is cached in settings and deserializes it; the list is fetched again when
 * the version stored by MainWindow changes. The selected category filters that list for display.
 * Query is the shared helper that runs a request and pulls out a JSON array; SampleTemplate uses
 * it too. Choosing an anchor or one of its styles invokes the matching delegate and closes the
 * popup, which stops any audition.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 切换主播：分类与所选分类的主播，可试听、选择主播或其情感风格
    /// </summary>
    public partial class DubbingAnchor : UserControl
    {
        /// <summary>
        /// 全部主播，每次显示时从 "AnchorDatas" 读出
        /// </summary>
        private List<DubbingAnchorModel> anchorDatas;

        public DubbingAnchor()
        {
            // MainWindow 在构造函数里创建本控件，所以这里不发请求，显示时（Loaded）再加载
            InitializeComponent();
        }

        /// <summary>
        /// 发请求并取出 key 对应的列表；无应答、异常或 status 不为 "0" 时提示并返回 null
        /// </summary>
        internal static async Task<JArray> Query(Func<Task<JObject>> request, string key)
        {
            try
            {
                JObject response = await request();
                // All three conditions must hold: a response exists, its status is exactly "0",
                // and the key holds an array. For example, {"status":"0","types":{}} fails because
                // types is an object.
                if (response != null && "0" == response["status"]?.ToString() && response[key] is JArray datas)
                {
                    return datas;
                }
                // Reached for a null response or any rejected response; a rejected response with
                // no message falls back to the generic text.
                MessageBox.Show(response?["message"]?.ToString() ?? "加载失败，请稍后重试");
            }
            catch (Exception)
            {
                MessageBox.Show("网络异常，请稍后重试");
            }
            return null;
        }

        /// <summary>
        /// 主播列表以 JSON 存于 "AnchorDatas"（WorkSpace 按 id 查找），并记下获取时的 "LineAnchorDetailVersion"；
        /// 没有列表或 MainWindow 存的版本变了才重新获取。返回是否有可用的列表
        /// </summary>
        internal static async Task<bool> UpdateAnchorDatas()
        {
            string version = UserInfo.GetSettingString("LineAnchorDetailVersion");
            // For example, if AnchorDatasVersion is "3" and LineAnchorDetailVersion now reads "4",
            // the list is fetched again even though one is cached.
            if ("" == UserInfo.GetSettingString("AnchorDatas") || version != UserInfo.GetSettingString("AnchorDatasVersion"))
            {
                JArray datas = await Query(() => RequestApi.getAnchorDatas(null), "anchors");
                if (datas != null)
                {
                    // The list is written before the version, so if the second write fails, the
                    // stored version stays old and forces a fetch next time.
                    UserInfo.UpdateSettingString("AnchorDatas", datas.ToString(Formatting.None));
                    UserInfo.UpdateSettingString("AnchorDatasVersion", version);
                }
            }
            // A failed fetch still returns true when an older cached list exists, so the stale
            // list is used rather than none.
            return "" != UserInfo.GetSettingString("AnchorDatas");
        }

        private async void DubbingAnchor_Loaded(object sender, RoutedEventArgs e)
        {
            // 分类只加载一次，失败时下次显示再试
            if (types.ItemsSource == null)
            {
                // Query returns null on failure, which leaves ItemsSource null so the next Loaded
                // tries again.
                types.ItemsSource = await Query(() => RequestApi.getAnchorType(null), "types");
                if (types.ItemsSource == null)
                {
                    // Without categories, the anchor list is not loaded at all on this show.
                    return;
                }
                // Selecting the first category raises SelectionChanged, which calls ShowAnchors
                // before anchorDatas is filled below.
                types.SelectedIndex = 0;
            }

            // Clearing first means a failed refresh or a corrupt cache shows an empty list instead
            // of the previous show's data.
            anchorDatas = null;
            if (await UpdateAnchorDatas())
            {
                try
                {
                    // Parsing the stored JSON on every show picks up a list that SampleTemplate or
                    // an earlier show has refreshed.
                    anchorDatas = JArray.Parse(UserInfo.GetSettingString("AnchorDatas")).ToObject<List<DubbingAnchorModel>>();
                }
                catch (Exception ex)
                {
                    // 存的列表坏了：清掉，下次显示重新获取
                    UserInfo.UpdateSettingString("AnchorDatas", "");
                    MessageBox.Show(ex.Message);
                }
            }
            ShowAnchors();
        }

        private void Types_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowAnchors();
        }

        /// <summary>
        /// 所选分类的主播：type 为逗号分隔的分类 id，如 "1,10,12"
        /// </summary>
        private void ShowAnchors()
        {
            // The category id is read from the bound JSON item; a category with no id shows no
            // anchors.
            string typeId = (types.SelectedItem as JObject)?["id"]?.ToString();
            // Matching compares whole comma-separated entries: with type "1,10,12", categories "1"
            // and "12" match but "2" does not; a null type is treated as empty.
            anchors.ItemsSource = typeId == null || anchorDatas == null ? null
                : anchorDatas.Where(anchor => (anchor.type ?? "").Split(',').Contains(typeId)).ToList();
        }

        /// <summary>
        /// 试听，不通知工作台
        /// </summary>
        private void Audition(object sender, RoutedEventArgs e)
        {
            var anchor = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
            // Uses the shared audition player, so starting another audition, here or in another
            // view, stops this one.
            NAudioPlayerUtil.Instance.Play(anchor.audition, false);
        }

        /// <summary>
        /// 选择主播；SVIP 主播也可选，由工作台自己检查
        /// </summary>
        private void ChooseAnchor(object sender, RoutedEventArgs e)
        {
            // The delegate receives the anchor bound to the clicked element; with no subscriber
            // the choice is dropped, but the popup still closes.
            Delegate_DubbingAnchor.Get?.Invoke((sender as FrameworkElement).DataContext as DubbingAnchorModel);
            ClosePopup(null, null);
        }

        /// <summary>
        /// 选择主播的一种情感风格
        /// </summary>
        private void ChooseSample(object sender, RoutedEventArgs e)
        {
            Delegate_DubbingAnchorSample.Get?.Invoke((sender as FrameworkElement).DataContext as DubbingAnchorSampleModel);
            ClosePopup(null, null);
        }

        private void ClosePopup(object sender, RoutedEventArgs e)
        {
            // Stopping the audition before closing keeps it from playing after the popup is gone.
            NAudioPlayerUtil.Instance.DisPose();
            MainWindow.Instance.CloseDubbingAnchor();
        }
    }
}
