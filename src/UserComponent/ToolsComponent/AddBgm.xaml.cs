/*
 * Background music tool. Each of the two pickers keeps one chosen path. Run uploads the audio
 * first and the music second, then calls the addbgm tool with an empty value.
 */
using System.Windows;
using System.Windows.Controls;
using ralrinia.Utils;

namespace ralrinia.UserComponent.ToolsComponent
{
    /// <summary>
    /// 背景音乐：给音频加上音乐，地址按音频、音乐的顺序
    /// </summary>
    public partial class AddBgm : UserControl
    {
        private string[] audio;
        private string[] music;

        public AddBgm()
        {
            InitializeComponent();
        }

        private void PickAudio(object sender, RoutedEventArgs e)
        {
            audio = AudioToolUtil.Pick(AudioToolUtil.Audio, audioName, audio);
        }

        private void PickMusic(object sender, RoutedEventArgs e)
        {
            music = AudioToolUtil.Pick(AudioToolUtil.Audio, musicName, music);
        }

        private async void Run(object sender, RoutedEventArgs e)
        {
            // Only the first path of each pick is used. A picker that was never used puts a null
            // into the array, and Run rejects that with its prompt before uploading anything.
            await AudioToolUtil.Run(new[] { audio?[0], music?[0] }, AudioToolUtil.Tool("addbgm", ""));
        }
    }
}
