using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OtoNOAH
{
    /// <summary>
    /// A settings file of [section] lines, each followed by its key=value lines.
    /// </summary>
    public class INIFile
    {
        private readonly string path;

        /// <summary>
        /// The file need not exist yet.
        /// </summary>
        public INIFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Returns the key's value, or "" when the file, the section or the key is missing.
        /// </summary>
        public string Read(string Section, string Key)
        {
            List<string> lines = ReadLines();
            int index = Find(lines, Section, Key, out _);
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets the key's value in place, adding the file, section or key when missing.
        /// </summary>
        public void Write(string Section, string Key, string Value)
        {
            List<string> lines = ReadLines();
            int index = Find(lines, Section, Key, out int sectionEnd);
            string line = Key + "=" + Value;
            if (index >= 0)
            {
                lines[index] = line;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, line);
            }
            else
            {
                lines.Add("[" + Section + "]");
                lines.Add(line);
            }
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        // The key's line, or -1; sectionEnd is after the section's last non-blank line, or -1.
        private static int Find(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    if (inSection)
                    {
                        return -1;
                    }
                    inSection = string.Equals(line, "[" + section + "]", StringComparison.OrdinalIgnoreCase);
                    sectionEnd = inSection ? i + 1 : -1;
                }
                else if (inSection && line.Length > 0)
                {
                    sectionEnd = i + 1;
                    int equals = line.IndexOf('=');
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
