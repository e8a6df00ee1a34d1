/*
 * Position picker window for the overlay text: it opens at the overlay's current position, is
 * dragged by the user, and on closing stores its top-left corner in App.osd and conf.ini. Its
 * height is derived from the row count and font size.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using UPassistant.Models;

namespace UPassistant
{
    /// <summary>
    /// DanMuPosition.xaml 的交互逻辑
    /// </summary>
    public partial class DanMuPosition : Window
    {
        private DanMuPosition()
        {
            InitializeComponent();
        }

        public DanMuPosition(int rowCount,int fontSize)
        {
            InitializeComponent();
            initSize(rowCount,fontSize);
        }

        void initSize(int rowCount ,int fontSize)
        {
            this.Width = 670;
            // Each row takes the font size plus 6, plus 20 overall; 10 rows at font size 24 give
            // 10 × 30 + 20 = 320.
            this.Height = rowCount*(fontSize+6)+20;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing by any means, not only the button, commits the window's position.
            App.osd.Top = Top;
            App.osd.Left = Left;
            IniIO iio = new IniIO();
            iio.WriteIniKeys("user", "dm_position_y", App.osd.Top.ToString(), System.AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            iio.WriteIniKeys("user", "dm_position_x", App.osd.Left.ToString(), System.AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
          
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Top = App.osd.Top;
            Left = App.osd.Left;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }



    }
}
