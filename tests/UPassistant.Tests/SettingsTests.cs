using UPassistant.Models;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// Settings holders of the main program that touch no WPF type, through conf.ini beside the tests.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void IGconfig_save_then_load_gives_back_size_font_and_colour()
        {
            IGconfig config = IGconfig.getInstance();
            config.Save("24", "黑体", "#FFFF0000");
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
            config.Save("5", "", "#FFFFFFFF");

            config.Load();

            Assert.Equal(10, config._igfontsize);
            Assert.Equal("微软雅黑", config._igfontstyle);
        }
    }
}
