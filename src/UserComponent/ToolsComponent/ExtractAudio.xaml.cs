/*
 * Picks one video file, uploads it and calls the extract tool with an empty value. The returned
 * file is saved under the video's name with an .mp3 extension.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 音频提取：从视频中提取声音，保存为 mp3
    /// </summary>
    public partial class ExtractAudio : UserControl
    {
        private string[] files;

        public ExtractAudio()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            files = AudioToolUtil.Pick(AudioToolUtil.Video, fileNames, files);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            await AudioToolUtil.Run(files, AudioToolUtil.Tool("extract", ""), ".mp3");
        }
    }
}
