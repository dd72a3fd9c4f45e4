/*
 * Looks up the readings of one character in a text table embedded in the assembly. On first use
 * the table is parsed into a dictionary keyed by the first field of each line, and later calls
 * reuse it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ralrinia.Utils
{
    public class PinyinHelper
    {
        /// <summary>
        /// 读音表：每行一个字，后跟以空格分隔的带声调数字的读音（随程序嵌入的 pinyin.txt）
        /// </summary>
        private static Dictionary<string, string[]> table;

        /// <summary>
        /// 一个字的全部读音，表中没有时返回 null
        /// </summary>
        public static ArrayList GetPinYinArray(string oneChar)
        {
            if (table == null)
            {
                var readings = new Dictionary<string, string[]>();
                using (var reader = new StreamReader(typeof(PinyinHelper).Assembly.GetManifestResourceStream("ralrinia.Utils.pinyin.txt"), Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        // Blank lines and lines holding only the character are skipped; if a
                        // character appears twice, the readings from the later line win.
                        if (parts.Length > 1)
                        {
                            readings[parts[0]] = parts;
                        }
                    }
                }
                // The field is assigned only after the whole resource has been read, so an
                // exception during reading leaves table null and the next call tries again.
                table = readings;
            }

            if (!table.TryGetValue(oneChar, out string[] found))
            {
                return null;
            }
            ArrayList result = new ArrayList();
            // Starting at 1 skips the key: for a line "X a1 b2" the result is ["a1", "b2"].
            for (int i = 1; i < found.Length; i++)
            {
                result.Add(found[i]);
            }
            return result;
        }
    }
}
