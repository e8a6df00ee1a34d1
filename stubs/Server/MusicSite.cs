// Stand-in for the music sites: a page per song and mode that refers to the song's audio file, the
// audio files, and the direct audio path of the qqmusic mode; and the music search service
// (/musicapi/search?engine=&name=, /musicapi/lyric?mid=). Songs are the lines
// "mid|name|artist|engines" of data/songs.txt; audio is data/audio/<mid>.mp3, lyrics
// data/lrc/<mid>.lrc.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace StandIn
{
    /// <summary>
    /// Handle tries search, lyric, song page and audio routes in that order and returns false for
    /// anything it cannot answer, and Songs rereads data/songs.txt on each call. A search needs a
    /// non-empty name and an engine that is both in modes and on the song's line; it matches part
    /// of the name or the whole mid. Both audio routes serve data/audio/&lt;mid&gt;.mp3.
    /// </summary>
    static class MusicSite
    {
        public struct Song
        {
            public string mid, name, artist;
            public string[] engines;
        }

        public static List<Song> Songs()
        {
            List<Song> songs = new List<Song>();
            foreach (string line in File.ReadAllLines(Program.DataDir + "songs.txt"))
            {
                string[] f = line.Split('|');
                if (f.Length >= 3)
                    songs.Add(new Song { mid = f[0], name = f[1], artist = f[2], engines = f.Length > 3 ? f[3].Split(',') : new string[0] });
            }
            return songs;
        }

        /// <summary>
        /// The Downer mode of the songs each search engine finds.
        /// </summary>
        static readonly Dictionary<string, string> modes = new Dictionary<string, string>
        {
            { "163", "163music" }, { "kuwo", "qqmusic" }, { "xiami", "xiamimusic" }, { "5sing", "5sing" }
        };

        public static bool Handle(HttpListenerContext ctx, string path)
        {
            if (path == "/musicapi/search")
            {
                string engine = ctx.Request.QueryString["engine"] ?? "", name = ctx.Request.QueryString["name"] ?? "";
                List<string> found = new List<string>();
                foreach (Song s in Songs())
                {
                    if (modes.ContainsKey(engine) && Array.IndexOf(s.engines, engine) >= 0 && name != "" && (s.name.Contains(name) || s.mid == name))
                        found.Add("{\"mid\":\"" + s.mid + "\",\"name\":\"" + Program.Json(s.name) + "\",\"artist\":\"" + Program.Json(s.artist) +
                            "\",\"url\":\"http://" + ctx.Request.Url.Authority + "/page/" + modes[engine] + "/" + s.mid + "\",\"mode\":\"" + modes[engine] + "\"}");
                }
                Program.Reply(ctx, "application/json", "[" + string.Join(",", found) + "]");
                return true;
            }
            if (path == "/musicapi/lyric")
            {
                string file = Program.DataDir + "lrc" + Path.DirectorySeparatorChar + Path.GetFileName(ctx.Request.QueryString["mid"] ?? "") + ".lrc";
                Program.Reply(ctx, "text/plain", File.Exists(file) ? File.ReadAllText(file) : "");
                return true;
            }
            Match page = Regex.Match(path, "^/page/([^/]+)/([^/]+)$");
            if (page.Success)
            {
                Song song = Songs().Find(s => s.mid == page.Groups[2].Value);
                if (song.mid == null)
                    return false;
                Program.Reply(ctx, "text/html", "<html><head><title>" + song.name + "</title></head><body><h1>" + song.name + " - " + song.artist +
                    "</h1><audio src=\"/audio/" + song.mid + ".mp3\" controls></audio></body></html>");
                return true;
            }
            Match audio = Regex.Match(path, "^/audio/([^/]+)\\.mp3$");
            if (!audio.Success)
                audio = Regex.Match(path, "C200([^/]+)\\.m4a$");
            if (audio.Success)
            {
                string file = Program.DataDir + "audio" + Path.DirectorySeparatorChar + Path.GetFileName(audio.Groups[1].Value) + ".mp3";
                if (!File.Exists(file))
                    return false;
                Program.Reply(ctx, 200, "audio/mpeg", File.ReadAllBytes(file));
                return true;
            }
            return false;
        }
    }
}
