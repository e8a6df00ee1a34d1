using System.Windows;

namespace UPassistant
{
    public partial class LoginWindow : Window
    {
        public delegate void logged();

        public static event logged logged_event;

        public LoginWindow()
        {
            InitializeComponent();
        }
    }
}
