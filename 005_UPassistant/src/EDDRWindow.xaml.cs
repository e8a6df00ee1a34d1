/*
 * Runs a settings window for song requests. On load it builds an error list from the *.log files
 * in the cache folder, copies the engine and lyric options from App.RQM into controls, loads or
 * creates the OBS template, and reads the keyword table from XML. The save button writes the
 * controls back to App.RQM and persists the settings and template. The keyword table lives only in
 * the DataTable until the window closes, when it is written out. The keyword switch skips both
 * paths and writes conf.ini on each click.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using UPassistant.UI;
using UPassistant.Models;
using UPassistant.Fade;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Data;


namespace UPassistant
{
    /// <summary>
    /// Eddr.xaml 的交互逻辑
    /// </summary>
    public partial class EDDRWindow : Window
    {
        /// <summary>
        /// When true, a successful save also closes the window.
        /// </summary>
        private bool isFirst;
        private string path = AppDomain.CurrentDomain.BaseDirectory;
        private ObservableCollection<eddritem> _eddritems = new ObservableCollection<eddritem>();
        /// <summary>
        /// Three string columns (keyword, song name, stored-in); the XML save reads them by
        /// position 0, 1, 2, so their order matters.
        /// </summary>
        DataTable kwitem = new DataTable();

        public EDDRWindow(bool isFirst)
        {
            InitializeComponent();
            // InitData must follow InitializeComponent, which creates the bound controls, and adds
            // the columns that the later keyword load writes into.
            InitData();
            this.isFirst = isFirst;
        }

        private void SaveINI()
        {
            App.rqmc.SaveAdvSetting();
        }

        private void InitData()
        {
            
            eddrlist.DataContext = _eddritems;

            kwitem.Columns.Add("关键词");
            kwitem.Columns.Add("歌名");
            kwitem.Columns.Add("储存在");
            KeyWordData.DataContext = kwitem;
        }

        private void SaveKeyWordData()
        {
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = xmldoc.CreateElement("Main");

            // Each row becomes a KeyWord element with keyword and stg attributes and the song name
            // as text; an empty table still writes an empty Main root over any earlier file.
            foreach (DataRow item in kwitem.Rows)
            {
                System.Xml.XmlElement ele = xmldoc.CreateElement("KeyWord");
                System.Xml.XmlAttribute attr1 = xmldoc.CreateAttribute("keyword");
                System.Xml.XmlAttribute attr2 = xmldoc.CreateAttribute("stg");
                attr1.Value = item.ItemArray[0].ToString();
                attr2.Value = item.ItemArray[2].ToString();
                ele.Attributes.Append(attr1);
                ele.Attributes.Append(attr2);
                ele.InnerText = item.ItemArray[1].ToString();
                root.AppendChild(ele);
            }
            xmldoc.AppendChild(root);
            xmldoc.Save(App.mydocdir + "关键词.kw");
        }

        private void LoadKeyWordData()
        {
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.XmlResolver = null;
            if (File.Exists(App.mydocdir + "关键词.kw"))
            {
                xmldoc.Load(App.mydocdir + "关键词.kw");

                // A KeyWord node missing either attribute throws here; the caller's catch swallows
                // it and the rows added so far stay.
                foreach (System.Xml.XmlNode item in xmldoc.SelectSingleNode("/Main").ChildNodes)
                {
                    DataRow dr = kwitem.Rows.Add();
                    dr["关键词"] = item.Attributes["keyword"].Value;
                    dr["歌名"] = item.InnerText;
                    dr["储存在"] = item.Attributes["stg"].Value;
                }
            }
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                #region 加载歌词插件
                // Any exception in this block, such as a missing cache folder or a malformed log,
                // silently ends the handler, so later steps including the keyword load are
                // skipped.
                foreach (var str_items_eg in Directory.GetFileSystemEntries(AppDomain.CurrentDomain.BaseDirectory + "cache\\"))
                {
                    string[] fileType = str_items_eg.Split('.');
                    // Only existing files whose last dot-separated part is exactly "log" are used;
                    // folders fail File.Exists.
                    if (File.Exists(str_items_eg) && fileType[fileType.Length - 1] == "log")
                    {
                        eddritem Zz = new eddritem();
                        string[] spl = str_items_eg.Split('\\');
                        // TrimEnd treats ".log" as a set of characters and strips any trailing run
                        // of '.', 'l', 'o', 'g', e.g. "12345.log" gives "12345".
                        Zz.mid = spl[spl.Length - 1].TrimEnd(".log".ToCharArray());

                        // The log text is read as song:status; text with no colon makes strs[1]
                        // throw.
                        string[] strs = File.OpenText(str_items_eg).ReadToEnd().Split(':');
                        Zz.music = strs[0];
                        Zz.errst = strs[1];
                        _eddritems.Add(Zz);
                    }
                }
                #endregion

                Use_geci.IsChecked = App.RQM.LrcSwitch;
                Use_163.IsChecked = App.RQM.Use_163_eg;
                Use_kuwo.IsChecked = App.RQM.Use_kuwo_eg;
                Use_xiami.IsChecked = App.RQM.Use_xiami_eg;
                Use_5sing.IsChecked = App.RQM.Use_5sing_sw_eg;

                var manager = new UPassistant.UI.Manager();
                kw_switch.Source = manager.SwitchStyle(App.RQM.Use_KeyWord);

                // LrcOut is 1-based and the combo index 0-based: LrcOut 1 selects the first item,
                // and saving adds the 1 back.
                Lrc_Out_Mode.SelectedIndex = App.RQM.LrcOut - 1;

                string dkbflod = App.mydocdir;//为了中文名称
                if (!Directory.Exists(dkbflod)) { Directory.CreateDirectory(dkbflod); }
                string dkbfileName = dkbflod + "obs点歌模板.txt";
                // On first run the default template is shown and written at once, so the file
                // exists on later loads.
                if (File.Exists(dkbfileName))
                {
                    OBSOutPutTextBox.Text = File.ReadAllText(dkbfileName);
                }
                else
                {
                    OBSOutPutTextBox.AppendText("点歌方式：[前缀]+空格+歌名\n" +
                                                "房管切歌请输入 666 +空格 + 切歌\n" +
                                                "{[序号].[[引擎]][歌名]->[状态]}[列表]"
                        );
                    File.WriteAllText(dkbfileName, OBSOutPutTextBox.Text);
                }
                LoadKeyWordData();
            }
            catch (Exception)
            {
            }
        }

        private void save_button_Click(object sender, RoutedEventArgs e)
        {
            // Comparing with true maps an unchecked or null box to false.
            App.RQM.LrcSwitch = (Use_geci.IsChecked == true) ? true : false;
            App.RQM.Use_163_eg = (Use_163.IsChecked == true) ? true : false;
            App.RQM.Use_kuwo_eg = (Use_kuwo.IsChecked == true) ? true : false;
            App.RQM.Use_xiami_eg = (Use_xiami.IsChecked == true) ? true : false;
            App.RQM.Use_5sing_sw_eg = (Use_5sing.IsChecked == true) ? true : false;

            App.RQM.LrcOut = Lrc_Out_Mode.SelectedIndex + 1;

            // At least one engine must stay on: kuwo is forced back on and the method returns
            // before persisting anything, though the values above are already in App.RQM.
            if (!App.RQM.Use_163_eg && !App.RQM.Use_kuwo_eg && !App.RQM.Use_xiami_eg && !App.RQM.Use_5sing_sw_eg)
            {
                MessageBox.Show(App.Current.FindResource("rqm_lib_warning").ToString());
                App.RQM.Use_kuwo_eg = true;
                Use_kuwo.IsChecked = true;
                return;
            }

            SaveINI();
            string dkbflod = App.mydocdir;//为了中文名称
            if (!Directory.Exists(dkbflod)) { Directory.CreateDirectory(dkbflod); }
            File.WriteAllText(dkbflod + "obs点歌模板.txt", OBSOutPutTextBox.Text);
            if (App.RQM.LrcSwitch) { File.WriteAllText(dkbflod + "obs点歌歌词.txt", string.Empty); }
            MessageBox.Show(App.Current.FindResource("pub_saved").ToString());

            IniHelper.BackupSetting();

            if (isFirst) { Close(); }
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Keywords are saved on every close attempt, before the engine check can cancel it.
            SaveKeyWordData();
            // This reads App.RQM, so only saved engine states count, not unsaved ticks in the
            // window.
            if (!App.RQM.Use_163_eg && !App.RQM.Use_kuwo_eg && !App.RQM.Use_xiami_eg && !App.RQM.Use_5sing_sw_eg)
            {
                MessageBox.Show(App.Current.FindResource("rqm_lib_warning").ToString());
                App.RQM.Use_kuwo_eg = true;
                Use_kuwo.IsChecked = true;
                e.Cancel = true;
            }
        }

        private void kw_switch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            App.RQM.Use_KeyWord = App.RQM.Use_KeyWord? false:true;
            var manager = new UPassistant.UI.Manager();
            kw_switch.Source = manager.SwitchStyle(App.RQM.Use_KeyWord);
            IniIO iniIO = new IniIO();
            iniIO.WriteIniKeys("user", "Use_KeyWord", App.RQM.Use_KeyWord.ToString(), path + "conf.ini");

        }

        private void AddKeyWord_Click(object sender, RoutedEventArgs e)
        {
            if (KeyWord.Text == string.Empty)
            {
                MessageBox.Show(App.Current.FindResource("rqm_kw_nokw").ToString());
                return;
            }
            if (MusicName.Text == string.Empty)
            {
                MessageBox.Show(App.Current.FindResource("rqm_kw_nomn").ToString());
                return;
            }
            
            // Duplicates are not checked, so a keyword can appear in several rows; new rows are
            // marked as stored locally.
            DataRow dr = kwitem.Rows.Add();
            dr["关键词"] = KeyWord.Text;
            dr["歌名"] = MusicName.Text;
            dr["储存在"] = "本地";
        }

        private void kw_switch_MouseMove(object sender, MouseEventArgs e)
        {
            TipsBlock.Visibility = Visibility.Visible;
        }

        private void kw_switch_MouseLeave(object sender, MouseEventArgs e)
        {
            TipsBlock.Visibility = Visibility.Hidden;
        }

        private void del_kw_Click(object sender, RoutedEventArgs e)
        {
            // -1 means no selection; the grid index is used directly as the table row index.
            int selindex = KeyWordData.SelectedIndex;
            if (selindex != -1)
            {
                kwitem.Rows.RemoveAt(selindex);
            }
            
        }

        private void recover_Click(object sender, RoutedEventArgs e)
        {
            LryRead lr = new LryRead();
            lr.Clear();
        }
    }

    /// <summary>
    /// One entry from a cache log: mid comes from the file name, music and errst from the text
    /// before and after the first colon.
    /// </summary>
    class eddritem
    {
        public string music { get; set; }
        public string mid { get; set; }
        public string errst { get; set; }
    }
}
