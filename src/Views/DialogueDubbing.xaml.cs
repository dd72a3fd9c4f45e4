/*
 * Builds a multi-voice dialogue script and turns it into audio. Each typed line is synthesized on
 * its own as soon as it is added, and it stays in the observable dialogueAnchors list only if that
 * succeeds. Voice and background music picks arrive through the Get members of the Delegate_
 * classes and are kept in anchorModel and backgroundMusicModel for later calls to read. Preview
 * (PrePlay) and export (ShowSynth) run the same sequence: GetTaskId gets a task id, SynthLine
 * sends each line in list order under that id, and getIntactUrl fetches the merged audio.
 * ChangePlayStatus switches the three play buttons, and Playing disposes the three player
 * singletons and returns them to idle.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;
using NAudio.CoreAudioApi;
using ralrinia.Api;

namespace ralrinia.Views
{
    /// <summary>
    /// DialogueDubbing.xaml 的交互逻辑
    /// </summary>
    public partial class DialogueDubbing : UserControl
    {
        /// <summary>
        /// Voice for the next line that is added. It starts as a fixed default and is replaced by a
        /// new instance on every voice or sample pick. Each line stores a reference to the instance
        /// current when it was added, so later picks never change the voice of earlier lines.
        /// </summary>
        private AnchorModel anchorModel = new AnchorModel("tx_101018", "智靖", "https://cdn.example/app/anchor_icon1/man_153.png", "0", "0", "", "", "");

        /// <summary>
        /// Stays null until a track is picked. PrePlay plays its url beside the dialogue only when
        /// it is not null and the url is not empty.
        /// </summary>
        public BackgroundMusicModel backgroundMusicModel;

        /// <summary>
        /// Looks up the first open MainWindow when the control is built. If none is open yet, this
        /// stays null and every popup or loading call made through it fails.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// List order is the frame order sent to the server, so moving a line also moves it within
        /// the merged audio.
        /// </summary>
        private ObservableCollection<DialogueAnchor> dialogueAnchors = new ObservableCollection<DialogueAnchor>();

        public DialogueDubbing()
        {
            InitializeComponent();

            SizeChanged += DialogueDubbing_SizeChanged;

            // The list is bound to the ObservableCollection, so adds, moves and deletes appear
            // without rebinding.
            dialogueAnchorList.ItemsSource = dialogueAnchors;

            Loaded += DialogueDubbing_Loaded;

            // A voice picked from the voice list. The remaining model fields are filled with "0"
            // and empty strings, and the Uri constructor requires the icon to be an absolute
            // address.
            Delegate_DubbingAnchor.Get += (DubbingAnchorModel dubbingAnchorModel_) =>
            {
                this.anchorModel = new AnchorModel(dubbingAnchorModel_.id, dubbingAnchorModel_.name, dubbingAnchorModel_.icon, dubbingAnchorModel_.issvip, "0", "", "", "");
                this.anchorIcon.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(dubbingAnchorModel_.icon, UriKind.Absolute));
                this.anchorName.Text = dubbingAnchorModel_.name;
                this.anchorName.ToolTip = dubbingAnchorModel_.name;
            };

            // A voice sample was picked. The model keeps the sample's degree and style, which
            // Synth and SynthLine send only when isEmotion is not "0". The label joins voice and
            // sample names with a dash, so voice "A" with sample "calm" shows "A-calm".
            Delegate_DubbingAnchorSample.Get += (DubbingAnchorSampleModel dubbingAnchorSampleModel_) =>
            {
                this.anchorModel = new AnchorModel(dubbingAnchorSampleModel_.id, dubbingAnchorSampleModel_.name, dubbingAnchorSampleModel_.icon, "1", "1", dubbingAnchorSampleModel_.name, dubbingAnchorSampleModel_.degree, dubbingAnchorSampleModel_.style);
                this.anchorIcon.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(dubbingAnchorSampleModel_.icon, UriKind.Absolute));
                this.anchorName.Text = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
                this.anchorName.ToolTip = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
            };

            // Two separate delegates deliver a background track, and both are handled the same
            // way: the model is stored and its name is shown.
            Delegate_BackgroundMusic.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                this.backgroundMusicModel = backgroundMusicModel_;
                this.backgroundMusicName.Text = backgroundMusicModel_.name;
            };

            Delegate_BackgroundMusic_.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                this.backgroundMusicModel = backgroundMusicModel_;
                this.backgroundMusicName.Text = backgroundMusicModel_.name;
            };
            
            // When dialogue playback stops, Playing also disposes the background music player, so
            // the music ends together with the dialogue and the buttons return to idle.
            Delegate_DialoguePlayStopped.Get += (string text) =>
            {
                Playing(null, null);
            };
        }

        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree, so every load
        /// resets the buttons to idle.
        /// </summary>
        private void DialogueDubbing_Loaded(object sender, RoutedEventArgs e)
        {
            ChangePlayStatus("-1");
            // The default voice is shown only while the label is empty, so a voice picked before
            // loading, whose handler already set the label, is not overwritten.
            if (this.anchorName.Text == "")
            {
                this.anchorIcon.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(anchorModel.icon, UriKind.Absolute));
                this.anchorName.Text = anchorModel.name;
                this.anchorName.ToolTip = anchorModel.name;
            }
        }

        /// <summary>
        /// 页面大小发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DialogueDubbing_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The input box follows the control's width at 80%: a width of 1000 gives a box width
            // of 800.
            this.text.Width = ActualWidth * 0.8;
        }

        /// <summary>
        /// Closes the inline SVIP popup and stops only the single-clip player before switching to
        /// the voice list. The dialogue and music players keep running.
        /// </summary>
        private void ShowAnchor(object sender, RoutedEventArgs e)
        {
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowDubbingAnchor();
            NAudioPlayerUtil.Instance.DisPose();
        }

        private void ShowBackground(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowBackgroundMusic();
            NAudioPlayerUtil.Instance.DisPose();
        }

        /// <summary>
        /// Auditions one line from the url that Synth stored on it when the line was added.
        /// </summary>
        private void DialogueAudition(object sender, RoutedEventArgs e)
        {
            if (!CheckAudioDevice())
            {
                return;
            }

            ChangePlayStatus("0");

            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;
            NAudioDialoguePlayerUtil.Instance.Play(dialogueAnchor.url);

            // The button switches to playing as soon as Play returns. It goes back to idle when
            // Playing runs.
            ChangePlayStatus("1");
        }

        /// <summary>
        /// Swaps the line with the one above it. A line at index 2 of 4 is removed and reinserted
        /// at 1. Index 0 and a missing item (IndexOf returns -1) both fail the check and stay in
        /// place.
        /// </summary>
        private void DialogueUpMove(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;

            int index = this.dialogueAnchors.IndexOf(dialogueAnchor);

            if (index > 0 && index <= this.dialogueAnchors.Count - 1)
            {
                this.dialogueAnchors.RemoveAt(index);
                this.dialogueAnchors.Insert(index - 1, dialogueAnchor);
            }
        }

        /// <summary>
        /// Swaps the line with the one below it. A line at index 1 of 4 moves to 2, and the last
        /// line stays where it is.
        /// </summary>
        private void DialogueDownMove(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;

            int index = this.dialogueAnchors.IndexOf(dialogueAnchor);

            if (index >= 0 && index < this.dialogueAnchors.Count - 1)
            {
                this.dialogueAnchors.RemoveAt(index);
                this.dialogueAnchors.Insert(index + 1, dialogueAnchor);
            }
        }

        private void DialogueCopy(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;

            // Copies the filtered text that was stored when the line was added, not what the user
            // originally typed.
            Clipboard.SetDataObject(dialogueAnchor.text);
        }

        private void DialogueDelete(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;

            // 删除元素
            int index = this.dialogueAnchors.IndexOf(dialogueAnchor);

            // The range check skips the -1 that IndexOf returns for an item that is not in the
            // list.
            if (index >= 0 && index <= this.dialogueAnchors.Count - 1)
            {
                this.dialogueAnchors.RemoveAt(index);
            }
        }

        private void ClearDialogueAnchors(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("是否确定清空文本？", "ralrinia", MessageBoxButton.YesNo);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // The same collection is cleared and bound again, so the bindings and the event
            // subscriptions stay valid.
            this.dialogueAnchors.Clear();
            this.dialogueAnchorList.ItemsSource = this.dialogueAnchors;
            this.dialogueAnchorList.UpdateLayout();
        }

        /// <summary>
        /// Builds a SplitDataModel from the filtered input. Text of up to 300 characters becomes
        /// one frame and makes no request, while 301 or more characters go to RequestApi.SplitText.
        /// For longer text, the reply's frame count, server addresses and task id fill the model.
        /// The background track url is added in both cases, or an empty string when no track is
        /// picked.
        /// </summary>
        private async Task<SplitDataModel> SplitText()
        {
            string text = FilterTextUtil.filterText(this.text.Text);
            if (text.Length <= 300)
            {
                return new SplitDataModel(
                    1,
                    1,
                    1,
                    new string[] { text },
                    new string[1],
                    "",
                    backgroundMusicModel == null ? "" : this.backgroundMusicModel.url,
                    ""
                );
            }

            JObject splitObject = await RequestApi.SplitText(new JObject()
            {
                {"text",text}
            });
            // The casts expect the reply to contain totalFrames, serverUri and taskId.
            // OfType<string> drops entries that convert to null, so serverUri can end up shorter
            // than totalFrames.
            int totalFrames = (int)splitObject["totalFrames"];

            // 服务器音素地址
            string[] serverUri = splitObject["serverUri"].
                Select(j => (string)j).OfType<string>().ToArray();

            // Holds one empty slot per frame, so a totalFrames of 4 gives four null entries.
            string[] mp3Urls = new string[totalFrames];
            string taskId = splitObject["taskId"].ToString();

            return new SplitDataModel(
                1,
                1,
                totalFrames,
                serverUri,
                mp3Urls,
                taskId,
                backgroundMusicModel == null ? "" : this.backgroundMusicModel.url,
                ""
            );
        }
        /// <summary>
        /// 台词添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AddDialogueAnchor(object sender, RoutedEventArgs e)
        {
            // The checks run in a fixed order before any request is made: login, then non-empty
            // text, then SVIP voice, then length limits.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            if ("" == this.text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }

            // A voice flagged issvip "1" needs isinsvip "1". The popup is closed and then opened
            // again so that it shows even if it was already open.
            if (("1" == anchorModel.issvip) && "1" != UserInfo.GetSettingString("isinsvip"))
            {
                showSvipSavePopup.IsOpen = false;
                showSvipSavePopup.IsOpen = true;
                return;
            }

            // Adds up the filtered lengths of the lines already in the list, while the new text is
            // counted before filtering. Non-SVIP users are stopped above 5000 characters and all
            // users above 10000. For example, 4800 stored plus 300 typed gives 5100, which blocks
            // a non-SVIP user.
            int textLength = 0;
            for (int i = 0; i < dialogueAnchors.Count; i++)
            {
                textLength += dialogueAnchors[i].text.Length;
            }

            // 如果非会员用户字数超过5000，则不允许添加并提示
            if ("1" != UserInfo.GetSettingString("isinsvip") && (textLength + this.text.Text.Length) > 5000)
            {
                MessageBox.Show("非超级会员限制5000字");
                return;
            }

            // 无论什么会员都限制了总长度10000不可超过
            if ((textLength + this.text.Text.Length) > 10000)
            {
                MessageBox.Show("超级会员限制10000字");
                return;
            }

            // The loading overlay opens before the request and closes once Synth finishes, whether
            // it succeeded or failed.
            this._mainWindow.ShowLoadingSynth();

            // The line is appended before synthesis because Synth reads its text from
            // dialogueAnchors.Last() and writes the url back to it. Way "0" means the left side.
            // Convert.ToInt32 rounds the slider value to the nearest integer, and exact halves go
            // to the even one, so 2.5 gives 2 and 3.5 gives 4.
            dialogueAnchors.Add(new DialogueAnchor
            {
                way = this.leftWay.IsChecked == true ? "0" : "1",
                text = FilterTextUtil.filterText(this.text.Text),
                speed = Convert.ToInt32(this.speechSpeed.Value).ToString(),
                anchorModel = anchorModel
            });

            bool synthesized = await Synth();
            this._mainWindow.CloseLoadingSynth();

            // A line that failed to synthesize is taken out again, and its text stays in the box.
            if (!synthesized)
            {
                // Removes the line that was just appended, which is still the last one.
                dialogueAnchors.Remove(dialogueAnchors.Last());
                return;
            }

            this.dialogueAnchorList.ItemsSource = dialogueAnchors;
            this.dialogueAnchorList.UpdateLayout();

            // Flips the side after each successful add, so consecutive lines alternate between
            // left and right speakers.
            if (this.leftWay.IsChecked == true)
            {
                this.leftWay.IsChecked = false;
                this.rightWay.IsChecked = true;
            }
            else
            {
                this.leftWay.IsChecked = true;
                this.rightWay.IsChecked = false;
            }

            // The input is cleared only on success, so a failed line can be sent again without
            // retyping it.
            this.text.Text = "";
        }

        /// <summary>
        /// Previews the whole script. Every line is synthesized again under a fresh task id, in
        /// list order, and the merged result is then played.
        /// </summary>
        private async void PrePlay(object sender, RoutedEventArgs e)
        {
            if (this.dialogueAnchors.Count == 0)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }

            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            if (!this.CheckAudioDevice())
            {
                return;
            }

            ChangePlayStatus("0");

            // A new task id on every preview means frames from an earlier run are never mixed into
            // this one.
            string taskId = await this.GetTaskId();
            if ("" == taskId)
            {
                ChangePlayStatus("-1");
                return;
            }
            for (int i = 0; i < this.dialogueAnchors.Count; i++)
            {
                // Each line is sent with its index and the total as strings. Two lines go as
                // frames "0" of "2" and "1" of "2".
                bool synthesized = await this.SynthLine(
                    i.ToString(),
                    this.dialogueAnchors.Count.ToString(),
                    taskId,
                    this.dialogueAnchors[i]
                );
                // The first failed line stops the loop, and the buttons go back to idle.
                if (!synthesized)
                {
                    ChangePlayStatus("-1");
                    break;
                }

                // The merged audio is requested only after the last frame has been sent
                // successfully.
                if (i == this.dialogueAnchors.Count - 1)
                {
                    string intactOssUrl = await getIntactUrl(this.dialogueAnchors.Count, taskId);

                    if ("" == intactOssUrl)
                    {
                        ChangePlayStatus("-1");
                        break;
                    }


                    // Dialogue and background music play on separate player instances at the same
                    // time.
                    NAudioDialoguePlayerUtil.Instance.Play(intactOssUrl);
                    if (this.backgroundMusicModel != null && "" != this.backgroundMusicModel.url)
                    {
                        NAudioBgmPlayerUtil.Instance.Play(this.backgroundMusicModel.url);
                    }
                    ChangePlayStatus("1");
                }
            }
        }

        /// <summary>
        /// Stop handler. It is also called from the stop delegate and from ShowSynth to silence all
        /// three players and reset the buttons.
        /// </summary>
        private void Playing(object sender, RoutedEventArgs e)
        {
            NAudioPlayerUtil.Instance.DisPose();
            NAudioBgmPlayerUtil.Instance.DisPose();
            NAudioDialoguePlayerUtil.Instance.DisPose();

            ChangePlayStatus("-1");
        }

        private async void PlayStopped()
        {
        }

        /// <summary>
        /// Requests the merged audio for the whole task. currentFrame is the last index: three
        /// lines send currentFrame 2 and totalFrame 3. It returns "" when there is no response or
        /// it has no intactOssUrl, and both callers treat "" as failure.
        /// </summary>
        private async Task<string> getIntactUrl(int totalFrames,string taskId)
        {
            // The same fixed advance settings that both synthesis requests build. Values keep
            // their mix of JSON strings and numbers exactly as written.
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");


            JObject intactObject = await RequestApi.ConnectAudio(new JObject()
            {
                {"advance",advance},
                {"currentFrame",totalFrames-1},
                {"totalFrame",totalFrames},
                {"taskId",taskId},
            });

            // An error reply carries no intactOssUrl and fails the same way.
            if (null == intactObject || null == intactObject["intactOssUrl"])
            {
                MessageBox.Show("获取完整音频失败，请重试！");
                return "";
            }

            return intactObject["intactOssUrl"].ToString();
        }
        /// <summary>
        /// 配音 - 台词添加
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Synth()
        {
            // Synthesizes the line that was just appended, using the current slider value and the
            // current anchorModel, which match the values stored on the line at that moment.
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");

            // Each add is its own one-frame task: frame 0 of 1, with a task id made from
            // fractional seconds since the Unix epoch. An isEmotion of "0" sends 0 with blank
            // degree and style, and any other value sends 1 with the model's degree and style.
            JObject synth = await RequestApi.Synth(new JObject()
            {
                { "advance",advance },
                {"anchor",this.anchorModel.id},
                {"anchorVolume",100},
                {"speed",Convert.ToInt32(this.speechSpeed.Value)},
                {"bgMusic",""},
                {"gender",""},
                {"isEmotion",this.anchorModel.isEmotion == "0" ? 0 : 1},
                {"degree",this.anchorModel.isEmotion == "0" ? "" : this.anchorModel.degree},
                {"style",this.anchorModel.isEmotion == "0" ? "" : this.anchorModel.style},
                {"currentFrame",0},
                {"totalFrame",1},
                {"text",this.dialogueAnchors.Last().text},
                {"taskId", (DateTimeOffset.Now - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalSeconds.ToString()}
            });

            // A null reply fails without a message of its own here.
            if (null == synth)
            {
                return false;
            }

            // Only a code other than "200" counts as an error. A reply with no code key is treated
            // as success.
            if (synth.ContainsKey("code") && "200" != synth["code"].ToString())
            {
                MessageBox.Show(synth["message"].ToString());
                return false;
            }

            string url = synth["ossMp3Url"].ToString();
            // Stores the clip url on the new line, where DialogueAudition plays it.
            dialogueAnchors.Last().url = url;

            return true;
        }
        /// <summary>
        /// 合成单条台词
        /// </summary>
        /// <param name="currentFrame"></param>
        /// <param name="totalFrame"></param>
        /// <param name="taskId"></param>
        /// <param name="dialogueAnchor"></param>
        /// <returns></returns>
        private async Task<bool> SynthLine(string currentFrame,string totalFrame,string taskId,DialogueAnchor dialogueAnchor)
        {
            // Synthesizes one stored line as frame currentFrame of totalFrame under a shared task.
            // It uses the voice and speed saved on the line rather than the current controls, so
            // each line keeps its own speaker. Speed is sent as the stored string here, while
            // Synth sends an integer.
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");

            JObject synth = await RequestApi.Synth(new JObject()
            {
                {"advance",advance },
                {"anchor",dialogueAnchor.anchorModel.id},
                {"anchorVolume",100},
                {"speed",dialogueAnchor.speed},
                {"bgMusic",""},
                {"gender",""},
                {"isEmotion",dialogueAnchor.anchorModel.isEmotion == "0" ? 0 : 1},
                {"degree",dialogueAnchor.anchorModel.isEmotion == "0" ? "" : dialogueAnchor.anchorModel.degree},
                {"style",dialogueAnchor.anchorModel.isEmotion == "0" ? "" : dialogueAnchor.anchorModel.style},
                {"currentFrame",currentFrame},
                {"totalFrame",totalFrame},
                {"text",dialogueAnchor.text},
                {"taskId",taskId}
            });

            // The same failure rules as Synth: a null reply fails silently, and a code other than
            // "200" shows the server message and fails.
            if (null == synth)
            {
                return false;
            }

            if (synth.ContainsKey("code") && "200" != synth["code"].ToString())
            {
                MessageBox.Show(synth["message"].ToString());
                return false;
            }

            string url = synth["ossMp3Url"].ToString();

            return true;
        }

        /// <summary>
        /// 检查是否有可用音频设备
        /// </summary>
        /// <returns></returns>
        public bool CheckAudioDevice()
        {
            using MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            // Counts only active playback endpoints. If there are none, a message is shown and
            // false is returned, so playback never starts. The using declaration disposes the
            // enumerator when the method returns.
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
            if (devices.Count <= 0)
            {
                MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 更改播放状态
        /// </summary>
        /// <param name="status"></param>
        private void ChangePlayStatus(string status)
        {
            // "-1" is idle, "0" is loading and "1" is playing, each showing exactly one of the
            // three buttons. Any other value leaves the visibility unchanged. Hidden keeps each
            // button's layout space, so the buttons do not shift.
            if (status == "-1")
            {
                prePlay.Visibility = Visibility.Visible;
                playLoading.Visibility = Visibility.Hidden;
                playing.Visibility = Visibility.Hidden;
            }

            if (status == "0")
            {
                prePlay.Visibility = Visibility.Hidden;
                playLoading.Visibility = Visibility.Visible;
                playing.Visibility = Visibility.Hidden;
            }

            if (status == "1")
            {
                prePlay.Visibility = Visibility.Hidden;
                playLoading.Visibility = Visibility.Hidden;
                playing.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 验证登录
        /// </summary>
        /// <returns></returns>
        private bool CheckLoginAndVip()
        {
            // Passes when the user is logged in and has either vipStatus "1" or isinsvip "1".
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }

            if ("1" != UserInfo.GetSettingString("vipStatus") && "1" != UserInfo.GetSettingString("isinsvip"))
            {
                _mainWindow.ShowVipPopup(null, null);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 验证SVip
        /// </summary>
        /// <returns></returns>
        private bool CheckLoginAndSVip()
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }

            // Blocks only when the voice's isEmotion is "0" and the user does not have isinsvip
            // "1". Any other isEmotion value passes.
            if (this.anchorModel.isEmotion == "0" && ("1" != UserInfo.GetSettingString("isinsvip")))
            {
                _mainWindow.ShowVipPopup_Svip();
                return false;
            }

            return true;
        }
        /// <summary>
        /// 开通超级会员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowSvipPopup(object sender, RoutedEventArgs e)
        {
            // Closes the inline popup before opening the main window's SVIP popup, so the two
            // never show together.
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowVipPopup_Svip();
        }

        /// <summary>
        /// Exports the script. All playback stops, every line is synthesized again under one new
        /// task id, and the merged url plus a summary are handed to the synthesis view.
        /// </summary>
        private async void ShowSynth(object sender, RoutedEventArgs e)
        {
            if (this.dialogueAnchors.Count == 0)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }

            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            //先停止所有播放
            Playing(null, null);

            _mainWindow.ShowLoadingSynth();

            string taskId = await this.GetTaskId();
            if ("" == taskId)
            {
                _mainWindow.CloseLoadingSynth();
                return;
            }

            string totalText = "";
            for (int i = 0; i < this.dialogueAnchors.Count; i++)
            {
                // Every line is followed by a comma, so "Hi" and "Bye" give "Hi,Bye,".
                totalText = totalText + this.dialogueAnchors[i].text + ",";

                bool synthesized = await this.SynthLine(
                    i.ToString(),
                    this.dialogueAnchors.Count.ToString(),
                    taskId,
                    this.dialogueAnchors[i]
                );

                // On any failure the overlay closes and the loop stops, and no data is handed on.
                if (!synthesized)
                {
                    _mainWindow.CloseLoadingSynth();
                    break;
                }

                if (i == this.dialogueAnchors.Count - 1)
                {
                    // 获取完整音频地址
                    string intactOssUrl = await getIntactUrl(this.dialogueAnchors.Count, taskId);

                    if ("" == intactOssUrl)
                    {
                        _mainWindow.CloseLoadingSynth();
                        break;
                    }

                    _mainWindow.CloseLoadingSynth();

                    // The summary takes voice and speed from the first line only, even when later
                    // lines differ. Send is set before ShowSynth so that the next view can read
                    // it.
                    Delegate_TransferData.Send = new TransferData(
                        this.dialogueAnchors[0].anchorModel.id,
                        this.dialogueAnchors[0].anchorModel.name,
                        this.dialogueAnchors[0].speed,
                        totalText,
                        intactOssUrl);

                    _mainWindow.ShowSynth();
                }
            }
        }

        private async Task<string> GetTaskId()
        {
            // Sends an empty text to the split endpoint only to get a new taskId for the per-line
            // requests.
            JObject response = await RequestApi.SplitText(new JObject()
            {
                {"text",""}
            });

            // "" when the request failed; both callers treat "" as failure.
            return null == response ? "" : response["taskId"].ToString();
        }
    }
}
