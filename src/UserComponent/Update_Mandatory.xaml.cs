/*
 * Mandatory update overlay. It reads the newversioncode setting as a '|'-separated pair, version
 * first and download path second, and shows the new version next to the current one. Update starts
 * the path with Process.Start and then closes the main window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ralrinia.Common;
using ralrinia.Utils;

namespace ralrinia.UserComponent
{
    /// <summary>
    /// 强制更新：打开新版本的下载地址并退出程序
    /// </summary>
    public partial class Update_Mandatory : UserControl
    {
        public Update_Mandatory()
        {
            InitializeComponent();
        }

        /// <summary>
        /// GetControl 先显示浮层后写入 newversioncode，所以在 Loaded 时读取
        /// </summary>
        private void Update_Mandatory_Loaded(object sender, RoutedEventArgs e)
        {
            versionText.Text = "新版本：" + UserInfo.GetSettingString("newversioncode").Split('|')[0] + "\n当前版本：" + APP.CurrentVersion + "\n请更新后继续使用";
        }

        private void Update(object sender, RoutedEventArgs e)
        {
            string[] code = UserInfo.GetSettingString("newversioncode").Split('|');
            // Example: "2.1.0|path" gives the version "2.1.0" and the path "path". Without a '|'
            // the path is empty, so Process.Start throws and the message shows an empty address.
            // The window closes either way.
            string path = code.Length > 1 ? code[1] : "";
            try
            {
                Process.Start(path);
            }
            catch (Exception)
            {
                MessageBox.Show("无法打开更新地址，请手动下载：" + path);
            }
            MainWindow.Instance.CloseWindow();
        }
    }
}
