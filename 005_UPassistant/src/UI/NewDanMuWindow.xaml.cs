using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace UPassistant.UI
{
    /// <summary>
    /// NewDanMuWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewDanMuWindow : Window
    {
        /// <summary>
        /// With WS_EX_LAYERED, this lets mouse input fall through to whatever window lies beneath.
        /// </summary>
        private const int WS_EX_TRANSPARENT = 0x00000020;
        /// <summary>
        /// Tool windows stay out of the taskbar and the Alt+Tab list.
        /// </summary>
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

            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            uint ret1 = GetWindowLong(hwnd, GWL_EXSTYLE);
            // These three flags replace the whole extended style; the bits read into ret1 are not
            // carried over.
            uint ret = SetWindowLong(hwnd, GWL_EXSTYLE, WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW | WS_EX_LAYERED);
        }

        #endregion 构造函数


    }
}
