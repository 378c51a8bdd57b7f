/*
 * Reads and writes settings files under one static lock. GetConifg and SetConifg move a whole
 * file's text. ReadValue scans the lines for a key inside a named section. WriteValue reads all
 * the lines, finds or adds the section and the key, and rewrites the file. Section and key names
 * are matched case-insensitively after trimming.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TorreLor.Utils
{
    /// <summary>
    /// Settings files: GetConifg/SetConifg read and write a whole (JSON) file; ReadValue/WriteValue
    /// read and write one key of an ini-style section ("[section]" then "key=value" lines).
    /// </summary>
    public static class SysConfig
    {
        /// <summary>
        /// One lock for all files and all four methods, so a WriteValue's read, change and rewrite
        /// cannot interleave with another call in this process.
        /// </summary>
        private static readonly object fileLock = new object();

        /// <summary>The whole file as text, "" when it does not exist.</summary>
        public static string GetConifg(string file)
        {
            lock (fileLock)
            {
                return File.Exists(file) ? File.ReadAllText(file, Encoding.UTF8) : "";
            }
        }

        public static void SetConifg(string file, string text)
        {
            lock (fileLock)
            {
                CreateDir(file);
                // new UTF8Encoding(false) writes the file without a byte order mark.
                File.WriteAllText(file, text, new UTF8Encoding(false));
            }
        }

        /// <summary>The value of key in section, "" when the file, section or key is missing.</summary>
        public static string ReadValue(string file, string section, string key)
        {
            lock (fileLock)
            {
                if (!File.Exists(file)) return "";
                // Null until the first header, so key lines before any section never match.
                string current = null;
                foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
                {
                    string line = raw.Trim();
                    // Only the trimmed line is tested, so "[ Net ]" names the section "Net".
                    if (line.StartsWith("[") && line.EndsWith("]")) current = line.Substring(1, line.Length - 2).Trim();
                    else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        // eq > 0 skips lines with no '=' or that start with '='. The first
                        // matching line of any section of that name wins, and its value is
                        // trimmed.
                        int eq = line.IndexOf('=');
                        if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                            return line.Substring(eq + 1).Trim();
                    }
                }
                return "";
            }
        }

        /// <summary>Sets key in section, creating the file, section or key as needed. Line breaks in value are dropped.</summary>
        public static void WriteValue(string file, string value, string section, string key)
        {
            lock (fileLock)
            {
                // Line breaks are dropped so the entry stays on one line; a null value writes
                // "key=".
                string entry = key + "=" + (value ?? "").Replace("\r", "").Replace("\n", "");
                List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.UTF8)) : new List<string>();
                // start is the matching header's index; end is the next header's index, or the
                // line count if no header follows.
                int start = -1, end = lines.Count;
                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i].Trim();
                    if (!line.StartsWith("[") || !line.EndsWith("]")) continue;
                    // The scan stops at the first header after the chosen section, so a later
                    // section with the same name is left untouched.
                    if (start >= 0) { end = i; break; }
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase)) start = i;
                }
                if (start < 0)
                {
                    // A missing section is appended with its entry: an empty file plus
                    // WriteValue(f, "1", "Net", "Port") yields "[Net]" and "Port=1".
                    lines.Add("[" + section + "]");
                    lines.Add(entry);
                }
                else
                {
                    int at = -1;
                    // The at < 0 test ends the scan at the first matching key.
                    for (int i = start + 1; i < end && at < 0; i++)
                    {
                        int eq = lines[i].IndexOf('=');
                        if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) at = i;
                    }
                    // A new key goes just before the next header, which places it after any blank
                    // lines at the end of the section.
                    if (at >= 0) lines[at] = entry; else lines.Insert(end, entry);
                }
                CreateDir(file);
                // The whole file is rewritten without a byte order mark.
                File.WriteAllLines(file, lines, new UTF8Encoding(false));
            }
        }

        private static void CreateDir(string file)
        {
            // GetFullPath resolves a bare file name against the current directory before its
            // folder is taken.
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
        }
    }
}
