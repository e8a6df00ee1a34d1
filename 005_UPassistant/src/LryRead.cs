using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UPassistant
{
    /// <summary>
    /// 歌词输出: the lyrics of the song playing, written for OBS into obs点歌歌词.txt in mydocdir.
    /// </summary>
    public class LryRead
    {
        private List<KeyValuePair<TimeSpan, string>> lines = new List<KeyValuePair<TimeSpan, string>>();
        private string shown;

        public static string LrcFile
        {
            get { return App.mydocdir + "obs点歌歌词.txt"; }
        }

        /// <summary>
        /// Reads LRC text: lines "[mm:ss.xx]text", several time tags allowed on one line.
        /// </summary>
        public void Load(string lrc)
        {
            List<KeyValuePair<TimeSpan, string>> parsed = new List<KeyValuePair<TimeSpan, string>>();
            foreach (string line in (lrc ?? "").Split('\n'))
            {
                MatchCollection tags = Regex.Matches(line, @"\[(\d+):(\d+(?:\.\d+)?)\]");
                if (tags.Count == 0)
                    continue;
                string text = line.Substring(tags[tags.Count - 1].Index + tags[tags.Count - 1].Length).Trim();
                foreach (Match t in tags)
                    parsed.Add(new KeyValuePair<TimeSpan, string>(TimeSpan.FromMinutes(int.Parse(t.Groups[1].Value)) + TimeSpan.FromSeconds(double.Parse(t.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)), text));
            }
            parsed.Sort((a, b) => a.Key.CompareTo(b.Key));
            lines = parsed;
            shown = null;
        }

        /// <summary>
        /// The text for the moment now: mode 1 the current line, 2 the current line and the two after it.
        /// </summary>
        public string Text(TimeSpan now, int mode)
        {
            int current = lines.FindLastIndex(l => l.Key <= now);
            if (current < 0)
                return "";
            StringBuilder sb = new StringBuilder(lines[current].Value);
            for (int i = current + 1; mode == 2 && i < lines.Count && i <= current + 2; i++)
                sb.Append("\r\n").Append(lines[i].Value);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the text for the moment now into the lyrics file when it changed.
        /// </summary>
        public void Show(TimeSpan now, int mode)
        {
            string text = Text(now, mode);
            if (text == shown)
                return;
            shown = text;
            Directory.CreateDirectory(App.mydocdir);
            File.WriteAllText(LrcFile, text);
        }

        /// <summary>
        /// 清空歌词文件
        /// </summary>
        public void Clear()
        {
            shown = null;
            Directory.CreateDirectory(App.mydocdir);
            File.WriteAllText(LrcFile, string.Empty);
        }
    }
}
