using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using RQM;
using SelneDex;
using UPassistant.Models;

namespace UPassistant.NewCLIB
{
    /// <summary>
    /// 点歌引擎: takes song requests from the comments, finds each song through the music search
    /// service (conf.ini MusicApi), has Downer.exe download it into cache\, lists it on the main
    /// window and in the OBS list, and plays the ready songs in turn.
    /// </summary>
    public class RQMEngine
    {
        public bool Switch = false;
        public string spt = "233";
        public string adminspt = "666";
        /// <summary>
        /// Seconds a song may take to become ready before it leaves the list.
        /// </summary>
        public int RmkickTime = 60;
        public bool LimitPresonRQM = false;
        public int LimitCount = 2;
        public bool AllowAutoControl = false;
        public bool Use_KeyWord = false;
        public bool LrcSwitch = false;
        /// <summary>
        /// 1: the current lyric line; 2: several lines.
        /// </summary>
        public int LrcOut = 1;
        public bool Use_163_eg = true;
        public bool Use_kuwo_eg = true;
        public bool Use_xiami_eg = true;
        public bool Use_5sing_sw_eg = true;

        /// <summary>
        /// The songs of the list, in the order of the main window's list.
        /// </summary>
        public List<matchIDs> songCacheStu = new List<matchIDs>();

        /// <summary>
        /// What the engine knows of each song of songCacheStu, at the same index.
        /// </summary>
        private List<songstate> states = new List<songstate>();

        private readonly object listLock = new object();
        private Timer timer;
        private int ticking;
        private long downerId;
        private LryRead lyrics = new LryRead();

        private class songstate
        {
            public string owner;
            public string status;
            public bool ready;
            public bool failed;
            public bool playing;
            public DateTime added;
        }

        private static string CacheDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + "cache\\"; }
        }

        private static string MusicApi
        {
            get
            {
                string api = global::IniHelper.ReadIniKeys("user", "MusicApi", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                return (api == "" ? "http://www.selvotia.com/musicapi" : api).TrimEnd('/');
            }
        }

        #region 弹幕指令
        /// <summary>
        /// One comment of the live room; obeyed while Switch is on.
        /// </summary>
        public void ReceiveDanmu(DanmuInfo info)
        {
            if (!Switch || info.type == "system" || info.type == "gift" || info.logtext == null)
                return;
            startTimer();
            CMDClass.RQM_CMD cmd = new CMDClass.RQM_CMD(' ', spt, adminspt);
            string text = info.logtext.Trim();
            CMDClass.RQM_CMD.Ptr ptr = cmd.GetFuncCode(text);
            switch (ptr)
            {
                case CMDClass.RQM_CMD.Ptr.RequestMusic:
                    string name = cmd.GetMatchValueOne(ptr, text).Trim();
                    ThreadPool.QueueUserWorkItem(_ => request(info.nickname, name));
                    break;
                case CMDClass.RQM_CMD.Ptr.CancelMusic:
                    cancel(info.nickname);
                    break;
                case CMDClass.RQM_CMD.Ptr.AdminCutMusic:
                    if (AllowAutoControl)
                        App.DoMC.PressCutMusicButton();
                    break;
                case CMDClass.RQM_CMD.Ptr.AdminDeleteMusic:
                    int number;
                    if (AllowAutoControl && int.TryParse(cmd.GetMatchValueOne(ptr, text).Trim(), out number))
                        addWork(3, number - 1);
                    break;
                case CMDClass.RQM_CMD.Ptr.AdminCallRobot:
                    if (AllowAutoControl)
                        App.DoMC.BOT_Trun_ON_or_OFF();
                    break;
            }
        }

        private void request(string owner, string name)
        {
            try
            {
                if (name == "")
                    return;
                string blackFile = App.mydocdir + "黑名单.txt";
                if (Use_KeyWord)
                    name = KeyWordOf(name, App.mydocdir + "关键词.kw");
                if (OverLimit(owner) || IsBlack(null, name, blackFile))
                    return;
                matchIDs? hit = Search(name);
                if (hit == null || IsBlack(hit.Value.mid, hit.Value.name, blackFile))
                    return;
                matchIDs song = hit.Value;
                lock (listLock)
                {
                    songCacheStu.Add(song);
                    states.Add(new songstate { owner = owner, status = "下载中", added = DateTime.Now });
                }
                App.DoMC.AddItemToMusicList(song.name, "下载中", song.mode, owner);
                Process.Start(new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "Downer.exe",
                    Interlocked.Increment(ref downerId) + " \"" + song.custom_link + "\" " + song.mid + " " + song.mode + " \"" + song.name.Replace("\"", "") + "\"")
                {
                    UseShellExecute = false
                });
                WriteList();
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("点歌异常", ex);
            }
        }

        /// <summary>
        /// 取消点歌: the requester's latest song that is not playing leaves the list.
        /// </summary>
        private void cancel(string owner)
        {
            int index;
            lock (listLock)
            {
                index = states.FindLastIndex(s => s.owner == owner && !s.playing);
            }
            if (index >= 0)
                addWork(3, index);
        }
        #endregion

        #region 点歌规则
        /// <summary>
        /// The song name for a keyword of the keyword file (XML Main/KeyWord, as EDDRWindow saves
        /// it), else the name itself.
        /// </summary>
        public string KeyWordOf(string name, string keyWordFile)
        {
            if (!File.Exists(keyWordFile))
                return name;
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(keyWordFile);
            foreach (System.Xml.XmlNode item in xmldoc.SelectNodes("/Main/KeyWord"))
            {
                if (item.Attributes["keyword"] != null && item.Attributes["keyword"].Value == name)
                    return item.InnerText;
            }
            return name;
        }

        /// <summary>
        /// With LimitPresonRQM, true when the requester already has LimitCount songs in the list.
        /// </summary>
        public bool OverLimit(string owner)
        {
            lock (listLock)
            {
                return LimitPresonRQM && states.FindAll(s => s.owner == owner).Count >= LimitCount;
            }
        }

        /// <summary>
        /// True when the blacklist file (lines "mid|name") holds the song's id or name.
        /// </summary>
        public bool IsBlack(string mid, string name, string blackFile)
        {
            if (!File.Exists(blackFile))
                return false;
            foreach (string line in File.ReadAllLines(blackFile, Encoding.UTF8))
            {
                string[] f = line.Split('|');
                if ((mid != null && f[0] == mid) || (f.Length > 1 && f[1] == name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches the enabled engines in turn; the first hit, or null.
        /// </summary>
        public matchIDs? Search(string name)
        {
            string[] engines = { Use_163_eg ? "163" : null, Use_kuwo_eg ? "kuwo" : null, Use_xiami_eg ? "xiami" : null, Use_5sing_sw_eg ? "5sing" : null };
            foreach (string engine in engines)
            {
                if (engine == null)
                    continue;
                try
                {
                    using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        JArray found = JArray.Parse(web.DownloadString(MusicApi + "/search?engine=" + engine + "&name=" + Uri.EscapeDataString(name)));
                        if (found.Count > 0)
                        {
                            JToken s = found[0];
                            return new matchIDs { mid = (string)s["mid"], name = (string)s["name"], artis = (string)s["artist"], custom_link = (string)s["url"], mode = (string)s["mode"] };
                        }
                    }
                }
                catch (Exception ex)
                {
                    // this engine is not reachable: the next one is asked
                }
            }
            return null;
        }

        /// <summary>
        /// The lyrics (LRC text) of a song from the music search service, or "".
        /// </summary>
        public string GetLyric(string mid)
        {
            try
            {
                using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return web.DownloadString(MusicApi + "/lyric?mid=" + Uri.EscapeDataString(mid));
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// The song list through the OBS template: the part in {} repeats per song with [序号],
        /// [引擎], [歌名] and [状态], and the songs stand at [列表]; [前缀] is the request prefix.
        /// </summary>
        public string RenderList(string template)
        {
            int open = template.IndexOf('{'), close = template.IndexOf('}', open + 1);
            string item = open >= 0 && close > open ? template.Substring(open + 1, close - open - 1) : "";
            string text = open >= 0 && close > open ? template.Remove(open, close - open + 1) : template;
            StringBuilder songs = new StringBuilder();
            lock (listLock)
            {
                for (int i = 0; i < songCacheStu.Count; i++)
                {
                    if (i > 0)
                        songs.Append('\n');
                    songs.Append(item.Replace("[序号]", (i + 1).ToString()).Replace("[引擎]", songCacheStu[i].mode)
                        .Replace("[歌名]", songCacheStu[i].name).Replace("[状态]", i < states.Count ? states[i].status : ""));
                }
            }
            return text.Replace("[前缀]", spt).Replace("[列表]", songs.ToString());
        }
        #endregion

        #region 列表
        /// <summary>
        /// 2: clear the list and stop; 3: remove song index; 4: blacklist song index and remove it.
        /// </summary>
        public void addWork(int work, int index)
        {
            bool stop = false;
            lock (listLock)
            {
                if (work == 2)
                {
                    stop = states.Exists(s => s.playing);
                    songCacheStu.Clear();
                    states.Clear();
                }
                else if ((work == 3 || work == 4) && index >= 0 && index < songCacheStu.Count)
                {
                    if (work == 4)
                    {
                        Directory.CreateDirectory(App.mydocdir);
                        File.AppendAllText(App.mydocdir + "黑名单.txt", songCacheStu[index].mid + "|" + songCacheStu[index].name + "\r\n", Encoding.UTF8);
                    }
                    stop = states[index].playing;
                    songCacheStu.RemoveAt(index);
                    states.RemoveAt(index);
                }
                else
                {
                    return;
                }
            }
            if (stop)
                App.musicPlayer._doStop();
            refreshView();
            WriteList();
        }

        /// <summary>
        /// Writes the list through the OBS template (obs点歌模板.txt) into obs点歌列表.txt and shows
        /// it on the overlay.
        /// </summary>
        public void WriteList()
        {
            try
            {
                Directory.CreateDirectory(App.mydocdir);
                string templateFile = App.mydocdir + "obs点歌模板.txt";
                string text = RenderList(File.Exists(templateFile) ? File.ReadAllText(templateFile) : "{[序号].[[引擎]][歌名]->[状态]}[列表]");
                File.WriteAllText(App.mydocdir + "obs点歌列表.txt", text);
                if (App.osd != null)
                    App.osd.Dispatcher.BeginInvoke(new Action(() => App.osd.ShowList(text)));
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("写出点歌列表异常", ex);
            }
        }

        /// <summary>
        /// The main window's list rebuilt from the engine's.
        /// </summary>
        private void refreshView()
        {
            List<string[]> rows = new List<string[]>();
            lock (listLock)
            {
                for (int i = 0; i < songCacheStu.Count; i++)
                    rows.Add(new[] { songCacheStu[i].name, states[i].status, songCacheStu[i].mode, states[i].owner });
            }
            App.DoMC.ClearList();
            foreach (string[] r in rows)
                App.DoMC.AddItemToMusicList(r[0], r[1], r[2], r[3]);
        }

        /// <summary>
        /// Sets a song's status under the list lock; the main window is told after the lock is
        /// left (shown), since the window's thread may be waiting for the lock.
        /// </summary>
        private void setStatus(int index, string status, List<object[]> shown)
        {
            states[index].status = status;
            shown.Add(new object[] { index, status, songCacheStu[index].mode });
        }

        private void showStatus(List<object[]> shown)
        {
            foreach (object[] s in shown)
                App.DoMC.AddItemStatus((int)s[0], (string)s[1], (string)s[2]);
        }
        #endregion

        #region 下载与播放
        private void startTimer()
        {
            if (timer != null)
                return;
            App.musicPlayer.PlaybackStopped += MusicPlayer_PlaybackStopped;
            timer = new Timer(_ => tick(), null, 1000, 1000);
        }

        /// <summary>
        /// Once a second: downloads that finished or failed, songs that took too long, the next song
        /// to play and the progress of the one playing.
        /// </summary>
        private void tick()
        {
            if (Interlocked.Exchange(ref ticking, 1) == 1)
                return;
            try
            {
                bool kicked = false;
                int next = -1, playing = -1;
                List<object[]> shown = new List<object[]>();
                lock (listLock)
                {
                    for (int i = states.Count - 1; i >= 0; i--)
                    {
                        songstate s = states[i];
                        string mid = songCacheStu[i].mid;
                        if (s.playing)
                            playing = i;
                        if (s.ready)
                            continue;
                        if (File.Exists(CacheDir + mid + ".ms.ok"))
                        {
                            s.ready = true;
                            setStatus(i, "等待播放", shown);
                        }
                        else if (!s.failed && File.Exists(CacheDir + mid + ".log"))
                        {
                            s.failed = true;
                            string[] log = File.ReadAllText(CacheDir + mid + ".log", Encoding.UTF8).Split(new[] { ':' }, 2);
                            setStatus(i, log[log.Length - 1], shown);
                        }
                        else if ((DateTime.Now - s.added).TotalSeconds > RmkickTime)
                        {
                            songCacheStu.RemoveAt(i);
                            states.RemoveAt(i);
                            kicked = true;
                        }
                    }
                    if (playing < 0)
                        next = states.FindIndex(s => s.ready);
                }
                if (kicked)
                    refreshView();
                else
                    showStatus(shown);
                if (playing >= 0)
                    progress();
                else if (next >= 0 && App.musicPlayer.GetPlayerStu() == MusicPlayer.PlayerStatus.Stopped)
                    play(next);
                if (shown.Count > 0 || kicked)
                    WriteList();
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("点歌引擎异常", ex);
            }
            finally
            {
                ticking = 0;
            }
        }

        private void play(int index)
        {
            matchIDs song;
            lock (listLock)
            {
                song = songCacheStu[index];
                states[index].playing = true;
            }
            TimeSpan total;
            try
            {
                total = App.musicPlayer.Play(CacheDir + song.mid + ".ms");
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("播放异常", ex);
                total = TimeSpan.MaxValue;
            }
            if (total == TimeSpan.MaxValue || (App.musicPlayer.OverLimitLength > 0 && total.TotalMinutes > App.musicPlayer.OverLimitLength))
            {
                // too long (or not playable): skipped, the stop removes it
                App.musicPlayer._doStop();
                if (total == TimeSpan.MaxValue)
                    MusicPlayer_PlaybackStopped(this, null);
                return;
            }
            List<object[]> shown = new List<object[]>();
            lock (listLock)
            {
                setStatus(index, "正在播放", shown);
            }
            showStatus(shown);
            if (LrcSwitch)
                lyrics.Load(GetLyric(song.mid));
            App.DoMC.EnableButtons(true);
            WriteList();
        }

        private void progress()
        {
            TimeSpan[] times = App.musicPlayer.GetTimes();
            App.DoMC.MusicBoxCtr("playing", new[] { times[0].ToString(@"mm\:ss"), times[1].ToString(@"mm\:ss") });
            if (LrcSwitch)
                lyrics.Show(times[0], LrcOut);
        }

        /// <summary>
        /// A song ended or was cut: it leaves the list, and the next plays on the next tick.
        /// </summary>
        private void MusicPlayer_PlaybackStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            lock (listLock)
            {
                int index = states.FindIndex(s => s.playing);
                if (index >= 0)
                {
                    songCacheStu.RemoveAt(index);
                    states.RemoveAt(index);
                }
            }
            App.DoMC.MusicBoxCtr("stoped", new[] { "00:00" });
            App.DoMC.EnableButtons(false);
            if (LrcSwitch)
                lyrics.Clear();
            refreshView();
            WriteList();
        }
        #endregion
    }
}
