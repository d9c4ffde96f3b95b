/*
 * Drives the tracking-map list screen. Query runs a filtered SQL query on a BackgroundWorker and
 * puts the result in DataTable; the grid binds to that table and each row has an IsSelected flag.
 * Add and Update open the input dialog with Id null or set, and call Query again when it reports
 * success; Delete posts the selected IDs and reloads. KeepSelectedItem, RemoveSelectedItem,
 * SaveSelected and Return only reshape the local table, with SaveData acting as a snapshot that
 * Return restores. Export hands the current table and a column map to a separate export window.
 */
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class TrackMappingViewModel : NotificationObject
    {
        private string _selectionFormat;
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); }
        }
        /// <summary>
        /// Starts as "Collapsed". SaveData's setter switches it to "Visible" and Return switches it
        /// back.
        /// </summary>
        private string _visible = "Collapsed";


        public string Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        private DataTable _saveData;

        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // Only a non-empty snapshot shows the return control. Assigning null or an empty
                // table leaves Visible as it was. The setter writes the field directly and raises
                // the notification itself.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        private bool _isDisplayM;
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); }
        }
        private string _manageAuth;
        public string TrackingMapAuth
        {
            get { return _manageAuth; }
            set { _manageAuth = value; RaisePropertyChanged("TrackingMapAuth"); }
        }



        private bool _isLoading;



        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }

        private DataTable _dataTrackNetwrok;

        public DataTable DataTrackNetwrok
        {
            get { return _dataTrackNetwrok; }
            set { _dataTrackNetwrok = value; RaisePropertyChanged("DataTrackNetwrok"); }
        }

        private DataTable _dataTable;

        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; RaisePropertyChanged("DataTable"); }
        }

        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        private bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                // A null value (the checkbox's indeterminate state) leaves every row alone. true
                // or false is written into the IsSelected column of each row, so the table must
                // already have that column.
                if (_IsSelectAll != null && DataTable != null)
                {
                    foreach (DataRow item in DataTable.Rows)
                    {
                        item["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }



        private int? _trackSelect;

        public int? TrackSelect
        {
            get { return _trackSelect; }
            set { _trackSelect = value; RaisePropertyChanged("TrackSelect"); }
        }



        private string _trackingNetwork;
        /// <summary>
        /// 跟踪网络
        /// </summary>
        public string TrackingNetwork
        {
            get { return _trackingNetwork; }
            set { _trackingNetwork = value; RaisePropertyChanged("TrackingNetwork"); }
        }
        private string _trackingMappingExpression;
        /// <summary>
        /// 跟踪映射表达式
        /// </summary>
        public string TrackingMappingExpression
        {
            get { return _trackingMappingExpression; }
            set { _trackingMappingExpression = value; RaisePropertyChanged("TrackingMappingExpression"); }
        }


        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public TrackMappingViewModel()
        {
            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
            this.ReturnCommand = new DelegateCommand(Return);
            this.AddCommand = new DelegateCommand(Add);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.QueryCommand = new DelegateCommand(Query);
            this.UpdateCommand = new DelegateCommand(Update);
            this.ExportCommand = new DelegateCommand(Export);
            // A blank row is inserted at index 0 with the localized "Lang.None" text as its NAME.
            // The picker then offers a "no filter" choice, which Query recognises by that same
            // text.
            this.DataTrackNetwrok = DataProvider.LoadConnectedTrackNetwrok();
            var dr = DataTrackNetwrok.NewRow();
            dr["NAME"] = WELRINO.Base.Data.Language.Get("Lang.None");
            DataTrackNetwrok.Rows.InsertAt(dr, 0);
        }
        public void Query()
        {

            try
            {
                string condition = "";
                // Filters are appended as text. Single quotes are doubled before concatenation, so
                // a network named O'Net becomes 'O''Net' in the SQL. The "None" placeholder and
                // blank input add no condition.
                if (!string.IsNullOrWhiteSpace(TrackingNetwork) && TrackingNetwork != WELRINO.Base.Data.Language.Get("Lang.None"))
                {
                    condition = condition + " and t1.tracking_network = '" + TrackingNetwork.Replace("'", "''") + "'";
                }
                if (!string.IsNullOrEmpty(TrackingMappingExpression))
                {
                    // The expression is matched as a substring on both sides. For example, input
                    // abc becomes like '%abc%'.
                    condition += string.Format("and t1.match_expression like '%{0}%'", TrackingMappingExpression.Replace("'", "''"));
                }

                // The inner query sorts by create_date descending, and the outer rownum limit is
                // applied to that sorted result. The grid therefore receives at most the 5000
                // newest records.
                string sql = string.Format(@"
                           select * from
                              (
                            select t1.id,
                            t1.tracking_network,
                            t1.tracking_code,
                            t1.match_expression,
                            t1.variable_expression,
                            t1.local_info,
                            t1.standard_info,
                            t1.tracking_status,
                            t1.create_user,
                            t1.create_date,
                            t1.modify_user,
                            t1.modify_date,
                            t1.status
                       from t_tracking_map t1
                       where 1 = 1 {0} order by t1.create_date desc
                                            ) where rownum <= 5000 ", condition);
                if (!string.IsNullOrEmpty(sql))
                {
                    // Empties the bound table before the background load starts, so the grid shows
                    // no stale rows while loading.
                    DataTable?.Clear();
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            QuerySql = sql;
                            // The two extra DataColumn objects are passed along with the query.
                            // Delete, IsSelectAll and the keep, remove and save methods all index
                            // an IsSelected column in the result.
                            DataTable dt = WELRINO.Base.Include.DataAccess.DataRequest.Query(QuerySql, new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.MapResult }, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            // If the query throws, e.Result is never set. The completed handler
                            // then assigns null to DataTable and leaves TotalCount at its previous
                            // value.
                            MessageBox.Show(ex.Message);
                        }

                    };
                    bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        // RunWorkerCompleted runs on the thread that started the worker, here the
                        // UI thread. The bound DataTable is therefore replaced there, not inside
                        // DoWork.
                        DataTable = (DataTable)e.Result;
                        if (DataTable != null)
                        {
                            this.TotalCount = DataTable.Rows.Count;

                        }
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Add()
        {
            try
            {
                var win = new WELRINO.Base.Views.TrackMappingInputWindow();
                (win.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackMappingInputViewModel).Id = null;
                var result = win.ShowDialog();
                if (result == true)
                {
                    // Reloads only when the dialog closed with DialogResult true, which the input
                    // view model sets after a successful save.
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        public void Delete()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // bool.Parse reads the text form of each row's IsSelected value, and the ID column
                // is collected as strings.
                var list = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .Select(i => i["ID"].ToString()).ToList();
                if (list.Count > 0)
                {
                    if (MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Tips.ConfirmDelete"), WELRINO.Base.Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        var param = new List<object>();

                        // Each ID becomes a one-entry dictionary. For example, IDs 3 and 7
                        // serialize as [{"id":3},{"id":7}] in a single delete request.
                        foreach (var item in list)
                        {
                            Dictionary<string, object> voptions = new Dictionary<string, object>();
                            voptions.Add("id", Common.Utils.Converter.Convert<int>(item.ToString()));
                            param.Add(voptions);
                        }
                        string json = JsonConvert.SerializeObject(param);
                        var result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/tracking/deleteTrackingMap", json, 300000);
                        if (result.Status == "success")
                        {
                            Toast.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteSuccess"));
                            // On success the grid is refilled from the database, not by removing
                            // the deleted rows locally.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void Update()
        {
            try
            {
                if (Row == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Row is the grid's current row, which is separate from the IsSelected checkboxes.
                // The edit dialog opens for this single record.
                var id = Common.Utils.Converter.Convert<int?>(Row.Row["ID"]);
                var win = new WELRINO.Base.Views.TrackMappingInputWindow();
                (win.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackMappingInputViewModel).Id = id;
                var result = win.ShowDialog();
                if (result == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Export()
        {
            // Refuses both a null table and a table with zero rows before building the export.
            if (DataTable == null || DataTable.Rows.Count.Equals(0))
            {
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            var columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.TrackingNetwork"), "TRACKING_NETWORK"));
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.TrackMappingExpression"), "MATCH_EXPRESSION"));
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.TrackVariable"), "VARIABLE_EXPRESSION"));
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.TrackMappingResult"), "TRACKING_CODE"));
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.TrackMappingResultLocal"), "LOCAL_INFO"));
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.TrackMappingResultStandard"), "STANDARD_INFO"));
            // The STATUS column goes through a converter so the export shows the resource text for
            // each status code, not the raw stored value.
            columns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.State"), "STATUS"
                , new ExcelGridConverter((value) =>
            {
                return WELRINO.Base.Utils.ResourceUtils.Status("Default", value);
            })));

            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataTable;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = WELRINO.Base.Data.Language.Get("Lang.TrackMap");
            // Opened with Show, not ShowDialog, so this screen stays usable while exporting.
            win.Show();
        }


        /// <summary>
        /// Narrows the visible grid to the checked rows only. Nothing is sent to the server, and
        /// the next Query reloads the full result.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                var list = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                var tempTable = new DataTable();
                // Clone copies only the schema. The checked rows' values are then re-added through
                // ItemArray, so the new table holds copies, not the original DataRow objects.
                tempTable = DataTable.Clone();
                foreach (var item in list)
                {
                    tempTable.Rows.Add(item.ItemArray);
                }
                DataTable = tempTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Drops the checked rows from the local table only; they are not deleted in the database.
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // The rows are collected with ToList before removal starts. Removing rows from the
                // table while enumerating it directly would throw an InvalidOperationException.
                var list = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var item in list)
                {
                    DataTable.Rows.Remove(item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Stores a copy of the checked rows as the snapshot that Return restores. It does not
        /// change what the grid currently shows.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                var list = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                var tempTable = new DataTable();
                tempTable = DataTable.Clone();
                foreach (var item in list)
                {
                    tempTable.Rows.Add(item.ItemArray);
                }
                // Assigning through the property makes the return control visible whenever at
                // least one row was checked.
                SaveData = tempTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Return()
        {
            try
            {
                // Restores the snapshot taken by SaveSelected. If none was taken, SaveData is null
                // and the grid is cleared.
                DataTable = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Set only by Query's completion handler to the number of rows loaded. The local keep and
        /// remove operations do not update it.
        /// </summary>
        private int _totalCount;

        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged("TotalCount"); }
        }

        /// <summary>
        /// Written on the background thread just before the query runs, so it always holds the most
        /// recently issued SQL text.
        /// </summary>
        private string _querySql;

        /// <summary>
        /// 查询语句
        /// </summary>
        public string QuerySql
        {
            get { return _querySql; }
            set { _querySql = value; RaisePropertyChanged("QuerySql"); }
        }
    }

}
