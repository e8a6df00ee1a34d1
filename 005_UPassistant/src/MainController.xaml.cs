/*
 * Runs the assistant's main window. At startup it sets up the tray icon, the window layout and a
 * cloud client from conf.ini, loads plugins on a worker thread, and toggles the live-room
 * connection through App.B_eg. Incoming danmaku reach AddDMToInterface, which appends them to the
 * bound DataTable, writes the table to CSV and clears it every crv rows, and updates the counters.
 * App.RQM and the player report music-queue changes through the public list and label methods,
 * each of which marshals onto the UI thread with Dispatcher.Invoke. Window_Closing stops the
 * connection, saves settings to conf.ini, shuts plugins down, empties the cache folder and ends
 * the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

using System.Runtime.InteropServices;
using UPassistant.UI;
using UPassistant.Models;
using UPassistant.NewCLIB;
using UPassistant.Models.Util;
using UPassistant.CloudLib;
using SelneDex;
using UPassistant.Models.NewCloud;
using System.Net;
using UPassistant.Fade;

namespace UPassistant
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainController : Window, IUPCSUser
    {
        /// <summary>
        /// Counters shown in the side panel. CountTheDM raises dm_count and lw_count and stops them
        /// at dingjie. UpdateFans fills fans_count.
        /// </summary>
        public int dm_count = 0;
        public int lw_count = 0;
        public int fans_count = 0;

        /// <summary>
        /// Set when setOnAir starts a connection.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// Bound to musicListView in the constructor, so changing this collection updates the list
        /// view. Only change it on the UI thread.
        /// </summary>
        private ObservableCollection<MusicItem> MusicList = new ObservableCollection<MusicItem>();
        /// <summary>
        /// Danmaku table bound to bilibili_dmdata. Bilibili_dmdata_init adds its columns in the
        /// order name, content, time. Rows added with an object[] are positional, so they must
        /// follow that order.
        /// </summary>
        private DataTable b_dmitem = new DataTable();
        private string ThisPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Row limit for b_dmitem. When AddDMToInterface finds exactly this many rows, it saves the
        /// table to CSV and clears it before adding the next row.
        /// </summary>
        public int crv = 3000;//计数上限
        /// <summary>
        /// Ceiling for dm_count and lw_count. Once a counter equals this value it is no longer
        /// incremented.
        /// </summary>
        public int dingjie = 9999999;
        private int[] recCount = new int[2] { 0, 3000 };

        /// <summary>
        /// Stays null until the Task.Run in the constructor has built it. Every use checks for null
        /// first, so calls made before that simply do nothing.
        /// </summary>
        private UpcsClient upcsClient = null;

        public System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// InitialTray must run before InitializeUI, which sets notifyIcon.Visible and would fail
        /// if the icon had not been created.
        /// </summary>
        public MainController()
        {

            InitializeComponent();
            InitialTray();
            App.DoMC = this;

            musicListView.DataContext = MusicList;

            // When a login completes, the cloud client connects if it is not connected already
            // (see LoginWindow_logged_event).
            LoginWindow.logged_event += LoginWindow_logged_event;
            // Builds the cloud client off the UI thread. IP and port come from conf.ini, with
            // built-in defaults when a key is empty or unreadable.
            Task.Run(() =>
            {
                //连接云服务基础设施 (conf.ini CloudIp, CloudPort)
                string cloudIp = IniHelper.ReadIniKeys("user", "CloudIp", ThisPath + "conf.ini");
                // A CloudPort that is missing or not a number, for example "abc", makes TryParse
                // fail, so the port falls back to 9527.
                int cloudPort;
                upcsClient = new UpcsClient(new CloudConfig
                {
                    sIp = IPAddress.Parse(cloudIp == "" ? "203.0.113.10" : cloudIp),
                    heartBeat = "SELVOTIA",
                    port = int.TryParse(IniHelper.ReadIniKeys("user", "CloudPort", ThisPath + "conf.ini"), out cloudPort) ? cloudPort : 9527
                });
                // Subscribed only after construction, so a disconnect can only be reported for
                // this client instance.
                upcsClient.Socket_Disconnected += UpcsClient_Socket_Disconnected;
            });
        }


        #region 插件初始化锁定UI
        /// <summary>
        /// Runs on the worker thread started in Window_Loaded. All UI changes therefore go through
        /// Dispatcher.Invoke.
        /// </summary>
        private void InitAddons()
        {
            // Hides the plugin manager and disables the start button while plugins load, so
            // neither can be used halfway through.
            this.Dispatcher.Invoke(new Action(() =>
            {
                addons_mg.Visibility = Visibility.Hidden;
                startBtn.Enable = false;
                b_dmitem.Rows.Add(new object[] { "系统", "正在加载插件...", "" });
            }));
            // A failure in InitDll or Start is only logged. The UI below is restored either way,
            // so the window never stays locked.
            try
            {
                App.addonsController.InitDll();
                App.addonsController.Start();

            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("插件初始化异常", ex);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                addons_mg.Visibility = Visibility.Visible;
                UpdateQSBar();
                b_dmitem.Rows.Add(new object[] { "系统", "插件加载完成，可以正常工作了", "" });
                LogHelper.WirteLog("插件加载完成");
                startBtn.Enable = true;
            }));
        }
        #endregion
        #region 弹幕回调

        /// <summary>
        /// Must run before any row is added to b_dmitem. Window_Loaded calls it first for that
        /// reason.
        /// </summary>
        private void Bilibili_dmdata_init()
        {
            b_dmitem.Columns.Add("name");
            b_dmitem.Columns.Add("content");
            b_dmitem.Columns.Add("time");
            bilibili_dmdata.DataContext = b_dmitem;
            // Room-popularity updates from the engine arrive in B_eg_RPCHasChanged.
            App.B_eg.RPCHasChanged += B_eg_RPCHasChanged;

        }

        #endregion

        #region 前台界面
        /// <summary>
        /// Called from Window_Loaded. It applies the background, restores the window position and
        /// size, and fills the counter labels.
        /// </summary>
        private void InitializeUI()
        {
            Manager Pm = new Manager();
            IniIO conf = new IniIO();
            string fn = conf.ReadIniKeys("user", "background", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");

            // Uses the configured background only if the path is set and the file still exists.
            // Otherwise Manager is asked for the default image.
            if (fn != "" && File.Exists(fn))
            {

                MainContent.Background = new ImageBrush
                {
                    ImageSource = Pm.MainBackground(fn, false),
                    Stretch = System.Windows.Media.Stretch.UniformToFill
                };

            }
            else
            {

                MainContent.Background = new ImageBrush
                {
                    ImageSource = Pm.MainBackground("", true),
                    Stretch = System.Windows.Media.Stretch.UniformToFill
                };

            }
            this.Title = Application.Current.FindResource("MainWindowTitle").ToString() + "_" + this.AssemblyVersion;
            // Defaults for x, y, width and height. Each ini value replaces its default only if it
            // parses as an int. A stored value such as "130.5" fails int.TryParse and falls back
            // to 130.
            int[] s = new int[4] { 130, 130, 700, 556 };
            s[0] = int.TryParse(conf.ReadIniKeys("user", "form_x", AppDomain.CurrentDomain.BaseDirectory + "conf.ini"), out s[0]) ? s[0] : 130;
            s[1] = int.TryParse(conf.ReadIniKeys("user", "form_y", AppDomain.CurrentDomain.BaseDirectory + "conf.ini"), out s[1]) ? s[1] : 130;
            s[2] = int.TryParse(conf.ReadIniKeys("user", "form_w", AppDomain.CurrentDomain.BaseDirectory + "conf.ini"), out s[2]) ? s[2] : 700;
            s[3] = int.TryParse(conf.ReadIniKeys("user", "form_h", AppDomain.CurrentDomain.BaseDirectory + "conf.ini"), out s[3]) ? s[3] : 556;
            this.Left = s[0];
            this.Top = s[1];
            this.Width = s[2];
            this.Height = s[3];
            dm_count_now.Text = Application.Current.FindResource("DM_count").ToString() + "\n" + this.dm_count.ToString();
            lw_count_now.Text = Application.Current.FindResource("LW_count").ToString() + "\n" + this.lw_count.ToString();
            // Followers and popularity stay at a placeholder until a room connection fills them
            // in.
            gz_count_now.Text = Application.Current.FindResource("GZ_count").ToString() + "\n请连接房间";
            rp_count_now.Text = Application.Current.FindResource("RP_count").ToString() + "\n请连接房间";
            // The tray icon was created hidden in InitialTray. It only appears when tray mode is
            // enabled.
            notifyIcon.Visible = App.engc.UseTray;
            // If the start button already holds a room id, its mask is removed so the connect
            // button can be used without logging in.
            if (!String.IsNullOrEmpty(this.startBtn.getRoomID()))
            {
                HideStartButtonMask();
            }
            // The slider uses a 0–100 scale, while the player volume is a fraction. A volume of
            // 0.5 shows as 50. Setting the value also fires volumeSlider1_ValueChanged, which
            // passes 50/100 back to the player.
            volumeSlider1.Value = App.musicPlayer.SetVolume * 100;


        }
        public void HideStartButtonMask()
        {
            startBtn.HideStartButtonMask();
        }
        public string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

        }
        #endregion
        #region 向前端提供接口

        /// <summary>
        /// Entry point for new danmaku from other threads. The row insertion and counting both
        /// happen inside one Dispatcher.Invoke, because the DataTable is bound to the UI.
        /// </summary>
        public void AddDMToInterface(DanmuInfo dmContent)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // With crv at 3000, the 3001st message first writes the 3000 stored rows to a
                    // timestamped CSV, then clears the table and becomes its first row.
                    if (b_dmitem.Rows.Count == crv)
                    {
                        SaveDM();
                        b_dmitem.Rows.Clear();
                    }
                    DataRow newr = b_dmitem.Rows.Add();
                    newr["name"] = dmContent.nickname;
                    newr["content"] = dmContent.logtext;
                    newr["time"] = dmContent.datetime;
                    CountTheDM(dmContent.type);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("弹幕异常", ex);
            }



        }


        /// <summary>
        /// Chooses the counter by message type. "system" counts nothing, "gift" raises lw_count,
        /// and anything else raises dm_count. Both labels are refreshed in every counted case.
        /// </summary>
        private void CountTheDM(string uid)
        {

            switch (uid)
            {
                case "system": break;
                case "gift":
                    if (lw_count != dingjie)
                    {
                        lw_count++;
                    }
                    // When this runs from AddDMToInterface it is already on the UI thread, where
                    // Dispatcher.Invoke runs the action directly.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        dm_count_now.Text = Application.Current.FindResource("DM_count").ToString() + "\n" + this.dm_count.ToString();
                        lw_count_now.Text = Application.Current.FindResource("LW_count").ToString() + "\n" + this.lw_count.ToString();
                    }));

                    break;

                default:
                    if (dm_count != dingjie) { dm_count++; }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        dm_count_now.Text = Application.Current.FindResource("DM_count").ToString() + "\n" + this.dm_count.ToString();
                        lw_count_now.Text = Application.Current.FindResource("LW_count").ToString() + "\n" + this.lw_count.ToString();
                    }));

                    break;
            }
        }
        /// <summary>
        /// 刷新快速启动栏
        /// </summary>
        public void UpdateQSBar()
        {

            // Shows the quick-start bar only when there is at least one entry. The tab's bottom
            // margin becomes 42 so the bar fits underneath, and goes back to 10 when the bar is
            // hidden.
            Manager m = new Manager();
            List<QuickStartItem> qsi = m.GetDynamicQuickStartBar();
            if (qsi.Count > 0)
            {
                QuickStartBar.Visibility = Visibility.Visible;
                MainTab.Margin = new Thickness(MainTab.Margin.Left, MainTab.Margin.Top, MainTab.Margin.Right, 42);
                // AddonsListBox_MouseDoubleClick and RMAddon_Click fetch this list again and index
                // it by SelectedIndex, so they depend on GetDynamicQuickStartBar returning the
                // same order.
                AddonsListBox.DataContext = qsi;
            }
            else
            {
                QuickStartBar.Visibility = Visibility.Hidden;
                MainTab.Margin = new Thickness(MainTab.Margin.Left, MainTab.Margin.Top, MainTab.Margin.Right, 10);
            }
        }

        #endregion
        #region 后台功能


        /// <summary>
        /// Creates the tray icon hidden, with About, Settings and Exit menu entries. It also hooks
        /// StateChanged so minimizing can send the window to the tray.
        /// </summary>
        private void InitialTray()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.BalloonTipText = "程序开始运行";
            notifyIcon.Text = "托盘图标";
            notifyIcon.Icon = Properties.Resources.TrayIcon;
            notifyIcon.Visible = false;
            notifyIcon.ShowBalloonTip(2000);
            notifyIcon.MouseClick += notifyIcon_MouseClick;
            System.Windows.Forms.MenuItem menu1 = new System.Windows.Forms.MenuItem("关于");
            menu1.Click += new EventHandler(menu1_Click);
            System.Windows.Forms.MenuItem menu2 = new System.Windows.Forms.MenuItem("设置");
            menu2.Click += new EventHandler(menu2_Click);
            System.Windows.Forms.MenuItem exit = new System.Windows.Forms.MenuItem("拜拜2333");
            exit.Click += new EventHandler(exit_Click);
            System.Windows.Forms.MenuItem[] childen = new System.Windows.Forms.MenuItem[] { menu1, menu2, exit };
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(childen);
            this.StateChanged += new EventHandler(SysTray_StateChanged);

        }

        /// <summary>
        /// Loads the bot name from conf.ini. Setting bot_name.Text also fires bot_name_TextChanged,
        /// which stores the same value in BOT.BName again.
        /// </summary>
        private void InitialBot()
        {
            Models.IniIO ini = new Models.IniIO();
            BOT.BName = ini.ReadIniKeys("user", "bot_name", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            bot_name.Text = BOT.BName;

        }

        #endregion

        #region 菜单事件           

        /// <summary>
        /// Only the skip button depends on playback state. Window_Loaded disables it until
        /// something plays.
        /// </summary>
        public void EnableButtons(bool playing)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                cutMusic.IsEnabled = playing;
            }));

        }

        /// <summary>
        /// Replaces the item instead of editing it, so the ObservableCollection raises a replace
        /// notification and the bound row redraws. Only name is copied from the old item. An index
        /// beyond the list is ignored.
        /// </summary>
        public void AddItemStatus(int index, string status, string mode)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (MusicList.Count > index)
                {
                    MusicList[index] = new MusicItem
                    {
                        name = MusicList[index].name,
                        status = status,
                        nowmode = mode
                    };
                }
            }));


        }

        public void AddItemToMusicList(string musicname, string state, string mode, string owner)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                MusicList.Add(new MusicItem { name = musicname, status = state, nowmode = mode, Xowner = owner });
            }));



        }

        public void ClearList()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                MusicList.Clear();
            }));

        }

        /// <summary>
        /// Updates the time labels from the player. "stoped" puts args[0] in both labels, "playing"
        /// expects args[0] as the current time and args[1] as the total, and any other mode is
        /// ignored.
        /// </summary>
        public void MusicBoxCtr(string mode, string[] args)
        {

            switch (mode)
            {
                case "stoped":
                    this.Dispatcher.Invoke(new Action(() =>
                     {
                         labelNowTime.Content = args[0];
                         labelTotalTime.Content = args[0];
                     }));

                    break;
                case "playing":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        labelNowTime.Content = args[0];
                        labelTotalTime.Content = args[1];
                    }));

                    break;
            }
        }
        public void TurnOffOSD()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                B_DKBSwith.Content = Application.Current.FindResource("DKB_OFF");
                App.osd.TurnOff();
            }));

        }
        /// <summary>
        /// An RPC of -1 hides the popularity indicator on the start button and shows N/A. Any other
        /// value is displayed as received.
        /// </summary>
        private void B_eg_RPCHasChanged(int RPC)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (RPC != -1)
                {
                    this.startBtn.RPC = RPC;
                    rp_count_now.Text = Application.Current.FindResource("RP_count").ToString() + "\n" + RPC.ToString();
                }
                else
                {
                    this.startBtn.ShowRPC1.Visibility = System.Windows.Visibility.Hidden;
                    rp_count_now.Text = "N/A";
                }
            }));


        }

        /// <summary>
        /// Lets other components trigger a skip exactly as if the button had been clicked, on the
        /// UI thread.
        /// </summary>
        public void PressCutMusicButton()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                cutMusic_Click(cutMusic, new RoutedEventArgs());
            }));

        }

        #endregion
        #region 关闭或配置事件
        /// <summary>
        /// Requires a non-blank App.accessid and shows an error otherwise. It connects only when
        /// the client exists and is not already connected, so repeated calls are harmless.
        /// </summary>
        public void ConnectToCloud()
        {
            if (String.IsNullOrWhiteSpace(App.accessid))
            {
                MessageBox.Show(Application.Current.FindResource("Err_No_accessid").ToString());
                return;
            }
            if (upcsClient != null && !upcsClient.IsConnected)
            {
                upcsClient.Connect();
            }
        }



        /// <summary>
        /// Saves window, OSD, volume, bot and room settings under the same conf.ini keys the
        /// startup code reads. It then clears App.RQM.songCacheStu and writes the request list.
        /// </summary>
        private void UserInterfaceSetting_write()
        {
            Models.IniIO conf = new IniIO();

            conf.WriteIniKeys("user", "room", this.startBtn.getRoomID(), ThisPath + "conf.ini");
            // Saved on the 0–100 scale, matching the slider rather than the player's fractional
            // volume.
            conf.WriteIniKeys("user", "SetVolume", ((double)(App.musicPlayer.SetVolume * 100)).ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "dm_position_y", App.osd.Top.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "dm_position_x", App.osd.Left.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "dm_show", App.osd.IsVisible.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "bot_name", BOT.BName, ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "form_x", this.Left.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "form_y", this.Top.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "form_w", this.Width.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "form_h", this.Height.ToString(), ThisPath + "conf.ini");
            conf.WriteIniKeys("user", "LastTimeUserGotDMCount", App.dmCount.ToString(), ThisPath + "conf.ini");

            App.RQM.songCacheStu.Clear();
            App.RQM.WriteList();
        }

        /// <summary>
        /// An empty filename saves to a "UP主助手" folder under the user's Documents, creating it if
        /// needed. The file is named by the current time as year_month_day_hour_minute_second.csv.
        /// </summary>
        private void SaveDM(string filename = "")
        {
            string pa = "";
            if (filename != "")
            {
                pa = filename;

            }
            else
            {
                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\UP主助手\\";
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                pa = folder + System.DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss") + ".csv";
            }
            SaveCSV(b_dmitem, pa);
        }

        /// <summary>
        /// Writes a header line of column names joined by commas, then one line per row, using the
        /// system default encoding. With the danmaku table the header is "name,content,time". Field
        /// values are written as they are.
        /// </summary>
        public void SaveCSV(DataTable dt, string fileName)
        {
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
            string data = "";

            //写出列名称
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                data += dt.Columns[i].ColumnName.ToString();
                if (i < dt.Columns.Count - 1)
                {
                    data += ",";
                }
            }
            sw.WriteLine(data);

            //写出各行数据
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                data = "";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    data += dt.Rows[i][j].ToString();
                    if (j < dt.Columns.Count - 1)
                    {
                        data += ",";
                    }
                }
                sw.WriteLine(data);
            }

            // Closing the writer flushes the buffered text before the underlying stream is closed.
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Shows "updating" and then the logged-out placeholders. Both updates are queued with
        /// BeginInvoke, so when called from the UI thread they run in order after this method
        /// returns and the placeholders win.
        /// </summary>
        private void UpdateWebData()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ff_count_now.Text = Application.Current.FindResource("updating").ToString();


            }), null);
            string fftext = Application.Current.FindResource("MM_level").ToString() + "\n请登录后查看";
            string jftext = Application.Current.FindResource("JF_count").ToString() + "\n请登录后查看";
            // The cloud connection starts here automatically only for a logged-in user with
            // auto-cloud turned on.
            if (App.isLogin && App.NeedAutoCloud)
            {
                ConnectToCloud();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ff_count_now.Text = fftext;
                jf_count_now.Text = jftext;
            }), null);
        }

        /// <summary>
        /// Runs on the worker thread started by setOnAir, so the fan count is fetched off the UI
        /// thread and only the label update is marshalled.
        /// </summary>
        private void UpdateFans()
        {
            fans_count = App.B_eg.GetRoomFans();
            this.Dispatcher.Invoke(new Action(() =>
            {
                gz_count_now.Text = Application.Current.FindResource("GZ_count").ToString() + "\n" + fans_count;
            }));
        }

        /// <summary>
        /// Sends a danmaku only while the cloud link is up. Errors are logged at Info level and
        /// otherwise dropped.
        /// </summary>
        public void SendDMToCloud(DanmuInfo danmu)
        {
            try
            {
                if (upcsClient != null && upcsClient.IsConnected)
                {
                    upcsClient.SendMessage(danmu);
                }
            }
            catch (Exception ex)
            {
                LogHelper.getLogger().Info("网络对接出错", ex);
            }
        }


        /// <summary>
        /// 诊断日志
        /// </summary>
        static void diagnose()
        {
            if (!LogHelper.diagnoseIsShutdownNormally())
            {
                string target = AppDomain.CurrentDomain.BaseDirectory + "Bug反馈器.exe";
                Process bugReport = new Process();
                if (File.Exists(target))
                {
                    bugReport.StartInfo = new ProcessStartInfo(target, "-t selvotia");
                    try
                    {
                        bugReport.Start();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WirteLog("启动反馈器错误", ex);
                    }

                }
            }

        }


        /// <summary>
        /// Reports the lost cloud link as a row in the danmaku list and marks the user as logged
        /// out.
        /// </summary>
        private void UpcsClient_Socket_Disconnected(object sender, EventArgs e)
        {
            AddDMToInterface(new DanmuInfo
            {
                nickname = "系统消息",
                logtext = "云服务连接意外中断",
                datetime = DateTime.Now.ToString()
            });
            App.isLogin = false;
        }



        private void LoginWindow_logged_event()
        {
            if (upcsClient != null && !upcsClient.IsConnected)
            {
                upcsClient.Connect();
            }
        }

        private void MQueueClient_updateInfo()
        {
            UpdateWebData();
        }
        #endregion
        #region MainWindow.xaml的事件
        #region 窗口初始化时的事件

        /// <summary>
        /// Delegate type for a plugin action that takes one DanmuInfo.
        /// </summary>
        private delegate void Addons_Action(DanmuInfo log);


        /// <summary>
        /// Startup order matters here. The danmaku table needs its columns before the special-day
        /// row is added. Plugins load on their own thread so the window stays responsive, and
        /// InitAddons disables the start button until they are ready.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            Bilibili_dmdata_init();
            EnableButtons(false);

            if (!App.osdShow)
            {
                B_DKBSwith.Content = Application.Current.FindResource("DKB_OFF");
                App.osd.Hide();
            }

            InitializeUI();
            diagnose();
            // A null message means there is nothing to announce today, so no row is added.
            string ss = new SpecailDay().runDayCheckAndGetMsg();
            if (ss != null)
            {
                b_dmitem.Rows.Add(new object[] { "系统", ss, "" });
            }
            Thread addonThread = new Thread(InitAddons);
            addonThread.Start();
            InitialBot();

            UpdateWebData();
            LogHelper.WirteLog("正常启动");

        }
        #endregion
        #region 功能区
        #region bot
        private void bot_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            BOT.BName = bot_name.Text;
        }
        /// <summary>
        /// Commands to the TTS plugin are text sent through SendActionLog, in the form
        /// "[TTS]SetRate:&lt;value&gt;;". Nothing is sent while TTS is unavailable.
        /// </summary>
        private void bot_speed_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (PubConf.TTS_Enable)
                App.addonsController.SendActionLog(new DanmuInfo { logtext = "[TTS]SetRate:" + bot_speed.Value.ToString() + ";" });
        }

        private void bot_vol_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (PubConf.TTS_Enable)
            {

                App.addonsController.SendActionLog(new DanmuInfo { logtext = "[TTS]SetVol:" + bot_vol.Value.ToString() + ";" });
                // The volume is also kept in App.SystemSoundVol, but only when TTS is enabled,
                // just like the command above.
                App.SystemSoundVol = bot_vol.Value;
            }
        }
        #endregion
        #region 右键菜单
        private void menu2_Click(object sender, EventArgs e)
        {
            ConfigWindow conf = new ConfigWindow();
            conf.ShowDialog();

        }

        private void menu1_Click(object sender, EventArgs e)
        {
            AboutBox ab = new AboutBox();
            ab.ShowDialog();
        }

        /// <summary>
        /// A left click toggles the window. Restoring sets WindowState to Normal before showing the
        /// window, because a minimized window would be hidden again by SysTray_StateChanged in tray
        /// mode.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.Visibility == Visibility.Visible)
                {
                    this.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                    this.Visibility = Visibility.Visible;
                    this.Activate();
                }
            }
        }

        /// <summary>
        /// In tray mode, minimizing hides the window so only the tray icon remains.
        /// </summary>
        private void SysTray_StateChanged(object sender, EventArgs e)
        {

            if (this.WindowState == WindowState.Minimized && App.engc.UseTray)

            {
                this.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Goes through the normal close path, so Window_Closing still saves settings and exits the
        /// process.
        /// </summary>
        private void exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region 右侧音乐控制块

        /// <summary>
        /// Toggles the room connection. When idle, it finds a room id, showing the login dialog if
        /// none is set and giving up if there is still none afterwards. It then starts the engine,
        /// updates the button and fetches the fan count. When already connected, it resets the
        /// button and popularity text and stops the engine.
        /// </summary>
        public void setOnAir()
        {
            // Compared with InProcess in the else branch, so that branch runs when the engine
            // reports it is connected.
            bool stop = true;
            try
            {
                bool inproc = App.B_eg.InProcess;

                if (!inproc)
                {
                    string roomid = this.startBtn.getRoomID();
                    if (String.IsNullOrEmpty(roomid))
                    {
                        LoginWindow l = new LoginWindow();
                        l.ShowDialog();
                        roomid = this.startBtn.getRoomID();
                        if (String.IsNullOrEmpty(roomid))
                        {
                            return;
                        }
                        HideStartButtonMask();
                    }
                    // Starts the engine before the button shows the connected state. If Start
                    // throws, the catch below logs it and the UI stays unchanged.
                    App.B_eg.Start(roomid);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        startBtn.pressStart();
                        Thread T = new Thread(UpdateFans);
                        T.Start();
                    })
                    );
                    App.addonsController.SendActionLog(new DanmuInfo { logtext = "[主体]发起连接;" });
                    startTime = DateTime.Now;
                }
                else if (inproc == stop)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        startBtn.linkOkey();
                        rp_count_now.Text = Application.Current.FindResource("RP_count").ToString() + "\n" + "请连接房间";
                    })
                    );
                    App.B_eg.Stop();
                    App.addonsController.SendActionLog(new DanmuInfo { logtext = "[主体]手动断开连接;" });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("连接引擎异常", ex);
            }
        }

        /// <summary>
        /// Converts the 0–100 slider value to a fraction for the player. A slider at 75 sets 0.75.
        /// Any exception is ignored.
        /// </summary>
        private void volumeSlider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                float volume = (float)volumeSlider1.Value;
                if (App.musicPlayer != null)
                {
                    App.musicPlayer.VolumeChange(volume / 100);
                }
            }
            catch (Exception err)
            {

            } // ignore exception if any
        }

        /// <summary>
        /// After toggling pause, the player's actual state decides the caption: "continue" while
        /// paused, "pause" otherwise.
        /// </summary>
        private void pauseMusicButton_Click(object sender, RoutedEventArgs e)
        {
            App.PNPplayback(true);

            if (App.musicPlayer.GetPlayerStu() == MusicPlayer.PlayerStatus.Paused)
            {
                pauseMusicButton.Content = Application.Current.FindResource("P_continue").ToString();
            }
            else
            {
                pauseMusicButton.Content = Application.Current.FindResource("P_pause").ToString();
            }

        }

        private void cutMusic_Click(object sender, RoutedEventArgs e)
        {
            App.PNPplayback(false);
        }
        #endregion

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hides the window at once. It then disconnects the room (setOnAir acts as a stop while
        /// connected) and the cloud link, and queues the remaining shutdown work on the dispatcher.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
            if (App.B_eg.InProcess)
            {
                setOnAir();
            }
            if(upcsClient != null && upcsClient.IsConnected)
            {
                upcsClient.Disconnect();
            }
            // Saves settings, closes the OSD, stops plugins and empties the cache folder.
            // Environment.Exit(0) then ends the process, so nothing placed after it runs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                notifyIcon.Dispose();

                UserInterfaceSetting_write();

                App.osd.Close();
                try
                {
                    App.addonsController.Stop();
                    App.addonsController.Shutdown();
                }
                catch (Exception ex)
                {
                    LogHelper.WirteLog("退出插件异常", ex);
                }
                DeleteFolder(AppDomain.CurrentDomain.BaseDirectory + "cache\\");

                LogHelper.WirteLog("正常退出");
                Environment.Exit(0);
            }), null);
        }

        /// <summary>
        /// Empties a directory recursively but keeps the directory itself. Read-only files have the
        /// attribute cleared first, because File.Delete rejects them. Any exception, including a
        /// missing directory, is logged and stops the rest of the pass.
        /// </summary>
        public static void DeleteFolder(string dir)
        {
            try
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        FileInfo fi = new FileInfo(d);
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        File.Delete(d);
                    }
                    else
                    {
                        if (!Directory.Exists(dir)) return;
                        DirectoryInfo d1 = new DirectoryInfo(d);
                        // Subdirectories with contents are emptied first, since Directory.Delete
                        // without recursion only removes an empty directory.
                        if (d1.GetFileSystemInfos().Length != 0)
                        {
                            DeleteFolder(d1.FullName);
                        }
                        Directory.Delete(d);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WirteLog("清理软件时异常", e);
            }
        }

        /// <summary>
        /// Saves the current danmaku table to a path the user chooses. Cancelling the dialog saves
        /// nothing.
        /// </summary>
        private void b_saveDM_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.DefaultExt = "*.csv"; //文件初始类型
            sfd.Filter = "分隔符列表文件(*.csv)|*.csv";  //文件扩展名
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SaveDM(sfd.FileName);
            }
        }

        /// <summary>
        /// Toggles the OSD. The button's content holds the current state as the DKB_ON or DKB_OFF
        /// resource.
        /// </summary>
        private void B_DKBSwith_Click(object sender, RoutedEventArgs e)
        {
            if (B_DKBSwith.Content == Application.Current.FindResource("DKB_ON"))
            {
                B_DKBSwith.Content = Application.Current.FindResource("DKB_OFF");
                App.osd.Hide();
            }
            else
            {
                B_DKBSwith.Content = Application.Current.FindResource("DKB_ON");
                App.osd.Show();
            }
        }

        private delegate void aitm();
        /// <summary>
        /// The dialog can ask for a quick-start bar refresh through its RefreshQuickStartBar event
        /// while it is open.
        /// </summary>
        private void addons_mg_Click(object sender, RoutedEventArgs e)
        {

            AddonsWindow adsw = new AddonsWindow();
            adsw.RefreshQuickStartBar += Adsw_RefreshQuickStartBar;
            adsw.ShowDialog();
        }

        private void Adsw_RefreshQuickStartBar()
        {
            UpdateQSBar();
        }

        private void rqm_err_d_btn_Click(object sender, RoutedEventArgs e)
        {
            EDDRWindow eddrw = new EDDRWindow(false);
            eddrw.ShowDialog();
        }


        /// <summary>
        /// Both the checked and unchecked handlers copy the checkbox state into App.RQM. An
        /// indeterminate (null) state counts as false.
        /// </summary>
        private void vsing_music_Checked(object sender, RoutedEventArgs e)
        {
            if (vsing_music.IsChecked == null)
            {
                App.RQM.Use_5sing_sw_eg = false;
            }
            else
            {
                App.RQM.Use_5sing_sw_eg = (bool)vsing_music.IsChecked;
            }
        }

        private void vsing_music_Unchecked(object sender, RoutedEventArgs e)
        {
            if (vsing_music.IsChecked == null)
            {
                App.RQM.Use_5sing_sw_eg = false;
            }
            else
            {
                App.RQM.Use_5sing_sw_eg = (bool)vsing_music.IsChecked;
            }
        }

        private void rqm_switch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RQM_Trun_ON_or_OFF();
        }
        /// <summary>
        /// Flips the request switch and swaps the switch image to match.
        /// </summary>
        private void RQM_Trun_ON_or_OFF()
        {
            Manager im = new Manager();
            App.RQM.Switch = !App.RQM.Switch;
            rqm_switch.Source = im.SwitchStyle(App.RQM.Switch);
        }

        private void bot_switch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BOT_Trun_ON_or_OFF();
        }

        /// <summary>
        /// If TTS is unavailable, the switch is forced off and the cover is shown. Otherwise the
        /// switch is flipped and the TTS plugin gets a Start or Stop command, with App.botStwich
        /// set to 1 or 0 to match.
        /// </summary>
        public void BOT_Trun_ON_or_OFF()
        {
            Manager im = new Manager();
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (PubConf.TTS_Enable)
                {
                    PubConf.TTS_Switch = !PubConf.TTS_Switch;
                    bot_disable_cover.Visibility = Visibility.Hidden;
                    bot_switch.Source = im.SwitchStyle(PubConf.TTS_Switch);
                    if (PubConf.TTS_Switch)
                    {
                        App.botStwich = 1;
                        App.addonsController.SendActionLog(new DanmuInfo { logtext = "[TTS]Start;" });
                    }
                    else
                    {
                        App.addonsController.SendActionLog(new DanmuInfo { logtext = "[TTS]Stop;" });
                        App.botStwich = 0;
                    }
                }
                else
                {
                    bot_switch.Source = im.SwitchStyle(false);
                    bot_disable_cover.Visibility = Visibility.Visible;
                    App.botStwich = 0;
                }
            }));
        }
        /// <summary>
        /// Queues work code 2 on App.RQM, clears the visible list straight away, and stops playback
        /// if a wave player exists.
        /// </summary>
        private void ClearMSC_Click(object sender, RoutedEventArgs e)
        {
            App.RQM.addWork(2, 0);
            ClearList();
            if (App.musicPlayer.wavePlayer != null)
            {
                App.musicPlayer._doStop();
            }
        }

        /// <summary>
        /// Passes the selected row's index with work code 4. The index refers to MusicList, which
        /// the view is bound to directly.
        /// </summary>
        private void BlsMSC_Click(object sender, RoutedEventArgs e)
        {
            if (musicListView.SelectedItem != null)
            {
                int index = musicListView.SelectedIndex;
                App.RQM.addWork(4, index);
                System.Windows.Forms.MessageBox.Show(Application.Current.FindResource("black_msg").ToString().Replace("\\n", "\n"));
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("请选中音乐再加入黑名单哦！");
            }
        }
        /// <summary>
        /// Same pattern as BlsMSC_Click, with work code 3. Nothing is queued unless a row is
        /// selected.
        /// </summary>
        private void DeleteMSC_Click(object sender, RoutedEventArgs e)
        {
            if (musicListView.SelectedItem != null)
            {
                int index = musicListView.SelectedIndex;
                App.RQM.addWork(3, index);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("请选中音乐再点删除哦！");
            }
        }
        #endregion
        #region 拖动
        private void MainSetting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ConfigWindow conf = new ConfigWindow();
            conf.ShowDialog();
        }

        private void b_roomid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                setOnAir();
            }
        }

        /// <summary>
        /// DragMove throws when the left button is not pressed, for example on a right click. The
        /// exception is swallowed so such clicks do nothing.
        /// </summary>
        private void UserController_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception ea)
            {

            }


        }

        private void MainContent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception ea)
            {

            }
        }
        #endregion
        #region x按钮

        private void minisize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void closethis_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void MainTab_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion



        private void StartListen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            setOnAir();
        }

        private void ff_count_now_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Copies the chosen image into App.mydocdir under a random name so the stored path stays
        /// valid whatever happens to the original. It then applies the image and saves its path as
        /// "background" in conf.ini.
        /// </summary>
        private void changebg_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("警告！使用自定义背景图片可能会影响电脑性能，建议您更换背景之后重新打开本软件！");
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "JPG图像文件|*.jpg|BMP图像文件|*.bmp|PNG图像文件|*.png";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Manager Pm = new Manager();
                // The extension is taken from the text after the last dot. For "pic.final.png"
                // that gives "png", and the copy is saved as "<random number>bg.png".
                string[] buffer = ofd.FileName.Split(new char[] { '.' });
                string exname = buffer[buffer.Length - 1];
                Random rnd = new Random();
                string renamefile = App.mydocdir + rnd.Next(10, 8888888).ToString() + "bg" + "." + exname;
                try
                {
                    if (File.Exists(renamefile))
                        File.Delete(renamefile);
                    File.Copy(ofd.FileName, renamefile, true);
                    MainContent.Background = new ImageBrush
                    {
                        ImageSource = Pm.MainBackground(renamefile, false),
                        Stretch = System.Windows.Media.Stretch.UniformToFill
                    };
                    IniIO conf = new IniIO();
                    conf.WriteIniKeys("user", "background", renamefile, AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                }
                catch (Exception ea)
                {
                    MessageBox.Show("很抱歉不支持该格式的图片！");
                }
            }
        }

        /// <summary>
        /// Reads the selected item's text as a 16-bit number into App.botRate. If the text does not
        /// parse, botRate keeps its previous value.
        /// </summary>
        private void maimeng_rate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                App.botRate = Convert.ToInt16(((ComboBoxItem)maimeng_rate.SelectedItem).Content.ToString());
            }
            catch (Exception ea)
            {

            }
        }

        private void skinchange_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SkinBox.Visibility == Visibility.Visible)
            {
                SkinBox.Visibility = Visibility.Hidden;
            }
            else
            {
                SkinBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Closes the skin box as soon as it loses mouse capture.
        /// </summary>
        private void SkinBox_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            SkinBox.Visibility = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// Drops all danmaku rows without saving them. Use b_saveDM_Click first to keep them.
        /// </summary>
        private void ClearDM_Click(object sender, RoutedEventArgs e)
        {
            b_dmitem.Clear();
        }

        private void botother_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                App.addonsController.Admin("智能聊天"); App.addonsController.Admin("蒙蔽机器人的心脏");
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("插件异常", ex);
            }
        }

        private void AddonAdminClick(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.MessageBox.Show((sender as System.Windows.Controls.Image).Tag.ToString());
        }

        /// <summary>
        /// Looks up the plugin name by the list box's selected index in a freshly built quick-start
        /// list and sends it the "admin" command.
        /// </summary>
        private void AddonsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AddonsListBox.SelectedItem != null)
            {
                Manager im = new Manager();

                string name = ((List<QuickStartItem>)(im.GetDynamicQuickStartBar()))[AddonsListBox.SelectedIndex].Name;
                App.addonsController.SendCommand(name, "admin");
            }
        }

        private void RMAddon_Click(object sender, RoutedEventArgs e)
        {
            if (AddonsListBox.SelectedItem != null)
            {
                Manager im = new Manager();

                string name = ((List<QuickStartItem>)(im.GetDynamicQuickStartBar()))[AddonsListBox.SelectedIndex].Name;
                // Removes the selected plugin from quick start, then rebuilds the bar so the list
                // box matches the new list.
                App.addonsController.SetQuickStart(App.addonsController.FindAddon(name), false);
                UpdateQSBar();
            }
        }

        /// <summary>
        /// Launches the external streaming tool. It tries the path stored in conf.ini, then two
        /// fixed install paths, saving whichever it finds. If none exists, it asks the user to set
        /// the path in the config window.
        /// </summary>
        private void obsbutton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string target = "";
            IniIO ini = new IniIO();
            target = ini.ReadIniKeys("user", "obs_path", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            if (!File.Exists(target))
            {
                if (File.Exists("C:\\Program Files (x86)\\OBS\\OBS.exe"))
                {
                    target = "C:\\Program Files (x86)\\OBS\\OBS.exe";
                    ini.WriteIniKeys("user", "obs_path", target, AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                }
                else if (File.Exists("C:\\Program Files\\OBS\\OBS.exe"))
                {
                    target = "C:\\Program Files\\OBS\\OBS.exe";
                    ini.WriteIniKeys("user", "obs_path", target, AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Application.Current.FindResource("Non-Set:obs_path").ToString(), "咸鱼：");
                    ConfigWindow conf = new ConfigWindow();
                    conf.ShowDialog();
                    return;
                }

            }
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(target);
            p.Start();
        }

        private void exmenu_button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            vmenu.Visibility = vmenu.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Opens the room's page in the default handler, with the current room id appended. Nothing
        /// opens while no room id is set.
        /// </summary>
        private void exmenu_item1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            vmenu.Visibility = Visibility.Hidden;
            if (!String.IsNullOrEmpty(this.startBtn.getRoomID()))
            {
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo("http://live.bilibili.com/" + startBtn.getRoomID());
                p.Start();
            }
        }

        private void exmenu_item2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            vmenu.Visibility = Visibility.Hidden;
            this.ConnectToCloud();
        }

        /// <summary>
        /// A right click opens the login dialog, and a failure there is reported as a network
        /// problem. Any other click toggles the room connection.
        /// </summary>
        private void startBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {

                LoginWindow l = new LoginWindow();
                try
                {
                    l.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("网络请求异常，您可能无法登陆！", "错误");
                    LogHelper.WirteLog("打开登陆界面异常", ex);
                }
            }
            else
                setOnAir();
        }

        /// <summary>
        /// Hidden shortcuts on the danmaku list. Ctrl+Z opens the danmaku settings window. Ctrl+P
        /// turns on compatibility with old plugins, which nothing here turns off again.
        /// </summary>
        private void bilibili_dmdata_KeyUp(object sender, KeyEventArgs e)
        {
            if (((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && e.Key == Key.Z)
            {
                new NewDanMuSettingWindow().ShowDialog();
            }

            if (((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && e.Key == Key.P)
            {
                App.egc.SupportOldAddons = true;
                MessageBox.Show("插件兼容已打开！", "隐藏功能：");
            }
        }
    }
}
