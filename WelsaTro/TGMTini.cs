/*
 * Reads one section of an INI file into memory. LoadConfig replaces whatever was loaded before
 * with the key=value pairs of the named section; section and key names are compared without case,
 * lines starting with ';' or '#' are comments, and keys and values are trimmed. The typed reads
 * parse with the invariant culture and give the caller's default for a missing key or a value
 * that does not parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace WelsaTro
{
    public class TGMTini
    {
        private static TGMTini m_instance;
        private Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private TGMTini()
        {
        }

        public static TGMTini GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new TGMTini();
            }
            return m_instance;
        }

        /// <summary>
        /// Đọc file INI (UTF-8) và giữ các cặp key=value của section
        /// </summary>
        /// <exception cref="FileNotFoundException">Không có file</exception>
        public void LoadConfig(string path, string section)
        {
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);

            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool inSection = false;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }

                if (line[0] == '[')
                {
                    int end = line.IndexOf(']');
                    if (end > 0)
                    {
                        string name = line.Substring(1, end - 1).Trim();
                        inSection = string.Equals(name, section, StringComparison.OrdinalIgnoreCase);
                        continue;
                    }
                }

                if (!inSection)
                {
                    continue;
                }

                // Only the first '=' splits, so a value may itself hold '='.
                int equal = line.IndexOf('=');
                if (equal < 0)
                {
                    continue;
                }

                string key = line.Substring(0, equal).Trim();
                string value = line.Substring(equal + 1).Trim();
                values[key] = value;
            }

            // Swapped in whole, so a reader on another thread never sees a half-filled table.
            m_values = values;
        }

        public string ReadString(string key, string defaultValue)
        {
            string value;
            if (m_values.TryGetValue(key, out value))
            {
                return value;
            }

            return defaultValue;
        }

        public int ReadInt(string key, int defaultValue)
        {
            string value;
            int result;
            if (m_values.TryGetValue(key, out value)
                && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// Dấu thập phân luôn là '.', "0.5" là 0.5 trên mọi máy
        /// </summary>
        public float ReadFloat(string key, float defaultValue)
        {
            string value;
            float result;
            if (m_values.TryGetValue(key, out value)
                && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// "1"/"true" là true, "0"/"false" là false, không phân biệt hoa thường
        /// </summary>
        public bool ReadBool(string key, bool defaultValue)
        {
            string value;
            if (!m_values.TryGetValue(key, out value))
            {
                return defaultValue;
            }

            if (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return defaultValue;
        }
    }
}
