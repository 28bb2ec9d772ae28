/*
 * Looks up display text by key from a key=value resource embedded in the assembly. The resource is
 * loaded on first use and cached in a static field. A missing key falls back to the key itself,
 * and arguments are applied with string.Format.
 */
using System.Collections.Generic;
using System.IO;

namespace MovieMaker.Translation
{
    /// <summary>
    /// 多语言文本, 读取随库发布的英文语言文件 Language.txt (key=value)
    /// </summary>
    public static class LanguageExtend
    {
        private static Dictionary<string, string> _Texts;

        /// <summary>
        /// 获取 key 对应的文本, 有参数时格式化
        /// </summary>
        /// <param name="key"></param>
        /// <param name="args"></param>
        /// <returns>没有该 key 时返回 key</returns>
        public static string _T(string key, params object[] args)
        {
            string text;
            if (!LanguageExtend.Texts.TryGetValue(key, out text))
            {
                text = key;
            }

            // Formatting happens only when arguments are given, so text with braces and no
            // arguments comes back unchanged; "Error {0}" with 5 gives "Error 5".
            return (args != null && args.Length > 0) ? string.Format(text, args) : text;
        }

        private static Dictionary<string, string> Texts
        {
            get
            {
                if (LanguageExtend._Texts == null)
                {
                    // The dictionary is filled in a local and stored only when complete, so the
                    // field is never seen half-filled; a missing resource gives a null stream,
                    // which the StreamReader constructor rejects.
                    var texts = new Dictionary<string, string>();
                    using (Stream stream = typeof(LanguageExtend).Assembly.GetManifestResourceStream("MovieMaker.Translation.Language.txt"))
                    using (var reader = new StreamReader(stream))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Only the first '=' splits, so values may contain '='. Keys and
                            // values are not trimmed, lines without a key are skipped, and a later
                            // duplicate key replaces the earlier one.
                            int equalIndex = line.IndexOf('=');
                            if (equalIndex > 0)
                            {
                                texts[line.Substring(0, equalIndex)] = line.Substring(equalIndex + 1);
                            }
                        }
                    }
                    LanguageExtend._Texts = texts;
                }

                return LanguageExtend._Texts;
            }
        }
    }
}
