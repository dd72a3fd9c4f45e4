/*
 * Data holder for one dubbing anchor. Its constructor copies twenty-two arguments into the
 * properties of the same names. Apart from isPlaying, which is a bool, and emotions, which is a
 * list, every field is a string kept as given, so flags, prices and sort order are not parsed
 * here. The emotions list is stored by reference, so later changes to it are seen through every
 * holder of that list.
 */
using System.Collections.Generic;

namespace ralrinia.Models
{
    /// <summary>
    /// 主播（GetAnchorDetailV2 的一项，也存于 "AnchorDatas" 设置）
    /// </summary>
    public class DubbingAnchorModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string sex { get; set; }
        /// <summary>
        /// 试听 mp3 地址
        /// </summary>
        public string audition { get; set; }
        public string auditionText { get; set; }
        /// <summary>
        /// Prices are kept as strings, so any arithmetic or ordering on them needs parsing first.
        /// </summary>
        public string price { get; set; }
        public string originalPrice { get; set; }
        public string status { get; set; }
        /// <summary>
        /// 所属分类 id，逗号分隔，如 "1,10,12"
        /// </summary>
        public string type { get; set; }
        public string language { get; set; }
        public string feature { get; set; }
        public string icon { get; set; }
        public string label { get; set; }
        public string issvip { get; set; }
        /// <summary>
        /// Because sort is a string, sorting on it directly compares text: "10" comes before "9".
        /// </summary>
        public string sort { get; set; }
        /// <summary>
        /// 情感风格，没有时为 null
        /// </summary>
        public List<DubbingAnchorSampleModel> emotions { get; set; }
        /// <summary>
        /// Unlike the string flags, this is a real bool. It is set through the constructor like the
        /// other fields and can be changed afterwards.
        /// </summary>
        public bool isPlaying { get; set; }
        public string isnew { get; set; }
        public string ishot { get; set; }
        public string isEmotion { get; set; }
        public string degree { get; set; }
        public string style { get; set; }

        public DubbingAnchorModel(string id, string name, string sex, string audition, string auditionText, string price, string originalPrice,
            string status, string type, string language, string feature, string icon, string label, string issvip, string sort,
            List<DubbingAnchorSampleModel> emotions, bool isPlaying, string isnew, string ishot, string isEmotion, string degree, string style)
        {
            this.id = id;
            this.name = name;
            this.sex = sex;
            this.audition = audition;
            this.auditionText = auditionText;
            this.price = price;
            this.originalPrice = originalPrice;
            this.status = status;
            this.type = type;
            this.language = language;
            this.feature = feature;
            this.icon = icon;
            this.label = label;
            this.issvip = issvip;
            this.sort = sort;
            this.emotions = emotions;
            this.isPlaying = isPlaying;
            this.isnew = isnew;
            this.ishot = ishot;
            this.isEmotion = isEmotion;
            this.degree = degree;
            this.style = style;
        }
    }
}
