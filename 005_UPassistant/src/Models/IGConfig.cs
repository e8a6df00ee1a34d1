/*
 * Holds one shared set of in-game font settings backed by conf.ini. Load fills the properties from
 * the file and applies defaults. Save takes a three-element string array, updates the properties
 * from it and writes them back to the file.
 */
namespace UPassistant.Models
{
    public class IGconfig : IniHelper
    {
        private static IGconfig igconfig = null;


        public int _igfontsize { get; set; }


        public string _igfontstyle { get; set; }

        public string _igfontcolor { get; set; }

        private IGconfig()
        {
        }

        /// <summary>
        /// The instance is created on the first call, and every later call returns that same
        /// object.
        /// </summary>
        public static IGconfig getInstance()
        {
            if (igconfig == null)
            {
                igconfig = new IGconfig();
            }
            return igconfig;
        }

        public override void Load()
        {
            int igfontsize = 0;
            // A failed parse leaves 0, which the clamp below raises to 10.
            int.TryParse(ReadIniKeys("user", "InnerGameFontSize", path + "conf.ini"), out igfontsize);//读取字体大小
            _igfontstyle = ReadIniKeys("user", "InnerGameFont", path + "conf.ini");
            _igfontcolor = ReadIniKeys("user", "InnerGameFontColor", path + "conf.ini");
            if (string.IsNullOrEmpty(_igfontstyle))
            {
                _igfontstyle = "微软雅黑";
            }

            if (igfontsize < 10)
            {
                igfontsize = 10;
            }
            _igfontsize = igfontsize;
        }

        public override void Save(string[] Args)
        {
            // Args needs at least three entries, and Args[0] must parse as an integer or the
            // method throws before anything is written. Unlike Load, Save does not enforce the
            // minimum size of 10.
            _igfontsize = int.Parse(Args[0]);
            _igfontstyle = Args[1];
            _igfontcolor = Args[2];

            WriteIniKeys("user", "InnerGameFontSize", Args[0], path + "conf.ini");
            WriteIniKeys("user", "InnerGameFont", Args[1], path + "conf.ini");
            WriteIniKeys("user", "InnerGameFontColor", Args[2], path + "conf.ini");
        }
    }
}
