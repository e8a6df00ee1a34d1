/*
 * Loads the shared comment-window settings into the switch, colour pickers, font size box, screen
 * map and a sample comment. Picker and size changes show at once on that preview, while a point
 * confirmed on the map is kept in screen pixels. Save copies the preview's colours and size and
 * the kept point back into the config, saves it and applies it to the comment window.
 */
using System.Windows;
using System.Windows.Media;
using UPassistant.Models;
using UPassistant.UI;

namespace UPassistant
{
    /// <summary>
    /// 新版弹幕设置 (Ctrl+Z in the comment grid): the settings of the new-style comment window.
    /// </summary>
    public partial class NewDanMuSettingWindow : Window
    {
        private NewDanMuConfig config = NewDanMuConfig.getInstance();
        private double x, y;

        public NewDanMuSettingWindow()
        {
            InitializeComponent();
            config.Load();
            onSwitch.IsChecked = config.On;
            preview.DanMuString = "[用户名]弹幕预览";
            preview.BaseColor = brush(config.BaseColor);
            preview.BaseFontColor = brush(config.FontColor);
            preview.DMFontSize = config.FontSize;
            baseColorPicker.Fill = preview.BaseColor;
            fontColorPicker.Fill = preview.BaseFontColor;
            fontSizeBox.Text = config.FontSize.ToString();
            x = config.X;
            y = config.Y;
            // The saved screen point is scaled to the small map: X 960 on a 1920-wide screen with
            // a 200-wide map lands at 100.
            screenPoint.setPoint(x * screenPoint.Width / SystemParameters.PrimaryScreenWidth, y * screenPoint.Height / SystemParameters.PrimaryScreenHeight);
            baseColorPicker.ColorChanged += c => preview.BaseColor = new SolidColorBrush(c);
            fontColorPicker.ColorChanged += c => preview.BaseFontColor = new SolidColorBrush(c);
            screenPoint.PointConfirm += ScreenPoint_PointConfirm;
        }

        private static SolidColorBrush brush(string colour)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colour));
        }

        /// <summary>
        /// The point on the small map, taken to the screen.
        /// </summary>
        private void ScreenPoint_PointConfirm(double mapX, double mapY)
        {
            // The reverse of the constructor's scaling: 100 on a 200-wide map gives 960 on a
            // 1920-wide screen.
            x = mapX * SystemParameters.PrimaryScreenWidth / screenPoint.ActualWidth;
            y = mapY * SystemParameters.PrimaryScreenHeight / screenPoint.ActualHeight;
        }

        private void fontSizeBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int size;
            // The handler can run before preview is assigned. Text that is not a number, or a size
            // of 0 or less, leaves the preview's size unchanged, so Save keeps the last valid
            // size.
            if (preview != null && int.TryParse(fontSizeBox.Text, out size) && size > 0)
                preview.DMFontSize = size;
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an unset state counts as off.
            config.On = onSwitch.IsChecked == true;
            config.X = x;
            config.Y = y;
            // Color.ToString gives the "#AARRGGBB" form, which brush() reads back through
            // ColorConverter on the next load.
            config.BaseColor = preview.BaseColor.Color.ToString();
            config.FontColor = preview.BaseFontColor.Color.ToString();
            config.FontSize = preview.DMFontSize;
            config.Save();
            NewDanMuWindow.Apply();
            Close();
        }
    }
}
