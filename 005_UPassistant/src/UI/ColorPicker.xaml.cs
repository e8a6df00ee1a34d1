/*
 * Shows a colour swatch in a rectangle named ColourPickerR and lets the user change it. setFill
 * and setColour set the swatch from code. A mouse press opens the Windows Forms colour dialog,
 * paints the chosen colour and raises ColorChanged so the owner can keep it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace UPassistant.UI
{
    /// <summary>
    /// ColorPicker.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        public ColorPicker()
        {
            InitializeComponent();
        }
        public delegate void colorChanged(Color color);
      
        public event colorChanged ColorChanged;

        /// <summary>
        /// Parses an HTML-style colour string and drops its alpha before passing it on; a blank
        /// string becomes White, which setColour then shows as transparent.
        /// </summary>
        public void setFill(string hex_color)
        {
            var colorDraw = System.Drawing.ColorTranslator.FromHtml(hex_color);
            var colour = Color.FromRgb(colorDraw.R, colorDraw.G, colorDraw.B);
            if (string.IsNullOrWhiteSpace(hex_color)) {
                colour = Colors.White;
            }
            setColour(colour);
        }
        public void setColour(Color colourbrush)

        {
            SolidColorBrush c = new SolidColorBrush();
            // Pure white counts as no colour, so "#FFFFFF" leaves the swatch transparent.
            if (colourbrush.Equals(Colors.White))
            {
                c.Color = Colors.Transparent;
            }
            else {
                c.Color = colourbrush;
            }
            
            
            this.ColourPickerR.Fill = c;
        }

        public Brush Fill
        {
            get
            {
                return this.ColourPickerR.Fill;
            }
            set
            {
                this.ColourPickerR.Fill = value;
            }
        }
        private void ColourPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.ColorDialog cdlg = new System.Windows.Forms.ColorDialog();
            cdlg.AllowFullOpen = true;

            cdlg.ShowDialog();
            SolidColorBrush s = new SolidColorBrush();

            // The dialog's colour is copied channel by channel into a WPF colour. This path skips
            // setColour, so a picked white shows as white.
            Color c = new Color();
            c.A = cdlg.Color.A;
            c.B = cdlg.Color.B;
            c.G = cdlg.Color.G;
            c.R = cdlg.Color.R;
            s.Color = c;

            this.ColourPickerR.Fill = s;
            ColorChanged(c);
        }
    }
}
