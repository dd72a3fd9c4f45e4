using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 我的作品
    /// </summary>
    public partial class Works : UserControl
    {
        /// <summary>
        /// 作品（queryShareByUser 的 works 一项）
        /// </summary>
        public class Work
        {
            public string id { get; set; }
            public string anchorId { get; set; }
            public string anchorName { get; set; }
            public string speed { get; set; }
            public string text { get; set; }
            public string url { get; set; }
            public string date { get; set; }
        }

        // 正在播放的作品的按钮，没有时为 null
        private Button playingButton;

        public Works()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取当前用户的作品，未登录时弹出登录框
        /// </summary>
        public async void SelecteWorks()
        {
            if ("" == UserInfo.GetSettingString("userid"))
            {
                worksList.ItemsSource = null;
                MainWindow.Instance.ShowLoginPopup(null, null);
                return;
            }

            JObject result;
            try
            {
                result = await RequestApi.getUserWorks_new(new JObject());
            }
            catch (Exception ex)
            {
                MessageBox.Show("获取作品失败：" + ex.Message);
                return;
            }
            if ("0" != result?["status"]?.ToString())
            {
                MessageBox.Show(result?["message"]?.ToString() ?? "获取作品失败");
                return;
            }
            // 列表重建，原来的播放按钮不再显示
            GoBack(null, null);
            worksList.ItemsSource = (result["works"] as JArray)?.ToObject<List<Work>>();
        }

        /// <summary>
        /// 离开页面：此页只有列表，停止播放即可
        /// </summary>
        public void GoBack(object sender, RoutedEventArgs e)
        {
            NAudioPlayerUtil.Instance.DisPose();
            if (playingButton != null)
            {
                playingButton.Content = "播放";
                playingButton = null;
            }
        }

        /// <summary>
        /// 播放或停止一个作品
        /// </summary>
        private void Play(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            bool stop = button == playingButton;
            GoBack(null, null);
            if (stop)
            {
                return;
            }
            button.Content = "停止";
            playingButton = button;
            // 自行结束时按钮回到“播放”
            NAudioPlayerUtil.Instance.Play(((Work)button.DataContext).url, status =>
            {
                if (playingButton == button)
                {
                    GoBack(null, null);
                }
            });
        }

        private async void Download(object sender, RoutedEventArgs e)
        {
            await FileSaveUtil.SaveUrl(((Work)((Button)sender).DataContext).url, "作品.mp3");
        }

        /// <summary>
        /// 文本与主播交给配音工作台，并切换到工作台
        /// </summary>
        private async void Edit(object sender, RoutedEventArgs e)
        {
            Work work = (Work)((Button)sender).DataContext;
            GoBack(null, null);
            // 工作台从 "AnchorDatas" 查主播，还没有（或版本已变）时先获取
            await DubbingAnchor.UpdateAnchorDatas();
            Delegate_Text.Get?.Invoke(work.text);
            Delegate_Anchor.Get?.Invoke(new Edit_Anchor(work.anchorId, work.anchorName));
        }

        private async void Delete(object sender, RoutedEventArgs e)
        {
            Work work = (Work)((Button)sender).DataContext;
            if (MessageBox.Show("确定删除该作品吗？", "提示", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            JObject result;
            try
            {
                result = await RequestApi.deleteWorks(new JObject { { "id", work.id } });
            }
            catch (Exception ex)
            {
                MessageBox.Show("删除失败：" + ex.Message);
                return;
            }
            if ("0" != result?["status"]?.ToString())
            {
                MessageBox.Show(result?["message"]?.ToString() ?? "删除失败");
                return;
            }
            SelecteWorks();
        }
    }
}
