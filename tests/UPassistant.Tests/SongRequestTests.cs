/*
 * Tests the song-request side: RQM_CMD turns a chat line into a command code and its value, and
 * RQMEngine searches, renders the request list, applies the keyword, limit and blacklist rules,
 * and shows lyrics. The constructor points MusicApi at the StandIn server's "musicapi" path, so
 * Search asks that server. xUnit makes a new engine for each test, so flags changed in one test do
 * not reach another.
 */
using System;
using System.IO;
using RQM;
using UPassistant.Models;
using UPassistant.NewCLIB;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// The song requests: the command parser as the engine uses it, and the engine's rules that
    /// touch no WPF type.
    /// </summary>
    [Collection("StandIn")]
    public class SongRequestTests
    {
        private readonly RQMEngine engine = new RQMEngine();

        public SongRequestTests(StandIn standIn)
        {
            IniHelper.WriteIniKeys("user", "MusicApi", standIn.Base + "musicapi", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
        }

        [Theory]
        [InlineData("233", "666", "233 晴天", CMDClass.RQM_CMD.Ptr.RequestMusic, "晴天")]
        [InlineData("233", "666", "取消点歌", CMDClass.RQM_CMD.Ptr.CancelMusic, "")]
        [InlineData("233", "666", "666 切歌", CMDClass.RQM_CMD.Ptr.AdminCutMusic, "")]
        [InlineData("233", "666", "666 删歌2", CMDClass.RQM_CMD.Ptr.AdminDeleteMusic, "2")]
        [InlineData("233", "666", "666 开车", CMDClass.RQM_CMD.Ptr.AdminCallRobot, "")]
        [InlineData("233", "666", "主播好 233 晴天", CMDClass.RQM_CMD.Ptr.None, "")]
        [InlineData("点歌", "房管", "点歌 后来", CMDClass.RQM_CMD.Ptr.RequestMusic, "后来")]
        [InlineData("点歌", "房管", "233 后来", CMDClass.RQM_CMD.Ptr.None, "")]
        public void Commands_parse_as_the_engine_reads_them(string spt, string adminspt, string text, CMDClass.RQM_CMD.Ptr expected, string value)
        {
            // The arguments are the separator character, the viewer prefix and the admin prefix.
            // The prefix must begin the line: "主播好 233 晴天" parses as None. "取消点歌" is recognised
            // without any prefix.
            CMDClass.RQM_CMD cmd = new CMDClass.RQM_CMD(' ', spt, adminspt);

            Assert.Equal(expected, cmd.GetFuncCode(text));
            // Fetches the value for the expected code; for example "666 删歌2" gives "2", and lines
            // with no value give "".
            Assert.Equal(value, cmd.GetMatchValueOne(expected, text));
        }

        [Fact]
        public void Search_asks_the_enabled_engines_in_turn()
        {
            // The 163music engine is tried first and answers with mid 1001.
            matchIDs? first = engine.Search("晴天");
            Assert.Equal(new[] { "1001", "晴天", "163music" }, new[] { first.Value.mid, first.Value.name, first.Value.mode });
            Assert.EndsWith("/page/163music/1001", first.Value.custom_link);

            engine.Use_163_eg = false;
            // With 163music turned off, the next engine (qqmusic) answers; a title that no engine
            // knows gives null.
            Assert.Equal("qqmusic", engine.Search("晴天").Value.mode);
            Assert.Null(engine.Search("没有这首歌"));
        }

        [Fact]
        public void RenderList_repeats_the_braced_part_per_song_at_the_list_mark()
        {
            engine.spt = "点歌";
            engine.songCacheStu.Add(new matchIDs { mid = "1001", name = "晴天", mode = "163music" });
            engine.songCacheStu.Add(new matchIDs { mid = "1002", name = "后来", mode = "qqmusic" });

            // [前缀] becomes spt. The braced template is repeated for each cached song, with [序号] as
            // its 1-based number, [引擎] as its mode and [歌名] as its name. The copies are joined by
            // "\n" and placed at [列表], giving "1.[163music]晴天\n2.[qqmusic]后来".
            Assert.Equal("点歌方式：点歌+空格+歌名\n1.[163music]晴天\n2.[qqmusic]后来",
                engine.RenderList("点歌方式：[前缀]+空格+歌名\n{[序号].[[引擎]][歌名]}[列表]"));
        }

        [Fact]
        public void Keyword_limit_and_blacklist_rules()
        {
            string kw = Path.GetTempFileName(), black = Path.GetTempFileName();
            File.WriteAllText(kw, "<Main><KeyWord keyword=\"老歌\" stg=\"本地\">后来</KeyWord></Main>");
            File.WriteAllText(black, "1003|平凡之路\r\n");

            // A KeyWord entry maps the keyword attribute to its inner text; a word with no entry
            // comes back as it was.
            Assert.Equal("后来", engine.KeyWordOf("老歌", kw));
            Assert.Equal("晴天", engine.KeyWordOf("晴天", kw));

            engine.LimitCount = 0;
            // LimitCount 0 only blocks anyone once LimitPresonRQM is switched on.
            Assert.False(engine.OverLimit("小明"));
            engine.LimitPresonRQM = true;
            Assert.True(engine.OverLimit("小明"));

            // Each blacklist line is "id|name". A null id still matches by name, and a listed id
            // matches even under a different name.
            Assert.True(engine.IsBlack(null, "平凡之路", black));
            Assert.True(engine.IsBlack("1003", "别的名字", black));
            Assert.False(engine.IsBlack("1001", "晴天", black));
        }

        [Fact]
        public void Lyrics_show_the_current_line_or_several()
        {
            LryRead lrc = new LryRead();
            // The last line carries two time tags, so it is listed once at 3.00 and once at 5.00.
            lrc.Load("[00:00.00]第一句\n[00:01.50]第二句\n[00:03.00][00:05.00]第三句\n");

            Assert.Equal("第二句", lrc.Text(TimeSpan.FromSeconds(2), 1));
            // At 2 seconds the current line is 第二句, which began at 1.50. With 2 the text goes on
            // to the two following timed entries, joined by "\r\n".
            Assert.Equal("第二句\r\n第三句\r\n第三句", lrc.Text(TimeSpan.FromSeconds(2), 2));
            Assert.Equal("", new LryRead().Text(TimeSpan.FromSeconds(2), 1));
        }
    }
}
