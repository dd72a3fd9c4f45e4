/*
 * Code-behind for the audio cut tool. The user picks a file through AudioToolUtil, can audition
 * the first picked file, and enters start and end seconds. The times are validated, then sent
 * together with the files as a "cut" job.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 音频剪辑：截取开始到结束秒数之间的一段，可试听所选文件
    /// </summary>
    public partial class CutAudio : UserControl
    {
        private string[] files;

        public CutAudio()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            // Any running audition is stopped before the picked files can change.
            Playing(null, null);
            // The result replaces files; the current array and the fileNames text box are passed
            // to Pick.
            files = AudioToolUtil.Pick(AudioToolUtil.Audio, fileNames, files);
        }

        private void Play(object sender, RoutedEventArgs e)
        {
            if (files == null)
            {
                MessageBox.Show("请先选择文件");
                return;
            }
            // Only the first picked file is previewed, and notify is false, so its end raises no
            // stop event.
            NAudioPlayerUtil.Instance.Play(files[0], false);
        }

        /// <summary>
        /// 停止试听；MainWindow 切换菜单时以 null 调用
        /// </summary>
        public void Playing(object sender, RoutedEventArgs e)
        {
            // This is the shared audition player, so the call stops whatever that player is
            // playing, including an audition started from another view.
            NAudioPlayerUtil.Instance.DisPose();
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            // 秒数按 "1.5" 的写法读，发送时也用这种写法，避免逗号小数与分隔符混淆
            if (!double.TryParse(startTime.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double start)
                || !double.TryParse(endTime.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double end)
                || start < 0 || end <= start)
            {
                MessageBox.Show("请填写开始和结束时间（秒），结束时间须大于开始时间");
                return;
            }
            // For start 1.5 and end 10 the argument is "1.5,10"; Invariant formatting keeps the
            // dot as the decimal mark whatever the user's culture.
            await AudioToolUtil.Run(files, AudioToolUtil.Tool("cut", FormattableString.Invariant($"{start},{end}")));
        }
    }
}
