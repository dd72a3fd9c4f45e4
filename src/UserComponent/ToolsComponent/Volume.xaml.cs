/*
 * Picks one audio file and calls the volume tool with the control's Value converted to text. The
 * result keeps the source file's extension.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 音量调整：按百分比（0 到 200）调整音量
    /// </summary>
    public partial class Volume : UserControl
    {
        private string[] files;

        public Volume()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            files = AudioToolUtil.Pick(AudioToolUtil.Audio, fileNames, files);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            await AudioToolUtil.Run(files, AudioToolUtil.Tool("volume", volume.Value.ToString()));
        }
    }
}
