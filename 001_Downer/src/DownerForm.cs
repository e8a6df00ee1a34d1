/*
 * Downloads one song into the cache folder, either directly (qqmusic) or by loading a song page in
 * a hidden browser while NetCut reports the requests it makes. The constructor picks a server
 * prefix and a RequestComplete handler from the mode. When a handler sees an audio URL, it calls
 * download with the queued prefix, which streams the file to cache\<mID>.ms and writes a .ok
 * marker. timer1 ticks every 1000 ms and ends the job once the search (tag "err") or the download
 * (tag "dwn") runs past its limit. Every exit goes through closethis, which logs, notifies Program
 * and closes the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetCut;

namespace Downer
{
    public partial class DownerForm : Form
    {
        /// <summary>
        /// Each of these arrays holds a single settings value; element 0 is the prefix the
        /// constructor queues for its mode.
        /// </summary>
        private static string[] neteasyser =
{
    Properties.Settings.Default.neteasyser,
};


        private static string[] Vsing =
{
	Properties.Settings.Default.Vsing,
};

        private static string[] Xiami =
{
    Properties.Settings.Default.Xiami,
};
        /// <summary>
        /// RequestComplete handlers are attached in the constructor, Install runs after the mode
        /// switch, and Uninstall runs in FormClosed.
        /// </summary>
        NetCut.NetCut _NetCut = new NetCut.NetCut();

    /// <summary>
    /// Seconds counted by timer1; it resets to 0 when an audio URL is caught and again when
    /// download starts.
    /// </summary>
    int runningtime = 0;
        long C_id = 0;
        string allurl = "";
        string mID = "";
        string music="";
        string mode = "";
        string sUrl = "";

        string ssv = "";
        /// <summary>
        /// prot is the tick limit while searching (tag "err"); dlot is the limit while downloading
        /// (tag "dwn"), read from conf.ini and raised to at least 20.
        /// </summary>
        int prot = 60;
        int dlot = 20;
        bool isWaittingMode = false;
        WebClient client = new WebClient();

        string[] afb = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "o", "p", "q", "r", "s", "t", "u", "v" };
        /// <summary>
        /// The constructor queues at most one prefix; the handlers dequeue it to build the URL, and
        /// download dequeues again only to retry after a failure.
        /// </summary>
        System.Collections.Generic.Queue<string> now_servers = new System.Collections.Generic.Queue<string>();
        public const int INTERNET_OPTION_SECURITY_CERTIFICATE = 35;
        public const int HTTP_QUERY_SET_COOKIE = 43;
        public const int HTTP_QUERY_COOKIE = 44;
        public const int INTERNET_OPTION_HTTP_DECODING = 65;
         string[] QQser = new string[] { Properties.Settings.Default.QQser ,
                                        "http://cc.stream.qqmusic.qq.com/C200",
                                    };
        /// <summary>
        /// Appended to mID to form the request path under QQser[0].
        /// </summary>
        string qqmusicfkey = ".m4a?vkey=YOUR_VKEY&guid=8098422680&fromtag=0";

        public DownerForm(long id, string url, string musicid, string emode,string name)
        {
            InitializeComponent();
            
            this.C_id = id;
            this.mID = musicid;
            this.mode = emode;
            this.sUrl = url;
            this.music = name;
            // Starting in "err" makes the first ticks measure the search for an audio URL against
            // prot.
            this.timer1.Tag = "err";
            try
            {
                switch (this.mode)
                {
                    case "xiamimusic":
                        now_servers.Enqueue(Xiami[0]);
                        _NetCut.RequestComplete += _NetCut_RequestComplete;
                        break;
                    case "163music":
                        now_servers.Enqueue(neteasyser[0]);
                        _NetCut.RequestComplete += neteasy_NetCut_RequestComplete;
                        break;
                    case "qqmusic":
                        // qqmusic uses no handler and runs download synchronously inside the
                        // constructor; with nothing queued, a failed request goes straight to
                        // closethis.
                        this.download(QQser[0],this.mID + qqmusicfkey, this.mID);
                        break;
                    case "5sing":
                        now_servers.Enqueue(Vsing[0]);
                        _NetCut.RequestComplete += _NetCut_RequestComplete;
                        break;
                    default:
                        this.closethis(music + ":模式错误");
                        break;
                }
            }
            catch (Exception e1)
            {
                this.closethis(music+":模式错误");
            };
            _NetCut.Install();
            this.ShowInTaskbar = false;
            Hide();
            try
            {
                // If the value does not parse, TryParse leaves dlot at 0; since 0 < 20, dlot
                // becomes 20 and "20" is written back to conf.ini.
                int.TryParse(IniHelper.ReadIniKeys("user", "DownLoadOverTimeThenShutDown", AppDomain.CurrentDomain.BaseDirectory + "conf.ini"), out dlot);
                if (dlot < 20)
                {
                    dlot = 20;
                    IniHelper.WriteIniKeys("user", "DownLoadOverTimeThenShutDown", "20", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                }
            }
            catch (Exception e1)
            {
                //ignore
            }
        }

        private void DownerForm_Load(object sender, EventArgs e)
        {
            // Starting the timer before navigating means a page that never yields an audio URL
            // still closes after prot ticks.
            this.timer1.Start();
            try
            {
                webBrowser1.Navigate(this.sUrl);
                if (mID == "" || mID == string.Empty)
                {
                    this.closethis("没有音乐ID");
                }
                if (sUrl == "" || sUrl == string.Empty)
                {
                    this.closethis("没有下载页面路径");
                }
            }
            catch (Exception e1)
            {
                LogHelper.WirteLog(e1.Source + "\n" + e1.Message);
                return;
            }

            
        }
        /// <summary>
        /// An empty logmsg skips logging, so the success path leaves no log file.
        /// </summary>
        private void closethis(string logmsg="")
        {
            if (logmsg!="")
            {
                // Deleting first makes cache\<mID>.log hold only the latest message rather than a
                // history.
                if (File.Exists(Application.StartupPath + "\\cache\\" + mID + ".log"))
                {
                    File.Delete(Application.StartupPath + "\\cache\\" + mID + ".log");
                }
                File.AppendAllText(Application.StartupPath + "\\cache\\" + mID + ".log", logmsg);
            }
            // Closing raises FormClosed, which uninstalls NetCut.
            Downer.Program.Stop(this.C_id);
            Downer.Program.inPorcess = false;
            this.Close();
        }
        
        /// <summary>
        /// Builds the full URL from server prefix and path, copies the response into
        /// cache\&lt;musicID&gt;.ms, and on any request or copy error retries with the next queued
        /// prefix.
        /// </summary>
        private void download(string sers, string URLAddress,string musicID)
        {
            if (musicID == string.Empty || musicID == "")
            {
                MessageBox.Show("Sorry,no MusicID that can't download the music in your storge!");
                this.closethis("");
                return;
            }
            // Every attempt, including retries, appends its URL to music.log.
            this.allurl = sers + URLAddress;
            File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "music.log", allurl + "\n");
            webBrowser1.Navigate("");
            // Switching the tag and zeroing runningtime restarts the timeout, now measured against
            // dlot.
            this.timer1.Tag = "dwn";
            this.runningtime = 0;
            string dwnpath = Application.StartupPath + "\\cache\\" + musicID + ".ms";
            try
            {
                HttpWebRequest RPayC = (HttpWebRequest)WebRequest.Create(sers + URLAddress);
                HttpWebResponse util_Response = (HttpWebResponse)RPayC.GetResponse();
                long totalDownloadedByte = util_Response.ContentLength;
                Stream stream_rece = util_Response.GetResponseStream();
                Stream stream_send = new FileStream(dwnpath, FileMode.Create);
                long totalByte = 0;
                byte[] buffer = new byte[1024];
                int istotalByte = stream_rece.Read(buffer, 0, buffer.Length);
                while (istotalByte > 0)
                {
                    totalByte = istotalByte + totalByte;
                    // Application.DoEvents lets timer1 tick during this synchronous loop, so a
                    // download that passes dlot seconds can be closed mid-transfer.
                    Application.DoEvents();
                    stream_send.Write(buffer, 0, istotalByte);
                    istotalByte = stream_rece.Read(buffer, 0, buffer.Length);
                    string proc = ((float)totalByte / (float)totalDownloadedByte).ToString();
                    Application.DoEvents();
                }
                stream_send.Close();
                stream_rece.Close();
            }
            catch (Exception)
            {
                // Retry is recursive; once the queue is empty the job ends with a log message.
                if (this.now_servers.Count > 0)
                {
                    this.download(this.now_servers.Dequeue(), URLAddress, musicID);
                }
                else
                {
                    closethis(music + ":试过很多服务器下载都不行");
                }
                return;
            }
            //写测试文件
            try
            {
                // The marker is truncated and rewritten with ssv; it is only reached after the
                // copy loop reads the response stream to its end.
                FileStream filestream = File.Open(dwnpath + ".ok", FileMode.OpenOrCreate);
                filestream.Seek(0, SeekOrigin.Begin);
                filestream.SetLength(0);
                filestream.Close(); StreamWriter stream = new StreamWriter(File.Open(dwnpath + ".ok", FileMode.OpenOrCreate), Encoding.UTF8);
                stream.Write(ssv);
                stream.Flush();
                stream.Close();
            }
            catch (Exception ex)
            {

                throw;
            }
            // Success closes with no message, so no .log file is written.
            this.closethis();
        }
        #region netCut新增代码
        private void _NetCut_RequestComplete(object sender, NetTab e)
        {
            try
            {
                // reg and reg3 require the extension at the end, but reg2 has no $ anchor, so
                // "mp3" anywhere matches, e.g. "x.mp3?k=1". An unescaped "." matches any
                // character.
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"(.*).aac$");
                System.Text.RegularExpressions.Regex reg2 = new System.Text.RegularExpressions.Regex(@"(.*).mp3");
                System.Text.RegularExpressions.Regex reg3 = new System.Text.RegularExpressions.Regex(@"(.*).wma$");
                if (reg.IsMatch(e.Url))
                {
                    this.runningtime = 0;
                    // If a later URL also matches, the queue is already empty, so Dequeue throws
                    // and the empty catch ignores it.
                    this.download(this.now_servers.Dequeue(), e.Url, this.mID);
                }
                else if (reg2.IsMatch(e.Url))
                {
                    this.runningtime = 0;
                    this.download(this.now_servers.Dequeue(), e.Url, this.mID);
                }
                else if (reg3.IsMatch(e.Url))
                {
                    this.runningtime = 0;
                    this.download(this.now_servers.Dequeue(), e.Url, this.mID);
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// For 163music, only URLs ending in "mp3" count; this handler has no try/catch around
        /// Dequeue or download.
        /// </summary>
        void neteasy_NetCut_RequestComplete(object sender, NetTab e)
        {
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"(.*).mp3$");
            if (reg.IsMatch(e.Url))
            {
                this.runningtime = 0;
                this.download(this.now_servers.Dequeue(), e.Url, this.mID);
            }
        }
        #endregion
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.runningtime++;
            string logstr = "";
            // Only "dwn" and "err" can close the form; the tag decides which limit applies.
            switch (this.timer1.Tag.ToString())
            {
                case "dwn":
                    if (this.runningtime >= this.dlot)
                    {
                        logstr = music + ":音乐下载超时，超出设定的" + this.dlot + "秒自动放弃！";
                        closethis(logstr);
                    }
                    break;
                case "err":
                    if (this.runningtime >= this.prot)
                    {
                        logstr = music + ":寻找对应歌曲下载地址超时，服务器可能跪了~！";
                        closethis(logstr);
                    }
                    break;
                default:
                    logstr = music + ":未知错误！";
                    break;
            }
        }

        private void DownerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes the request hook installed in the constructor once the form has closed.
            _NetCut.Uninstall();
        }
    }
}
