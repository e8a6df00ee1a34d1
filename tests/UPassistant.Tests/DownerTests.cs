/*
 * Runs a copy of Downer.exe against the StandIn server and checks what it leaves in its cache
 * folder: on success the audio as mid.ms with mid.ms.ok beside it, and on failure mid.log holding
 * the song name, a colon and the reason. Download passes the arguments 7, the page URL, the mid,
 * the mode and the name, and the test fails if the process has not exited within 60 s.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// Downer.exe, started as the song engine starts it, downloading from the stand-in.
    /// </summary>
    [Collection("StandIn")]
    public class DownerTests
    {
        private readonly StandIn standIn;
        private readonly string dir;

        public DownerTests(StandIn standIn)
        {
            this.standIn = standIn;
            // A copy of Downer with its server settings pointed at the stand-in.
            dir = Path.Combine(Path.GetTempPath(), "downer-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string from = Path.GetDirectoryName(StandIn.Output("001_Downer", "Downer.exe"));
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            string config = Path.Combine(dir, "Downer.exe.config");
            File.WriteAllText(config, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(config), "<value>http://[^/<]*/", "<value>" + standIn.Base));
        }

        private string Cache(string file)
        {
            return Path.Combine(dir, "cache", file);
        }

        private void Download(string mid, string mode, string name)
        {
            // The arguments are joined with spaces, so a name that contains a space would arrive
            // as more than one argument.
            Process p = StandIn.Run(Path.Combine(dir, "Downer.exe"), "7 " + standIn.Base + "page/" + mode + "/" + mid + " " + mid + " " + mode + " " + name);
            Assert.True(p.WaitForExit(60000), "Downer did not end by itself");
        }

        [Theory]
        [InlineData("qqmusic")]
        [InlineData("163music")]
        public void Downloads_the_served_audio_with_its_marker(string mode)
        {
            Download("1002", mode, "后来");

            // MusicSite serves data/audio/mid.mp3 both for the page's audio path and for a path
            // ending in C200 mid .m4a, so both modes should yield the same bytes as the data file.
            Assert.Equal(File.ReadAllBytes(Path.Combine(StandIn.Root, "stubs/Server/data/audio/1002.mp3")), File.ReadAllBytes(Cache("1002.ms")));
            Assert.True(File.Exists(Cache("1002.ms.ok")));
            // A log is written only on failure, so success must leave none.
            Assert.False(File.Exists(Cache("1002.log")));
        }

        [Fact]
        public void Unknown_mode_leaves_its_log()
        {
            // nomusic matches no mode Downer knows.
            Download("1002", "nomusic", "后来");

            Assert.Equal("后来:模式错误", File.ReadAllText(Cache("1002.log"), Encoding.UTF8));
        }

        [Fact]
        public void Audio_that_cannot_be_fetched_leaves_its_log()
        {
            // Expects the server to have no audio file for 1004, so MusicSite returns false for
            // every audio path and the request ends as 404 not found.
            Download("1004", "5sing", "无声的歌");

            Assert.Equal("无声的歌:试过很多服务器下载都不行", File.ReadAllText(Cache("1004.log"), Encoding.UTF8));
            Assert.False(File.Exists(Cache("1004.ms.ok")));
        }
    }
}
