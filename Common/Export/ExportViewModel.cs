/*
 * Holds the settings for an export dialog: a data source, a list of text columns and a file name.
 * ExportCommand passes all three to ExportUtils.Export, while CancelCommand only closes the
 * window. Both commands take the owning Window as their parameter.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Common.Export
{
    /// <summary>
    /// 导出窗口: 数据源、导出列、文件名; 导出到 Excel。
    /// </summary>
    public class ExportViewModel : NotificationObject
    {
        private object _dataSouce;
        /// <summary>
        /// Starts as an empty list so ExportUtils never receives null columns.
        /// </summary>
        private List<ExcelGridTextColumn> _columns = new List<ExcelGridTextColumn>();
        private string _name;

        public ExportViewModel()
        {
            ExportCommand = new DelegateCommand<Window>(Export);
            // Closes the window given as the command parameter. A null parameter does nothing.
            CancelCommand = new DelegateCommand<Window>(win => win?.Close());
        }

        /// <summary>
        /// 数据源(DataTable 等)
        /// </summary>
        public object DataSouce
        {
            get { return _dataSouce; }
            set { _dataSouce = value; RaisePropertyChanged("DataSouce"); }
        }

        /// <summary>
        /// 导出列
        /// </summary>
        public List<ExcelGridTextColumn> Columns
        {
            get { return _columns; }
            // Null is replaced with a new empty list, keeping Columns non-null after every
            // assignment.
            set { _columns = value ?? new List<ExcelGridTextColumn>(); RaisePropertyChanged("Columns"); }
        }

        /// <summary>
        /// 文件名(不含扩展名)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        public DelegateCommand<Window> ExportCommand { get; private set; }

        public DelegateCommand<Window> CancelCommand { get; private set; }

        private void Export(Window win)
        {
            try
            {
                // The window closes only when the export reports success. On a false result it
                // stays open so the user can retry or cancel.
                if (ExportUtils.Export(DataSouce, Columns, Name))
                    win?.Close();
            }
            catch (Exception ex)
            {
                // Any exception thrown by the export is shown as a message box, and the window
                // stays open.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
