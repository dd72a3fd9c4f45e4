/*
 * Plays a URL with NAudio through singleton players. Each Play first tears down whatever the same
 * instance was playing, then feeds a MediaFoundationReader into a WaveOutEvent. A PlaybackStopped
 * handler reports a natural end or an error through a callback, while DisPose stops without
 * reporting. The base Instance, the background-music subclass and the dialogue subclass each hold
 * their own app state, so the three can play at the same time.
 */
using NAudio.Wave;
using System;
using ralrinia.Common;

namespace ralrinia.Utils
{
    /// <summary>
    /// 试听播放器：同一播放器再次播放时先停止上一段
    /// </summary>
    public class NAudioPlayerUtil
    {
        public static NAudioPlayerUtil Instance { get; } = new NAudioPlayerUtil();

        /// <summary>
        /// Holds the current reader and device in its _reader and _device members; a null _device
        /// means this player has nothing playing.
        /// </summary>
        private readonly APP app = new APP();

        /// <summary>
        /// 播放地址；notify 为 true 时，自行结束通知 Delegate_PlayStopped："0" 正常结束，"1" 出错停止
        /// </summary>
        public void Play(string url, bool notify)
        {
            // The cast gives the conditional expression a delegate type; when notify is false the
            // callback is null, so an end of playback reports nothing.
            Play(url, notify ? (Action<string>)(status => Delegate_PlayStopped.Get?.Invoke(status)) : null);
        }

        /// <summary>
        /// 播放地址，自行结束（含出错）时调用 stopped
        /// </summary>
        public void Play(string url, Action<string> stopped)
        {
            // Disposing first keeps at most one stream per player instance, and because the old
            // device has already been swapped out, its pending PlaybackStopped fails the sender
            // check.
            DisPose();
            try
            {
                app._reader = new MediaFoundationReader(url);
                app._device = new WaveOutEvent();
                app._device.Init(app._reader);
                app._device.PlaybackStopped += (sender, e) =>
                {
                    // 仅当这次播放仍是当前播放时处理，DisPose 已换下的不再通知
                    if (app._device != sender)
                    {
                        return;
                    }
                    DisPose();
                    stopped?.Invoke(e.Exception == null ? "0" : "1");
                };
                app._device.Play();
            }
            catch (Exception)
            {
                // A reader or device that failed to open is released and the caller gets "1", so
                // errors while opening look the same as errors during playback.
                DisPose();
                stopped?.Invoke("1");
            }
        }

        /// <summary>
        /// 停止并释放，不通知
        /// </summary>
        public void DisPose()
        {
            IWavePlayer device = app._device;
            MediaFoundationReader reader = app._reader;
            // The fields are cleared before Stop, so the PlaybackStopped event that stopping
            // raises no longer matches app._device and no callback fires.
            app._device = null;
            app._reader = null;
            device?.Stop();
            device?.Dispose();
            reader?.Dispose();
        }
    }

    /// <summary>
    /// 背景音乐播放器
    /// </summary>
    public class NAudioBgmPlayerUtil : NAudioPlayerUtil
    {
        /// <summary>
        /// new hides the base Instance, giving this subclass a separate player with its own reader
        /// and device.
        /// </summary>
        public static new NAudioBgmPlayerUtil Instance { get; } = new NAudioBgmPlayerUtil();

        public void Play(string url)
        {
            // Passing a null callback means the end of background music is never reported.
            Play(url, null);
        }
    }

    /// <summary>
    /// 对话配音播放器：自行结束时通知 Delegate_DialoguePlayStopped
    /// </summary>
    public class NAudioDialoguePlayerUtil : NAudioPlayerUtil
    {
        public static new NAudioDialoguePlayerUtil Instance { get; } = new NAudioDialoguePlayerUtil();

        public void Play(string url)
        {
            Play(url, status => Delegate_DialoguePlayStopped.Get?.Invoke(status));
        }
    }
}
