/*
 * Shows the MainWindowTitle resource as the title and the executing assembly's version after the
 * prefix 版本.
 */
using System.Reflection;
using System.Windows;

namespace UPassistant
{
    /// <summary>
    /// 关于: the program's title and version.
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            titleText.Text = Application.Current.FindResource("MainWindowTitle").ToString();
            versionText.Text = "版本 " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
