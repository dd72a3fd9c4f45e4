/*
 * A text-to-speech workspace: the user edits a script, adds pause and pronunciation markup, picks
 * a voice and background music, then previews or synthesizes audio through RequestApi. Voice,
 * sample and music choices arrive as events from other views, and the isEmotionAnchor flag decides
 * which anchor model the requests use. All playback and synthesis share the static splitData job:
 * Synth fills one frame's URL in its urlArray, and PlayStopped advances play through the frames
 * while synthesizing the next one ahead. ChangePlayStatus switches between the idle, loading and
 * playing controls, and Playing(null, null) stops audio and resets them after any failure.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ralrinia.Api;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;

namespace ralrinia.Views
{
    public partial class WorkSpace : UserControl
    {
        /// <summary>
        /// Mirrors the TextBox selection through Text_SelectionChanged; the pinyin, rhotic and
        /// sentence-preview actions read this copy rather than the live selection.
        /// </summary>
        private string selectedText = "";
        /// <summary>
        /// True when the last voice choice came from the sample event; Synth, CheckLoginAndSVip and
        /// ShowSynth then read dubbingAnchorSampleModel instead of dubbingAnchorModel.
        /// </summary>
        private bool isEmotionAnchor = false;

        /// <summary>
        /// Default voice until one is chosen; ShowSynth and CheckLoginAndSVip read its issvip
        /// directly, so it must stay non-null.
        /// </summary>
        private DubbingAnchorModel dubbingAnchorModel = new DubbingAnchorModel("tx_101018", "智靖", "1", "https://media.dubstudio.example/audio/voicepersion/tx_101018_i.mp3", "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。", null, null, "1", "1,10,12", "zh", "低音炮,有磁性", "https://media.dubstudio.example/app/anchor_icon1/man_153.png", null, "0", "1", null, false, "0", "0", "0", "", "");
        /// <summary>
        /// Set only by the sample event; read only while isEmotionAnchor is true.
        /// </summary>
        private DubbingAnchorSampleModel dubbingAnchorSampleModel;
        /// <summary>
        /// SplitText copies its url into the job's bgmUrl; null means no background music.
        /// </summary>
        public BackgroundMusicModel backgroundMusicModel;
        /// <summary>
        /// The first open MainWindow when this control is created; every popup, panel and loading
        /// overlay is opened through it.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Static, so every instance shares one job; each preview or synthesis entry point replaces
        /// it before the first Synth call.
        /// </summary>
        private static SplitDataModel splitData;

        public WorkSpace()
        {
            InitializeComponent();
            DataContext = new CommonViewModel();
            // A value of "1" only resets the play button and releases the background player; any
            // other value hands over to PlayStopped, which moves on to the next frame.
            Delegate_PlayStopped.Get += delegate (string current)
            {
                if ("1" == current)
                {
                    ChangePlayStatus("-1");
                    NAudioBgmPlayerUtil.Instance.DisPose();
                }
                else
                {
                    PlayStopped();
                }
            };

            // The remaining subscriptions touch named controls, so they are attached once the
            // control has loaded.
            Loaded += WorkSpace_Loaded;
        }

        private async void WorkSpace_Loaded(object sender, RoutedEventArgs e)
        {
            // A plain anchor chosen from the list clears the emotion flag, so later requests use
            // this model's id.
            Delegate_DubbingAnchor.Get += delegate (DubbingAnchorModel dubbingAnchorModel_)
            {
                this.dubbingAnchorModel = dubbingAnchorModel_;
                this.isEmotionAnchor = false;
                // The icon string must be an absolute URI; the Uri constructor throws on a
                // relative one.
                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorModel_.name;
                anchorName.ToolTip = dubbingAnchorModel_.name;
            };

            // The label is built as "anchor-sample" from the sample's anchorName and name.
            Delegate_DubbingAnchorSample.Get += delegate (DubbingAnchorSampleModel dubbingAnchorSampleModel_)
            {
                this.dubbingAnchorSampleModel = dubbingAnchorSampleModel_;
                this.isEmotionAnchor = true;
                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorSampleModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
                anchorName.ToolTip = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
            };

            // Both music events update the same field and label.
            Delegate_BackgroundMusic.Get += delegate (BackgroundMusicModel backgroundMusicModel_)
            {
                this.backgroundMusicModel = backgroundMusicModel_;
                this.backgroundMusicName.Text = backgroundMusicModel_.name;
            };


            Delegate_BackgroundMusic_.Get += delegate (BackgroundMusicModel backgroundMusicModel_)
            {
                this.backgroundMusicModel = backgroundMusicModel_;
                this.backgroundMusicName.Text = backgroundMusicModel_.name;
            };


            // Replaces the whole text, then calls checkedMenu_1 on the main window.
            Delegate_Text.Get += delegate (string text)
            {
                this.text.Text = text;
                this._mainWindow.checkedMenu_1();
            };

            // Resolves an anchor by id and name against the anchor list stored in the AnchorDatas
            // setting.
            Delegate_Anchor.Get += delegate (Edit_Anchor editAnchor)
            {
                string anchorId = editAnchor.anchorId;
                string anchorName_ = editAnchor.anchorName;

                // A missing id or name leaves the current voice unchanged.
                if (anchorId == null || "" == anchorId || anchorName_ == null || "" == anchorName_)
                {
                    return;
                }

                var dubbingAnchors = new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>();
                try
                {
                    // If parsing throws, including when the setting is not a JSON array, the
                    // message is shown and the collection stays empty, so the lookup below returns
                    // early.
                    dubbingAnchors = (JsonConvert.DeserializeObject(UserInfo.GetSettingString("AnchorDatas")) as JArray).ToObject<System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>>();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                // Both id and name must match; one match alone is not enough.
                var anchorInfo = dubbingAnchors.FirstOrDefault(anchor => anchor.id == anchorId && anchor.name == anchorName_);
                if (anchorInfo == null)
                {
                    return;
                }
                this.dubbingAnchorModel = anchorInfo;
                this.isEmotionAnchor = false;
                anchorIcon.ImageSource = new BitmapImage(new Uri(anchorInfo.icon, UriKind.Absolute));
                anchorName.Text = anchorInfo.name;
                anchorName.ToolTip = anchorInfo.name;
            };
        }


        private void Text_SelectionChanged(object sender, RoutedEventArgs e)
        {
            TextBox textArea = sender as TextBox;
            // The handler assumes the sender is a TextBox.
            selectedText = textArea.SelectedText;
        }

        /// <summary>
        /// 插入停顿指令弹出框
        /// </summary>
        /// <param name="e"></param>
        private void InsertPause(object sender, RoutedEventArgs e)
        {
            // Only opens the popup; SelectedPauseTime does the insert.
            InsertPausePopup.IsOpen = true;
        }

        /// <summary>
        /// 停顿指令选中
        /// </summary>
        /// <param name="e"></param>
        private void SelectedPauseTime(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as FrameworkElement;
            // The pause value is the clicked element's DataContext string, wrapped in brackets at
            // the caret, e.g. a DataContext of "1" inserts "[1]"; a selection is not replaced.
            var pauseTime = radioButton.DataContext as string;
            text.Text = text.Text.Insert(text.SelectionStart, "[" + pauseTime + "]");
            InsertPausePopup.IsOpen = false;
        }

        /// <summary>
        /// 文案库弹出框
        /// </summary>
        /// <param name="e"></param>
        private void ShowCopywritingPopup(object sender, RoutedEventArgs e)
        {

            _mainWindow.ShowCopywriting();
        }

        private void ShowTemplatePopup(object sender, RoutedEventArgs e)
        {

            _mainWindow.ShowSampleTemplate();
        }

        /// <summary>
        /// 儿化音
        /// 先选择文字可实现读音转化
        /// </summary>
        /// <param name="e"></param>
        private void RhoticAccent(object sender, RoutedEventArgs e)
        {
            // Works on exactly one selected character, replacing it with itself plus the marker,
            // e.g. 花 becomes 花[儿].
            if (selectedText.Length == 1)
            {
                text.SelectedText = selectedText + "[儿]";
            }
            else
            {
                MessageBox.Show("请先指定内容，使用单字进行转化");
            }
        }

        /// <summary>
        /// 多音字
        /// 先选择文字可实现读音转化
        /// </summary>
        /// <param name="e"></param>
        private void PolyphonicWord(object sender, RoutedEventArgs e)
        {
            if (selectedText.Length == 1)
            {
                // A null result does nothing, and so does a character with a single reading; only
                // two or more readings open the chooser.
                ArrayList pinYinArray = PinyinHelper.GetPinYinArray(selectedText);
                if (pinYinArray == null)
                {
                    return;
                }
                else if (pinYinArray.Count > 1)
                {
                    PYItems.ItemsSource = pinYinArray;
                    // Heights grow 35 per reading, e.g. 3 readings give a 210 popup and a 200
                    // border.
                    PinYinPopup.Height = 105 + pinYinArray.Count * 35;
                    PinYinBorder.Height = 95 + pinYinArray.Count * 35;
                    PinYinText.Text = "‘" + selectedText + "’";
                    PinYinPopup.IsOpen = true;
                }
            }
            else
            {
                MessageBox.Show("请先指定内容，使用单字进行识别");
            }
        }

        /// <summary>
        /// 选择拼音
        /// </summary>
        /// <param name="e"></param>
        private void SelectedPinyin(object sender, RoutedEventArgs e)
        {
            var pinyinButton = sender as Button;
            if (pinyinButton != null)
            {
                string pinyin = pinyinButton.Content.ToString();
                PinYinPopup.IsOpen = false;
                // Replaces the selection with "[X=Y]", where X is the stored character and Y the
                // button text, so the selection must still be on that character.
                text.SelectedText = "[" + selectedText + "=" + pinyin + "]";
            }

        }

        /// <summary>
        /// 试听
        /// </summary>
        /// <param name="e"></param>
        private async void AuditionSentence(object sender, RoutedEventArgs e)
        {
            // 判断是否选中
            if (selectedText.Length < 1)
            {
                // The checks run in order: selection, login and SVIP, audio device, then the
                // 300-character limit.
                MessageBox.Show("请先指定内容，进行试听", "");
                return;
            }

            // 检验是否登陆，SVIP
            if (!CheckLoginAndSVip())
            {
                return;
            }

            // 检验音频设备
            if (!CheckAudioDevice())
            {
                return;
            }

            // 选择过多提示分割试听
            if (selectedText.Length > 300)
            {
                MessageBox.Show("试听文本不可超过300字");
                return;
            }

            // 准备试听
            ChangePlayStatus("0");
            // A one-frame job: one filtered text, a one-slot URL array for Synth to fill, no task
            // id and no background music.
            splitData = new SplitDataModel(1, 1, 1, new string[] { FilterTextUtil.filterText(selectedText) }, new string[1], "", "", "");
            if (!await Synth())
            {
                // Playing(null, null) stops both players and puts the button back to idle.
                Playing(null, null);
                return;
            }
            // Synth has written the frame's URL into slot 0.
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            ChangePlayStatus("1");
        }


        /// <summary>
        /// 显示文本长度
        /// </summary>
        /// <param name="e"></param>
        private void Text_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if ("" == text.Text)
            {
                textCount.Text = "0";

                return;
            }

            // Counts characters including pause and pronunciation markup.
            textCount.Text = text.Text.Length.ToString();
        }

        /// <summary>
        /// 关闭通知
        /// </summary>
        /// <param name="e"></param>
        private void CloseNotify(object sender, MouseButtonEventArgs e)
        {
            notify.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 清空文本
        /// </summary>
        /// <param name="e"></param>
        private void ClearText(object sender, RoutedEventArgs e)
        {
            // Clearing needs an explicit Yes; any other answer keeps the text.
            MessageBoxResult res = MessageBox.Show("是否清空文本", "ralrinia", MessageBoxButton.YesNo);

            if (res != MessageBoxResult.Yes)
            {
                return;
            }

            text.Text = "";
            textCount.Text = "0";
        }

        /// <summary>
        /// 改变文本长度
        /// </summary>
        public void ChangeTextMaxLength(string status)
        {
            // "1" allows 10000 characters; any other status sets 5000.
            if ("1" == status)
            {
                text.MaxLength = 10000;
                textMaxLength.Text = "10000";
                return;
            }
            text.MaxLength = 5000;
            textMaxLength.Text = "5000";
        }


        /// <summary>
        /// 显示背景音乐列表
        /// </summary>
        /// <param name="e"></param>
        private void ShowBackground(object sender, RoutedEventArgs e)
        {
            // 先把收费音色提示框关掉
            showSvipAnchorPopup.IsOpen = false;
            showSvipSavePopup.IsOpen = false;

            // Closing first makes the music panel reopen fresh.
            _mainWindow.CloseBackgroundMusic();
            _mainWindow.ShowBackgroundMusic();

            // Stops any voice preview still playing.
            NAudioPlayerUtil.Instance.DisPose();
        }

        /// <summary>
        /// Public counterpart of the music events; the label and field change together.
        /// </summary>
        public void BackgroundMusic_Change(BackgroundMusicModel backgroundMusicModel_)
        {
            this.backgroundMusicName.Text = backgroundMusicModel_.name;
            this.backgroundMusicModel = backgroundMusicModel_;
        }

        /// <summary>
        /// 显示合成界面
        /// </summary>
        /// <param name="e"></param>
        private async void ShowSynth(object sender, RoutedEventArgs e)
        {
            // Builds the full audio: validate, split, synthesize every frame in order, obtain one
            // combined URL, then hand it to the synthesis page.
            if ("" == text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }

            // 判断是否登录，未登录时弹出登录框
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            // SVIP音色，无权限用户弹出框
            if (isEmotionAnchor || "1" == dubbingAnchorModel.issvip)
            {
                if (UserInfo.GetSettingString("isinsvip") != "1")
                {
                    showSvipSavePopup.IsOpen = true;
                    return;
                }
            }

            // 检验音频设备
            if (!CheckAudioDevice())
            {
                return;
            }

            // Stops any preview so the loop below owns splitData.
            Playing(null, null);
            _mainWindow.ShowLoadingSynth();

            // 文本5000或10000字分割
            splitData = await SplitText();
            // Every failure path from here on also closes the loading overlay.
            if (null == splitData)
            {
                Playing(null, null);
                this._mainWindow.CloseLoadingSynth();

                return;
            }

            // Frames are synthesized one after another from the initial frame number 1, e.g. 3
            // frames call Synth with currentSynthFrame 1, 2 and 3, filling urlArray[0] to [2].
            for (int i = 0; i < splitData.totalFrames; i++)
            {
                if (!await Synth())
                {
                    Playing(null, null);
                    this._mainWindow.CloseLoadingSynth();

                    return;
                }
                splitData.currentSynthFrame++;
            }

            // One frame is already a complete file; several must be joined on the server.
            if (1 == splitData.totalFrames)
            {
                splitData.intactUrl = splitData.urlArray[0];
            }
            else
            {
                if (!await getIntactUrl())
                {
                    Playing(null, null);
                    this._mainWindow.CloseLoadingSynth();

                    return;
                }
            }

            this._mainWindow.CloseLoadingSynth();


            // For an emotion sample the id is the sample's, but the name is its anchorName, not
            // the sample name.
            string anchorId = !this.isEmotionAnchor ? this.dubbingAnchorModel.id : this.dubbingAnchorSampleModel.id;
            string anchorName_ = !this.isEmotionAnchor ? this.dubbingAnchorModel.name : this.dubbingAnchorSampleModel.anchorName;
            int speed = Convert.ToInt32(speechSpeed.Value);


            // The payload is set before ShowSynth opens the page that reads it.
            Delegate_TransferData.Send = new TransferData(anchorId, anchorName_, speed.ToString(), this.text.Text, splitData.intactUrl);
            _mainWindow.ShowSynth();
        }

        /// <summary>
        /// 获取完整音频
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<bool> getIntactUrl()
        {
            // Same mixing settings as Synth.
            var advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");

            // currentFrame is the last zero-based index, e.g. 3 frames send currentFrame 2 and
            // totalFrame 3, along with the task id from the split.
            JObject synthResult = await RequestApi.ConnectAudio(new JObject
                 {
                     { "advance", advance },
                     { "currentFrame", splitData.totalFrames - 1 },
                     { "totalFrame", splitData.totalFrames },
                     { "taskId", splitData.taskId }
                 });

            // An error reply carries no intactOssUrl and fails the same way.
            if (synthResult == null || synthResult["intactOssUrl"] == null)
            {
                MessageBox.Show("获取完整音频失败，请重试！");
                return false;
            }


            // Stored as the job's combined URL for ShowSynth.
            splitData.intactUrl = synthResult["intactOssUrl"].ToString();

            return true;
        }




        /// <summary>
        /// 检验音频播放设备是否可用
        /// </summary>
        public bool CheckAudioDevice()
        {
            // Counts active playback endpoints; the using declaration disposes the enumerator when
            // the method returns.
            using var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
            var devices = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active);
            if (devices.Count > 0)
            {
                return true;
            }

            MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
            return false;
        }

        /// <summary>
        /// 请使用5000-10000的文本进行分割。
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<SplitDataModel> SplitText()
        {
            // The filter runs before measuring, so the 300 limit applies to filtered text.
            string text = FilterTextUtil.filterText(this.text.Text);

            // Short text skips the server split: one local frame with an empty task id.
            if (text.Length <= 300)
            {
                return new SplitDataModel(1, 1, 1, new string[] { text }, new string[1], "", backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
            }


            JObject splitObject = await RequestApi.SplitText(new JObject
                {
                    { "text", text }
                });

            // A failed split was already shown by requestSynth; callers stop on null.
            if (null == splitObject)
            {
                return null;
            }


            // The server returns the frame count, one text per frame under serverUri, and a task
            // id that Synth and getIntactUrl send back.
            int totalFrames = (int)splitObject["totalFrames"];
            // Each element becomes one frame's text; null elements are dropped by OfType.
            string[] textArray = splitObject["serverUri"].Select(j => (string)j).OfType<string>().ToArray();
            // Empty slots, one per frame, filled later by Synth.
            string[] urlArray = new string[totalFrames];

            string taskId = splitObject["taskId"].ToString();
            return new SplitDataModel(1, 1, totalFrames, textArray, urlArray, taskId, backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
        }



        /// <summary>
        /// 合成
        /// </summary>

        private async void PrePlay(object sender, RoutedEventArgs e)
        {
            // Streaming preview: synthesize and play frame 1 at once, then keep one frame ahead
            // while playing.
            if ("" == text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }

            if (!CheckLoginAndSVip())
            {
                return;
            }

            // 检验音频设备
            if (!CheckAudioDevice())
            {
                return;
            }

            ChangePlayStatus("0");

            // 文本5000或10000字分割
            splitData = await SplitText();
            // Short-circuit: Synth runs only when the split succeeded.
            if (null == splitData || !await Synth())
            {
                Playing(null, null);
                return;
            }

            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            // Background music starts with the first frame and is released in PlayStopped after
            // the last.
            if (splitData.bgmUrl != null && splitData.bgmUrl != "")
            {
                NAudioBgmPlayerUtil.Instance.Play(splitData.bgmUrl);
            }

            ChangePlayStatus("1");

            if (splitData.totalFrames != 1)
            {
                // Frame 2 is synthesized while frame 1 plays; PlayStopped continues from there.
                splitData.currentSynthFrame = 2;
                if (!await Synth())
                {
                    Playing(null, null);
                    return;
                }

            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        private void Playing(object sender, RoutedEventArgs e)
        {
            // Also used as the reset after every failed step, not only for the stop button.
            NAudioPlayerUtil.Instance.DisPose();
            NAudioBgmPlayerUtil.Instance.DisPose();
            ChangePlayStatus("-1");
        }

        /// <summary>
        /// 播放结束
        /// </summary>
        private async void PlayStopped()
        {
            // Runs when a voice frame ends; it plays the next frame already synthesized and
            // requests the one after it.
            ChangePlayStatus("-1");

            // A one-frame job is finished, so only the music player is released.
            if (splitData.totalFrames == 1)
            {
                NAudioBgmPlayerUtil.Instance.DisPose();
            }
            else
            {
                // e.g. with 3 frames: when frame 1 ends, currentPlayFrame becomes 2 and
                // urlArray[1] plays; frame 3 is then synthesized; when frame 3 ends, the music
                // stops.
                if (splitData.currentPlayFrame < splitData.totalFrames)
                {
                    ChangePlayStatus("0");
                    splitData.currentPlayFrame++;
                    NAudioPlayerUtil.Instance.Play(splitData.urlArray[splitData.currentPlayFrame - 1], true);
                    ChangePlayStatus("1");
                }
                else
                {
                    NAudioBgmPlayerUtil.Instance.DisPose();
                }

                // Checked again after the increment, so nothing is synthesized once the last frame
                // is playing.
                if (splitData.currentPlayFrame < splitData.totalFrames)
                {
                    splitData.currentSynthFrame++;
                    if (!await Synth())
                    {
                        Playing(null, null);
                        return;
                    }
                }
            }


        }

        /// <summary>
        /// 合成接口
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<bool> Synth()
        {
            // Fixed mixing settings; background music goes in as an empty bgMusic and is played
            // locally instead.
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");

            // Uses the sample id, degree and style for an emotion sample, otherwise the plain
            // anchor id, falling back to the default id when that model is null; speed is the
            // slider value rounded to an int.
            JObject synthResult = await RequestApi.Synth(new JObject
                 {
                     { "advance", advance },
                     { "anchor", isEmotionAnchor ? dubbingAnchorSampleModel.id : dubbingAnchorModel == null ? "tx_101018" : dubbingAnchorModel.id },
                     { "anchorVolume", 100 },
                     { "speed", Convert.ToInt32(speechSpeed.Value) },
                     { "bgMusic", "" },
                     { "gender", "" },
                     { "isEmotion", isEmotionAnchor ? 1 : 0 },
                     { "degree", isEmotionAnchor ? dubbingAnchorSampleModel.degree: "" },
                     { "style", isEmotionAnchor ? dubbingAnchorSampleModel.style: "" },
                     { "currentFrame", splitData.currentSynthFrame - 1 },
                     { "totalFrame", splitData.totalFrames },
                     { "text", splitData.textArray[splitData.currentSynthFrame - 1] },
                     { "taskId", splitData.taskId }
                 });

            // Returns false at once on a null result, with no message from this method.
            if (synthResult == null)
            {
                return false;
            }

            // A reply without code counts as success; any code other than "200" shows the server
            // message.
            if (synthResult.ContainsKey("code") && "200" != synthResult["code"].ToString())
            {
                MessageBox.Show(synthResult["message"].ToString());
                return false;
            }

            string mp3Url = synthResult["ossMp3Url"].ToString();
            // Stored at the slot of the frame just synthesized, where PlayStopped and ShowSynth
            // look for it.
            splitData.urlArray[splitData.currentSynthFrame - 1] = mp3Url;

            return true;
        }

        /// <summary>
        /// 播放loading动画
        /// </summary>
        /// <param name="status">-1=播放暂时停止，0=播放加载中，1=播放中</param>
        private void ChangePlayStatus(string status)
        {
            // Exactly one of the three controls is visible per state; any other string changes
            // nothing.
            if (status == "-1")
            {
                this.prePlay.Visibility = Visibility.Visible;
                this.playLoading.Visibility = Visibility.Hidden;
                this.playing.Visibility = Visibility.Hidden;
            }

            if (status == "0")
            {
                this.prePlay.Visibility = Visibility.Hidden;
                this.playLoading.Visibility = Visibility.Visible;
                this.playing.Visibility = Visibility.Hidden;
            }


            if (status == "1")
            {
                this.prePlay.Visibility = Visibility.Hidden;
                this.playLoading.Visibility = Visibility.Hidden;
                this.playing.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// 判断是否登陆和是否VIP，没有弹出框
        /// </summary>
        private bool CheckLoginAndVip()
        {
            // 判断是否登录，未登录时弹出登录框
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            // Either an active vipStatus or SVIP passes.
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断是否登陆和是否SVIP，没有弹出框
        /// </summary>
        private bool CheckLoginAndSVip()
        {
            // 判断是否登录，未登录时弹出登录框
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }

            // An emotion sample always requires SVIP.
            if (isEmotionAnchor && UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipAnchorPopup.IsOpen = true;
                return false;
            }


            // This check reads the plain anchor model even when an emotion sample is selected.
            if ("1" == dubbingAnchorModel.issvip && UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipAnchorPopup.IsOpen = true;
                return false;
            }


            return true;
        }


        /// <summary>
        /// 试听
        /// </summary>
        /// <param name="e"></param>
        private async void AuditionButton(object sender, RoutedEventArgs e)
        {

            // Closes the SVIP prompt before starting the short preview.
            showSvipAnchorPopup.IsOpen = false;

            // 检验音频设备
            if (!CheckAudioDevice())
            {
                return;
            }
            string inputText = "";
            string text = FilterTextUtil.filterText(this.text.Text);
            // Only the first 50 filtered characters are sent, e.g. 120 characters are cut to 50.
            if (text.Length > 50)
            {
                inputText = text.Substring(0, 50);
            }
            else
            {
                inputText = text;
            }

            // 准备试听
            ChangePlayStatus("0");
            // A one-frame job with an empty bgmUrl.
            splitData = new SplitDataModel(1, 1, 1, new string[] { inputText }, new string[1], "", "", "");
            if (!await Synth())
            {
                Playing(null, null);
                return;
            }
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            if (splitData.bgmUrl != null && splitData.bgmUrl != "")
            {
                NAudioBgmPlayerUtil.Instance.Play(splitData.bgmUrl);
            }

            ChangePlayStatus("1");
        }

        private void ShowSvipPopup(object sender, RoutedEventArgs e)
        {
            // Both SVIP prompts are closed before the main window shows the SVIP offer.
            showSvipAnchorPopup.IsOpen = false;
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowVipPopup_Svip();
        }

        private void ShowAnchor(object sender, RoutedEventArgs e)
        {
            this.showSvipAnchorPopup.IsOpen = false;
            this.showSvipSavePopup.IsOpen = false;
            // Opens the voice list and stops the current voice preview.
            this._mainWindow.ShowDubbingAnchor();
            NAudioPlayerUtil.Instance.DisPose();
        }
    }
}
