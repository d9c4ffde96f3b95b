/*
 * Dialog for choosing and ordering grid columns. The given columns are sorted and copied into one
 * observable collection that backs both list boxes. Buttons move columns between the selected and
 * unselected sets by flipping IsSelected, and reorder the focused list's current item among
 * columns with the same IsSelected state. On OK, selected columns are numbered in collection order
 * and returned in SelectedColumns before the dialog closes with true.
 */
using Common.Ext.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// ColumnSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ColumnSettingWindow : Window
    {
        public ObservableCollection<Column> ColumnSource { get; set; }
        public List<Column> SelectedColumns { get; set; }
        private ListBox _listbox;
        /// <summary>
        /// 通过构造函数传入初始信息
        /// </summary>
        /// <param name="columns"></param>
        public ColumnSettingWindow(List<Column> columns)
        {
            // Sorts the caller's list in place, so the caller sees the new order too; Column must
            // be comparable for this call to work.
            columns.Sort();
            ColumnSource = new ObservableCollection<Column>();
            foreach (var col in columns)
            {
                ColumnSource.Add(col);
            }
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both list boxes share the same collection, so any move or flag change shows in each
            // at once.
            lbx_fields_display.ItemsSource = ColumnSource;
            lbx_fields_available.ItemsSource = ColumnSource;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            SelectedColumns = new List<Column>();
            int a = 0;
            foreach (var col in ColumnSource)
            {
                if (col.IsSelected)
                {
                    // Numbering follows collection order and skips unselected columns, e.g.
                    // selected columns at positions 1 and 3 get DisplayIndex 0 and 1.
                    col.DisplayIndex = a++;
                    SelectedColumns.Add(col);
                }
            }
            this.DialogResult = true;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ToUp(object sender, RoutedEventArgs e)
        {
            // Nothing happens until a list box has had focus, since the item to move is taken from
            // that list.
            if (_listbox == null) return;
            var c = _listbox.SelectedItem as Column;
            if (c == null) return;

            var oldIndex = ColumnSource.IndexOf(c);
            if (oldIndex <= 0) return;

            int newIndex = 0;
            //从后向前搜索，找到初选中状态相同的第一个column，将其新index设置为其位置。若不存在则设置newIndex为0
            for (int i = oldIndex - 1; i >= 0; i--)
            {
                if (ColumnSource[i].IsSelected == c.IsSelected)
                {
                    newIndex = i;
                    break;
                }
            }
            if (newIndex >= 0)
            {
                ColumnSource.Remove(c);
                ColumnSource.Insert(newIndex, c);
            }
        }

        private void ToDown(object sender, RoutedEventArgs e)
        {
            if (_listbox == null) return;
            var c = _listbox.SelectedItem as Column;
            if (c == null) return;

            var oldIndex = ColumnSource.IndexOf(c);
            if (oldIndex >= ColumnSource.Count - 1) return;

            int newIndex = ColumnSource.Count - 1;
            //从前向后搜索，找到初选中状态相同的第一个column，将其新index设置为其位置。若不存在则设置newIndex为最后
            for (int i = oldIndex + 1; i < ColumnSource.Count; i++)
            {
                if (ColumnSource[i].IsSelected == c.IsSelected)
                {
                    newIndex = i;
                    break;
                }
            }
            if (newIndex <= ColumnSource.Count - 1)
            {
                // Removing c shifts later items back by one, so inserting at newIndex puts c after
                // the matched column: [A, B not, C] with A moved down becomes [B, C, A].
                ColumnSource.Remove(c);
                ColumnSource.Insert(newIndex, c);
            }
        }

        private void ToLeft(object sender, RoutedEventArgs e)
        {
            // Only columns flagged by IsSelected2 that are not yet selected move; both helper
            // flags are cleared afterwards.
            foreach (var col in ColumnSource)
            {
                if (col.IsSelected2 && !col.IsSelected)
                {
                    col.IsSelected = true;
                    col.IsSelected1 = false;
                    col.IsSelected2 = false;
                }
            }
        }

        private void ToRight(object sender, RoutedEventArgs e)
        {
            // Mirrors ToLeft: selected columns flagged by IsSelected1 become unselected and lose
            // both helper flags.
            foreach (var col in ColumnSource)
            {
                if (col.IsSelected1 && col.IsSelected)
                {
                    col.IsSelected = false;
                    col.IsSelected1 = false;
                    col.IsSelected2 = false;
                }
            }
        }

        private void lbx_GotFocus(object sender, RoutedEventArgs e)
        {
            _listbox = sender as ListBox;
        }
    }
}
