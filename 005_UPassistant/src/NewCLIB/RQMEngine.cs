using System.Collections.Generic;
using RQM;
using SelneDex;

namespace UPassistant.NewCLIB
{
    /// <summary>
    /// 点歌引擎
    /// </summary>
    public class RQMEngine
    {
        public bool Switch = false;
        public string spt = "233";
        public string adminspt = "666";
        public int RmkickTime = 60;
        public bool LimitPresonRQM = false;
        public int LimitCount = 2;
        public bool AllowAutoControl = false;
        public bool Use_KeyWord = false;
        public bool LrcSwitch = false;
        public int LrcOut = 1;
        public bool Use_163_eg = true;
        public bool Use_kuwo_eg = true;
        public bool Use_xiami_eg = true;
        public bool Use_5sing_sw_eg = true;

        public List<matchIDs> songCacheStu = new List<matchIDs>();

        public void ReceiveDanmu(DanmuInfo info)
        {
        }

        public void addWork(int work, int index)
        {
        }

        public void WriteList()
        {
        }
    }
}
