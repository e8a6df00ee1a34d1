/*
 * Settings dialog that copies the app's shared configuration objects into its controls when loaded
 * and writes the edited values back when confirmed. LoadConfigs fills the controls from App-level
 * state, conf.ini and IGconfig, and clears the loading flag at its end. Confirming runs
 * saveCacheSetting to push control values into the shared objects, and only if that reports
 * success are they persisted and the window closed. Output mode and device changes are applied to
 * the music player immediately, and colour, OBS path and overlay position are picked through
 * dialogs.
 */
using SelneDex;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using UPassistant.Models;
using System.Windows.Media.Animation;
using UPassistant.Fade;
using Addons;
using System.Media;
using UPassistant.UI;
using WinForms = System.Windows.Forms;

namespace UPassistant
{
    /// <summary>
    /// configWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {

        /// <summary>
        /// Reused by LoadFont and the OBS path picker to read and write conf.ini in the application
        /// base directory.
        /// </summary>
        IniIO iio;
        string path = System.AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// True from construction until LoadConfigs finishes, so device selection changes raised
        /// while the controls are filled are not written back.
        /// </summary>
        bool loading = false;

        public ConfigWindow()
        {
            loading = true;
            InitializeComponent();
            iio = new IniIO();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // saveCacheSetting runs first so the in-memory objects hold the new values before the
            // Save calls below persist them.
            if (saveCacheSetting())
            {
                App.uic.Save(DBKFontComboBox.Text, RowsToClear.Text, DMFullRows.Text, FullRowsInput.Text);
                App.rqmc.Save(dlotime.Text);
                App.egc.Save(null);
                IGconfig.getInstance().Save(IGFontSize.Text, IGFontComboBox.Text, IGColourPicker.Fill.ToString());
                // Runs after all Save calls so the backup includes the values just written.
                IniHelper.BackupSetting();
                App.DoMC.notifyIcon.Visible = App.engc.UseTray;
                this.Close();
            }
            else
            {
                // On failure nothing is persisted and the window stays open, although
                // saveCacheSetting has already changed the in-memory settings.
                MessageBox.Show(Application.Current.FindResource("Save_err_2").ToString());
            }
        }

        /// <summary>
        /// Copies every control into the shared App-level objects without writing to disk, clamping
        /// two values and showing an error for each clamp. Returns true only when rmkicktime parses
        /// as an integer; other fields are applied whatever their parse results.
        /// </summary>
        private bool saveCacheSetting()
        {
            // The combo box index is cast straight to DMTypeEnum, so item order must match the
            // enum's order.
            int dmShowType = this.DMTypeComboBox.SelectedIndex;
            App.engc.UseTray = this._TrayOn.IsChecked == true;
            App.B_eg.forbidden_way2 = FbdWay2.IsChecked == true;
            App.osd.cdmml = (ViewModels.DMTypeEnum)dmShowType;
            App.audioOutPut = OutPutMode.SelectedIndex;
            // TryParse writes 0 into list_row when the text is not a number, and the check below
            // then raises it to 3.
            int.TryParse(FullRowsInput.Text, out App.osd.list_row);
            // Fewer than 3 rows is rejected: an input of "2" or "abc" becomes 3 and the text box
            // is reset to show it.
            if (App.osd.list_row < 3)
            {
                App.osd.list_row = 3;
                MessageBox.Show(Application.Current.FindResource("value_illegal").ToString(), Application.Current.FindResource("pub_error").ToString());
                FullRowsInput.Text = "3";
            }
            int.TryParse(RowsToClear.Text, out App.DoMC.crv);
            App.RQM.spt = spt_input.Text.Trim();
            App.RQM.adminspt = adminspt_input.Text.Trim();
            int.TryParse(DMFullRows.Text, out App.osd.tt_row);
            int time = 5;
            int.TryParse(dm_staytime.Text, out time);
            App.osd.SetXSTime(time);//设置弹幕停留时间
            int.TryParse(DBKFontSize.Text, out App.osd._dkbfontsize);
            // Font sizes below 6 are raised to 6, with the text box updated to match.
            if (App.osd._dkbfontsize < 6)
            {
                MessageBox.Show(Application.Current.FindResource("value_illegal").ToString(), Application.Current.FindResource("pub_error").ToString());
                App.osd._dkbfontsize = 6;
                DBKFontSize.Text = "6";
            }
            bool ok = int.TryParse(rmkicktime.Text, out App.RQM.RmkickTime);
            App.RQM.LimitPresonRQM = limitPresonRQM.IsChecked == true;
            int limitCount;
            // LimitCount changes only when the text parses; otherwise the previous value is kept.
            if (int.TryParse(limitCount_input.Text, out limitCount))
                App.RQM.LimitCount = limitCount;
            // The slider works in percent, so a value of 80 is stored as 0.8; LoadConfigs
            // multiplies by 100 to undo this.
            App.osd.Textopt = dmtextoptset.Value / 100;
            App.osd.AutoClear = DMAutoClearCheckBox.IsChecked == true;
            App.osd.FontColour = (SolidColorBrush)FontColourPicker.Fill;
            App.osd.FontFamily = DBKFontComboBox.FontFamily;
            App.osd.setBgColour(((SolidColorBrush)BgColourPicker.Fill).Color);
            // The length limit is read from the selected item's Tag, the same Tag LoadConfigs
            // compares against OverLimitLength.
            App.musicPlayer.OverLimitLength = int.Parse(((ComboBoxItem)LimitMusicLength.SelectedItem).Tag.ToString());
            App.RQM.AllowAutoControl = allowAutoControl.IsChecked == true;
            App.engc.IsAutoCalcScreenClearTimes = autoCalcCheckBox.IsChecked == true;
            App.uic.DMSort = dmSort.SortValue;
            return ok;
        }



        //加载配置
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadConfigs();

        }

        private void LoadConfigs()
        {
            // Assumes cdmml maps onto the combo box order, mirroring the cast made when saving.
            this.DMTypeComboBox.SelectedIndex = (int)App.osd.cdmml;
            this.OutPutMode.SelectedIndex = App.audioOutPut;
            this._TrayOn.IsChecked = App.engc.UseTray;
            this.RowsToClear.Text = App.DoMC.crv.ToString();
            if (App.engc.IsAutoCalcScreenClearTimes)
            {
                // While automatic calculation is on, the rows-to-clear value is not edited by
                // hand; autoCalcCheckBox_Click toggles this afterwards.
                this.RowsToClear.IsEnabled = false;
            }
            this.FullRowsInput.Text = App.osd.list_row.ToString();
            this.DMFullRows.Text = App.osd.tt_row.ToString();
            this.spt_input.Text = App.RQM.spt;
            this.adminspt_input.Text = App.RQM.adminspt;
            this.dm_staytime.Text = App.osd.GetXSTime().ToString();
            this.DBKFontSize.Text = App.osd._dkbfontsize.ToString();
            this.rmkicktime.Text = App.RQM.RmkickTime.ToString();
            dmtextoptset.Value = App.osd.Textopt * 100;
            FbdWay2.IsChecked = App.B_eg.forbidden_way2;
            limitPresonRQM.IsChecked = App.RQM.LimitPresonRQM;
            limitCount_input.Text = App.RQM.LimitCount.ToString();
            DMAutoClearCheckBox.IsChecked = App.osd.AutoClear;
            FontColourPicker.Fill = App.osd.FontColour;
            BgColourPicker.Fill = App.osd.getBgColour();
            IniIO iio = new IniIO();
            this.obs_path_textBox.Text = iio.ReadIniKeys("user", "obs_path", path + "conf.ini");
            IGconfig.getInstance().Load();
            this.allowAutoControl.IsChecked = App.RQM.AllowAutoControl;
            this.autoCalcCheckBox.IsChecked = App.engc.IsAutoCalcScreenClearTimes;
            // The device list comes from the currently loaded output plugin, so it depends on
            // App.audioOutPut set above.
            this.outPutDevice.ItemsSource = App.musicPlayer.wp.GetDevicies();
            this.outPutDevice.SelectedIndex = App.rqmc.SelectedDeviceNumber;

            try
            {

                // Failures in this block, such as font or colour loading or an item with no Tag,
                // are swallowed so the remaining steps still run and loading is still cleared.
                string x = iio.ReadIniKeys("user", "DownLoadOverTimeThenShutDown", path + "conf.ini");
                dlotime.Text = x;
                LoadFont(DBKFontComboBox);
                LoadFont(IGFontComboBox);
                IGFontSize.Text = IGconfig.getInstance()._igfontsize.ToString();
                IGFontComboBox.Text = IGconfig.getInstance()._igfontstyle;
                IGColourPicker.setFill(IGconfig.getInstance()._igfontcolor);
                foreach (ComboBoxItem item in LimitMusicLength.Items)
                {
                    if (item.Tag.ToString() == App.musicPlayer.OverLimitLength.ToString())
                    {
                        LimitMusicLength.SelectedItem = item;
                        break;
                    }
                }

            }
            catch (Exception)
            {
            }
            dmSort.SortValue = App.uic.DMSort;
            // Cleared last so later device selections made by the user are stored.
            loading = false;
        }

        /// <summary>
        /// Adds every system font with a zh-cn family name to the given combo box and selects the
        /// one stored under the Font key in conf.ini, copying its text into App.osd._dkbfont. Fonts
        /// without a zh-cn name are not listed.
        /// </summary>
        private void LoadFont(ComboBox FontComboBox)
        {
            string fShow = iio.ReadIniKeys("user", "Font", path + "conf.ini");
            foreach (System.Windows.Media.FontFamily font in Fonts.SystemFontFamilies)
            {
                LanguageSpecificStringDictionary languages = font.FamilyNames;
                if (languages.ContainsKey(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn")))
                {
                    string fName = null;
                    if (languages.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn"), out fName))
                    {
                        int k = FontComboBox.Items.Add(fName);
                        if (fName == fShow)
                        {
                            FontComboBox.SelectedIndex = k;
                            App.osd._dkbfont = FontComboBox.Text;
                        }
                    }
                }
            }
            // When no stored font was found, the first listed font is selected, applied and
            // written back to conf.ini as the new default.
            if (DBKFontComboBox.SelectedIndex == -1)
            {
                FontComboBox.SelectedIndex = 0;
                App.osd._dkbfont = FontComboBox.Text;
                iio.WriteIniKeys("user", "Font", FontComboBox.Text, path + "conf.ini");
            }
        }

        /// <summary>
        /// 设置弹幕位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dm_position_set_Click(object sender, RoutedEventArgs e)
        {
            // The position window is sized from the current row count and overlay font size so it
            // covers the area the overlay text will use.
            DanMuPosition dmP = new DanMuPosition(App.osd.tt_row, (int)App.DoMC.FontSize);
            dmP.ShowDialog();
        }

        private void closethis_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the borderless window be dragged with the left button.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void testdm_Click(object sender, RoutedEventArgs e)
        { 
            // Applies the current control values to the shared objects without saving them, so the
            // test uses unsaved edits; its result is not checked.
            saveCacheSetting();
            App.osd.TestAndApp(DBKFontComboBox.Text, dmtextoptset.Value);
        }

        private void FontColourPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The WinForms dialog returns a System.Drawing colour, so its A, R, G and B channels
            // are copied into a WPF Color for the brush.
            WinForms.ColorDialog ColorD = new WinForms.ColorDialog();
            ColorD.AllowFullOpen = true;
            if (ColorD.ShowDialog() != WinForms.DialogResult.OK)
                return;
            SolidColorBrush MyBrush = new SolidColorBrush();
            System.Windows.Media.Color MyC = new System.Windows.Media.Color();
            MyC.A = ColorD.Color.A;
            MyC.B = ColorD.Color.B;
            MyC.G = ColorD.Color.G;
            MyC.R = ColorD.Color.R;
            MyBrush.Color = MyC;
            FontColourPicker.Fill = MyBrush;
        }

        /// <summary>
        /// Stores the selected executable path in conf.ini right away, independent of the main save
        /// button.
        /// </summary>
        private void Set_obs_path_button1_Click(object sender, RoutedEventArgs e)
        {
          
            WinForms.OpenFileDialog OFD = new WinForms.OpenFileDialog();
            OFD.Filter = "OBS或直播姬软件|*.exe";
            if (OFD.ShowDialog() == WinForms.DialogResult.OK)
            {
                obs_path_textBox.Text = OFD.FileName;
                iio.WriteIniKeys("user", "obs_path", OFD.FileName, path + "conf.ini");
            }
           
        }

        private void BgColourPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WinForms.ColorDialog ColorD = new WinForms.ColorDialog();
            ColorD.AllowFullOpen = true;
            if (ColorD.ShowDialog() != WinForms.DialogResult.OK)
                return;
            SolidColorBrush MyBrush = new SolidColorBrush();
            System.Windows.Media.Color MyC = new System.Windows.Media.Color();
            MyC.A = ColorD.Color.A;
            MyC.B = ColorD.Color.B;
            MyC.G = ColorD.Color.G;
            MyC.R = ColorD.Color.R;
            MyBrush.Color = MyC;
            BgColourPicker.Fill = MyBrush;
        }

        private void label12_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the address with the system's default handler.
            Process.Start(new ProcessStartInfo { FileName = "http://www.obsapp.cn/" });
        }

        private void autoCalcCheckBox_Click(object sender, RoutedEventArgs e)
        {
            RowsToClear.IsEnabled = autoCalcCheckBox.IsChecked == true ? false : true;
        }

        private void OutPutMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire during InitializeComponent before outPutDevice or the
            // player exist, so the update is skipped then.
            if (outPutDevice != null && App.musicPlayer != null && App.musicPlayer.wp != null)
            {
               
                
                App.audioOutPut = OutPutMode.SelectedIndex;
                // Switching mode reloads the output plugin and resets the device to index 0,
                // because device numbers from the previous plugin may not apply.
                App.musicPlayer.LoadPlugin();
                this.outPutDevice.ItemsSource = App.musicPlayer.wp.GetDevicies();
                this.outPutDevice.SelectedIndex = 0;
                App.rqmc.SelectedDeviceNumber = 0;
            }
        }

        private void outPutDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(!this.loading)
            App.rqmc.SelectedDeviceNumber = this.outPutDevice.SelectedIndex;
        }
    }
}
