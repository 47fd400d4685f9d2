/*
 * Every call rereads the whole file at path, and every write rewrites it whole, so no lines are
 * cached between calls. FindKey is the one scan that reads and writes share: it gives the index of
 * the key line or, when the key is absent, where a new line for the section should go.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ini
{
    /// <summary>
    /// Reads and writes Key=Value lines under [Section] headers of an ini file. Section and key
    /// names match without regard to case; a missing file, section or key reads as "".
    /// </summary>
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Returns the index of the first Key line in a Section block, or -1. sectionEnd is the
        /// index just past that section's last non-blank line, or -1 if no header matches. A
        /// repeated header resets sectionEnd to the later block. For [A], k=1, a blank line and [B]
        /// with an absent key, sectionEnd is 2, so the new line goes before the blank.
        /// </summary>
        private int FindKey(List<string> lines, string Section, string Key, out int sectionEnd)
        {
            bool inSection = false;
            sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), Section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                    continue;
                }
                if (!inSection)
                    continue;
                if (line != "")
                    sectionEnd = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int sectionEnd;
            int i = FindKey(lines, Section, Key, out sectionEnd);
            // The rewritten line uses Key exactly as passed, so the former case and spacing of the
            // key are lost.
            if (i >= 0)
                lines[i] = Key + "=" + Value;
            else if (sectionEnd >= 0)
                lines.Insert(sectionEnd, Key + "=" + Value);
            else
            {
                lines.Add("[" + Section + "]");
                lines.Add(Key + "=" + Value);
            }
            File.WriteAllLines(path, lines.ToArray());
        }

        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
                return "";
            List<string> lines = new List<string>(File.ReadAllLines(path));
            int sectionEnd;
            int i = FindKey(lines, Section, Key, out sectionEnd);
            if (i < 0)
                return "";
            string line = lines[i];
            // The value is everything after the first '=', trimmed, so "k = a=b " reads as "a=b".
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }
    }
}
