using System;
using System.Collections.Generic;

namespace UPassistant.Models.Util
{
    /// <summary>
    /// 特殊日子: a greeting shown in the comment grid at start on a listed date.
    /// </summary>
    public class SpecailDay
    {
        private static readonly Dictionary<string, string> days = new Dictionary<string, string>
        {
            { "01-01", "元旦快乐！新的一年直播顺利~" },
            { "02-14", "情人节快乐！" },
            { "06-01", "儿童节快乐！" },
            { "10-01", "国庆节快乐！" },
            { "12-25", "圣诞节快乐！" },
        };

        /// <summary>
        /// The message for today, or null.
        /// </summary>
        public string runDayCheckAndGetMsg()
        {
            string msg;
            return days.TryGetValue(DateTime.Now.ToString("MM-dd"), out msg) ? msg : null;
        }
    }
}
