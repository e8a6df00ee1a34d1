/*
 * A user control that swaps the on-screen order of three labels by rewriting their left margins,
 * and records the resulting order as "AB" or "BA" in SortValue. Clicking labe2 runs changeSide,
 * which measures the labels' current widths. Assigning "BA" to SortValue while label sits at the
 * left edge snaps all three to fixed positions through correct. A separate button opens
 * UserNameMapConfigWindow modally.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UPassistant.UI
{
    /// <summary>
    /// DanMuSortControl.xaml 的交互逻辑
    /// </summary>
    public partial class DanMuSortControl : UserControl
    {

        private bool isLoaded = false;

        private string sortValue="";
        public string SortValue
        {
            get
            {
                return sortValue;
            }
            set
            {
                sortValue = value;
                // Only "BA" can move the labels; assigning "AB" or anything else just stores the
                // string and leaves the layout as it is.
                if (value == "BA")
                {
                    //调整为BA
                    if (this.label.Margin.Left==0)
                    {
                        correct();
                    }
                }
            }
        }

        public DanMuSortControl()
        {
            InitializeComponent();
        }

        private void labe2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            changeSide();
        }

        private void changeSide()
        {
            Thickness sortVALm = this.label.Margin;

            double sortVALmWidth = this.label.ActualWidth;

            Thickness labe3m = this.labe3.Margin;
            double labe3mWidtn = this.labe3.ActualWidth;

            Thickness labe2m = labe2.Margin;

            // A left margin of 0 on label means it is currently first. For example, with labe3 40
            // wide and labe2 28 wide, labe2 moves to 40 and the computed left becomes 40 + 28 + 2
            // = 70.
            if (sortVALm.Left == 0)
            {
                labe2m.Left = 0 + labe3mWidtn;
                labe3m.Left = labe2m.Left + this.labe2.ActualWidth + 2;
            }
            else
            {
                labe2m.Left = 0 + sortVALmWidth;
                sortVALm.Left = labe2m.Left + this.labe2.ActualWidth + 2;
            }

            // The margins are cross-assigned, so label takes the position computed from labe3's
            // margin and labe3 takes label's, which swaps the two.
            labe3.Margin = sortVALm;
            label.Margin = labe3m;
            labe2.Margin = labe2m;

            // The order is derived from label's new position: any nonzero left margin counts as
            // "BA".
            sortValue = label.Margin.Left > 0 ? "BA" : "AB";
        }

        private void correct()
        {
           

            // Uses fixed offsets of 100, 70 and 0 instead of ActualWidth, so the result does not
            // depend on the labels having been measured.
            Thickness sortVALm = new Thickness();
            sortVALm.Left = 100;

            Thickness labe2m = new Thickness();
            labe2m.Left = 70;

            Thickness labe3m = new Thickness();
            labe3m.Left = 0;

            label.Margin = sortVALm;
            labe2.Margin= labe2m;
            labe3.Margin= labe3m;


        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
        }

        private void unmBtn_Click(object sender, RoutedEventArgs e)
        {
            UserNameMapConfigWindow unmcw = new UserNameMapConfigWindow();
            unmcw.ShowDialog();
        }
    }
}
