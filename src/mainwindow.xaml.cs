/*
 * Runs the main window: a first page of tool tiles, and a second page whose frame navigates among
 * work pages picked from a side menu. Modal overlays are shown by adding OverlayAdorner objects to
 * the adorner layer of root and hidden by removing them. Overlays are built once, four in the
 * constructor and the rest on load, and several pages are built on load and reused. Other views
 * reach the window through the static Instance. On load it restores saved text, applies the login
 * state from UserInfo settings, then asks the server for version data and may show an update
 * overlay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Views;
using ralrinia.UserComponent;
using ralrinia.Utils;
using ralrinia.Api;
using Newtonsoft.Json.Linq;
using Path = System.IO.Path;
using MessageBox = HandyControl.Controls.MessageBox;

namespace ralrinia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by the constructor to the window being built, so other views can call the public
        /// Show/Close methods without holding a reference.
        /// </summary>
        public static MainWindow Instance { get; private set;}
        
        /// <summary>
        /// The page instances here are built once in MainWindow_Loaded and reused on every
        /// navigation, so their state survives menu switches.
        /// </summary>
        private WorkSpace workSpace;
        private DialogueDubbing dialogueDubbing;
        private DubbingAnchor dubbingAnchor;
        private SampleTemplate sampleTemplate;
        private Works works;
        private UserInfoView userInfoView;
        private CutAudio cutAudio;
        private VipView vipView;
        private LoginView loginView;
        private PayRQCodePopup payRQCodePopup;

        /// <summary>
        /// Null until MainWindow_Loaded runs; every Show and Close overlay method goes through it,
        /// so none of them may be called before the window has loaded.
        /// </summary>
        AdornerLayer adornerLayer;
        /// <summary>
        /// Each overlay wraps one view over root; showing it means adding it to adornerLayer, and
        /// closing it means removing it.
        /// </summary>
        OverlayAdorner adornerLogin;
        OverlayAdorner adornerVip;
        OverlayAdorner adornerLoadingLogin;
        OverlayAdorner adornerLoadingSynth;
        OverlayAdorner adornerLoadingMP4;
        OverlayAdorner adornerLoadingUpload;
        OverlayAdorner adornerLoadingSave;
        OverlayAdorner adornerSynth;
        OverlayAdorner adornerUserInfo;
        OverlayAdorner adornerUpdateMandatory;
        OverlayAdorner adornerLoading;
        OverlayAdorner adornerDubbingAnchor;
        OverlayAdorner adornerBackgroundMusic;
        OverlayAdorner adornerCopywriting;
        OverlayAdorner adornerSampleTemplate;
        OverlayAdorner adornerRights;
        OverlayAdorner adornerReport;
        OverlayAdorner adornerPayRQCode;

        public MainWindow()
        {
            // InitializeComponent must come first so that root, frame and firstPageTools exist for
            // the lines below.
            InitializeComponent();
            Instance = this;
            DataContext = new CommonViewModel();
            // The tool tiles are filled before the window loads, so the first page has its items
            // from the start.
            initFirstPageTools();
            Loaded += MainWindow_Loaded;
        
        
            // These four overlays get fresh view instances here; the SampleTemplate one wraps its
            // own object, separate from the sampleTemplate field created in MainWindow_Loaded.
            adornerDubbingAnchor = new OverlayAdorner(root, new DubbingAnchor());
            adornerBackgroundMusic = new OverlayAdorner(root, new BackgroundMusic());
            adornerCopywriting = new OverlayAdorner(root, new UserComponent.Copywriting());
            adornerSampleTemplate = new OverlayAdorner(root, new SampleTemplate());
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            workSpace = new WorkSpace();
            dialogueDubbing = new DialogueDubbing();
            // Restores the text last saved with Ctrl+S in Window_KeyDown into the workspace
            // editor.
            workSpace.text.Text = UserInfo.GetSettingString("text");
            sampleTemplate = new SampleTemplate();
            works = new Works();

            userInfoView = new UserInfoView();
            cutAudio = new CutAudio();
            vipView = new VipView();
            loginView = new LoginView();
            payRQCodePopup = new PayRQCodePopup();
            // Looked up here, once root is part of the loaded visual tree that supplies the layer.
            adornerLayer = AdornerLayer.GetAdornerLayer(root);
            adornerPayRQCode = new OverlayAdorner(root, payRQCodePopup);
            adornerLogin = new OverlayAdorner(root, loginView);
            adornerVip = new OverlayAdorner(root, vipView);
            adornerLoadingLogin = new OverlayAdorner(root, new LoadingLogin());
            adornerLoadingSynth = new OverlayAdorner(root, new LoadingSynth());
            adornerLoadingMP4 = new OverlayAdorner(root, new LoadingMP4());
            adornerLoadingUpload = new OverlayAdorner(root, new LoadingUpload());
            adornerLoadingSave = new OverlayAdorner(root, new LoadingSave());
            adornerSynth = new OverlayAdorner(root, new Synth());
            adornerUserInfo = new OverlayAdorner(root, userInfoView);
            adornerUpdateMandatory = new OverlayAdorner(root, new Update_Mandatory());
            adornerLoading = new OverlayAdorner(root, new UserComponent.ToolsComponent.Loading());
            adornerRights = new OverlayAdorner(root, new RightsPopup());
            adornerReport = new OverlayAdorner(root, new ReportPopup());
            // The window starts on the workspace page with Menu1 checked.
            checkedMenu_1();
            // Must follow the creation of workSpace, since ChangeLoginStatus calls
            // workSpace.ChangeTextMaxLength.
            ChangeLoginStatus();
            // The update check starts last, once adornerLayer and its overlays exist.
            GetControl();
        }

        /// <summary>
        /// Runs fire-and-forget from MainWindow_Loaded; the code after the await resumes on the UI
        /// thread, which the overlay call needs.
        /// </summary>
        private async void GetControl()
        {
            //获取控灰度开关，删除旧客户端应用
            var dir = Directory.GetCurrentDirectory();
            // A leftover "ralrinia.old" in the working directory is deleted on every start, before
            // the server request.
            string oldClient = Path.Combine(dir,"ralrinia.old");
            if (File.Exists(oldClient))
            {
                File.Delete(oldClient);
            }

            // This runs from the end of MainWindow_Loaded, so ShowUpdate_Mandatory after it finds
            // adornerLayer assigned.
            var control = await RequestApi.GrayControl(null);

            // Status "0" marks a usable reply; only then is the anchor detail version copied into
            // the settings under LineAnchorDetailVersion.
            if (control["status"].ToString().Equals("0"))
            {
                string LineAnchorDetailVersion = control["AnchorDetailVersion"].ToString();
                UserInfo.UpdateSettingString("LineAnchorDetailVersion", LineAnchorDetailVersion);
            }

            if (control["status"].ToString().Equals("0"))
            {
                // newversioncode has the form version|path: the first segment becomes version, the
                // second becomes path. A value without a bar throws on index 1, and a first
                // segment that is not a dotted number makes the Version constructor throw.
                string newversioncode = control["newversioncode"].ToString();
                string version = newversioncode.Split('|')[0];
                string path = newversioncode.Split('|')[1];

                // Versions are compared part by part, so "2.0" and "1.2.0" both beat the built-in
                // 1.1.7 and force the update overlay.
                Version newVersion = new Version(version);
                Version currentVersion = new Version(APP.CurrentVersion);
                // An equal or older server version shows nothing; only a strictly newer one adds
                // the mandatory update overlay.
                if (currentVersion < newVersion)
                {
                    ShowUpdate_Mandatory();
                }
                // The raw string is saved whether or not an update overlay was shown.
                UserInfo.UpdateSettingString("newversioncode", newversioncode);
            }
        }


        

        /// <summary>
        /// Side menu handler. It stops both audio players and resets works and cutAudio, then picks
        /// the page from the number at the end of the clicked item's image path.
        /// </summary>
        private void checkedMenu(object sender, RoutedEventArgs e)
        {
            NAudioPlayerUtil.Instance.DisPose();
            NAudioBgmPlayerUtil.Instance.DisPose();

            // These resets run on every menu click, even when the target is the page already
            // shown.
            works.GoBack(null, null);
            cutAudio.Playing(null, null);

            // Cuts the DataContext at ".png" and keeps the last two characters. For example
            // "a-4.png" gives "-4", which is trimmed below to "4", while "a-17.png" gives "17".
            string menu = ((sender as FrameworkElement).DataContext as string).Replace(".png", "|").Split('|')[0];
            string menuNumber = menu.Substring(menu.Length - 2, 2);

            if ("-" == menuNumber.Substring(0, 1))
            {
                menuNumber = menuNumber.Substring(1, 1);
            }

            // Numbers with no case here, such as 3, 8 and 16, leave the current page in place,
            // although the players have already been disposed.
            switch (menuNumber)
            {
                case "1":
                    // workSpace, dialogueDubbing, cutAudio and works are reused instances; the
                    // other cases build a new page object on each visit.
                    frame.NavigationService.Navigate(workSpace);
                    break;
                case "2":
                    frame.NavigationService.Navigate(dialogueDubbing);
                    break;
                case "4":
                    frame.NavigationService.Navigate(cutAudio);
                    break;
                case "5":
                    frame.NavigationService.Navigate(new Splicing());
                    break;
                case "6":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Extract());
                    break;
                case "7":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Volume());
                    break;
                case "9":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Format());
                    break;
                case "10":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.AddBgm());
                    break;
                case "11":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.ExtractAudio());
                    break;
                case "12":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Shorten());
                    break;
                case "13":
                    // This copy of the page has its top bar hidden, unlike the copy that
                    // ShowCopywriting shows as an overlay.
                    UserComponent.Copywriting copywriting = new UserComponent.Copywriting();
                    copywriting.copywritingTop.Visibility = Visibility.Hidden;
                    frame.NavigationService.Navigate(copywriting);
                    break;
                case "14":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Md5());
                    break;
                case "15":
                    frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Watermarkc());
                    break;
                case "17":
                    frame.NavigationService.Navigate(works);
                    // SelecteWorks runs after navigation, in the same order as in checkedMenu_17.
                    works.SelecteWorks();
                    break;
            }
        }

        /// <summary>
        /// Lets code select a menu item: it checks the radio item and navigates the frame directly
        /// to the matching reused page.
        /// </summary>
        public void checkedMenu_1()
        {
            Menu1.IsChecked = true;
            frame.NavigationService.Navigate(workSpace);
        }

        public void checkedMenu_2()
        {
            Menu2.IsChecked = true;
            frame.NavigationService.Navigate(dialogueDubbing);
        }

        public void checkedMenu_17()
        {
            Menu17.IsChecked = true;
            frame.NavigationService.Navigate(works);
            works.SelecteWorks();
        }

        public void ShowLoginPopup(object sender, RoutedEventArgs e)
        {
            // Removing before adding means a repeated call leaves a single login overlay.
            if (adornerLogin != null)
                adornerLayer.Remove(adornerLogin);
            adornerLayer.Add(adornerLogin);
        }

        public void CloseLogin()
        {
            adornerLayer.Remove(adornerLogin);
            // Closing also stops loginView's timer.
            loginView.Timer_Stop();
        }

        public async void ShowVipPopup(object sender, MouseButtonEventArgs e)
        {
            // Any open login overlay is closed first, and the VIP overlay is removed and re-added
            // so repeated calls leave one copy.
            if (adornerLogin != null)
                adornerLayer.Remove(adornerLogin);
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);

            try
            {
                // Any exception from the ad call is discarded, so a failure there does not undo
                // the popup already shown.
                Advertisement.AdClickVip();
            }
            catch (Exception)
            {
            }
        }

        public async void ShowVipPopup_Svip()
        {
            if (adornerLogin != null)
                adornerLayer.Remove(adornerLogin);
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);
            // Shows the same VIP overlay as ShowVipPopup, then calls vipView.ShowSvip.
            vipView.ShowSvip(null, null);
        }

        public async void ShowVipPopup_CharacterPack()
        {
            if (adornerLogin != null)
                adornerLayer.Remove(adornerLogin);
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);
            // Same as above, but hands over to vipView.ShowCharacterPack.
            vipView.ShowCharacterPack(null, null);
        }

        public void CloseVip()
        {
            adornerLayer.Remove(adornerVip);
        }

        public void ChangeLoginStatus()
        {
            // The login state comes from the saved userid; a null or empty value counts as logged
            // out.
            String userid = UserInfo.GetSettingString("userid");
            if (userid != null && "" != userid)
            {
                // Content and Tag carry opposite visibility names, and the two states swap them:
                // logged in, Content is "Collapsed" and Tag "Visible".
                loginBtnShow.Content = "Collapsed";
                loginBtnShow.Tag = "Visible";
                userName.Content = UserInfo.GetSettingString("userid");
                String isinsvip = UserInfo.GetSettingString("isinsvip");
                // Only an isinsvip of "1" passes "1" to ChangeTextMaxLength; any other value,
                // including the empty one left by LoginOut, passes "0".
                if ("1" == isinsvip)
                {
                    workSpace.ChangeTextMaxLength("1");
                }
                else
                {
                    workSpace.ChangeTextMaxLength("0");
                }
            }
            else
            {
                loginBtnShow.Content = "Visible";
                loginBtnShow.Tag = "Collapsed";
                workSpace.ChangeTextMaxLength("0");
            }
        }

        //加载页
        public void ShowLoadingLogin()
        {
            // The loading overlays are added without a prior Remove; each one is taken down only
            // by its matching Close method.
            adornerLayer.Add(adornerLoadingLogin);
        }
        public void CloseLoadingLogin()
        {
            adornerLayer.Remove(adornerLoadingLogin);

        }
        //加载页
        public void ShowLoadingSynth()
        {
            adornerLayer.Add(adornerLoadingSynth);
        }
        public void CloseLoadingSynth()
        {
            adornerLayer.Remove(adornerLoadingSynth);

        }

        //加载页
        public void ShowLoadingMP4()
        {
            adornerLayer.Add(adornerLoadingMP4);
        }
        public void CloseLoadingMP4()
        {
            adornerLayer.Remove(adornerLoadingMP4);

        }

        //加载页
        public void ShowLoadingUpload()
        {
            adornerLayer.Add(adornerLoadingUpload);
        }
        public void CloseLoadingUpload()
        {
            adornerLayer.Remove(adornerLoadingUpload);

        }
        //加载页
        public void ShowLoadingSave()
        {
            adornerLayer.Add(adornerLoadingSave);
        }
        public void CloseLoadingSave()
        {
            adornerLayer.Remove(adornerLoadingSave);

        }
        public void ShowLoading()
        {
            adornerLayer.Add(adornerLoading);
        }
        public void CloseLoading()
        {
            adornerLayer.Remove(adornerLoading);
        }

        public void ShowSynth()
        {
            adornerLayer.Add(adornerSynth);
        }

        public void CloseSynth()
        {
            adornerLayer.Remove(adornerSynth);
        }

        public void ShowUserInfo(string menu = "")
        {
            // menu picks the tab after the overlay is added. "1" also refreshes the user info, "2"
            // and "4" only switch tabs, and the empty default or any other value just shows the
            // overlay as it was.
            adornerLayer.Add(adornerUserInfo);
            if ("1" == menu)
            {
                userInfoView.RadioButton1_Checked(null, null);
                userInfoView.FlushUserInfo();
            }
            if ("2" == menu)
            {
                userInfoView.RadioButton2_Checked(null, null);
            }
            if ("4" == menu)
            {
                userInfoView.RadioButton4_Checked(null, null);
            }
        }

        public void CloseUserInfo()
        {
            adornerLayer.Remove(adornerUserInfo);
        }

        public void ShowUpdate_Mandatory()
        {
            // Called from GetControl when the server reports a newer version.
            adornerLayer.Add(adornerUpdateMandatory);
        }

        public void CloseUpdate_Mandatory()
        {
            adornerLayer.Remove(adornerUpdateMandatory);
        }

        public void CloseWindow()
        {
            Close();
        }

        public void ShowWindow()
        {
            Show();
        }

        public void ShowDubbingAnchor()
        {
            // This overlay and the three below were created in the constructor, but showing them
            // still needs the adornerLayer set in MainWindow_Loaded.
            adornerLayer.Add(adornerDubbingAnchor);
        }
        public void CloseDubbingAnchor()
        {
            adornerLayer.Remove(adornerDubbingAnchor);
        }

        public void ShowBackgroundMusic()
        {
            adornerLayer.Add(adornerBackgroundMusic);
        }
        public void CloseBackgroundMusic()
        {
            adornerLayer.Remove(adornerBackgroundMusic);
        }

        public void ShowCopywriting()
        {
            adornerLayer.Add(adornerCopywriting);
        }
        public void CloseCopywriting()
        {
            adornerLayer.Remove(adornerCopywriting);
        }

        public void ShowSampleTemplate()
        {
            adornerLayer.Add(adornerSampleTemplate);
        }
        public void CloseSampleTemplate()
        {
            adornerLayer.Remove(adornerSampleTemplate);
        }

        public void ShowRightsPopup()
        {
            adornerLayer.Add(adornerRights);
        }

        public void CloseRightsPopup()
        {
            adornerLayer.Remove(adornerRights);
        }

        public void ShowReportPopup()
        {
            adornerLayer.Add(adornerReport);
        }

        public void CloseReportPopup()
        {
            adornerLayer.Remove(adornerReport);
        }

        /// <summary>
        /// First step of showing a payment code: adds the overlay with a spinner in place of the
        /// image. ShowPayRQCodePopup then supplies the image and does not add the overlay itself.
        /// </summary>
        public void ShowPayRQCodeLoadingPopup(string payWay,string status)
        {
            adornerLayer.Add(adornerPayRQCode);
            // A payWay of "0" shows the WeChat scan prompt; any other value shows the Alipay
            // prompt.
            if (payWay == "0")
            {
                payRQCodePopup.dscText.Text = "请使用微信扫一扫支付";
            }
            else
            {
                payRQCodePopup.dscText.Text = "请使用支付宝扫一扫支付";
            }

            payRQCodePopup.erImage.Visibility = Visibility.Collapsed;
            payRQCodePopup.qrLoading.Visibility = Visibility.Visible;
        }

        public void ShowPayRQCodePopup(ImageSource rqCode)
        {
            // Swaps the spinner for the code image inside the overlay that
            // ShowPayRQCodeLoadingPopup has already added.
            payRQCodePopup.erImage.Source = rqCode;
            payRQCodePopup.erImage.Visibility = Visibility.Visible;
            payRQCodePopup.qrLoading.Visibility = Visibility.Collapsed;
        }

        public void ClosePayRQCodePopup()
        {
            adornerLayer.Remove(adornerPayRQCode);
        }

        public void vip_OrderFinish()
        {
            vipView.OrderFinish();
        }

        private void ShowUserInfo1(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("1");
        }

        private void ShowUserInfo2(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("2");
        }

        private void ShowUserInfo3(object sender, RoutedEventArgs e)
        {
            // This handler opens the user info overlay on tab "4", not "3".
            ShowUserInfo("4");
        }

        public void LoginOut(object sender, RoutedEventArgs e)
        {
            // Every saved account field is set to an empty string, so ChangeLoginStatus below sees
            // the empty userid and switches to the logged-out layout with text length mode "0".
            UserInfo.UpdateSettingString("userid", "");
            UserInfo.UpdateSettingString("vipendtime", "");
            UserInfo.UpdateSettingString("vipStatus", "");
            UserInfo.UpdateSettingString("svipendtime", "");
            UserInfo.UpdateSettingString("isinsvip", "");
            UserInfo.UpdateSettingString("upsvipmonths", "");
            UserInfo.UpdateSettingString("viptextnum", "");
            UserInfo.UpdateSettingString("freetextnum", "");
            UserInfo.UpdateSettingString("viptextsize", "");
            UserInfo.UpdateSettingString("freetextsize", "");

            UserInfo.UpdateSettingString("userImage", "");
            UserInfo.UpdateSettingString("userName", "");
            UserInfo.UpdateSettingString("localUserImage", "");
            loginView.Clear_wxLoginQrcode();
            ChangeLoginStatus();
        }

        private void initFirstPageTools()
        {
            // Each tile's label is matched word for word in FirstPageTools, so renaming a label
            // here needs the same change there.
            List<TemplateModel> dataSource = new List<TemplateModel>();

            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_1.png", "音频剪辑"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_2.png", "音频拼接"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_3.png", "背景音乐"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_4.png", "音频变速"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_5.png", "音量调整"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_6.png", "音频修改"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_7.png", "格式转换"));
            dataSource.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_8.png", "音频提取"));

            firstPageTools.ItemsSource = dataSource;
        }

        //首页左侧菜单
        private void TTS(object sender, MouseButtonEventArgs e)
        {
            // Leaves the first page for the second page, whose frame holds the menu pages.
            firstPage.Visibility = Visibility.Hidden;
            SecondPage.Visibility = Visibility.Visible;
            checkedMenu_1();
        }

        private void LiveDubbing(object sender, MouseButtonEventArgs e)
        {
            firstPage.Visibility = Visibility.Hidden;
            SecondPage.Visibility = Visibility.Visible;
            checkedMenu_2();
        }

        private void FirstPageTools(object sender, MouseButtonEventArgs e)
        {
            // Each label opens the same page the side menu opens for that number and checks that
            // menu item. For example, the background music tile checks Menu10 and opens AddBgm, as
            // menu case "10" does. An unmatched label switches pages but navigates nowhere.
            var tool = (sender as FrameworkElement).DataContext as TemplateModel;
            firstPage.Visibility = Visibility.Hidden;
            SecondPage.Visibility = Visibility.Visible;

            if (tool.content == "音频剪辑")
            {
                Menu4.IsChecked = true;
                frame.NavigationService.Navigate(cutAudio);
            }
            else if (tool.content == "音频拼接")
            {
                Menu5.IsChecked = true;
                frame.NavigationService.Navigate(new Splicing());
            }
            else if (tool.content == "背景音乐")
            {
                Menu10.IsChecked = true;
                frame.NavigationService.Navigate(new UserComponent.ToolsComponent.AddBgm());
            }
            else if (tool.content == "音频变速")
            {
                Menu12.IsChecked = true;
                frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Shorten());
            }
            else if (tool.content == "音量调整")
            {
                Menu7.IsChecked = true;
                frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Volume());
            }
            else if (tool.content == "音频修改")
            {
                Menu6.IsChecked = true;
                frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Extract());
            }
            else if (tool.content == "格式转换")
            {
                Menu9.IsChecked = true;
                frame.NavigationService.Navigate(new UserComponent.ToolsComponent.Format());
            }
            else if (tool.content == "音频提取")
            {
                Menu11.IsChecked = true;
                frame.NavigationService.Navigate(new UserComponent.ToolsComponent.ExtractAudio());
            }
        }

        //快捷键
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // The modifier test is exact, so Ctrl with S saves but Ctrl+Shift+S does not. The text
            // goes to the "text" setting that MainWindow_Loaded reads back.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                UserInfo.UpdateSettingString("text", workSpace.text.Text);
            }
        }

        //最大化
        private void Window_Max(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void Window_Min(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Window_Revert(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void Window_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //窗口大小改变时触发
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Only one of windowMax and windowRevert shows at a time; the minimized state also
            // takes the else branch and shows the maximize button.
            if (WindowState == WindowState.Maximized)
            {
                windowMax.Visibility = Visibility.Hidden;
                windowRevert.Visibility = Visibility.Visible;
            }
            else
            {
                windowMax.Visibility = Visibility.Visible;
                windowRevert.Visibility = Visibility.Hidden;
            }

        }
    }
}
