/*
 * Reads and writes key=value settings under [section] headers, scanning the whole file on each
 * call. Section and key names match case-insensitively, with surrounding spaces trimmed.
 * ReadIniKeys returns the first match; WriteIniKeys replaces that line or inserts a new one, then
 * rewrites the file. One lock covers all three methods within this process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// 配置文件读写 (conf.ini)
/// Plain managed ini text, UTF-8: "[section]" lines and "key=value" lines below them. A missing
/// file, section or key reads as "".
/// </summary>
public static class IniHelper
{
    private static readonly object fileLock = new object();

    /// <summary>
    /// 读取键值
    /// </summary>
    public static string ReadIniKeys(string section, string key, string path)
    {
        lock (fileLock)
        {
            if (!File.Exists(path))
                return "";
            string nowSection = null;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string t = line.Trim();
                if (t.StartsWith("[") && t.EndsWith("]"))
                {
                    nowSection = t.Substring(1, t.Length - 2).Trim();
                    continue;
                }
                int eq = t.IndexOf('=');
                // eq > 0 skips lines with no '=' or a leading '='. Lines above the first header
                // belong to no section and do not match.
                if (eq > 0 && string.Equals(nowSection, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(t.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first '=' splits, so "url=a=b" reads as "a=b".
                    return t.Substring(eq + 1).Trim();
                }
            }
            return "";
        }
    }

    /// <summary>
    /// 写入键值 (creates the file, section or key when missing)
    /// </summary>
    public static void WriteIniKeys(string section, string key, string value, string path)
    {
        lock (fileLock)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            string nowSection = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string t = lines[i].Trim();
                if (t.StartsWith("[") && t.EndsWith("]"))
                {
                    nowSection = t.Substring(1, t.Length - 2).Trim();
                    continue;
                }
                if (!string.Equals(nowSection, section, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Any line inside the section, blank or not, moves the insert point to just after
                // it. A new key therefore lands after the section's last line: writing B into
                // "[user]", "A=1" inserts it at index 2.
                sectionEnd = i + 1;
                int eq = t.IndexOf('=');
                if (eq > 0 && string.Equals(t.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // The line is rewritten with the key as passed, dropping its old spacing.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(path, lines, Encoding.UTF8);
                    return;
                }
            }
            // sectionEnd stays -1 in two cases. If the section has only its header, the header is
            // found again and the key goes right below it. If the section is missing, the header
            // is appended and the key follows it.
            if (sectionEnd < 0)
            {
                sectionEnd = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase)) + 1;
                if (sectionEnd == 0)
                {
                    lines.Add("[" + section + "]");
                    sectionEnd = lines.Count;
                }
            }
            lines.Insert(sectionEnd, key + "=" + value);
            // The folder is created only on this path; the in-place replace above runs only when
            // the file already exists.
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }
    }

    /// <summary>
    /// 备份配置 (copies conf.ini beside itself as conf.ini.bak)
    /// </summary>
    public static void BackupSetting()
    {
        string path = AppDomain.CurrentDomain.BaseDirectory + "conf.ini";
        lock (fileLock)
        {
            if (File.Exists(path))
                File.Copy(path, path + ".bak", true);
        }
    }
}
