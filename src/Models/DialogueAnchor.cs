/*
 * Data holder for one dialogue line. It has no constructor, so properties are set through an
 * initializer and stay null until assigned.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 一条台词
    /// </summary>
    public class DialogueAnchor
    {
        /// <summary>
        /// "0" 左侧，"1" 右侧
        /// </summary>
        public string way { get; set; }
        public string text { get; set; }
        public string speed { get; set; }
        public AnchorModel anchorModel { get; set; }
        public string url { get; set; }
    }
}
