using Newtonsoft.Json.Linq;
using ralrinia.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The tests share the settings file that UserInfo keeps on disk: run them one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ralrinia.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void AesRoundTripsWithTheSynthKeyLength()
        {
            // requestSynth's key: "winp" + c + every 4th char of a 32-char machine id
            string key = "winp" + "1014" + "048c048c";
            string encrypted = AesUtil.Encrypt("{\"cmd\":\"synthV2\",\"text\":\"你好\"}", key, "");
            Assert.NotEqual("{\"cmd\":\"synthV2\",\"text\":\"你好\"}", encrypted);
            Assert.Equal("{\"cmd\":\"synthV2\",\"text\":\"你好\"}", AesUtil.Decrypt(encrypted, key, ""));
        }

        [Fact]
        public void FilterKeepsMarkupAndDropsControlsAndEmoji()
        {
            Assert.Equal("好[0.5s]花[儿][行=hang2]", FilterTextUtil.filterText("好\r\n[0.5s]\t花[儿]😀[行=hang2]"));
        }

        [Fact]
        public void PolyphonicReadings()
        {
            Assert.True(PinyinHelper.GetPinYinArray("行").Count >= 2);
            Assert.Single(PinyinHelper.GetPinYinArray("我"));
            Assert.Null(PinyinHelper.GetPinYinArray("𠀀"));
        }

        [Fact]
        public void SettingsAreKeptOnDiskForTheNextStart()
        {
            // Ctrl+S stores the workspace text under "text"; MainWindow_Loaded reads it back on the next start
            using (new KeptSettings("text"))
            {
                string text = "保存的文本 " + Guid.NewGuid();
                UserInfo.UpdateSettingString("text", text);
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ralrinia", "settings.json");
                Assert.Equal(text, (string)JObject.Parse(File.ReadAllText(path))["text"]);
                Assert.Equal("", UserInfo.GetSettingString("never set " + Guid.NewGuid()));
            }
        }
    }

    /// <summary>
    /// The user's own settings that a test changes, put back when it ends ("" reads as never set)
    /// </summary>
    internal sealed class KeptSettings : IDisposable
    {
        private readonly Dictionary<string, string> before = new Dictionary<string, string>();

        public KeptSettings(params string[] keys)
        {
            foreach (string key in keys)
            {
                before[key] = UserInfo.GetSettingString(key);
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> setting in before)
            {
                UserInfo.UpdateSettingString(setting.Key, setting.Value);
            }
        }
    }
}
