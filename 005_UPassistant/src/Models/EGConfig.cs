/*
 * Reads and writes the user section of conf.ini under path and copies the values into app-wide
 * objects (App.B_eg, App.DoMC, App.engc and App flags). Load falls back to defaults when a value
 * is missing or malformed, and clears SupportOldAddons each time it runs. Save writes the audio
 * output and the forbidden flag, then calls CalcAndSave, which derives RowsToClear from the last
 * danmaku count.
 */
using System;

namespace UPassistant.Models
{
    /// <summary>
    /// 组件的配置文件
    /// </summary>
    public class EGconfig : IniHelper
    {
        public override void Load()
        {
            int wayStatus;
            // A missing or non-integer value gives false, and so does any integer other than 1.
            if (int.TryParse(ReadIniKeys("user", "ForbiddenWay2", path + "conf.ini"), out wayStatus))
            {
                App.B_eg.forbidden_way2 = wayStatus == 1 ? true : false;
            }
            else
            {
                App.B_eg.forbidden_way2 = false;
            }

            App.DoMC.startBtn.setRoomID(ReadIniKeys("user", "room", path + "conf.ini"));
            // Only the exact string "1" turns these flags on.
            App.NeedAutoLogin = ReadIniKeys("user", "AutoLogin", path + "conf.ini") == "1" ? true : false;
            App.NeedAutoCloud = ReadIniKeys("user", "AutoCloud", path + "conf.ini") == "1" ? true : false;

            //自动登陆
            App.accessid = ReadIniKeys("user", "accessid", path + "conf.ini");
            App.engc.IsAutoCalcScreenClearTimes = ReadIniKeys("user", "IsAutoCalcScreenClearTimes", path + "conf.ini") == "1" ? true : false;
            try
            {
                // int.Parse throws on a missing or non-numeric value, so the catch falls back to
                // App.DoMC.crv.
                App.engc.LastTimeUserGotDMCount = int.Parse(ReadIniKeys("user", "LastTimeUserGotDMCount", path + "conf.ini"));
            }
            catch (Exception)
            {
                App.engc.LastTimeUserGotDMCount = App.DoMC.crv;
            }

            SupportOldAddons = false;
        }


        public override void Save(string[] Args)
        {
            /* AudioOutPut Save */
            WriteIniKeys("user", "Wasapi", App.audioOutPut.ToString(), path + "conf.ini");
            WriteIniKeys("user", "ForbiddenWay2", App.B_eg.forbidden_way2 ? "1" : "0", path + "conf.ini");

            /* 计算条数 */
            CalcAndSave();
        }

        /// <summary>
        /// The flag is always written, but RowsToClear is written only while the flag is on;
        /// otherwise the stored value stays as it was.
        /// </summary>
        public void CalcAndSave()
        {
            WriteIniKeys("user", "IsAutoCalcScreenClearTimes", App.engc.IsAutoCalcScreenClearTimes ? "1" : "0", path + "conf.ini");
            if (App.engc.IsAutoCalcScreenClearTimes)
            {
                // Worked values: a count of 800 keeps 300 because it is not over 1000; 5000 gives
                // 5000 × 0.4 = 2000; 25000 gives 12500; 50000 gives 30000.
                int columnWillClear = 300;
                float multi = 0.4f;
                if (App.engc.LastTimeUserGotDMCount >= 20000)
                {
                    multi = 0.5f;
                }
                // This check runs after the 20000 check, so at 40000 or more it overrides 0.5 with
                // 0.6.
                if (App.engc.LastTimeUserGotDMCount >= 40000)
                {
                    multi = 0.6f;
                }
                if (App.engc.LastTimeUserGotDMCount > 1000)
                {
                    columnWillClear = (int)(App.engc.LastTimeUserGotDMCount * multi);
                }
                WriteIniKeys("user", "RowsToClear", columnWillClear.ToString(), path + "conf.ini");
            }
        }
        public bool SupportOldAddons { get; set; }

    }
}
