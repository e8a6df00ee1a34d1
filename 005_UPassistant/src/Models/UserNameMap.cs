/*
 * Maps user names to the names comments are shown under, using a text file in mydocdir. Map loads
 * the file into a cache on its first call and reuses that cache afterwards. Save rewrites the file
 * and replaces the cache, so later calls to Map see the new entries without reading the file
 * again.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UPassistant.Models
{
    /// <summary>
    /// 用户名映射: user name → shown name, kept in 用户名映射.txt in mydocdir (lines "name|shown").
    /// </summary>
    public static class UserNameMap
    {
        private static Dictionary<string, string> map;

        private static string MapFile
        {
            get { return App.mydocdir + "用户名映射.txt"; }
        }

        /// <summary>
        /// The name a comment is shown under.
        /// </summary>
        public static string Map(string name)
        {
            Dictionary<string, string> m = map ?? (map = Load());
            string shown;
            // A null name or a name with no entry is returned unchanged.
            return name != null && m.TryGetValue(name, out shown) ? shown : name;
        }

        public static Dictionary<string, string> Load()
        {
            Dictionary<string, string> m = new Dictionary<string, string>();
            if (File.Exists(MapFile))
            {
                foreach (string line in File.ReadAllLines(MapFile, Encoding.UTF8))
                {
                    // The line is split at the first '|' only, so "a|b|c" maps "a" to "b|c". Lines
                    // with no '|' or an empty name are skipped, and a later line for the same name
                    // wins.
                    string[] f = line.Split(new[] { '|' }, 2);
                    if (f.Length == 2 && f[0] != "")
                        m[f[0]] = f[1];
                }
            }
            return m;
        }

        public static void Save(Dictionary<string, string> m)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> p in m)
                lines.Add(p.Key + "|" + p.Value);
            Directory.CreateDirectory(App.mydocdir);
            File.WriteAllLines(MapFile, lines, Encoding.UTF8);
            // The cache gets a copy, so changes the caller makes to m afterwards do not reach Map.
            map = new Dictionary<string, string>(m);
        }
    }
}
