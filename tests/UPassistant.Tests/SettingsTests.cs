/*
 * Checks the settings helpers against conf.ini in the test output folder and against temporary
 * files. IGconfig is reached through getInstance and writes conf.ini, so its two tests share both
 * that instance and that file.
 */
using System.IO;
using UPassistant.Models;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// Settings holders of the main program that touch no WPF type, through conf.ini beside the
    /// tests, and the shared helpers they rest on.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void IGconfig_save_then_load_gives_back_size_font_and_colour()
        {
            IGconfig config = IGconfig.getInstance();
            config.Save("24", "黑体", "#FFFF0000");
            // Clears the fields first, so the asserts can only pass if Load really read the values
            // back from the file.
            config._igfontsize = 0;
            config._igfontstyle = config._igfontcolor = null;

            config.Load();

            Assert.Equal(24, config._igfontsize);
            Assert.Equal("黑体", config._igfontstyle);
            Assert.Equal("#FFFF0000", config._igfontcolor);
        }

        [Fact]
        public void IGconfig_loads_a_small_size_as_10_and_no_font_as_the_default()
        {
            IGconfig config = IGconfig.getInstance();
            // Load turns a size of 5 into 10 and an empty font name into 微软雅黑.
            config.Save("5", "", "#FFFFFFFF");

            config.Load();

            Assert.Equal(10, config._igfontsize);
            Assert.Equal("微软雅黑", config._igfontstyle);
        }

        [Fact]
        public void IniHelper_reads_missing_as_empty_and_keeps_sections_apart()
        {
            string path = Path.GetTempFileName();
            // Deletes the temp file so the first read happens on a path that does not exist.
            File.Delete(path);
            Assert.Equal("", IniHelper.ReadIniKeys("user", "room", path));

            IniHelper.WriteIniKeys("user", "room", "123", path);
            IniHelper.WriteIniKeys("other", "room", "456", path);
            IniHelper.WriteIniKeys("user", "room", "789", path);

            Assert.Equal("789", IniHelper.ReadIniKeys("user", "room", path));
            Assert.Equal("456", IniHelper.ReadIniKeys("other", "room", path));
            Assert.Equal("", IniHelper.ReadIniKeys("user", "font", path));
            // Four lines in all: two section headers and one key under each. The second write to
            // "user" replaced the old value rather than adding a line.
            Assert.Equal(4, File.ReadAllLines(path).Length);
        }

        [Fact]
        public void LogHelper_tells_a_normal_exit_from_a_crash()
        {
            LogHelper.WirteLog("正常启动");
            // When the last entry is 正常启动, the run is read as a crash.
            Assert.False(LogHelper.diagnoseIsShutdownNormally());

            LogHelper.WirteLog("正常退出");
            // A later entry after 正常退出 still counts as a normal exit.
            LogHelper.WirteLog("插件加载完成");
            Assert.True(LogHelper.diagnoseIsShutdownNormally());
        }
    }
}
