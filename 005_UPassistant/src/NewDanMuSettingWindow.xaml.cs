using System.Windows;

namespace UPassistant
{
    public partial class NewDanMuSettingWindow : Window
    {
        public NewDanMuSettingWindow()
        {
            InitializeComponent();
        }
    }
}
