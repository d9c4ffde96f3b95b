/*
 * Holds one grid column's saved state and all grids' column lists keyed by grid Id. Column raises
 * change notifications for its selection flags and display order so bound lists refresh. Its sort
 * order places visible columns before hidden ones. ColumnSettingModel is the object stored as JSON
 * by ColumnManager.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;

namespace Common.Ext.Models
{
    /// <summary>
    /// 表格列的设置: 标题, 绑定路径, 是否显示, 显示顺序
    /// IsSelected1/IsSelected2: 列设置窗口中左右两个列表里的勾选状态
    /// </summary>
    public class Column : NotificationObject, IComparable<Column>
    {
        private bool _isSelected;
        private bool _isSelected1;
        private bool _isSelected2;
        private int _displayIndex;

        /// <summary>
        /// Header is the key ColumnManager uses to match this entry to a grid column; Header and
        /// Path raise no change notification.
        /// </summary>
        public string Header { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        public bool IsSelected1
        {
            get { return _isSelected1; }
            set { _isSelected1 = value; RaisePropertyChanged("IsSelected1"); }
        }

        public bool IsSelected2
        {
            get { return _isSelected2; }
            set { _isSelected2 = value; RaisePropertyChanged("IsSelected2"); }
        }

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set { _displayIndex = value; RaisePropertyChanged("DisplayIndex"); }
        }

        /// <summary>
        /// 显示的列在前, 各自按 DisplayIndex 排
        /// </summary>
        public int CompareTo(Column other)
        {
            // A non-null column sorts before null.
            if (other == null) return -1;
            // Visibility outranks order, so a visible column with DisplayIndex 5 still comes
            // before a hidden one with 0.
            if (IsSelected != other.IsSelected) return IsSelected ? -1 : 1;
            return DisplayIndex.CompareTo(other.DisplayIndex);
        }

        public override string ToString() => Header;
    }

    /// <summary>
    /// 所有表格的列设置: 键为表格的 ColumnManager.Id
    /// </summary>
    public class ColumnSettingModel
    {
        private Dictionary<string, List<Column>> _setting;

        public Dictionary<string, List<Column>> Setting
        {
            // Created on first read, so a model loaded from JSON without this property still gives
            // an empty dictionary.
            get { return _setting ?? (_setting = new Dictionary<string, List<Column>>()); }
            set { _setting = value; }
        }
    }
}
