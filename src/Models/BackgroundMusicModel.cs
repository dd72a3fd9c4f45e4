/*
 * Data holder for one background music entry. The constructor stores id, name and url unchanged,
 * and all three stay settable afterwards.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 背景音乐
    /// </summary>
    public class BackgroundMusicModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }

        public BackgroundMusicModel(string id, string name, string url)
        {
            this.id = id;
            this.name = name;
            this.url = url;
        }
    }
}
