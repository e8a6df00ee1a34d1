using System.Windows;

namespace UPassistant
{
    public partial class AddonsWindow : Window
    {
        public delegate void refresh();

        public event refresh RefreshQuickStartBar;

        public AddonsWindow()
        {
            InitializeComponent();
        }
    }
}
