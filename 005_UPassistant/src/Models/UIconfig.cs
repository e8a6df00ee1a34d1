using System.Windows.Media;
using UPassistant.ViewModels;

namespace UPassistant.Models
{
    /// <summary>
    /// 界面的配置: the comment overlay (App.osd) and the comment grid.
    /// </summary>
    public class UIconfig : IniHelper
    {
        /// <summary>
        /// "AB": [name]text, "BA": text[name].
        /// </summary>
        public string DMSort = "AB";

        /// <summary>
        /// Reads the overlay settings into App.osd, then gives it the stored mode (DMType), and the
        /// grid's clear count into App.DoMC.
        /// </summary>
        public override void Load()
        {
            string conf = path + "conf.ini";
            int n;
            double d;
            DMSort = ReadIniKeys("user", "DMSort", conf) == "BA" ? "BA" : "AB";
            if (int.TryParse(ReadIniKeys("user", "RowsToClear", conf), out n)) App.DoMC.crv = n;
            if (int.TryParse(ReadIniKeys("user", "DMFullRows", conf), out n)) App.osd.tt_row = n;
            if (int.TryParse(ReadIniKeys("user", "FullRowsInput", conf), out n)) App.osd.list_row = n;
            if (int.TryParse(ReadIniKeys("user", "DBKFontSize", conf), out n)) App.osd._dkbfontsize = n;
            if (double.TryParse(ReadIniKeys("user", "TextOPT", conf), out d)) App.osd.Textopt = d;
            if (double.TryParse(ReadIniKeys("user", "dm_position_x", conf), out d)) App.osd.Left = d;
            if (double.TryParse(ReadIniKeys("user", "dm_position_y", conf), out d)) App.osd.Top = d;
            App.osdShow = ReadIniKeys("user", "dm_show", conf) != "False";
            App.osd.AutoClear = ReadIniKeys("user", "AutoClear", conf) == "1";
            string colour = ReadIniKeys("user", "FontColour", conf);
            if (colour != "")
                App.osd.FontColour = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colour));
            App.osd.setBgColour(ReadIniKeys("user", "BgColour", conf));

            // The display of the mode is built with the settings above; stay time and font go to it.
            int.TryParse(ReadIniKeys("user", "DMType", conf), out n);
            App.osd.cdmml = (DMTypeEnum)n;
            if (int.TryParse(ReadIniKeys("user", "DMStayTime", conf), out n)) App.osd.SetXSTime(n);
            string font = ReadIniKeys("user", "Font", conf);
            if (font != "")
            {
                App.osd._dkbfont = font;
                App.osd.FontFamily = new FontFamily(font);
            }
        }

        /// <summary>
        /// Save(font, rowsToClear, dmFullRows, fullRowsInput): the texts of ConfigWindow, then the
        /// rest of the overlay settings as ConfigWindow left them in App.osd.
        /// </summary>
        public override void Save(params string[] Args)
        {
            string conf = path + "conf.ini";
            WriteIniKeys("user", "Font", Args[0], conf);
            WriteIniKeys("user", "RowsToClear", Args[1], conf);
            WriteIniKeys("user", "DMFullRows", Args[2], conf);
            WriteIniKeys("user", "FullRowsInput", Args[3], conf);
            WriteIniKeys("user", "DMSort", DMSort, conf);
            WriteIniKeys("user", "DMType", ((int)App.osd.cdmml).ToString(), conf);
            WriteIniKeys("user", "DMStayTime", App.osd.GetXSTime().ToString(), conf);
            WriteIniKeys("user", "DBKFontSize", App.osd._dkbfontsize.ToString(), conf);
            WriteIniKeys("user", "TextOPT", App.osd.Textopt.ToString(), conf);
            WriteIniKeys("user", "AutoClear", App.osd.AutoClear ? "1" : "0", conf);
            WriteIniKeys("user", "FontColour", App.osd.getFontColourString(), conf);
            WriteIniKeys("user", "BgColour", App.osd.getBgColourString(), conf);
            // The tray switch sits in the same window.
            App.engc.Save();
        }
    }
}
