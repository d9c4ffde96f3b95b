/*
 * Backs the tracking map list page. Query filters t_tracking_map by network and match expression
 * and loads up to 5000 rows on a BackgroundWorker, swapping the result into DataTable while
 * IsLoading is true. Add and Update open TrackMappingInputWindow with Id null or the selected
 * row's ID, and re-run Query when the dialog returns true. Delete posts the ids of checked rows
 * and removes them locally on success. The network lookup is held twice: SaveTrackNetwrok as the
 * full list and DataTrackNetwrok as the copy TrackNetwrok filters. Export hands the current table
 * to an export window.
 */
using Common.Export;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

using Common;
using static Common.Export.ExcelGridTextColumn;
using System.Speech.Recognition;
using System.Speech.Synthesis;

namespace WELRINO.Base.ViewModels
{
	public class TrackMappingViewModel : NotificationObject
	{
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand<string> SelectTrackNetwrokCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// Set once from the W_TrackingMap permission in the constructor, with TrackingMapAuth as
        /// its Visible or Collapsed text.
        /// </summary>
        private bool _isDisplayM;
        /// <summary>
        /// 编辑权限
        /// </summary>
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                this.RaisePropertyChanged("IsDisplayM");
            }
        }

        private string _manageAuth;
        /// <summary>
        /// 编辑权限
        /// </summary>

        public string TrackingMapAuth
        {
            get { return _manageAuth; }
            set
            {
                _manageAuth = value;
                this.RaisePropertyChanged("TrackingMapAuth");
            }
        }
        /// <summary>
        /// True from the start of the background query until its completion handler has assigned
        /// the result.
        /// </summary>
        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Unfiltered network list that TrackNetwrok filters from and restores; within this class
        /// only the constructor assigns it.
        /// </summary>
        private DataTable _saveTrackNetwrok;
        public DataTable SaveTrackNetwrok
        {
            get { return _saveTrackNetwrok; }
            set
            {
                _saveTrackNetwrok = value;
                this.RaisePropertyChanged("SaveTrackNetwrok");
            }
        }
        /// <summary>
        /// Network list offered for selection: either the same instance as SaveTrackNetwrok or a
        /// filtered copy of it.
        /// </summary>
        private DataTable _dataTrackNetwrok;
        public DataTable DataTrackNetwrok
        {
            get { return _dataTrackNetwrok; }
            set
            {
                _dataTrackNetwrok = value;
                this.RaisePropertyChanged("DataTrackNetwrok");
            }
        }

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// Current row; Update reads its ID column and refuses to open the dialog while it is null.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// 跟踪网络 
        /// </summary>
        private string _trackingNetwork;
        public string TrackingNetwork
        {
            get { return _trackingNetwork; }
            set
            {
                _trackingNetwork = value;
                this.RaisePropertyChanged("TrackingNetwork");
            }
        }
        /// <summary>
        /// 跟踪映射表达式 
        /// </summary>
        private string _trackingMappingExpression;

        public string TrackingMappingExpression
        {
            get { return _trackingMappingExpression; }
            set
            {
                _trackingMappingExpression = value;
                this.RaisePropertyChanged("TrackingMappingExpression");
            }
        }
        public TrackMappingViewModel()
        {
            IsDisplayM = UserPermition.HasPermition("W_TrackingMap");
            if (IsDisplayM)
            {
                TrackingMapAuth = "Visible";
            }
            else
            {
                TrackingMapAuth = "Collapsed";
            }
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            UpdateCommand = new DelegateCommand(Update);
            SelectTrackNetwrokCommand = new DelegateCommand<string>(TrackNetwrok);
            ExportCommand = new DelegateCommand(Export);
            DataTrackNetwrok = new TrackingNetwork().ProvideValue();
            SaveTrackNetwrok = new TrackingNetwork().ProvideValue();
        }
        public void Query()
        {
            try
            {

                // Collects optional filter clauses appended after where 1 = 1. Single quotes in
                // the input are doubled, so O'Hare becomes 'O''Hare' inside the literal.
                string expression ="";

                // Lang.None is treated like no choice, so picking it removes the network filter.
                if (!string.IsNullOrWhiteSpace(this.TrackingNetwork) && this.TrackingNetwork != Language.Get("Lang.None"))
                {
                    expression = (expression + " and t1.tracking_network = '" + this.TrackingNetwork.Replace("'", "''") + "'");
                }

                if (!string.IsNullOrEmpty(this.TrackingMappingExpression))
                {
                    // Substring match: entering DHL produces like '%DHL%'.
                    expression += $"and t1.match_expression like '%{this.TrackingMappingExpression.Replace("'", "''")}%'";
                }
                // The ordering sits in the inner select so the outer rownum limit keeps the 5000
                // newest rows by create_date.
                string sql = $@"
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
                       where 1 = 1 {expression} order by t1.create_date desc
                                            ) where rownum <= 5000 ";
                if (!string.IsNullOrEmpty(sql))
                {
                    // Empties the table already on screen while the new query runs; on the first
                    // call DataTable is null and nothing happens.
                    this.DataTable?.Clear();
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    // Runs on a worker thread. If an exception occurs, e.Result stays null, so the
                    // completion handler sets DataTable to null.
                    backgroundWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
                    {
                        try
                        {
                            this.IsLoading = true;
                            // Two extra DataColumn definitions from DataColumnUtils are passed
                            // with the SQL; Delete later reads an IsSelected column from the rows
                            // of this table.
                            DataTable table = DataRequest.Query(sql, new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.MapResult }, true);

                            e.Result = table;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    // RunWorkerCompleted is raised on the thread that started the worker when that
                    // thread has a synchronization context, as the WPF UI thread does.
                    backgroundWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        this.DataTable = (DataTable)e.Result;
                        this.IsLoading = false;
                    };
                    backgroundWorker.RunWorkerAsync();

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Opens the input dialog in add mode by clearing Id, and reloads the list only when the
        /// dialog reports success through DialogResult.
        /// </summary>
        public void Add()
        {
            try
            {
                TrackMappingInputWindow trackMappingInput = new TrackMappingInputWindow();

                (trackMappingInput.DataContext as TrackMappingInputViewModel).Id = null;
                bool? result = trackMappingInput.ShowDialog();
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
        /// <summary>
        /// Opens the same dialog in edit mode; the selected row's ID column becomes the dialog's
        /// Id.
        /// </summary>
        public void Update()
        {
            try
            {
                if (this.Row == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }

                int? id = Converter.Convert<int?>(this.Row.Row["ID"]);
                TrackMappingInputWindow trackMappingInput = new TrackMappingInputWindow();
                (trackMappingInput.DataContext as TrackMappingInputViewModel).Id = id;
                bool? result = trackMappingInput.ShowDialog();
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
        /// <summary>
        /// Deletes every row whose IsSelected column parses as true, not the single Row, after an
        /// OK/Cancel confirmation.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (this.DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // bool.Parse accepts only True or False text, in any letter case; any other value,
                // including empty text, throws FormatException, which the catch shows.
                List<DataRow> list = this.DataTable.AsEnumerable().Where((DataRow i) => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (list.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Tips.ConfirmDelete"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {

                        List<object> datas = new List<object>();
                        List<DataRow> list_row = new List<DataRow>();
                        foreach (DataRow row in list)
                        {
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            // Each selected row becomes an object like {"id":12}, so two rows post
                            // [{"id":12},{"id":15}].
                            dic.Add("id", Converter.Convert<int>(row["ID"].ToString()));
                            datas.Add(dic);

                            list_row.Add(row);
                        }
                        string jsonData = JsonConvert.SerializeObject(datas);
                        Result<int?> result = DataRequest.Post<int?>("/tracking/deleteTrackingMap", jsonData);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            // Local removal happens only after the server reports success, so on
                            // failure every row stays in the table.
                            foreach (DataRow row in list_row)
                            {
                                this.DataTable.Rows.Remove(row);
                            }
                            // DefaultView.ToTable returns a new table, and assigning it through
                            // the property raises the change notification for bound views.
                            this.DataTable = this.DataTable.DefaultView.ToTable();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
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
        /// <summary>
        /// Filters the network list by a search key. An empty key or Lang.None restores the full
        /// SaveTrackNetwrok. Otherwise a DataView over it keeps rows whose NAME contains the key,
        /// and ToTable copies them so the full list stays unchanged. For example, key EX keeps
        /// every NAME containing EX.
        /// </summary>
        public void TrackNetwrok(string key)
        {
            if (string.IsNullOrEmpty(key) ||key.Equals(Language.Get("Lang.None")))
            {
                DataTrackNetwrok = this.SaveTrackNetwrok;
                return;
            }
            DataTrackNetwrok = new DataView(this.SaveTrackNetwrok) { RowFilter = $"NAME like '%{key.Replace("'", "''")}%'" }.ToTable();

        }
        /// <summary>
        /// Builds the export columns as header text plus source column name, translating STATUS
        /// through ResourceUtils.Status with Default as its first argument. It then passes whatever
        /// table Query last loaded to a modeless export window.
        /// </summary>
        public void Export()
        {
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.TrackingNetwork"), "TRACKING_NETWORK")));
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.TrackMappingExpression"), "MATCH_EXPRESSION")));
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.TrackVariable"), "VARIABLE_EXPRESSION")));
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.TrackMappingResult"), "TRACKING_CODE")));
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.TrackMappingResultLocal"), "LOCAL_INFO")));
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.TrackMappingResultStandard"), "STANDARD_INFO")));
            columns.Add((new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter(delegate (object value)
            {
                return ResourceUtils.Status("Default", value);
            }))));
            var exportDetial = new ExportWindow();
            (exportDetial.DataContext as ExportViewModel).DataSouce = DataTable;
            (exportDetial.DataContext as ExportViewModel).Columns = columns;
            (exportDetial.DataContext as ExportViewModel).Name = Language.Get("Lang.TrackMap");
            exportDetial.Show();
        }

    }
}
