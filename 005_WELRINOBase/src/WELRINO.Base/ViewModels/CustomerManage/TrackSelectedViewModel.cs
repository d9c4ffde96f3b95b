/*
 * Backs a dialog for picking one tracking configuration from t_tracking_config. Query loads up to
 * 5000 rows, newest first, on a background worker. The same table goes into DataTable for display
 * and into SaveData as the unfiltered list. SelectTrack either puts SaveData back when TrackText
 * is blank or runs a new synchronous code/name search into DataTable. OK copies the status, name,
 * alias and code of the ticked row into the result properties and closes the window with
 * DialogResult true. Query has to finish before a blank search has any rows to restore.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Data;
using Common.Utils;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class TrackSelectedViewModel : NotificationObject
    {

        #region 查询绑定属性
        private string _localInfo;
        private string _standardInfo;
        private string _trackText;
        private string _trackingStatus;
        private string _track_code; 
        private string _trackingName;
        /// <summary>
        /// Commands bound by the view. The two Window commands receive the dialog itself, so they
        /// can close it.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public DelegateCommand SelectTrackCommand { get; private set; }

        /// <summary> 结果本地信息 </summary>
        public string LocalInfo
        {
            get { return _localInfo; }
            set { _localInfo = value; RaisePropertyChanged("LocalInfo"); }
        }

        /// <summary> 结果标准信息 </summary>
        public string StandardInfo
        {
            get { return _standardInfo; }
            set { _standardInfo = value; RaisePropertyChanged("StandardInfo"); }
        }


        /// <summary> 查询本地信息 </summary>
        public string TrackText
        {
            get { return _trackText; }
            set { _trackText = value; RaisePropertyChanged("TrackText"); }
        }

        /// <summary> 结果跟踪信息状态 </summary>
        public string TrackingStatus
        {
            get { return _trackingStatus; }
            set { _trackingStatus = value; RaisePropertyChanged("TrackingStatus"); }
        }

        /// <summary> 跟踪代码 </summary>
        public string Track_code
        {
            get { return _track_code; }
            set { _track_code = value; RaisePropertyChanged("Track_code"); }
        }

        /// <summary> 跟踪名称 </summary>
        public string TrackingName
        {
            get { return _trackingName; }
            set { _trackingName = value; RaisePropertyChanged("TrackingName"); }
        }




        #endregion

        #region 数据绑定属性
        /// <summary>
        /// Holds the last row OK accepted, next to the string results taken from it.
        /// </summary>
        private DataRow _dataRow;
        public DataRow DataRow
        {
            get { return _dataRow; }
            set { _dataRow = value; RaisePropertyChanged("DataRow"); }
        }

        /// <summary>
        /// The full list from the last Query. SelectTrack puts it back into DataTable whenever the
        /// search text is blank, so a cleared search needs no database call.
        /// </summary>
        private DataTable _saveData;

        public DataTable SaveData
        {
            get { return _saveData; }
            set { _saveData = value; RaisePropertyChanged("SaveData"); }
        }

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; RaisePropertyChanged("DataTable"); }
        }
        private DataRowView _row;

        /// <summary> 数据行 </summary>
        public DataRowView Row
        {
            get
            {
                return this._row;
            }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");

            }
        }

        /// <summary>
        /// 数据项
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> _data = new System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// Starts as an empty dictionary, so bindings see a non-null value until it is replaced.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> Data
        {
            get { return this._data; }
            set
            {
                this._data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        #endregion
        /// <summary>
        /// Only wires the commands. No data is loaded here, so the grid stays empty until
        /// QueryCommand runs.
        /// </summary>
        public TrackSelectedViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.OKCommand = new DelegateCommand<Window>(OK);
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
            this.SelectTrackCommand = new DelegateCommand(SelectTrack);
        }


        #region 查询
        /// <summary>
        /// 查询附加条件
        /// </summary>
        private void SelectTrack()
        {
            try
            {
                // Null or whitespace-only text falls back to the cached full list instead of
                // querying. If Query has not completed yet, that fallback is null and the grid
                // empties.
                if (this.TrackText == null)
                {
                    this.DataTable = SaveData;
                    return;
                }
                if (String.IsNullOrWhiteSpace(this.TrackText.ToString().Trim()))
                {
                    this.DataTable = SaveData;
                    return;
                }
                // Single quotes are doubled so the text stays inside the SQL string literal, e.g.
                // ab'c becomes ab''c.
                string trackText = TrackText.Replace("'", "''");
                // The same text fills all three placeholders, e.g. input 12 gives and t .code like
                // '%12%' or t .name like '%12%' or t .name like '%12%'. Any row whose code or name
                // contains 12 matches.
                string searchCondition = String.Format("and t .code like '%{0}%' or t .name like '%{1}%' or t .name like '%{2}%'",trackText,trackText,trackText);
                // The inner select sorts by create_date descending and the outer rownum filter
                // keeps the first 5000. Because Oracle applies rownum in the outer select, the cap
                // is taken after ordering.
                string sql = string.Format(
                                            @"select * from
                                            (
                                select
	                                t .id,
	                                t .code,
	                                t .name,
	                                t .alias,
	                                t .tracking_status
                                from
	                                t_tracking_config t
                             where 1 = 1 {0} order by t.create_date desc
                                            ) where rownum <= 5000 "
                                            , searchCondition);

                // Runs on the calling thread, unlike Query. Only DataTable is replaced and
                // SaveData is kept, so clearing the search restores the full list.
                this.DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads the unfiltered list off the UI thread; both grid properties are set only once the
        /// worker completes.
        /// </summary>
        public void Query()
        {
            try
            {
                string sql = @"select * from
                                            (
                                select
	                                t .id,
	                                t .code,
	                                t .name,
	                                t .alias,
	                                t .tracking_status
                                from
	                                t_tracking_config t
                             where 1 = 1 order by t.create_date desc
                                            ) where rownum <= 5000 ";


                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Clears the grid as soon as the load starts, so stale rows are not
                            // shown while the query runs.
                            this.DataTable = null;
                            DataTable dt = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                            // The table reaches the completed handler through e.Result. If the
                            // query throws, the message is shown, e.Result stays null, and both
                            // properties end up null.
                            e.Result = dt;




                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // Runs after DoWork ends. Both properties get the same DataTable instance,
                        // so ticks made in the grid are also present in SaveData.
                        this.DataTable = e.Result as DataTable;

                        this.SaveData = e.Result as DataTable;


                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion


        /// <summary>
        /// 关闭
        /// </summary>
        public void OK(Window win)
        {
            try
            {
                // Keeps rows whose IsSelected cell parses as true. Boolean.Parse throws on any
                // other text, such as an empty cell, and the catch below shows that as a message.
                var list = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString()));
                if (list != null)
                {
                    // Each ticked row overwrites the result properties, so with several ticked the
                    // last in table order wins. With none ticked the loop does nothing, the
                    // earlier values stay, and the window still closes.
                    foreach (DataRow dr in list)
                    {
                        TrackingStatus = dr["TRACKING_STATUS"].Convert<string>();
                        LocalInfo = dr["NAME"].Convert<string>();
                        StandardInfo = dr["ALIAS"].Convert<string>();
                        Track_code = dr["CODE"].Convert<string>();
                        DataRow = dr;
                    }
                      
                        if (win != null)
                        {
                            // Setting DialogResult on a window opened with ShowDialog makes
                            // ShowDialog return true. The caller can then read LocalInfo,
                            // StandardInfo, Track_code, TrackingStatus and DataRow.
                            win.DialogResult = true;
                            win.Close();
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
        /// Closes without setting DialogResult, so ShowDialog returns false and the result
        /// properties keep whatever they held.
        /// </summary>
        public void Cancel(Window win)
        {
            try
            {
                if (win != null)
                { 
                    win.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
    }
}
