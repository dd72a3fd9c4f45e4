/*
 * Code-behind for the background-music picker. It creates its view model the first time it is
 * shown, plays auditions through the background-music player, and hands the chosen track to
 * whoever is registered on Delegate_BackgroundMusic before closing through MainWindow. Every way
 * out stops the audition first.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 背景音乐：十二个分类，每首可试听、选择；"无" 交出空地址，表示不用背景音乐
    /// </summary>
    public partial class BackgroundMusic : UserControl
    {
        public BackgroundMusic()
        {
            // MainWindow 在构造函数里创建本控件；ViewModel 联网时会发请求，所以首次显示时才创建
            InitializeComponent();
        }

        private void BackgroundMusic_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires each time the control is shown; this check keeps the view model from
            // being rebuilt after the first time.
            if (!(DataContext is BackgroundMusicViewModel))
            {
                // 先构造完再设为 DataContext：取缓存时构造函数里已换掉了各列表对象，绑定要拿到换后的实例
                DataContext = new BackgroundMusicViewModel();
            }
        }

        private void Audition(object sender, RoutedEventArgs e)
        {
            // Each button's DataContext is its own track, so this one handler serves every item;
            // starting a new audition stops the previous one.
            NAudioBgmPlayerUtil.Instance.Play(((sender as FrameworkElement).DataContext as BackgroundMusicModel).url);
        }

        private void ChooseMusic(object sender, RoutedEventArgs e)
        {
            Choose((sender as FrameworkElement).DataContext as BackgroundMusicModel);
        }

        private void ChooseNone(object sender, RoutedEventArgs e)
        {
            // The "none" choice is a model built from empty strings plus the "无" label, and it
            // goes through the same Choose path as a real track.
            Choose(new BackgroundMusicModel("", "无", ""));
        }

        /// <summary>
        /// 交给工作台或对话配音（选择框调用 Delegate_BackgroundMusic），停止试听并关闭
        /// </summary>
        private void Choose(BackgroundMusicModel model)
        {
            // The audition is stopped before the delegate runs, so the preview does not keep
            // playing under the caller.
            NAudioBgmPlayerUtil.Instance.DisPose();
            Delegate_BackgroundMusic.Get?.Invoke(model);
            MainWindow.Instance.CloseBackgroundMusic();
        }

        private void ClosePopup(object sender, RoutedEventArgs e)
        {
            NAudioBgmPlayerUtil.Instance.DisPose();
            MainWindow.Instance.CloseBackgroundMusic();
        }
    }
}
