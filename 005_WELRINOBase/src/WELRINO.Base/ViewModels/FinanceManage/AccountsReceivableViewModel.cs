/*
 * Lists the rows of t_fund_account in a grid and drives add, edit, search and delete on them.
 * Query and Search fetch a table on a BackgroundWorker, toggle IsLoading around the fetch, and
 * swap the result into DataTable when done. Add and Update open AccountReceivableInputWindow
 * modally and refresh only when it returns true: Add reloads everything, and Update patches the
 * one edited row in place through UpdateRow. Delete works from the IsSelected column of the loaded
 * table, posts the chosen IDs, and removes the rows locally only after the server reports success.
 * The constructor runs Query, so the list starts loading as soon as the view model exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.FinanceManage;
using Common.Utils;
using System.Data;
using Newtonsoft.Json;
using System.Windows.Controls;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class AccountsReceivableViewModel : NotificationObject
    {
        /// <summary>
        /// Exposed as a plain delegate so the view can pass its search text straight to Search.
        /// </summary>
        public Action<string> SearchAction { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }

        private DataTable _dataTable;
        private bool _isLoading;
        /// <summary>
        /// The grid's current row. Update edits this row and ignores the IsSelected checkboxes that
        /// Delete uses.
        /// </summary>
        private DataRowView _row;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        public AccountsReceivableViewModel()
        {
            SearchAction = new Action<string>(Search);
            DeleteCommand = new DelegateCommand(Delete);
            UpdateCommand = new DelegateCommand(Update);
            AddCommand = new DelegateCommand(Add);
            // Starts the first load at once; DataTable stays null until the worker finishes.
            Query();
        }

        public void Query()
        {
            try
            {
                string sql = "select * from t_fund_account t";
                if (!string.IsNullOrEmpty(sql))
                {
                    DataTable?.Clear();
                    BackgroundWorker worker = new BackgroundWorker();
                    // Runs off the UI thread. If the query throws, the message is shown and
                    // e.Result stays null.
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // Delete later reads an IsSelected column from this table, so the same
                            // DataColumnUtils option is passed here and in Search.
                            var table = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = table;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    // RunWorkerCompleted is raised back on the UI thread when the worker was
                    // started there, so assigning DataTable here is what refreshes the grid. After
                    // a failed query the cast gives null and the grid is emptied.
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = e.Result as DataTable;
                        IsLoading = false;
                    };
                    DataTable?.Clear();
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Search(string name)
        {

            try
            {
               // Quotes in the search text are doubled so the SQL literal stays closed: a'b
               // becomes like '%a''b%'. A null name formats as an empty string, giving '%%', which
               // matches every row whose name is not null.
               string sql = string.Format(" select * from t_fund_account t where t.name like '%{0}%'", name?.Replace("'", "''"));
                if (!string.IsNullOrEmpty(sql))
                {
                    DataTable?.Clear();
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var table = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = table;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = e.Result as DataTable;
                        IsLoading = false;
                    };
                    DataTable?.Clear();
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Refreshes one edited row without reloading the grid. It fetches the row again by id and
        /// copies its values into each row of the current table whose ID matches, so the table
        /// instance and the row positions stay the same.
        /// </summary>
        public void UpdateRow(int? id)
        {
            if (!id.HasValue)
                return;
            string sql = $"select * from t_fund_account t where t.id={id}";
            DataTable newTable = DataTable.Clone();
            // The query result replaces the clone. Copying ItemArray below relies on its columns
            // coming in the same order as DataTable's.
            newTable =DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dataRow = newTable?.Rows[0];
            // Select uses DataTable expression syntax; with id 42 the filter is [ID] = 42.
            DataTable.Select($"[ID] = {id}").ToList().ForEach((r) =>
            {
                r.ItemArray = dataRow.ItemArray;
            });
        }

        public void Update()
        {
            if (Row != null)
            {
                AccountReceivableInputWindow win = new AccountReceivableInputWindow();
                (win.DataContext as AccountReceivableInputViewModel).Id = Common.Utils.Converter.Convert<int>(Row["ID"].ToString());
                if (win.ShowDialog() == true)
                {
                    // Only a save (DialogResult true) triggers the refresh. The id is read from
                    // Row again after the dialog returns.
                    UpdateRow(Common.Utils.Converter.Convert<int>(Row["ID"].ToString()));
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
            }
        }


        public void Add()
        {
        AccountReceivableInputWindow win =
                    new AccountReceivableInputWindow();
            if (win.ShowDialog() == true)
            {
                // The id of a new record is not returned here, so the whole list is reloaded
                // instead of patched.
                Query();
            }
        }

        public void Delete()
        {
            try
            {
                // bool.Parse on the cell text means each row's IsSelected must read "True" or
                // "False"; anything else throws and lands in the outer catch.
                var selectedRows = DataTable.AsEnumerable().Where((i) => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (selectedRows.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Data"), Language.Get("Lang.Title.Alert"),
                        MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> postList = new List<object>();
                        List<DataRow> list = new List<DataRow>();
                        //do delete
                        foreach (var q in selectedRows)
                        {
                            // Each id is wrapped in its own dictionary, so the body for ids 3 and
                            // 7 is [{"id":3},{"id":7}].
                            Dictionary<string, long> k = new Dictionary<string, long>();
                            k.Add("id", Int64.Parse(q["ID"].ToString()));
                            postList.Add(k);
                            list.Add(q);
                        }

                        try
                        {
                            string data = JsonConvert.SerializeObject(postList);
                            var result = DataRequest.Post<int?>("/fm/cost/deleteMergedCost"
                                , data, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                foreach (var removeRow in list)
                                {
                                    // Rows leave the local table only after the server reports
                                    // success, so a failed request leaves the grid as it was.
                                    DataTable.Rows.Remove(removeRow);
                                }
                                // ToTable produces a new table instance. Assigning it to the
                                // property raises the change notification, so the grid rebinds to
                                // it.
                                DataTable = DataTable.DefaultView.ToTable();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }

                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


    }
}
