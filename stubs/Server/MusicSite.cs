// Stand-in for the music sites: a page per song and mode that refers to the song's audio file, the
// audio files, and the direct audio path of the qqmusic mode. Songs are the lines "mid|name|artist"
// of data/songs.txt; audio is data/audio/<mid>.mp3.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace StandIn
{
    static class MusicSite
    {
        public struct Song
        {
            public string mid, name, artist;
        }

        public static List<Song> Songs()
        {
            List<Song> songs = new List<Song>();
            foreach (string line in File.ReadAllLines(Program.DataDir + "songs.txt"))
            {
                string[] f = line.Split('|');
                if (f.Length >= 3)
                    songs.Add(new Song { mid = f[0], name = f[1], artist = f[2] });
            }
            return songs;
        }

        public static bool Handle(HttpListenerContext ctx, string path)
        {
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
