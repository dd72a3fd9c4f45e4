/*
 * Drops every control character and every UTF-16 surrogate from the text and keeps all other
 * characters in their original order.
 */
using System.Text;

namespace ralrinia.Utils
{
    public class FilterTextUtil
    {
        /// <summary>
        /// 去掉合成无法朗读的字符：换行等控制字符、基本多文种平面以外的字符（如表情），[..] 标记原样保留
        /// </summary>
        public static string filterText(string text)
        {
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // Both halves of a surrogate pair are surrogates, so a character outside the BMP
                // is removed whole rather than left half-encoded.
                if (!char.IsControl(c) && !char.IsSurrogate(c))
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}
