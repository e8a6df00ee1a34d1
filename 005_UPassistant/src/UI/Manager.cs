/*
 * Builds images and lists for the main window: the on/off switch image, the main background, and
 * the quick-start bar entries taken from the loaded add-ons. Each call returns a new BitmapImage
 * or list.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using log4net;
using System.Windows;
using System.Drawing;
using Addons;


namespace UPassistant.UI
{
    class Manager
    {
        public BitmapImage SwitchStyle(bool on_off)
        {
            BitmapImage bi = new BitmapImage();
            // BitmapImage.UriSource must be in a BeginInit/EndInit block
            bi.BeginInit();
            if (on_off)
            {
                bi.UriSource = new Uri("Resources/switch_on.png", UriKind.RelativeOrAbsolute);
            }
            else
            {
                bi.UriSource = new Uri("Resources/switch_off.png", UriKind.RelativeOrAbsolute);
            }
            bi.EndInit();
            return bi;
        }
        /// <summary>
        /// defalut takes precedence: uri is used only when defalut is false and uri is non-empty.
        /// </summary>
        public BitmapImage MainBackground(string uri = "", bool defalut = true)
        {
            BitmapImage bi = new BitmapImage();
            // BitmapImage.UriSource must be in a BeginInit/EndInit block
            bi.BeginInit();
            if (defalut)
            {
                bi.UriSource = new Uri("pack://application:,,,/Resources/mainbg.jpg", UriKind.RelativeOrAbsolute);
            }
            else if (uri != "")
            {
                bi.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
            }
            bi.EndInit();
            return bi;
        }
        /// <summary>
        /// 动态构造快捷栏
        /// </summary>
        /// <returns></returns>
        public List<QuickStartItem> GetDynamicQuickStartBar()
        {
            List<QuickStartItem> qsis = new List<QuickStartItem>();

            // Slots 1 to 5 are visited in order. Find returns the first add-on whose quickstart
            // equals the slot number, so a slot shared by several add-ons yields only one of them.
            // Empty slots are skipped: add-ons in slots 2 and 4 give a two-item list, slot 2
            // first.
            for (int i = 1; i <= 5; i++)
            {
                addonitem iteminfo = App.addonsController.addonsn.Find(s => s.quickstart == i);
                if (iteminfo != null) {
                    //填入数据
                    qsis.Add(new QuickStartItem
                    {
                        Name = iteminfo.name,
                        Tip = iteminfo.name + Application.Current.FindResource("dbclick_to_open").ToString(),
                        Icon = new Uri(iteminfo.icon_filename, UriKind.RelativeOrAbsolute)
                    });
                }
            }
            return qsis;
        }
    }
    /// <summary>
    /// Data for one quick-start entry: the display name, the tooltip text and the icon location.
    /// </summary>
    public class QuickStartItem
    {
        public string Name { get; set; }//快捷栏选项名字直接显示
        public string Tip { get; set; }//跳出该选项的提示内容
        public Uri Icon { get; set; }//快捷栏的图标
    }

}
