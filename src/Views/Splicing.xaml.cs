/*
 * Code-behind for the splice tool. The user picks audio files through AudioToolUtil, Clear resets
 * the selection, and Run needs at least two files before it sends a "splice" job with an empty
 * argument.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 音频拼接：把两个或更多音频按选择的顺序拼接
    /// </summary>
    public partial class Splicing : UserControl
    {
        private string[] files;

        public Splicing()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            // Passes the current array and true, unlike the cut tool's call to Pick.
            files = AudioToolUtil.Pick(AudioToolUtil.Audio, fileNames, files, true);
        }

        private void Clear(object sender, RoutedEventArgs e)
        {
            // Both the array and its text are reset, so the display matches what Run will send.
            files = null;
            fileNames.Text = "";
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            if (files == null || files.Length < 2)
            {
                MessageBox.Show("请至少选择两个音频文件");
                return;
            }
            await AudioToolUtil.Run(files, AudioToolUtil.Tool("splice", ""));
        }
    }
}
