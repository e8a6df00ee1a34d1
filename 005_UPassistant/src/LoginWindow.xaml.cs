using System;
using System.Windows;

namespace UPassistant
{
    /// <summary>
    /// 登录: the room id and the sign-in (UserLoginControl).
    /// </summary>
    public partial class LoginWindow : Window
    {
        public delegate void logged();

        /// <summary>
        /// A streamer signed in; the main window then connects to the cloud.
        /// </summary>
        public static event logged logged_event;

        public LoginWindow()
        {
            InitializeComponent();
            roomBox.Text = App.DoMC.startBtn.getRoomID();
            loginControl.loginPageLoaded += LoginControl_loginPageLoaded;
            loginControl.loginedEvent += LoginControl_loginedEvent;
        }

        private void LoginControl_loginPageLoaded()
        {
            Dispatcher.Invoke(new Action(() => loadingText.Visibility = Visibility.Collapsed));
        }

        private void LoginControl_loginedEvent(string accessid)
        {
            App.accessid = accessid;
            IniHelper.WriteIniKeys("user", "accessid", accessid, AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            App.isLogin = true;
            if (logged_event != null)
                logged_event();
            Close();
        }

        /// <summary>
        /// The room typed here is the one setOnAir connects to.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (roomBox.Text.Trim() != "")
                App.DoMC.startBtn.setRoomID(roomBox.Text.Trim());
        }
    }
}
