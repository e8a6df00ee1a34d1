using System.Windows;

namespace UPassistant.UI
{
    public partial class UserNameMapConfigWindow : Window
    {
        public UserNameMapConfigWindow()
        {
            InitializeComponent();
        }
    }
}
