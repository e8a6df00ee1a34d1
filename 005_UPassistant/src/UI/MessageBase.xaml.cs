/*
 * A chat-message control. Each property stores its value in a backing field and pushes it straight
 * onto a named visual: colour onto the message bar and avatar, text, font size and colour onto
 * danMuText, opacity onto the control itself, and vertical position into Canvas.Top. The
 * constructor clears the text and then reads the XAML defaults back through the setters, so the
 * fields and the visuals start out matching. BaseColor and AvatarImage both write userAvatar.Fill,
 * so whichever is set last decides what the avatar shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UPassistant.UI
{
    /// <summary>
    /// MessageBase.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBase : UserControl
    {

        private SolidColorBrush baseColor;
        private int fontSize;
        private double baseOpt;
        private SolidColorBrush baseFontColor;
        private ImageBrush avatarBorder;
        private ImageBrush avatarImage;
        private ImageBrush messageBorder;
        private string danMuString;
        private int textTopMargin = 0;

        public MessageBase()
        {
            InitializeComponent();
            danMuText.Text = "";
            // This cast throws InvalidCastException if the XAML gives the avatar a Fill that is
            // not a SolidColorBrush. The setter then copies the same brush onto userMessageBar.
            BaseColor = (SolidColorBrush)userAvatar.Fill;
            BaseFontColor = (SolidColorBrush)danMuText.Foreground;
            BaseOpt = this.Opacity;
            DanMuString = danMuText.Text;
        }

        public SolidColorBrush BaseColor
        {
            get
            {
                return baseColor;
            }
            set
            {
                baseColor = value;
                this.userMessageBar.Fill = value;
                this.userAvatar.Fill = value;
            }
        }

        public int DMFontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
                this.danMuText.FontSize = value;
            }
        }

        public double BaseOpt
        {
            get
            {
                return this.baseOpt;
            }
            set
            {
                this.baseOpt = value;
                this.Opacity = value;

            }
        }

        public SolidColorBrush BaseFontColor {
            get { return baseFontColor; }
            set { baseFontColor = value;
                this.danMuText.Foreground = value;
            }
        }
        public ImageBrush AvatarBorder {
            get { return avatarBorder; }
            set { avatarBorder = value;
                this.userAvatarL3.Fill = value;
            }
        }
        public ImageBrush AvatarImage {
            get { return avatarImage; }
            set { avatarImage = value;
                this.userAvatar.Fill = value;
            }
        }
        /// <summary>
        /// Unlike the other properties, this setter only stores the brush and updates no element.
        /// </summary>
        public ImageBrush MessageBorder { get { return messageBorder; }
            set { messageBorder = value; } }
        public string DanMuString {
            get { return danMuString; }
            set { danMuString = value;
                this.danMuText.Text = value;
            }
        }


        public int TextTopMargin {
            get {
                // Reads the attached Canvas.Top value on every get, so changes made elsewhere show
                // up here. The double-to-int cast truncates, so 12.7 is returned as 12.
                textTopMargin = (int)(double)this.danMuText.GetValue(Canvas.TopProperty);
                return textTopMargin;
            }
            set {
                textTopMargin = value;
                // Canvas.Top is a double property, so the int is converted first; SetValue rejects
                // a boxed int for a double property.
                this.danMuText.SetValue(Canvas.TopProperty, (double)textTopMargin);
            }
        }
    }
}
