/*
 * Shows the saved user name map as a two-column editable table and, when the window closes, writes
 * the table back as a dictionary.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using UPassistant.Models;

namespace UPassistant.UI
{
    /// <summary>
    /// 用户名映射: the table of user name → shown name.
    /// </summary>
    public partial class UserNameMapConfigWindow : Window
    {
        DataTable mapitem = new DataTable();

        public UserNameMapConfigWindow()
        {
            InitializeComponent();
            mapitem.Columns.Add("用户名");
            mapitem.Columns.Add("显示为");
            foreach (KeyValuePair<string, string> p in UserNameMap.Load())
                mapitem.Rows.Add(p.Key, p.Value);
            mapGrid.DataContext = mapitem;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Commits the row still being edited, so its values are in the DataTable before the
            // rows are read.
            mapGrid.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (DataRow row in mapitem.Rows)
            {
                // Deleted rows are skipped, since their values cannot be read. Rows with a blank
                // user name are dropped, and a repeated name keeps its last row's value.
                if (row.RowState != DataRowState.Deleted && row[0].ToString().Trim() != "")
                    map[row[0].ToString().Trim()] = row[1].ToString().Trim();
            }
            UserNameMap.Save(map);
        }
    }
}
