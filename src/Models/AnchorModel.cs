/*
 * Plain data holder for a dialogue-dubbing anchor. The constructor copies its eight string
 * arguments into the properties of the same names.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 对话配音的主播
    /// </summary>
    public class AnchorModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string issvip { get; set; }
        public string isEmotion { get; set; }
        public string emotionName { get; set; }
        public string degree { get; set; }
        public string style { get; set; }

        /// <summary>
        /// Flags such as issvip and isEmotion are kept as strings exactly as given. Nothing is
        /// parsed or checked here, and every property stays settable afterwards.
        /// </summary>
        public AnchorModel(string id, string name, string icon, string issvip, string isEmotion, string emotionName, string degree, string style)
        {
            this.id = id;
            this.name = name;
            this.icon = icon;
            this.issvip = issvip;
            this.isEmotion = isEmotion;
            this.emotionName = emotionName;
            this.degree = degree;
            this.style = style;
        }
    }
}
