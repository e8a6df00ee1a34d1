/*
 * Three IOsd implementations that take danmaku strings through AddDM and show them in different
 * ways. INGAMEShow keeps the most recent rows in a list and, while running, writes them under a
 * room-count header into shared memory through a formatter. Osdmcshow shows a single block of text
 * in the danmushow window and alternates two tip lines on a 10-second timer. OsdShow queues
 * strings and stacks TextBlocks on the window's panel, scrolling old lines out and fading the
 * window after xiaoshi_time seconds without a new line. InitDM must run before the display
 * methods, because it creates the shared memory, timer handlers and panel settings they use.
 */
using InnerGame;
using InnerGame.Model;
using System;
using System.Collections.Generic;
using UPassistant.Models;

namespace UPassistant.ViewModels
{
    /// <summary>
    /// Writes danmaku into a shared-memory block rather than the danmushow window; InitDM hides
    /// that window's tip and text.
    /// </summary>
    public class INGAMEShow : IOsd
    {
        DMTypeEnum cdmml;

        danmushow danmushow;
        /// <summary>
        /// Rolling window of the most recent lines, capped at row entries by AddDM.
        /// </summary>
        private LinkedList<string> dm = new LinkedList<string>();
        private bool IsOff;
        private ShareMem thsm;
        private IGconfig config;
        private IFormater formater;

        public INGAMEShow(bool IsOff, danmushow danmushow, DMTypeEnum cdmml)
        {
            hex_color = "#FFFFFFFF";
            this.IsOff = IsOff;
            this.danmushow = danmushow;
            this.cdmml = cdmml;
            config = IGconfig.getInstance();
            config.Load();
            formater = new DefaultFormater();
            // The font style, size and colour come from the loaded IGconfig, not from the
            // constructor arguments.
            formater.setFont(config._igfontstyle, config._igfontsize, config._igfontcolor);
            
        }

        public double textopt { get; set; }
        public int xiaoshi_time { get; set; }
        public string hex_color { get; set; }
        public int font_size { get; set; }

        /// <summary>
        /// Default cap of 9 lines, returned by GetTt_row and used by AddDM.
        /// </summary>
        private int row = 9;
       
        
        public void AddDM(string v, bool IsNewNow, DMTypeEnum NowMode)
        {
            // Trims before appending. With row 9 and 9 lines already stored, the oldest is removed
            // and the new one becomes the ninth. Only one entry is removed per call, and the
            // IsNewNow and NowMode arguments are not used here.
            if (dm.Count + 1 > GetTt_row())
            {

                dm.RemoveFirst();
            }
            dm.AddLast(v);

        }

        public void ClearDM()
        {
            dm.Clear();
            // thsm is created only in InitDM, so this method needs InitDM to have run first.
            // Clearing isStarted makes the isStarted checks in ShowGroup fail afterwards unless
            // the flag is set again.
            if (thsm.isStarted)
            {
                thsm.isStarted = false;
                thsm.clearLines();
            }
        }

        public int GetDMQCount()
        {
            if (dm != null)
            {
                return dm.Count;
            }
            // -1 would mean there is no list, but dm is created with the object.
            return -1;
        }

        public System.Windows.Media.FontFamily GetNowFont()
        {
            return new System.Windows.Media.FontFamily(config._igfontstyle);
        }

        public bool GetOFF()
        {
            return IsOff;
        }

        public int GetTt_row()
        {
            return row;
        }

        public void InitDM()
        {
            this.danmushow.top_tips.Opacity=0;
            this.danmushow.osdText.Opacity = 0;

            config.Load();

            // Re-created on each InitDM call under a fixed name with size 2048. isStarted reports
            // whether the block opened, and every write checks it first.
            thsm = new InnerGame.ShareMem();
            thsm.Init("ForObsAPPCSWrite",2048);

            if (thsm.isStarted)
            {
                string[] lines = new string[] { "UP主助手-游戏内弹幕启动" };
                thsm.writeLines(formater, lines);
            }



        }

        public void SetNowFont(System.Windows.Media.FontFamily NowFont)
        {
            // The argument is ignored; the formatter's font is reset from the config values.
            formater.setFont(config._igfontstyle, config._igfontsize, config._igfontcolor);
        }

        public void SetOFF(bool off)
        {
            IsOff = off;
        }

        public void SetTimerStart()
        {
            
        }

        public void SetTimerStop()
        {
            
        }

        public void SetTt_row(int row)
        {
            this.row = row;
        }

        public void ShowGroup()
        {
            if (thsm.isStarted)
            {
                // The array is one slot longer than the list, and CopyTo starts at index 1 to
                // leave slot 0 for the header. With 3 stored lines, the array holds 4 entries: the
                // header at 0 and the lines at 1 to 3.
                string[] lines = new string[dm.Count + 1];
                dm.CopyTo(lines, 1);
                // The header carries the current room head count read from App.B_eg.
                lines[0] = "【UP主助手报告当前房间人数："+App.B_eg.RoomPeopleCount+"】";
               
                thsm.writeLines(formater, lines); 
            
            
            }

        }

        public void ShowOne()
        {
            
        }

        public void TestAndApplication(string FontName, double _textopt)
        {
        }

        public void Wait_DMTW()
        {
            // Blocks the calling thread, rewriting the whole list every 500 ms while it is
            // non-empty, until another thread calls SetOFF(true).
            while (!GetOFF())
            {
                if (GetDMQCount() > 0)
                {
                    ShowGroup();
                }
                System.Threading.Thread.Sleep(500);
            }
        }
    }

    /// <summary>
    /// Shows one whole text, replaced on each AddDM, in the danmushow window and rotates two tip
    /// lines above it.
    /// </summary>
    class Osdmcshow : IOsd
    {
        /// <summary>
        /// Opacity applied to the window's background element (bgt) by InitDM.
        /// </summary>
        private double MusicListBackgroundOPT = 0.7;

        private danmushow dmsf;
        private bool off;


        private System.Timers.Timer rchtimer;

        private string tips1 = "自助点歌开启中！主播可以用OBS导入文本";
        private string tips2 = "房管切歌方式：输入666+空格+切歌";

        private string list;
        private int tt_row;
        

        private System.Windows.Media.FontFamily now_font;

        public int xiaoshi_time { get; set; }

        public double textopt { get; set; }

        public string hex_color { get; set; }

        public int font_size { get; set; }

        public Osdmcshow(bool IsOff, danmushow dmsf, DMTypeEnum cdmml)
        {
            this.dmsf = dmsf;
            rchtimer = new System.Timers.Timer();
            // Stored and returned by GetTt_row, but the displayed height depends on the number of
            // text lines, not on this value.
            tt_row = 10;
            off = IsOff;

            
        }

        public void AddDM(string v, bool IsNewNow, DMTypeEnum NowMode)
        {
            // Replaces the previous text rather than appending to it, and shows it at once.
            this.list = v;
            ShowOne();
        }

        public void ClearDM()
        {
            list = "";
        }

        public int GetDMQCount()
        {
            // Always 0, because there is no queue here; AddDM displays immediately.
            return 0;
        }

        public System.Windows.Media.FontFamily GetNowFont()
        {
            return now_font;
        }

        public bool GetOFF()
        {
            return off;
        }

        public int GetTt_row()
        {
            return tt_row;
        }

        public void InitDM()
        {
            // The tips change every 10,000 ms (10 s). Elapsed fires on a thread-pool thread, which
            // is why the handler marshals onto the window's Dispatcher.
            rchtimer.Interval = 10000;
            rchtimer.Elapsed += Rchtimer_Elapsed;
            rchtimer.Start();
            dmsf.Opacity = 1;
            dmsf.bgt.Opacity = this.MusicListBackgroundOPT;

            // The chained assignment sets the panel, text and tips to fully opaque.
            dmsf.dmpanel.Opacity = dmsf.osdText.Opacity = dmsf.top_tips.Opacity = 1;
        }

        private void Rchtimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            dmsf.Dispatcher.Invoke(new Action(() =>
            {
                // Alternates the tips. If tips1 is showing, switch to tips2. Otherwise tips1 is
                // rebuilt with the current App.RQM.spt prefix, so a changed prefix appears on the
                // next cycle. Because the comparison uses the rebuilt string, the alternation
                // keeps working after the rebuild.
                if (dmsf.top_tips.Text == tips1)
                {
                    dmsf.top_tips.Text = tips2;

                }
                else
                {
                    tips1 = "自助点歌开启！格式：" + App.RQM.spt + "+空格+歌名/网易ID";
                    dmsf.top_tips.Text = tips1;
                }
            }));
        }

        public void SetNowFont(System.Windows.Media.FontFamily NowFont)
        {
            now_font = NowFont;
        }

        public void SetOFF(bool off)
        {
            // Turning off stops the timer and hides the text. Turning back on only clears the
            // flag; opacity comes back through InitDM and the timer through SetTimerStart.
            if (off)
            {
                SetTimerStop();
                dmsf.dmpanel.Opacity = dmsf.osdText.Opacity = dmsf.top_tips.Opacity = 0;
            }
            this.off = off;
        }

        public void SetTimerStart()
        {
            rchtimer.Start();
        }

        public void SetTimerStop()
        {
            rchtimer.Stop();
        }

        public void SetTt_row(int row)
        {
            this.tt_row = row;
        }

        public void ShowGroup()
        {
            
        }

        public void ShowOne()
        {
            dmsf.Dispatcher.Invoke(new Action(() =>
            {
                // Toggling Topmost re-applies always-on-top, so the window returns above others.
                dmsf.Topmost = false;
                dmsf.Topmost = true;
                dmsf.osdText.Text = this.list;
                // The height allows 20 px per line plus 32, so 5 lines give 5 * 20 + 32 = 132. The
                // width is fixed at 400.
                int nowheight = dmsf.osdText.Text.Split('\n').Length * 20+32;
                dmsf.Height = nowheight;
                dmsf.Width = 400;
            }));
        }

        public void TestAndApplication(string FontName, double _textopt)
        {
        }

        public void Wait_DMTW()
        {
            // Returns at once after starting the tip timer, unlike the looping versions in the
            // other classes.
            SetTimerStart();
        }
    }

    /// <summary>
    /// Desktop overlay that stacks each queued line as its own TextBlock in dmsf.dmpanel and fades
    /// the window out when lines stop arriving.
    /// </summary>
    class OsdShow : IOsd
    {
        /// <summary>
        /// When true, the fade-out also removes every line from the panel.
        /// </summary>
        private bool AutoClear;

        private bool hasNew;

        /// <summary>
        /// Row index for the next line. It grows up to tt_row and then stays there while older
        /// lines scroll off.
        /// </summary>
        private int row_c;

        private System.Windows.Media.FontFamily NowFont;

        /// <summary>
        /// AddDM fills this queue; ShowOne, run on worker threads started by Wait_DMTW, empties it.
        /// </summary>
        private Queue<string> dmq = new Queue<string>();

        private bool off;

        /// <summary>
        /// Fade-out timer. ShowOne restarts it on each line, so the fade happens xiaoshi_time
        /// seconds after the last one.
        /// </summary>
        private System.Timers.Timer danrudanchu = new System.Timers.Timer();

        private danmushow dmsf;

        private int tt_row;


        public double textopt { get;  set; }

        public int xiaoshi_time { get;  set; }

        public string hex_color { get;  set; }

        public int font_size { get;  set; }

        public OsdShow(bool IsOff, danmushow dmsf, DMTypeEnum cdmml)
        {
            this.off = IsOff;
            this.dmsf = dmsf;

            this.xiaoshi_time = 5;//默认5秒
            tt_row = 9;

            // Starts from the font picked by readInitFont until InitDM loads the configured one.
            NowFont = readInitFont();
        }

        public bool GetOFF()
        {
            return off;
        }

        public void SetOFF(bool off)
        {
            if (off)
            {
                // Empties the panel before stopping the fade timer.
                ClearDM();
                SetTimerStop();
            }
            this.off = off;
        }

        public void AddDM(string v, bool IsNewNow, DMTypeEnum NowMode)
        {


            // Lines arriving while off are dropped, not queued for later.
            if (off)
            {
                return;
            }

            // Rewrites the "弹幕：" label inside the text as " 说: " before display.
            v=v.Replace("弹幕："," 说: ");

            dmq.Enqueue(v);
            hasNew = IsNewNow;




        }

        public void InitDM()
        {
            // The handler is attached on every InitDM call.
            danrudanchu.Elapsed += new System.Timers.ElapsedEventHandler(danrudanchu_Elapsed);

            Models.IniIO tools = new Models.IniIO();
            this.SetNowFont(new System.Windows.Media.FontFamily(
                tools.ReadIniKeys("user", "Font", AppDomain.CurrentDomain.BaseDirectory + "conf.ini")));
            string autoclearstr = tools.ReadIniKeys("user", "AutoClear", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            // Only the exact value "1" enables AutoClear; a missing or different value disables
            // it.
            this.AutoClear = autoclearstr == "1" ? true : false;
            //FontColour
            try
            {
                string fonCstr = tools.ReadIniKeys("user", "FontColour", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                if (!String.IsNullOrEmpty(fonCstr))
                {
                    // A colour string that cannot be parsed throws, and the empty catch then
                    // leaves FontColour as it was. An empty value falls back to white.
                    System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(fonCstr);
                    System.Windows.Media.Color mcc = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                    this.dmsf.FontColour = new System.Windows.Media.SolidColorBrush(mcc);
                }
                else
                {
                    this.dmsf.FontColour = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }

            }
            catch (Exception)
            { }


            double twdata = 0;
            // A missing or non-numeric TextOPT gives 1. This value is the opacity the window fades
            // in to.
            this.textopt = double.TryParse(tools.ReadIniKeys("user", "TextOPT", AppDomain.CurrentDomain.BaseDirectory + "conf.ini"), out twdata) ? twdata : 1;


            string fontName = null;

            if (fontName == "")
            {
                fontName = "Mircosoft YaHei UI";
                tools.WriteIniKeys("user", "Font", fontName, AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            }

            this.NowFont = this.GetNowFont();

            // font_size is 0 unless set beforehand, so it normally becomes 18 here. Any value
            // below 5 is treated as unset.
            if (this.font_size < 5)
            {
                this.font_size = 18;
            }
            // The timer still has its default 100 ms interval, so the window fades out almost at
            // once (and is cleared if AutoClear is set); ShowOne later sets the real interval.
            this.danrudanchu.Start();
            // Only the stacked panel lines stay visible; the background, tips and single text
            // block are hidden.
            this.dmsf.bgt.Opacity = 0;
            this.dmsf.top_tips.Opacity = 0;
            this.dmsf.osdText.Opacity = 0;
        }

        public void Wait_DMTW()
        {
            while (!GetOFF())
            {
                // More than 10 queued lines triggers a batch; otherwise one line is shown. Each
                // pass starts a fresh thread and goes back to sleep without waiting for it.
                if (GetDMQCount() > 10)
                {
                    var thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ShowGroup));

                    thread.Start();



                }
                else
                {
                    if (GetDMQCount() > 0)
                    {

                        var thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ShowOne));

                        thread.Start();
                    }
                }
                System.Threading.Thread.Sleep(300);

            }

        }
        public void ShowOne()
        {

            if (dmq.Count > 0)
            {

                // Null entries are skipped without touching the window.
                var rt = dmq.Dequeue();


                if (rt == null)
                {
                    return;//直接返回
                }


                try
                {

                    // Everything that touches the window runs on its Dispatcher, because this code
                    // runs on a worker thread.
                    dmsf.Dispatcher.Invoke(new Action(() =>
                    {


                        dmsf.Topmost = false;
                        dmsf.Topmost = true;
                        dmsf.Width = 650;

                        // Row height is the font size plus 6. With font_size 18, each row is 24 px
                        // and row_c 3 puts the line at top 72.
                        int offset = (this.font_size + 6);
                        int topset = (this.row_c * offset);

                        System.Windows.Controls.TextBlock t1 = new System.Windows.Controls.TextBlock();
                        t1.Text = rt;
                        // Lines containing the literal "[道具娘]" get the SP_OSDText style from the
                        // application resources; others get OSDText plus the configured colour.
                        // FindResource throws if the key is missing, and the catch below swallows
                        // that.
                        System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\[道具娘\]");
                        if (r.IsMatch(rt))
                        {
                            t1.Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("SP_OSDText");//高级样式
                        }
                        else
                        {
                            t1.Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("OSDText");
                            t1.Foreground = this.dmsf.FontColour;
                        }

                        t1.FontSize = this.font_size;
                        t1.FontFamily = NowFont;
                        var d = new System.Windows.Thickness(0, topset, 0, 0);
                        t1.Margin = d;

                        dmsf.dmpanel.Children.Add(t1);

                        // With tt_row 9 and 24 px rows, the window is 216 px high.
                        dmsf.Height = tt_row * offset;

                        // Scrolls once the new line would start within 10 px of the bottom. With
                        // row_c 9, top is 216 > 206: every line moves up 24 px and the oldest is
                        // removed, so row_c stays 9. With row_c 8, top is 192, so the line is
                        // simply added and row_c becomes 9.
                        if (topset > dmsf.Height - 10)
                        {
                            foreach (System.Windows.Controls.TextBlock t2 in dmsf.dmpanel.Children)
                            {
                                t2.Margin = new System.Windows.Thickness(0, t2.Margin.Top - offset, 0, 0);
                            }

                            //删除元素
                            if (row_c > tt_row)
                            {
                                dmsf.dmpanel.Children.RemoveRange(0, row_c - tt_row);
                                row_c = tt_row;
                            }
                            else
                            {
                                dmsf.dmpanel.Children.RemoveRange(0, 1);
                            }


                        }
                        else
                        {
                            row_c++;
                        }

                        // Fades in over 1 s, only when the window is fully transparent. The
                        // fade-out animation holds Opacity at 0, so this is the case after each
                        // fade-out.
                        if (dmsf.Opacity == 0)
                        {

                            System.Windows.Media.Animation.DoubleAnimation down = new System.Windows.Media.Animation.DoubleAnimation(0, this.textopt, new System.Windows.Duration(System.TimeSpan.FromSeconds(1)));
                            dmsf.BeginAnimation(System.Windows.UIElement.OpacityProperty, down);
                        }

                        // Setting Enabled to false and then true restarts the countdown.
                        // xiaoshi_time 5 gives 5000 ms after this line.
                        danrudanchu.Interval = xiaoshi_time * 1000;
                        danrudanchu.Enabled = false;
                        danrudanchu.Enabled = true;
                    }));

                }
                catch (Exception)
                {


                }

            }

        }

        public void ShowGroup()
        {
            // Stops while one entry is still queued, leaving it for the next pass of Wait_DMTW.
            while (this.dmq.Count > 1)
            {

                this.ShowOne();
            }

        }

        public void ClearDM()
        {
            // Hides and empties the panel's TextBlocks without removing them, so row_c and their
            // positions stay as they were. Strings still in dmq are kept.
            foreach (System.Windows.Controls.TextBlock t1 in dmsf.dmpanel.Children)
            {
                if (t1.Name != "top_tips" || t1.Name != "osdText")
                {
                    t1.Opacity = 0;
                    t1.Text = "";
                }


            }
        }

        public int GetDMQCount()
        {
            return this.dmq.Count;
        }

        public void TestAndApplication(string FontName, double _textopt)
        {
            // The opacity arrives as a percentage, so 80 becomes 0.8.
            textopt = _textopt/100;
            this.SetNowFont(new System.Windows.Media.FontFamily(FontName));

            // The test lines go through AddDM, so nothing is shown while the overlay is off.
            this.AddDM("这是一则测试(某些元素需要确定后重启软件生效)！", true, DMTypeEnum.DesktopDM);
            this.AddDM("This is a test！", true, DMTypeEnum.DesktopDM);

        }

        public void SetTimerStart()
        {
            this.danrudanchu.Start();
        }

        public void SetTimerStop()
        {
            this.danrudanchu.Stop();
        }

        public void SetNowFont(System.Windows.Media.FontFamily NowFont)
        {
            this.NowFont = NowFont;
        }


        public void SetTt_row(int row)
        {
            // Zero or negative row counts are ignored and the current cap is kept.
            if (row > 0)
            {
                this.tt_row = row;
            }
        }

        public int GetTt_row()
        {
            return this.tt_row;
        }

        public System.Windows.Media.FontFamily GetNowFont()
        {
            return this.NowFont;
        }

        /// <summary>
        /// 弹幕淡出。。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void danrudanchu_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread, so the 0.3 s fade from textopt to 0 is started through the
            // window's Dispatcher.
            dmsf.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Media.Animation.DoubleAnimation da = new System.Windows.Media.Animation.DoubleAnimation(this.textopt, 0, new System.Windows.Duration(System.TimeSpan.FromSeconds(0.3)));
                dmsf.BeginAnimation(System.Windows.UIElement.OpacityProperty, da);

                if (this.AutoClear)
                {
                    dmsf.dmpanel.Children.Clear();
                }
            }));
            // Disabling makes the fade fire once per burst; ShowOne re-enables the timer.
            danrudanchu.Enabled = false;
        }


        private System.Windows.Media.FontFamily readInitFont()
        {
            // Falls back to 黑体. Every system font family is scanned for a zh-cn name equal to the
            // string below, and the last match found wins.
            System.Windows.Media.FontFamily t1 = new System.Windows.Media.FontFamily("黑体");
            foreach (System.Windows.Media.FontFamily f in System.Windows.Media.Fonts.SystemFontFamilies)//遍历电脑中的字体 
            {
                System.Windows.Media.LanguageSpecificStringDictionary fontNames = f.FamilyNames;
                if (fontNames.ContainsKey(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn")))
                {
                    string CnFontName = null;
                    if (fontNames.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn"), out CnFontName))
                    {
                        if (CnFontName == "Mircosoft YaHei UI")
                        {
                            t1 = f;
                        }
                    }
                }
            }

            return t1;
        }

        

        


    }

}
