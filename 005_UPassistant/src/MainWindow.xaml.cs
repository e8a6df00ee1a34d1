/*
 * Login window: it preloads a saved access id from conf.ini and lets the user keep it or type a
 * new one. It posts the id to the remote login endpoint and, on success, saves the id, sets
 * App.isLogin and hands over to App.DoMC. The nna placeholder and the accessid field work together
 * so a saved id is used without appearing in the text box. Failed requests, server rejections and
 * exceptions leave the window open with the button restored, and exceptions are also appended to a
 * log file under App.mydocdir.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Text;
using UPassistant.Fade;
using UPassistant.Models;
using System.IO;

namespace UPassistant
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        DynamicResourceExtension ds = new System.Windows.DynamicResourceExtension();
        private string CurrentPath = AppDomain.CurrentDomain.BaseDirectory;
        public string WEBSITE = "http://www.selvotia.com";
        /// <summary>
        /// Placeholder shown in place of a saved id; Logcode_TextChanged ignores this exact text,
        /// so accessid keeps the value read from conf.ini.
        /// </summary>
        string nna = "请点击登录！数据自动上云..错了可更改";
        string accessid = "";
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {

            InitializeComponent();
            Init();
        }

        private void ThemeManager_ThemeChanged(object sender, EventArgs e)
        {

        }



        private void Init()
        {
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "conf.ini"))
            {
                // An empty key leaves the box blank so the user must type an id; a non-empty key
                // is hidden behind the placeholder.
                accessid = IniHelper.ReadIniKeys("user", "accessid", AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
                if (accessid != "")
                {
                    Logcode.Text = nna;
                }
                else
                {
                    Logcode.Text = "";
                }
            }

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Goes straight to the main window without setting App.isLogin.
            App.DoMC.Show();
            this.Close();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.button.Content = Application.Current.FindResource("V_ing").ToString();
           
                // Disabled while the synchronous request runs; every path below enables it again.
                button.IsEnabled = false;
                try
                {
                    BrowserEyes be = new BrowserEyes();
                    string httpres = be.pub_doPOST(this.WEBSITE + "/ucenter/softwareapi/accesslogin", "access_id=" + accessid, Encoding.Default);
                    // pub_doPOST returns an empty string on any network or HTTP failure, so an
                    // empty reply is reported as no network.
                    if (httpres == "" || httpres == null)
                    {
                        MessageBox.Show(Application.Current.FindResource("No_network").ToString());
                        button.IsEnabled = true;
                        button.Content = Application.Current.FindResource("Login").ToString();
                        return;
                    }
                    // The reply is read as a JSON string array with a status flag at index 0 and a
                    // code at index 1; an array too short for the indexes used below throws and
                    // lands in the catch.
                    string[] arr = JsonHelper.DeserializeJsonToObject<string[]>(httpres);
                    if (arr != null)
                    {
                        // Only "True" with code "1" counts as success; e.g. ["True","2"] falls to
                        // the last branch and shows resource V_err_s_2.
                        if (arr[0] == "True" && arr[1] == "1")
                        {
                            // The id is written back only after the server accepts it, so a
                            // rejected id never replaces the saved one.
                            IniHelper.WriteIniKeys("user", "accessid", accessid, CurrentPath + "\\conf.ini");
                            App.isLogin = true;
                            App.DoMC.Show();
                            this.Close();
                        }
                        else if (arr[0] == "F")
                        {
                            MessageBox.Show(Application.Current.FindResource("V_err").ToString());
                        }
                        else
                        {
                            MessageBox.Show(Return_UserST(arr[1]));
                        }

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.FindResource("V_S_err").ToString());
                    // The log directory is created on first use, and both branches append the
                    // exception message plus a newline.
                    string s = App.mydocdir + "错误.log";
                    if (System.IO.Directory.Exists(App.mydocdir))
                    {
                        System.IO.File.AppendAllText(s, ex.Message + "\n");
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(App.mydocdir);
                        System.IO.File.AppendAllText(s, ex.Message + "\n");
                    }
                }


            button.IsEnabled = true;
            button.Content = Application.Current.FindResource("Login").ToString();
        }

        private string Return_UserST(string p)
        {
            // Builds the resource key from the server code, e.g. code 3 reads V_err_s_3.
            return Application.Current.TryFindResource("V_err_s_" + p).ToString();
        }

        private void label1_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Process pcs = new Process();
            // Starting a process with a web address opens it in the default browser.
            pcs.StartInfo.FileName = "http://www.selvotia.com/paper_32.html";
            pcs.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "update.txt"))
            {
                MessageBox.Show(System.IO.File.ReadAllText(System.AppDomain.CurrentDomain.BaseDirectory + "update.txt", Encoding.Default));
                // Deleted after it is shown, so the notice appears only once.
                System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + "update.txt");
            }
        }

        private void maingrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Logcode_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (Logcode.Text != nna)
            {
                // Any text other than the placeholder replaces the id, so clearing the box leaves
                // accessid empty.
                accessid = Logcode.Text;
            }
        }
    }
}
