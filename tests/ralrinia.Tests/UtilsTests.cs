using ralrinia.Utils;
using Xunit;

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
            Assert.Equal(1, PinyinHelper.GetPinYinArray("我").Count);
            Assert.Null(PinyinHelper.GetPinYinArray("𠀀"));
        }
    }
}
