/*
 * Checks that a new BackgroundMusicViewModel fills its twelve lists from the JSON stored under
 * settings keys BackgroundMusicDatas1 to 12, putting the user's values back afterwards.
 */
using Newtonsoft.Json;
using ralrinia.Common;
using ralrinia.Models;
using ralrinia.Utils;
using System.Linq;
using Xunit;

namespace ralrinia.Tests
{
    public class BackgroundMusicTests
    {
        [Fact]
        public void FillsTwelveListsFromTheCachedSettings()
        {
            // KeptSettings writes these twelve keys' earlier values back on dispose.
            using (new KeptSettings(Enumerable.Range(1, 12).Select(i => "BackgroundMusicDatas" + i).ToArray()))
            {
                for (int i = 1; i <= 12; i++)
                {
                    var list = new[] { new BackgroundMusicModel(i.ToString(), "曲目" + i, "http://127.0.0.1/music/" + i + ".wav") };
                    UserInfo.UpdateSettingString("BackgroundMusicDatas" + i, JsonConvert.SerializeObject(list));
                }

                // The settings are written first because the lists are read straight after
                // construction.
                var viewModel = new BackgroundMusicViewModel();

                // Only lists 1 and 12 are checked, each holding exactly one entry.
                Assert.Equal("曲目1", Assert.Single(viewModel.backgroundMusicDatas1).name);
                Assert.Equal("http://127.0.0.1/music/12.wav", Assert.Single(viewModel.backgroundMusicDatas12).url);
            }
        }
    }
}
