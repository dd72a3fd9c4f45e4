/*
 * Picks one audio file and calls the speed tool with the rate box text as its value. Since no ext
 * is given, the result keeps the source file's extension.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 音频变速：按所选倍速变速
    /// </summary>
    public partial class Shorten : UserControl
    {
        private string[] files;

        public Shorten()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            files = AudioToolUtil.Pick(AudioToolUtil.Audio, fileNames, files);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            await AudioToolUtil.Run(files, AudioToolUtil.Tool("speed", rate.Text));
        }
    }
}
