/*
 * Shows, hides and orders a DataGrid's columns from settings saved per grid Id. Setting the
 * attached Id hooks the grid's Loaded event. On each load the saved setting for that Id is applied
 * if it has entries. Otherwise the grid's current columns are written out as that Id's setting.
 * Columns are matched only by header text, so headers are the key that links the grid to the saved
 * list.
 */
using Common.Ext.Models;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Common.Ext
{
    /// <summary>
    /// 表格列管理: 给 DataGrid 设置 Id 后, 加载时按本地保存的列设置(ColumnSettingModel)显示和排序列;
    /// 没有设置时把表格当前的列记为该 Id 的设置(导出、模板下载按它取列)。
    /// </summary>
    public static class ColumnManager
    {
        /// <summary>
        /// Attached to a DataGrid, where a non-null value makes the grid read or record its column
        /// setting when it loads.
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached(
            "Id", typeof(string), typeof(ColumnManager), new PropertyMetadata(null, OnIdChanged));

        public static string GetId(DependencyObject obj) => (string)obj.GetValue(IdProperty);

        public static void SetId(DependencyObject obj, string value) => obj.SetValue(IdProperty, value);

        private static void OnIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only DataGrid targets react; on other elements the value is stored but nothing
            // happens.
            if (d is DataGrid grid)
            {
                // Unhooking first keeps a grid whose Id changes twice from running the handler
                // twice; a null new value only unhooks.
                grid.Loaded -= GridLoaded;
                if (e.NewValue != null) grid.Loaded += GridLoaded;
            }
        }

        private static void GridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            string id = GetId(grid);
            if (string.IsNullOrEmpty(id)) return;
            // Reads the file each time the grid loads, and a missing or unreadable file gives an
            // empty model.
            var model = SerializeUtils.Deserialize<ColumnSettingModel>() ?? new ColumnSettingModel();
            // An Id saved with an empty list counts as unsaved, so it is recorded again from the
            // grid.
            if (model.Setting.TryGetValue(id, out var saved) && saved.Count > 0)
            {
                Apply(grid, saved);
                return;
            }
            // Columns with no header are left out, because Apply can match columns only by header
            // text.
            model.Setting[id] = grid.Columns
                .Where(c => c.Header != null)
                .Select(c => new Column
                {
                    Header = c.Header.ToString(),
                    Path = c.SortMemberPath,
                    IsSelected = c.Visibility == Visibility.Visible,
                    DisplayIndex = c.DisplayIndex
                }).ToList();
            // Also makes this model the instance that SerializeUtils.Get returns for
            // ColumnSettingModel.
            SerializeUtils.Serialize(model);
        }

        private static void Apply(DataGrid grid, List<Column> saved)
        {
            // Visible columns in their saved order; for example saved A(3) and B(1) become B, A
            // and get indexes 0 and 1.
            var shown = saved.Where(c => c.IsSelected).OrderBy(c => c.DisplayIndex).ToList();
            foreach (var column in grid.Columns)
            {
                if (column.Header == null) continue;
                // Grid columns with no saved entry keep their current visibility; with duplicate
                // headers the first saved entry wins.
                var setting = saved.FirstOrDefault(c => c.Header == column.Header.ToString());
                if (setting != null) column.Visibility = setting.IsSelected ? Visibility.Visible : Visibility.Collapsed;
            }
            int index = 0;
            foreach (var setting in shown)
            {
                // Saved entries whose header no longer exists on the grid are skipped without
                // using up an index.
                var column = grid.Columns.FirstOrDefault(c => c.Header != null && c.Header.ToString() == setting.Header);
                if (column != null && index < grid.Columns.Count) column.DisplayIndex = index++;
            }
        }
    }
}
