/*
 * Data holder for what the synthesis result page receives. The constructor copies anchor id,
 * anchor name, speed, text and url unchanged.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 交给合成结果页的数据
    /// </summary>
    public class TransferData
    {
        public string anchorId { get; set; }
        public string anchorName { get; set; }
        /// <summary>
        /// Speed is a string, kept in whatever form the sender supplies.
        /// </summary>
        public string speed { get; set; }
        public string text { get; set; }
        public string url { get; set; }

        public TransferData(string anchorId, string anchorName, string speed, string text, string url)
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
            this.speed = speed;
            this.text = text;
            this.url = url;
        }
    }
}
