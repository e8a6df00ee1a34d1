/*
 * Moves the song settings between conf.ini and the shared App.audioOutPut, App.musicPlayer and
 * App.RQM, while the output device index stays on this object. Load sets a number or text only
 * when the stored value parses or is non-empty, so missing keys keep the current values, but every
 * switch is set on each call. Save and SaveAdvSetting write two separate groups: the request
 * limits and device, then the lyrics and engine switches. Wasapi, SetVolume and Use_KeyWord are
 * read here but written by neither method.
 */
using System;

namespace UPassistant.Models
{
    /// <summary>
    /// 点歌的配置: the song engine (App.RQM) and the player (App.musicPlayer).
    /// </summary>
    public class RQMconfig : IniHelper
    {
        /// <summary>
        /// The output device of the player, an index into wp.GetDevicies().
        /// </summary>
        public int SelectedDeviceNumber { get; set; }

        public override void Load()
        {
            string conf = path + "conf.ini";
            int n;
            double d;
            // MusicPlayer.LoadPlugin chooses its output from App.audioOutPut, so Load has to run
            // before LoadPlugin for the stored choice to be used.
            if (int.TryParse(ReadIniKeys("user", "Wasapi", conf), out n)) App.audioOutPut = n;
            if (int.TryParse(ReadIniKeys("user", "SelectedDeviceNumber", conf), out n)) SelectedDeviceNumber = n;
            // The stored volume is a percentage: "50" becomes 0.5f, in the 0 to 1 range the player
            // uses.
            if (double.TryParse(ReadIniKeys("user", "SetVolume", conf), out d)) App.musicPlayer.SetVolume = (float)(d / 100);
            if (int.TryParse(ReadIniKeys("user", "OverLimitLength", conf), out n)) App.musicPlayer.OverLimitLength = n;
            string spt = ReadIniKeys("user", "spt", conf);
            if (spt != "") App.RQM.spt = spt;
            string adminspt = ReadIniKeys("user", "adminspt", conf);
            if (adminspt != "") App.RQM.adminspt = adminspt;
            if (int.TryParse(ReadIniKeys("user", "RmkickTime", conf), out n)) App.RQM.RmkickTime = n;
            if (int.TryParse(ReadIniKeys("user", "LimitCount", conf), out n)) App.RQM.LimitCount = n;
            App.RQM.LimitPresonRQM = ReadIniKeys("user", "LimitPresonRQM", conf) == "1";
            App.RQM.AllowAutoControl = ReadIniKeys("user", "AllowAutoControl", conf) == "1";
            // This switch is kept as the text "True", not "1" like the others, so a stored "1"
            // reads as off.
            App.RQM.Use_KeyWord = ReadIniKeys("user", "Use_KeyWord", conf) == true.ToString();
            App.RQM.LrcSwitch = ReadIniKeys("user", "LrcSwitch", conf) == "1";
            if (int.TryParse(ReadIniKeys("user", "LrcOut", conf), out n)) App.RQM.LrcOut = n;
            // Engines are on unless switched off.
            App.RQM.Use_163_eg = ReadIniKeys("user", "Use_163_eg", conf) != "0";
            App.RQM.Use_kuwo_eg = ReadIniKeys("user", "Use_kuwo_eg", conf) != "0";
            App.RQM.Use_xiami_eg = ReadIniKeys("user", "Use_xiami_eg", conf) != "0";
            App.RQM.Use_5sing_sw_eg = ReadIniKeys("user", "Use_5sing_sw_eg", conf) != "0";
        }

        /// <summary>
        /// Save(dlotime): Downer's time limit (DownLoadOverTimeThenShutDown, seconds) and the song
        /// settings of ConfigWindow.
        /// </summary>
        public override void Save(params string[] Args)
        {
            string conf = path + "conf.ini";
            // Args[0] is required: calling Save with no arguments throws IndexOutOfRangeException
            // before anything is written.
            WriteIniKeys("user", "DownLoadOverTimeThenShutDown", Args[0], conf);
            WriteIniKeys("user", "SelectedDeviceNumber", SelectedDeviceNumber.ToString(), conf);
            WriteIniKeys("user", "OverLimitLength", App.musicPlayer.OverLimitLength.ToString(), conf);
            WriteIniKeys("user", "spt", App.RQM.spt, conf);
            WriteIniKeys("user", "adminspt", App.RQM.adminspt, conf);
            WriteIniKeys("user", "RmkickTime", App.RQM.RmkickTime.ToString(), conf);
            WriteIniKeys("user", "LimitCount", App.RQM.LimitCount.ToString(), conf);
            WriteIniKeys("user", "LimitPresonRQM", App.RQM.LimitPresonRQM ? "1" : "0", conf);
            WriteIniKeys("user", "AllowAutoControl", App.RQM.AllowAutoControl ? "1" : "0", conf);
        }

        /// <summary>
        /// The settings of the song settings window (EDDRWindow): lyrics and engines.
        /// </summary>
        public void SaveAdvSetting()
        {
            string conf = path + "conf.ini";
            // The engine switches are written as "1" or "0", and Load treats anything but "0" as
            // on, so a key that is missing leaves that engine enabled.
            WriteIniKeys("user", "LrcSwitch", App.RQM.LrcSwitch ? "1" : "0", conf);
            WriteIniKeys("user", "LrcOut", App.RQM.LrcOut.ToString(), conf);
            WriteIniKeys("user", "Use_163_eg", App.RQM.Use_163_eg ? "1" : "0", conf);
            WriteIniKeys("user", "Use_kuwo_eg", App.RQM.Use_kuwo_eg ? "1" : "0", conf);
            WriteIniKeys("user", "Use_xiami_eg", App.RQM.Use_xiami_eg ? "1" : "0", conf);
            WriteIniKeys("user", "Use_5sing_sw_eg", App.RQM.Use_5sing_sw_eg ? "1" : "0", conf);
        }
    }
}
