/*
 * Keeps one borderless overlay window that shows chat comments as a stack of bubbles. Apply reads
 * NewDanMuConfig and either opens the window once and moves it to the configured X and Y, or
 * closes it. ShowDM can be called from any thread. It queues each comment onto the window's own
 * dispatcher, where AddDM builds the bubble and trims the stack to what fits the window's height.
 * The static field current holds the single shared instance and is null while the feature is off.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using UPassistant.Models;

namespace UPassistant.UI
{
    /// <summary>
    /// NewDanMuWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewDanMuWindow : Window
    {
        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        private const uint WS_EX_LAYERED = 0x00080000;
        private const int GWL_EXSTYLE = (-20);


        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private static extern uint SetWindowLong(IntPtr hwnd, int nIndex, uint dwNewLong);

        [DllImport("user32", EntryPoint = "GetWindowLong")]
        private static extern uint GetWindowLong(IntPtr hwnd, int nIndex);

        #region 构造函数

        public NewDanMuWindow()
        {
            InitializeComponent();

            // EnsureHandle creates the Win32 window before Show is called, so its extended style
            // can be changed straight away.
            IntPtr hwnd = new WindowInteropHelper(this).EnsureHandle();

            uint ret1 = GetWindowLong(hwnd, GWL_EXSTYLE);
            // The extended style is replaced by exactly these three flags. Transparent plus
            // layered lets mouse clicks fall through to whatever lies below, and tool window keeps
            // the window out of the taskbar and Alt+Tab.
            uint ret = SetWindowLong(hwnd, GWL_EXSTYLE, WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW | WS_EX_LAYERED);
        }

        #endregion 构造函数

        /// <summary>
        /// The window while the new-style comments are switched on.
        /// </summary>
        private static NewDanMuWindow current;

        /// <summary>
        /// Opens and places, or closes, the window as NewDanMuConfig says.
        /// </summary>
        public static void Apply()
        {
            NewDanMuConfig config = NewDanMuConfig.getInstance();
            if (!config.On)
            {
                if (current != null)
                    current.Close();
                current = null;
                return;
            }
            if (current == null)
            {
                current = new NewDanMuWindow();
                current.Show();
            }
            current.Left = config.X;
            current.Top = config.Y;
        }

        /// <summary>
        /// Adds one comment to the stage of the open window (from any thread).
        /// </summary>
        public static void ShowDM(string name, string text)
        {
            // The field is read once into a local, so the queued lambda uses that window even if
            // Apply swaps or clears current in the meantime.
            NewDanMuWindow w = current;
            if (w != null)
                w.Dispatcher.BeginInvoke(new Action(() => w.AddDM(name, text)));
        }

        /// <summary>
        /// A bubble at the bottom of the stage; the oldest leaves when the stage is full.
        /// </summary>
        private void AddDM(string name, string text)
        {
            NewDanMuConfig config = NewDanMuConfig.getInstance();
            MessageBase bubble = new MessageBase
            {
                BaseColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.BaseColor)),
                BaseFontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.FontColor)),
                DMFontSize = config.FontSize,
                DanMuString = "[" + name + "]" + text,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            danMuStage.Children.Add(bubble);
            // This is the number of rows that fit, never less than one. A 300-high window with
            // 40-high bubbles gives 7, so adding an eighth bubble drops the oldest at index 0.
            int rows = Math.Max(1, (int)(Height / bubble.Height));
            while (danMuStage.Children.Count > rows)
                danMuStage.Children.RemoveAt(0);
            // Restacks the remaining bubbles top-down by index, oldest first, each one bubble
            // height below the one before.
            for (int i = 0; i < danMuStage.Children.Count; i++)
                ((FrameworkElement)danMuStage.Children[i]).Margin = new Thickness(0, i * bubble.Height, 0, 0);
        }


    }
}
