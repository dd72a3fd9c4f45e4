/*
 * Picks one audio file and calls the format tool with the text of the format box. The same text,
 * prefixed with a dot, becomes the extension of the saved file.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 格式转换：转换为所选格式，保存为该扩展名
    /// </summary>
    public partial class Format : UserControl
    {
        private string[] files;

        public Format()
        {
            InitializeComponent();
        }

        private void Pick(object sender, RoutedEventArgs e)
        {
            files = AudioToolUtil.Pick(AudioToolUtil.Audio, fileNames, files);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            await AudioToolUtil.Run(files, AudioToolUtil.Tool("format", format.Text), "." + format.Text);
        }
    }
}
