namespace UPassistant.Models
{
    /// <summary>
    /// 引擎的配置: tray and screen-clearing settings.
    /// </summary>
    public class ENGconfig : IniHelper
    {
        public bool UseTray { get; set; }

        /// <summary>
        /// Read and written by EGconfig (IsAutoCalcScreenClearTimes).
        /// </summary>
        public bool IsAutoCalcScreenClearTimes { get; set; }

        /// <summary>
        /// Comments received in the last run; read by EGconfig.
        /// </summary>
        public int LastTimeUserGotDMCount { get; set; }

        public override void Load()
        {
            UseTray = ReadIniKeys("user", "UseTray", path + "conf.ini") == "1";
        }

        public override void Save(params string[] Args)
        {
            WriteIniKeys("user", "UseTray", UseTray ? "1" : "0", path + "conf.ini");
            // Read by EGconfig; no window changes them, so they are kept as they are.
            WriteIniKeys("user", "AutoLogin", App.NeedAutoLogin ? "1" : "0", path + "conf.ini");
            WriteIniKeys("user", "AutoCloud", App.NeedAutoCloud ? "1" : "0", path + "conf.ini");
        }
    }
}
