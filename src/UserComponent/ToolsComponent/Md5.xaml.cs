/*
 * Lets the user pick one file of any type, uploads it and sends the Md5 request. The result is
 * saved under the original name with "_处理后" added and the original extension kept.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// MD5修改：修改任意文件的 MD5 值，保存为原扩展名
    /// </summary>
    public partial class Md5 : UserControl
    {
        private string[] files;

        public Md5()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            files = AudioToolUtil.Pick(AudioToolUtil.Any, fileNames, files);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            await AudioToolUtil.Run(files, AudioToolUtil.Md5);
        }
    }
}
