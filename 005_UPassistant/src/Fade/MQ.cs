/*
 * Plain data holders for a room record, one static shared room instance, and a record of three
 * post strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Windows.Interop;
using UPassistant.Fade;

namespace UPassistant.Fade
{
    public struct LiveRoom
    {
        public string MQHTML;
        public List<int> yd_id;
        public string roomid;
    }

    static class TMQ
    {
        /// <summary>
        /// Static and mutable, so every caller shares it; until assigned, its strings and list are
        /// null.
        /// </summary>
        public static LiveRoom LRC;
    }

    struct postItem
    {
        public string postData;
        public string postUrl;
        public string GOP;
    }
}
