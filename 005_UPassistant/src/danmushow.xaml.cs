/*
 * Drives a click-through overlay window that shows either danmaku lines or a song list through an
 * IOsd object chosen by mode. Setting cdmml switches off the current IOsd, clears the panel,
 * builds the matching implementation on the UI thread and starts its Wait_DMTW method on a new
 * thread. ShowDM and ShowList forward text only in the modes they serve. Members that call osds
 * directly need a mode to have been set first.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using UPassistant.ViewModels;
using Point = System.Windows.Point;
using System.Runtime.InteropServices;

namespace UPassistant
{
    /// <summary>
    /// danmushow.xaml 的交互逻辑
    /// </summary>
    public partial class danmushow : Window
    {
        public bool AutoClear = false;
        /// <summary>
        /// SwitchMode runs before the field is stored, so inside it cdmml still reads the previous
        /// mode; this lets its early return skip a repeat of the same mode, and the new IOsd is
        /// built with that previous mode.
        /// </summary>
        public DMTypeEnum cdmml
        {
            get { return _cdmml; }
            set { SwitchMode(value); _cdmml = value; }
        }

        /// <summary>
        /// Hides Window.FontFamily; the setter forwards the font to osds, which must already exist.
        /// </summary>
        public FontFamily FontFamily 
        { 
            get { return fontFamily; }
            set 
            {
                fontFamily = value;
                osds.SetNowFont(value); 
            }
        }
        private DMTypeEnum _cdmml = DMTypeEnum.Null;
        public int tt_row = 9;
        public int list_row = 5;
        public int _dkbfontsize = 18;
        public string _dkbfont = "";
        private double textopt = 1f;
        FontFamily fontFamily;
        public SolidColorBrush FontColour = new SolidColorBrush(Colors.White);  // 字体颜色
        SolidColorBrush BgColour = new SolidColorBrush(Colors.White);  //背景颜色
        IOsd osds;

        // 制造不可见窗体
        const int WS_EX_TRANSPARENT = 0x00000020;
        const int WS_EX_TOOLWINDOW = 0x00000080;
        const uint WS_EX_LAYERED = 0x00080000; //窗体为分层窗体
        const int GWL_EXSTYLE = (-20);
        [DllImport("user32", EntryPoint = ("SetWindowLong"))]
        private static extern UInt32 SetWindowLong(IntPtr hwnd, int nIndex, UInt32 dwNewLong);

        [DllImport("user32", EntryPoint = ("GetWindowLong"))]
        private static extern UInt32 GetWindowLong(IntPtr hwnd, int nIndex);
        public danmushow()
        {
        }
        public danmushow(DMTypeEnum DMorList)
        {
            InitializeComponent();

            // InitializeComponent has already raised Initialized, so the window is shown and
            // styled before the first mode is switched in.
            cdmml = DMorList;
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            Init();
        }

        public void Init()
        {
            // Show comes first because the window handle needed for the style change exists only
            // once the window has been shown.
            Show();
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            uint n = GetWindowLong(hwnd, GWL_EXSTYLE);
            // WS_EX_TRANSPARENT with WS_EX_LAYERED lets mouse input fall through to windows below,
            // and WS_EX_TOOLWINDOW keeps the window off the taskbar.
            SetWindowLong(hwnd, GWL_EXSTYLE, WS_EX_TRANSPARENT | WS_EX_LAYERED | WS_EX_TOOLWINDOW);
        }

        private void SwitchMode(DMTypeEnum NowMode)
        {
            if (cdmml == NowMode) return;

            if (osds != null)
            {
                osds.SetOFF(true);
                osds = null;
                recover();
            }
            // Built through the Dispatcher so the IOsd is created on the window's thread; Null and
            // any unlisted mode fall to the default and get an OsdShow.
            this.Dispatcher.Invoke(delegate ()
            {
                switch (NowMode)
                {
                    case DMTypeEnum.DesktopDM:
                        osds = new OsdShow(false, this, cdmml);
                        break;
                    case DMTypeEnum.MusicList:
                        osds = new Osdmcshow(false, this, cdmml);
                        break;
                    case DMTypeEnum.GameDM:
                        osds = new INGAMEShow(false, this, cdmml);
                        break;
                    default:
                        osds = new OsdShow(false, this, cdmml);
                        break;
                }
                
                osds.InitDM();
                osds.font_size = _dkbfontsize;
                osds.hex_color = "#FFFFFFFF";
            });

            // Each mode change starts one more thread.
            System.Threading.Thread waitThread = new System.Threading.Thread(new System.Threading.ThreadStart(osds.Wait_DMTW));
            waitThread.Start();
        }

        public void TurnOff()
        {
            osds.SetOFF(true);
            // The window hides only when no mode is set; otherwise it stays visible with the
            // overlay off.
            if (cdmml == DMTypeEnum.Null) Hide();
        }

        public void recover()
        {
            // Every dmpanel child is cast to TextBlock; all but top_tips and osdText are emptied
            // and made invisible, and window opacity returns to 1, overriding an earlier Textopt.
            foreach (TextBlock ii in dmpanel.Children) {
                if (ii.Name != "top_tips" && ii.Name != "osdText")
                {
                    ii.Opacity = 0d;
                    ii.Text = "";
                }
            }
            this.Opacity = dmpanel.Opacity = 1d;
        }

        public void ShowList(string v)
        {
            if(cdmml == DMTypeEnum.MusicList)
            {
                osds.SetTt_row(tt_row);
                osds.AddDM(v, true, cdmml);
            }
        }

        public void ShowDM(string name, string text,bool IsNewNow)
        {
            if (cdmml == DMTypeEnum.MusicList) return;

            osds.SetTt_row(tt_row);
            // DMSort "BA" puts the name after the text: name u1 and text hi give "hi[u1]",
            // otherwise "[u1]hi".
            if(App.uic.DMSort == "BA")
            {
                osds.AddDM(text + "[" + name + "]", IsNewNow, cdmml);
            }
            else
            {
                osds.AddDM("[" + name + "]" + text, IsNewNow, cdmml);
            }
            
        }
        
        public void TestAndApp(string FontName, double _textopt)
        {
            osds.TestAndApplication(FontName, _textopt);
        }

        public void SetXSTime(int xxtime)
        {
            if(osds!=null)
            {
                // Times below 1 become 1; with no overlay the value is dropped and GetXSTime
                // reports 5.
                if(xxtime < 1) { osds.xiaoshi_time = 1; }
                else { osds.xiaoshi_time = xxtime; }
            }
        }

        public int GetXSTime()
        {
            if(osds != null)
            {
                return osds.xiaoshi_time;
            }
            return 5;
        }

        public double Textopt
        {
            get { return textopt; }
            set
            {
                textopt = value;
                this.Opacity = textopt;
            }
        }
        
        public string getFontColourString()
        {
            return FontColour.Color.ToString();
        }

        public void setBgColour(string colourbrush)
        {
            // Only R, G and B are kept, so the colour is opaque; a blank string ends as white.
            System.Drawing.Color drc = System.Drawing.ColorTranslator.FromHtml(colourbrush);
            Color Zc = Color.FromRgb(drc.R,drc.G,drc.B);
            if (string.IsNullOrWhiteSpace(colourbrush))
            {
                Zc = Colors.White;
            }

            setBgColour(Zc);
        }

        public void setBgColour(Color colourbrush)
        {
            // White means no background and is stored as Transparent; getBgColourString maps
            // Transparent back to white so the setting round-trips.
            if (colourbrush.Equals(Colors.White))
            {
                BgColour.Color = Colors.Transparent;
            }
            else
            {
                BgColour.Color = colourbrush;
            }
            
            Background = BgColour;
        }

        public SolidColorBrush getBgColour()
        {
            return BgColour;
        }

        public string getBgColourString()
        {
            string ztr = BgColour.Color.ToString();
            if (BgColour.Color.Equals(Colors.Transparent))
            {
                ztr = Colors.White.ToString();
            }
            return ztr;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (osds != null) 
            { 
                osds.SetOFF(true); 
                osds.ClearDM(); 
            }
        }

    }
}
