/*
 * Drives the start button control that shows the room number and a viewer count. pressStart turns
 * the button green, fades the room number out over ans seconds and shows the stop button. linkOkey
 * undoes this: the button goes white, the room number fades back in, and the count and stop button
 * are hidden. Enable only recolors the button, and RPC shows the count label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UPassistant.UI;

namespace UPassistant.UI
{
    /// <summary>
    /// Interaction logic for StartBtnControl.xaml
    /// </summary>
    public partial class StartBtnControl : UserControl
    {
        /// <summary>
        /// Duration in seconds of the room-number fades in pressStart and linkOkey.
        /// </summary>
        private double ans = 0.3;
        public StartBtnControl()
        {
            InitializeComponent();
            // Set after InitializeComponent because the setter touches StartButton, which exists
            // only once the XAML has loaded.
            Enable = true;
            StartButton.Fill = new SolidColorBrush(Colors.White);
        }
        public int RPC
        {
            get { return rpc; }
            set
            {
                // Setting the count also makes its label visible; for example, 12 shows "12人".
                // linkOkey hides the label again.
                rpc = value;
                ShowRPC1.Visibility = Visibility.Visible;
                ShowRPC1.Content = value + "人";
            }
        }
        public bool Enable { 
            get { return enable; }
            // This setter changes only the fill color; it does not block clicks.
            set { 
                enable = value;
                if (value)
                {
                    StartButton.Fill = new SolidColorBrush(Colors.White);
                }
                else
                {
                    StartButton.Fill = new SolidColorBrush(Colors.LightGray);
                }
            }
        }

        private bool enable;
        private int rpc;

        /// <summary>
        /// 开始按钮被按下
        /// </summary>
        public void pressStart()
        {
            StartButton.Fill = new SolidColorBrush(Colors.Green);
            var animation = new System.Windows.Media.Animation.DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(ans)));
            // The animation holds its final opacity of 0, so the room number stays invisible until
            // linkOkey runs the reverse animation.
            this.ShowRid.BeginAnimation(Control.OpacityProperty, animation);
            this.StopButton.Visibility = Visibility.Visible;
        }


        public void linkOkey()
        {
            StartButton.Fill = new SolidColorBrush(Colors.White);
            var animation = new System.Windows.Media.Animation.DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(ans)));
            this.ShowRid.BeginAnimation(Control.OpacityProperty, animation);
            this.ShowRPC1.Visibility = Visibility.Hidden;
            this.StopButton.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// 设置房间号
        /// </summary>
        /// <param name="id">房间号</param>
        public void setRoomID(string id)
        {
            ShowRid.Content = id;
        }

        /// <summary>
        /// Returns the text of the room label, as set by setRoomID or by EGconfig.Load.
        /// </summary>
        public string getRoomID()
        {
            return ShowRid.Content.ToString();
        }
        public void HideStartButtonMask()
        {
            // Fades the mask from 1 to 0 over half a second; this class never restores it.
            var d1 = new System.Windows.Media.Animation.DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(.5)));
            StartButtonMask.BeginAnimation(Control.OpacityProperty, d1);
        }
    }
}
