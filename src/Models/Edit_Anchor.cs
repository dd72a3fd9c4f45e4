/*
 * Data holder that pairs an anchor id with its name. The constructor stores both unchanged, and
 * both remain settable.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 按 id 与名称切换主播
    /// </summary>
    public class Edit_Anchor
    {
        public string anchorId { get; set; }
        public string anchorName { get; set; }

        public Edit_Anchor(string anchorId, string anchorName)
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
        }
    }
}
