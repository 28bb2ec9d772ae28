/*
 * Parses an INI file into one case-insensitive dictionary whose keys join the section and the key
 * with a newline, so lookups need no nesting. Load must run before Reader can return anything but
 * string.Empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MovieMaker.Common.Config
{
    /// <summary>
    /// INI 配置文件: [Section], key=value, ; 注释
    /// </summary>
    public class INIConfigSource
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 读取 INI 文件
        /// </summary>
        /// <param name="path"></param>
        public void Load(string path)
        {
            // Keys that come before any section header are stored under the empty section.
            string section = string.Empty;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                int equalIndex = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith(";") && equalIndex > 0)
                {
                    // Lines are trimmed first, so " key = value " parses. Only the first '='
                    // splits. Lines starting with '=' or lacking one are skipped, and a later
                    // duplicate key in the same section overwrites the earlier one.
                    this._Values[section + "\n" + line.Substring(0, equalIndex).Trim()] = line.Substring(equalIndex + 1).Trim();
                }
            }
        }

        /// <summary>
        /// 读取值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns>没有时返回 string.Empty</returns>
        public string Reader(string section, string key)
        {
            string value;
            // Both section and key ignore case, e.g. Reader("general", "LICENSECODE") finds
            // licenseCode under [General].
            return this._Values.TryGetValue(section + "\n" + key, out value) ? value : string.Empty;
        }
    }
}
