/*
 * Stores string settings in one JSON object, loaded lazily from a file under the user's
 * application-data folder. Every read and write takes the same lock. Each write updates the
 * in-memory object and then rewrites the whole file, so values survive a restart.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace ralrinia.Utils
{
    /// <summary>
    /// 用户设置：存于应用数据目录下 ralrinia/settings.json，下次启动时读回
    /// </summary>
    public class UserInfo
    {
        private static readonly object locker = new object();
        /// <summary>
        /// The folder name comes from APP.AppName and the path is computed once, when the class is
        /// first used.
        /// </summary>
        private static readonly string settingsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Common.APP.AppName, "settings.json");
        private static JObject settings;

        /// <summary>
        /// 读取设置，未设置时返回 ""
        /// </summary>
        public static string GetSettingString(string key)
        {
            lock (locker)
            {
                // A missing key yields a null token, which the cast turns into null and the ??
                // turns into "".
                return (string)Load()[key] ?? "";
            }
        }

        /// <summary>
        /// 写入设置并保存到文件
        /// </summary>
        public static void UpdateSettingString(string key, string value)
        {
            lock (locker)
            {
                Load()[key] = value;
                // Creating the folder first lets the first save succeed on a machine that has no
                // settings yet; CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
                File.WriteAllText(settingsPath, settings.ToString(Formatting.Indented));
            }
        }

        private static JObject Load()
        {
            if (settings == null)
            {
                // Callers invoke this only inside the lock; if the file is not valid JSON, Parse
                // throws and settings stays null, so the next call tries again.
                settings = File.Exists(settingsPath) ? JObject.Parse(File.ReadAllText(settingsPath)) : new JObject();
            }
            return settings;
        }
    }
}
