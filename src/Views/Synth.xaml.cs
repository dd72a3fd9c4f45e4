/*
 * Code-behind for the synthesis result overlay. Each time it is shown, it reads the result handed
 * over through Delegate_TransferData.Send and displays its anchor, speed and text. The user can
 * preview the audio through the shared audition player, save it as MP3 or WAV, export an MP4 or
 * LRC generated by the server, or save it as a work. Saving and exporting go through FileSaveUtil,
 * which owns the dialog and the success and error messages.
 */
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;

namespace ralrinia.Views
{
    /// <summary>
    /// 合成结果：试听、下载、导出与保存作品
    /// </summary>
    public partial class Synth : UserControl
    {
        private TransferData data;
        private bool isPlaying;

        public Synth()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 每次加入浮层时触发，读取本次合成的结果
        /// </summary>
        private void Synth_Loaded(object sender, RoutedEventArgs e)
        {
            // Read on every Loaded, so each show reflects the most recently handed-over result.
            data = Delegate_TransferData.Send;
            anchorName.Text = data.anchorName;
            speed.Text = data.speed;
            text.Text = data.text;
            // The button is reset even if an earlier show left it showing "停止".
            isPlaying = false;
            playButton.Content = "播放";
        }

        /// <summary>
        /// 播放或停止
        /// </summary>
        private void Play(object sender, RoutedEventArgs e)
        {
            // Pressed while idle: isPlaying becomes true, the label switches to stop, and playback
            // starts. Pressed while playing: the player is disposed without notification,
            // isPlaying becomes false, and the label returns to play.
            if (isPlaying)
            {
                NAudioPlayerUtil.Instance.DisPose();
            }
            isPlaying = !isPlaying;
            playButton.Content = isPlaying ? "停止" : "播放";
            if (isPlaying)
            {
                // 自行结束时按钮回到“播放”
                NAudioPlayerUtil.Instance.Play(data.url, status =>
                {
                    // Runs from the PlaybackStopped handler when the stream ends or fails; the
                    // DisPose above never triggers it.
                    isPlaying = false;
                    playButton.Content = "播放";
                });
            }
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            NAudioPlayerUtil.Instance.DisPose();
            MainWindow.Instance.CloseSynth();
        }

        private async void DownloadMp3(object sender, RoutedEventArgs e)
        {
            // The save dialog comes first, so cancelling it skips the download entirely.
            await FileSaveUtil.SaveUrl(data.url, "配音.mp3");
        }

        /// <summary>
        /// 把音频转为 WAV 保存
        /// </summary>
        private async void DownloadWav(object sender, RoutedEventArgs e)
        {
            // The URL is copied to a local, so the background task never reads data, which a later
            // Loaded may replace.
            string url = data.url;
            // Task.Run moves decoding and writing off the UI thread, and any exception surfaces
            // through Save's message box.
            await FileSaveUtil.Save("配音.wav", path => Task.Run(() =>
            {
                using (var reader = new MediaFoundationReader(url))
                {
                    // The reader decodes the stream, and CreateWaveFile writes all of it to the
                    // path with a WAV header.
                    WaveFileWriter.CreateWaveFile(path, reader);
                }
            }));
        }

        /// <summary>
        /// 生成视频并保存
        /// </summary>
        private async void ExportVideo(object sender, RoutedEventArgs e)
        {
            JObject result;
            // The loading indicator is closed in finally, so it goes away on success and on error;
            // the return in catch still runs finally first.
            MainWindow.Instance.ShowLoadingMP4();
            try
            {
                result = await RequestApi.GenerateMp4(new JObject { { "text", data.text }, { "url", data.url } });
            }
            catch (Exception ex)
            {
                MessageBox.Show("视频生成失败：" + ex.Message);
                return;
            }
            finally
            {
                MainWindow.Instance.CloseLoadingMP4();
            }

            // 为 null 时合成接口已提示
            if (result?["mp4Url"] != null)
            {
                // Reached only when a URL came back; the MP4 is then downloaded and saved the same
                // way as the MP3.
                await FileSaveUtil.SaveUrl(result["mp4Url"].ToString(), "配音.mp4");
            }
        }

        /// <summary>
        /// 生成字幕，保存为 lrc 文件
        /// </summary>
        private async void ExportLrc(object sender, RoutedEventArgs e)
        {
            JObject result;
            try
            {
                result = await RequestApi.GetLrc(new JObject { { "text", data.text }, { "url", data.url } });
            }
            catch (Exception ex)
            {
                MessageBox.Show("字幕生成失败：" + ex.Message);
                return;
            }
            // A missing lrc field ends the export without a message.
            if (result?["lrc"] == null)
            {
                return;
            }

            // The lambda captures result; File.WriteAllText with Encoding.UTF8 writes a byte order
            // mark before the text.
            await FileSaveUtil.Save("配音.lrc", path => Task.Run(() => File.WriteAllText(path, result["lrc"].ToString(), Encoding.UTF8)));
        }

        /// <summary>
        /// 保存作品，成功后关闭并打开作品列表
        /// </summary>
        private async void SaveWork(object sender, RoutedEventArgs e)
        {
            JObject result;
            MainWindow.Instance.ShowLoadingSave();
            try
            {
                result = await RequestApi.managerUserWorks(new JObject
                {
                    { "anchorId", data.anchorId },
                    { "anchorName", data.anchorName },
                    { "speed", data.speed },
                    { "text", data.text },
                    { "url", data.url }
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存失败：" + ex.Message);
                return;
            }
            finally
            {
                MainWindow.Instance.CloseLoadingSave();
            }

            // A null result or a missing status also counts as failure and falls back to the
            // generic message.
            if ("0" != result?["status"]?.ToString())
            {
                MessageBox.Show(result?["message"]?.ToString() ?? "保存失败");
                return;
            }
            // The preview is stopped and the overlay closed before checkedMenu_17 switches the
            // main window.
            NAudioPlayerUtil.Instance.DisPose();
            MainWindow.Instance.CloseSynth();
            MainWindow.Instance.checkedMenu_17();
        }

        private void Report(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowReportPopup();
        }
    }
}
