/*
 * Lets the user pick a save path in a dialog, then hands that path to a writer delegate and
 * reports the outcome in a message box. SaveUrl supplies a writer that downloads a URL and writes
 * its bytes to the file. Save owns the dialog, the try/catch and the messages, so any exception
 * from a writer becomes a false result instead of propagating to the caller.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace ralrinia.Utils
{
    public class FileSaveUtil
    {
        /// <summary>
        /// 让用户选择保存位置，下载地址的内容保存到该文件；取消或失败返回 false
        /// </summary>
        public static Task<bool> SaveUrl(string url, string fileName)
        {
            // The failure prefix passed here replaces the default one, so download errors get
            // their own wording.
            return Save(fileName, async path =>
            {
                using (var httpClient = new HttpClient())
                {
                    // The write runs only after the await completes, so a failed request writes
                    // nothing to the chosen path.
                    File.WriteAllBytes(path, await httpClient.GetByteArrayAsync(url));
                }
            }, "下载失败");
        }

        /// <summary>
        /// 让用户选择保存位置，由 write 写入该路径，提示保存结果（失败时以 failure 开头）；取消或失败返回 false
        /// </summary>
        public static async Task<bool> Save(string fileName, Func<string, Task> write, string failure = "保存失败")
        {
            string path = PickSavePath(fileName);
            // A null path means the dialog was cancelled, so nothing is written and no message is
            // shown.
            if (path == null)
            {
                return false;
            }
            try
            {
                await write(path);
                MessageBox.Show("已保存到 " + path);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(failure + "：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 保存文件对话框，取消返回 null
        /// </summary>
        private static string PickSavePath(string fileName)
        {
            // For "配音.wav" the extension is ".wav", so the first filter entry is labelled "WAV文件"
            // with pattern "*.wav", followed by an all-files entry; a name with no extension
            // yields an empty label and the pattern "*".
            string extension = Path.GetExtension(fileName);
            var dialog = new SaveFileDialog
            {
                FileName = fileName,
                Filter = extension.TrimStart('.').ToUpper() + "文件|*" + extension + "|所有文件|*.*"
            };
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
