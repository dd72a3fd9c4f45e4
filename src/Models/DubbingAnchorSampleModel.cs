/*
 * Data holder for one emotion style of an anchor. It has no constructor, so its six string
 * properties start as null until set.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 主播的一种情感风格
    /// </summary>
    public class DubbingAnchorSampleModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string anchorName { get; set; }
        public string icon { get; set; }
        public string degree { get; set; }
        public string style { get; set; }
    }
}
