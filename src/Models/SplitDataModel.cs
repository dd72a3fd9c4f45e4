/*
 * Data holder for a text split into frames for synthesis. The constructor copies all eight
 * arguments unchanged.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 分段合成任务
    /// </summary>
    public class SplitDataModel
    {
        public int currentPlayFrame { get; set; }
        public int currentSynthFrame { get; set; }
        public int totalFrames { get; set; }
        public string[] textArray { get; set; }
        public string[] urlArray { get; set; }
        public string taskId { get; set; }
        public string bgmUrl { get; set; }
        public string intactUrl { get; set; }

        /// <summary>
        /// No relation between the two frame counters, totalFrames and the lengths of textArray and
        /// urlArray is checked here. Callers must keep them consistent.
        /// </summary>
        public SplitDataModel(int currentPlayFrame, int currentSynthFrame, int totalFrames, string[] textArray, string[] urlArray, string taskId, string bgmUrl, string intactUrl)
        {
            this.currentPlayFrame = currentPlayFrame;
            this.currentSynthFrame = currentSynthFrame;
            this.totalFrames = totalFrames;
            this.textArray = textArray;
            this.urlArray = urlArray;
            this.taskId = taskId;
            this.bgmUrl = bgmUrl;
            this.intactUrl = intactUrl;
        }
    }
}
