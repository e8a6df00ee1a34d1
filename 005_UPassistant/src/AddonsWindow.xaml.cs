/*
 * Builds one row per loaded add-on, with an enable switch, a quick-start switch and a settings
 * button, all acting on AddonsController, which saves each change to addons.ini. Quick-start
 * changes and closing the window raise RefreshQuickStartBar so the owner can redraw its bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Addons;

namespace UPassistant
{
    /// <summary>
    /// 插件管理: each add-on with a switch, a quick-start switch and its admin screen.
    /// </summary>
    public partial class AddonsWindow : Window
    {
        public delegate void refresh();

        public event refresh RefreshQuickStartBar;

        public AddonsWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Rows are built once, on load, from a copy of the list; add-ons loaded later appear
            // only in a new window.
            foreach (addonitem item in App.addonsController.addonsn.ToArray())
            {
                addonitem it = item;
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
                row.Children.Add(new TextBlock { Text = it.name, Width = 140, VerticalAlignment = VerticalAlignment.Center });
                CheckBox enable = new CheckBox { Content = "启用", IsChecked = it.enable, Margin = new Thickness(4, 0, 4, 0) };
                // SetEnable starts or stops the add-on before saving, so the switch takes effect
                // at once.
                enable.Click += (s, a) => App.addonsController.SetEnable(it, enable.IsChecked == true);
                row.Children.Add(enable);
                CheckBox quick = new CheckBox { Content = "快速启动", IsChecked = it.quickstart > 0, Margin = new Thickness(4, 0, 4, 0) };
                quick.Click += (s, a) =>
                {
                    App.addonsController.SetQuickStart(it, quick.IsChecked == true);
                    // the bar holds five: a sixth stays off it
                    quick.IsChecked = it.quickstart > 0;
                    if (RefreshQuickStartBar != null)
                        RefreshQuickStartBar();
                };
                row.Children.Add(quick);
                Button admin = new Button { Content = "设置", Margin = new Thickness(4, 0, 4, 0) };
                // The button sends the add-on the "admin" command; a disabled add-on gets nothing.
                admin.Click += (s, a) => App.addonsController.Admin(it.name);
                row.Children.Add(admin);
                addonsPanel.Children.Add(row);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (RefreshQuickStartBar != null)
                RefreshQuickStartBar();
        }
    }
}
