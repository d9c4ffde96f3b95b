/*
 * List screen for tracking-event configurations. The constructor checks the "W_TrackingConfig"
 * permission to decide whether the query button is shown, wires the commands, and starts a
 * background Query that loads the 5000 most recently created rows. Search reloads synchronously
 * with a name-or-code filter and is exposed to the view as SearchAction. Add and Update open
 * TrackSettingInputWindow modally, with Id null or the selected row's ID, and reload only when the
 * dialog returns true. Delete posts the ticked ids and, on success, drops those rows locally;
 * Export hands the current table to the shared export window.
 */
using Common;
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
using Common.Models;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views;

namespace WELRINO.Base.ViewModels
{
    /// <summary>
    ///运输事件设置
    /// </summary>
    public class TrackSettingViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        /// <summary>
        /// Exposed as a delegate so the view can run a search with its text box content; the
        /// constructor points it at Search.
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// 运输事件参数配置列表查询按钮权
        /// </summary>
        bool _isDisplayM;
        /// <summary>
        /// Result of the W_TrackingConfig permission check made in the constructor.
        /// </summary>
        public bool IsDisplayM
        {
            get
            {
                return _isDisplayM;
            }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }

        /// <summary>
        /// 运输事件参数配置列表查询按钮值
        /// </summary>
        string _trackingConfigAuth;
        /// <summary>
        /// Holds the literal "Visible" or "Collapsed", derived from IsDisplayM, for binding to the
        /// query button's visibility.
        /// </summary>
        public string TrackingConfigAuth
        {
            get
            {
                return _trackingConfigAuth;
            }
            set
            {
                _trackingConfigAuth = value;
                RaisePropertyChanged("TrackingConfigAuth");
            }
        }

        /// <summary>
        /// 是否正在加载数据
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Set to true at the start of DoWork and back to false in RunWorkerCompleted, so it covers
        /// the whole background load.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private DataTable _dataTable;

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;

        /// <summary>
        /// The grid's current row. Update reads ID from it, whereas Delete works from the
        /// IsSelected checkboxes instead.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        public TrackSettingViewModel()
        {
            #region //权限判断
            IsDisplayM = UserPermition.HasPermition("W_TrackingConfig");
            if (IsDisplayM)
            {
                TrackingConfigAuth = "Visible";
            }
            else
            {
                TrackingConfigAuth = "Collapsed";
            }
            #endregion           
            QueryCommand = new DelegateCommand(Query);
            DeleteCommand = new DelegateCommand(Delete);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            ExportCommand = new DelegateCommand(Export);
            SearchAction = Search;
            // Loads data as soon as the screen is created, without waiting for a user click.
            QueryCommand.Execute();
        }

        /// <summary>
        /// An empty string lists every row. Otherwise the text is upper-cased and single quotes are
        /// doubled before being placed in LIKE patterns on name and code. For example, "o'k"
        /// becomes '%O''K%'. Unlike Query, this has no row limit and no ordering.
        /// </summary>
        public void Search(string str)
        {
            var filter = "";
            if (string.IsNullOrEmpty(str))
            {
                filter = "where 1=1";
            }
            else
            {
                filter = $"where t.name like '%{str.ToUpper().Replace("'", "''")}%' or t.code like '%{str.ToUpper().Replace("'", "''")}%'";
            }
            try
            {
                var sql = $@"
                                select
	                                t .id,
	                                t .code,
	                                t .name,
	                                t .alias,
	                                t .tracking_status
                                from
	                                t_tracking_config t {filter}";
                // Both loaders pass DataColumnUtils.IsSelectedDefaultFalse. Delete later reads an
                // IsSelected column from whichever table they produce.
                DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {

            // Clearing first empties the grid right away, before the background load finishes.
            DataTable?.Clear();
            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += (sender, e) =>
            {
                try
                {
                    IsLoading = true;
                    // The inner select orders by create_date descending, and rownum is applied to
                    // that ordered result, so the newest 5000 configs are returned.
                    var sql = $@" select *
                                      from (select t.id, t.code, t.name, t.alias, t.tracking_status
                                              from t_tracking_config t
                                             where 1 = 1
                                             order by t.create_date desc)
                                     where rownum <= 5000";
                    DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            // This runs even when DoWork caught an exception, so the loading flag is always
            // cleared.
            bgWorker.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false;
            };
            DataTable?.Clear();
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 新增
        /// </summary>
        public void Add()
        {
            // A null Id puts the dialog in add mode.
            var win = new TrackSettingInputWindow();
            (win.DataContext as TrackSettingInputViewModel).Id = null;
            var res = win.ShowDialog();
            if (res == true)
            {
                Query();
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void Update()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            // Query and Search return upper-case column names, so ID is read under that key.
            var id = Row.Row["ID"].Convert<int?>();
            var win = new TrackSettingInputWindow();
            (win.DataContext as TrackSettingInputViewModel).Id = id;
            // ShowDialog returns true only after the input dialog saved successfully; a cancel or
            // close skips the reload.
            var res = win.ShowDialog();
            if (res == true)
            {
                Query();
            }
        }

        /// <summary>
        ///删除
        /// </summary>
        public void Delete()
        {
            try
            {
                // Rows are chosen by their checkbox, not by the grid's current Row.
                var rows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (rows.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Tips.ConfirmDelete"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> data = new List<object>();
                        List<DataRow> removeList = new List<DataRow>();
                        foreach (var i in rows)
                        {
                            var d = new Dictionary<string, object>();
                            // Each id is sent as its own object; for example, selected ids 7 and 9
                            // serialize to [{"id":7},{"id":9}].
                            d.Add("id", i["ID"].ToString().Convert<int>());
                            data.Add(d);
                            removeList.Add(i);
                        }
                        var args = JsonConvert.SerializeObject(data);
                        var result = DataRequest.Post<int?>("/tracking/deleteTrackingConfig", args);
                        if (result.Status == EnumStatus.success.ToString())
                        {
                            // 成功
                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            // Rows are removed locally only after the server reports success, so a
                            // failed delete leaves the grid as it was; no reload is made.
                            foreach (var r in removeList)
                            {
                                DataTable.Rows.Remove(r);
                            }
                            // Copying into a new instance and assigning it through the property
                            // raises the change notification so the grid rebinds.
                            DataTable = DataTable.DefaultView.ToTable();
                        }
                        else
                        {
                            // 失败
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
        /// 导出
        /// </summary>
        public void Export()
        {
            // An empty or unloaded table stops here with a message instead of opening an empty
            // export.
            if (DataTable == null || DataTable.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<ExcelGridTextColumn> columnList = new List<ExcelGridTextColumn>();
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.TrackCode")}", "CODE"));
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.LocalEvent")}", "NAME"));
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.Event")}", "ALIAS"));
            // The raw status code is converted to display text through
            // ResourceUtils.Status("Track", value) when written to the file.
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.TrackSate")}", "TRACKING_STATUS", value =>
            {
                return ResourceUtils.Status("Track", value);
            }));
            var win = new ExportWindow();
            // The export receives whatever the table currently holds, so it follows the last Query
            // or Search, filter included.
            win.DataContext.As<ExportViewModel>().DataSouce = DataTable;
            win.DataContext.As<ExportViewModel>().Columns = columnList;
            win.DataContext.As<ExportViewModel>().Name = $"{Language.Get("Lang.TrackSetting")}";
            win.Show();
        }
    }
}
