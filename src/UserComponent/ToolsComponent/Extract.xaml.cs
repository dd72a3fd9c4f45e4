/*
 * Lets the user pick one audio file and sends it through the shared upload-and-process steps with
 * the Md5 request. The result is saved under the file's own name and extension.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 音频修改：修改音频文件的 MD5 值
    /// </summary>
    public partial class Extract : UserControl
    {
        private string[] files;

        public Extract()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            files = AudioToolUtil.Pick(AudioToolUtil.Audio, fileNames, files);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            await AudioToolUtil.Run(files, AudioToolUtil.Md5);
        }
    }
}
