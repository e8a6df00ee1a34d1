/*
 * Handles login through two paths. By default it loads the remote login page in a Frame, and if
 * the frame has no source after about a second it switches to a local username/password form. On
 * the remote path, the Frame navigation hooks the inner WebBrowser, whose own navigations are
 * checked for the do_soft_login.html page. On the local path, the button posts the credentials and
 * loads the returned HTML into a fresh document. Both paths store the document in hdc and call
 * parseLogResult, which raises loginedEvent with the access id. loginPageLoaded is raised once a
 * page is ready.
 */
using log4net;
using mshtml;
using UPassistant.Fade;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using UPassistant.Models;
using System.Threading;
using Addons;

namespace UPassistant.UI
{
    /// <summary>
    /// Interaction logic for UserLoginControl.xaml
    /// </summary>
    public partial class UserLoginControl : UserControl
    {
        /// <summary>
        /// Subscribers to loginedEvent receive the inner HTML of the sec_content element as the
        /// access id.
        /// </summary>
        public delegate void logined(string accessid);

        public event logined loginedEvent;
        public delegate void public_event();
        public event public_event loginPageLoaded;

        private WebBrowser webBrowser;
        private HTMLDocumentClass hdc;
        public UserLoginControl()
        {
            InitializeComponent();
            Init();
        }

        private const string SELVOTIA_API_URL = "http://game-portal.example/ucenter/softwareapi";
        private const bool DEBUG_LOCAL_LOG_PAGE = false;//是否使用了调试模式

        private void Init() {
            try
            {
                loginFrame.Source = new Uri("http://game-portal.example/ucenter/softwareapi/soft_login");//载入Uri给Frame,进行远程页面的请求
                // The loop of 1000 Sleep(1) calls takes at least a second and can take longer,
                // since each sleep may last more than a millisecond. CurrentSource is read through
                // the Dispatcher because loginFrame belongs to the UI thread.
                Task.Run(() =>
                {
                    for (int i = 0; i < 1000; i++)//等待1s加载页面
                    {
                        Thread.Sleep(1);
                    }

                    Uri currentSource = this.Dispatcher.Invoke(() => loginFrame.CurrentSource);
                    if (currentSource == null)//如果页面远程请求失败
                    {
                        changeToLocalLogPage();//使用本地启用登录
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch covers only setting Source and starting the task; exceptions thrown
                // inside the task do not reach it.
                LogHelper.WirteLog("登陆异常",ex);
            }
        }
        /// <summary>
        /// 当frame发生跳转时的操作
        /// </summary>
        private void login_f_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // Any exception here, including one from a loginPageLoaded handler or from content
                // that is not a WebBrowser, returns silently without attaching
                // WebBrowser_Navigated.
                loginPageLoaded();
                webBrowser = (WebBrowser)loginFrame.Content;
                webBrowser.Navigated += new NavigatedEventHandler(WebBrowser_Navigated);
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// webBrowser加载完毕之后的事件
        /// </summary>
        private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // hdc is refreshed on every navigation, but parsing runs only when the URL exactly
            // equals the API base plus "/do_soft_login.html".
            hdc = (HTMLDocumentClass)webBrowser.Document;
            if (e.Uri.AbsoluteUri == SELVOTIA_API_URL + "/do_soft_login.html")
            {
                parseLogResult();
            }
        }

        private void parseLogResult() {
            IHTMLElement value = hdc.getElementById("sec_content");
            IHTMLElement isLogined = hdc.getElementById("accept_content");
            // Records whether the local form was visible before loginedEvent runs; only then does
            // a failed result show a message.
            bool t = localLog.Visibility == Visibility.Visible ? true : false;
            if (value != null)
            {
                string accessid = value.innerHTML;
                //验证是否登陆成功 
                if (isLogined != null && isLogined.innerHTML.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                {
                    //调用登陆事件
                    loginedEvent(accessid);

                    //如果登陆成功就可以关闭了
                    if (localLog.Visibility == Visibility.Visible)
                    {
                        // After a successful local login the form is hidden and rbg is shown.
                        localLog.Visibility = Visibility.Hidden;
                        rbg.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                if (value == null && t)
                {
                    MessageBox.Show(FindResource("LogFailed").ToString());
                }
            }
        }

        /// <summary>
        /// 显示本地化登录界面
        /// </summary>
        private void changeToLocalLogPage()
        {
            // This runs on the background task from Init, so the visibility changes go through the
            // Dispatcher. loginPageLoaded below is raised on the task's thread.
            this.Dispatcher.Invoke(() =>
            {
                localLog.Visibility = Visibility.Visible;
                loginFrame.Visibility = Visibility.Hidden;
            });
            loginPageLoaded();
        }

        /// <summary>
        /// 当按下登录按钮时的操作
        /// </summary>
        private void loginBtn_Click(object sender, RoutedEventArgs e)
        {
            BrowserEyes http = new BrowserEyes();                        // 创建BrowserEyes类型变量,该类封装了特定HTTP的操作  
            // Both fields are percent-encoded into a form body, so the username "a b" is sent as
            // "a%20b".
            string data = $"username={Uri.EscapeDataString(userName.Text)}&password={Uri.EscapeDataString(userPassword.Password)}";
            string response = http.pub_doPOST($"{SELVOTIA_API_URL}/do_soft_login.html", data, Encoding.UTF8);

            // A null or empty response leaves the control unchanged, with no message.
            if (response != null && !response.Equals(""))
            {
                // The response is written into a new MSHTML document and stored in the hdc field,
                // so parseLogResult reads it the same way as a remote page.
                mshtml.IHTMLDocument2 hdc = new mshtml.HTMLDocumentClass();
                hdc.write(response);
                this.hdc = (HTMLDocumentClass)hdc;
                parseLogResult();
            }
        }
    }
}
