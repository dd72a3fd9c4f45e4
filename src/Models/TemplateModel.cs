/*
 * Data holder for a home-page tool item: an image string and a content string, stored unchanged by
 * the constructor.
 */
namespace ralrinia.Models
{
    /// <summary>
    /// 首页工具项
    /// </summary>
    public class TemplateModel
    {
        public string image { get; set; }
        public string content { get; set; }

        public TemplateModel(string image, string content)
        {
            this.image = image;
            this.content = content;
        }
    }
}
