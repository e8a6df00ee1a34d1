/*
 * Holds the settings of the newer comment window as one shared instance kept in the "user" section
 * of conf.ini in the program folder. Load turns the stored texts into typed values, with a
 * fallback for each one it cannot use, and Save writes every property back as text in the form
 * Load reads.
 */
namespace UPassistant.Models
{
    /// <summary>
    /// 新版弹幕窗的配置 (NewDanMuSettingWindow): switch, screen point, bubble and font colours, font size.
    /// </summary>
    public class NewDanMuConfig : IniHelper
    {
        private static NewDanMuConfig config = null;

        public bool On { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public string BaseColor { get; set; }
        public string FontColor { get; set; }
        public int FontSize { get; set; }

        private NewDanMuConfig()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same one after; it does not call
        /// Load, so the properties keep their type defaults until Load runs.
        /// </summary>
        public static NewDanMuConfig getInstance()
        {
            if (config == null)
            {
                config = new NewDanMuConfig();
            }
            return config;
        }

        public override void Load()
        {
            double d;
            int n;
            On = ReadIniKeys("user", "NewDanMuOn", path + "conf.ini") == "1";
            // X and Y fall back to 0 when the stored text is not a number; Save writes them with
            // the current culture, which is also the culture TryParse reads them with here.
            X = double.TryParse(ReadIniKeys("user", "NewDanMuX", path + "conf.ini"), out d) ? d : 0;
            Y = double.TryParse(ReadIniKeys("user", "NewDanMuY", path + "conf.ini"), out d) ? d : 0;
            BaseColor = ReadIniKeys("user", "NewDanMuBaseColor", path + "conf.ini");
            FontColor = ReadIniKeys("user", "NewDanMuFontColor", path + "conf.ini");
            // Zero, negative or unreadable sizes fall back to 14: "0" or "abc" gives 14, "18"
            // gives 18.
            FontSize = int.TryParse(ReadIniKeys("user", "NewDanMuFontSize", path + "conf.ini"), out n) && n > 0 ? n : 14;
            // An empty stored colour is replaced by the fixed default, so the bubble and text
            // always get a colour string.
            if (BaseColor == "") BaseColor = "#FF2D2D30";
            if (FontColor == "") FontColor = "#FFFFFFFF";
        }

        public override void Save(params string[] Args)
        {
            WriteIniKeys("user", "NewDanMuOn", On ? "1" : "0", path + "conf.ini");
            WriteIniKeys("user", "NewDanMuX", X.ToString(), path + "conf.ini");
            WriteIniKeys("user", "NewDanMuY", Y.ToString(), path + "conf.ini");
            WriteIniKeys("user", "NewDanMuBaseColor", BaseColor, path + "conf.ini");
            WriteIniKeys("user", "NewDanMuFontColor", FontColor, path + "conf.ini");
            WriteIniKeys("user", "NewDanMuFontSize", FontSize.ToString(), path + "conf.ini");
        }
    }
}
