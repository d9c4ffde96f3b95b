/*
 * Backs a page listing send-out orders, each with its newest tracking entry, client name and
 * express model name. LoadedCommand builds the SQL text and runs Query, which reads rows on a
 * BackgroundWorker and swaps the result into DataList when done; RefreshCommand reruns that query.
 * MenuCommand works on rows whose IsSelected column is true: Mod requires exactly one, while Del
 * confirms, posts the ids and removes the deleted rows locally.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;
using MessageBox = System.Windows.MessageBox;

namespace WELRINO.Base.Views.WarehouseManage
{
    internal class TrackManagePageViewModel : NotificationObject
    {
        /// <summary>
        /// SQL template with {0} for extra filters and {1} for the ordering; it stays null until
        /// Loaded runs, and Query on a null template throws inside string.Format, which Query's own
        /// catch shows as a message.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand UnLoadedCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand QueryCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public Action<string> SearchAction { get; set; }

        public DelegateCommand<string> MenuCommand { get; set; }
       

        private DataTable _dataList;
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }
        private bool? _isLoading = false;
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get { return _permition; }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }

        /// <summary>
        /// Filter text for {0} and its bind values; Query resets both to empty on every run, so {0}
        /// expands to nothing and no values are bound.
        /// </summary>
        private string parameter;
        List<object> parameters;
        private string _querySql;
        public string QuerySql
        {
            get { return _querySql; }
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }
        public TrackManagePageViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand(Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SearchAction = Search;
            MenuCommand = new DelegateCommand<string>(Menu);
        }

        #region LoadedCommand
        private void Loaded()
        {

            MenuInit();

            #region 查询语句

            // In this $@ string, {{0}} and {{1}} come out as literal {0} and {1} for the later
            // string.Format. The inner row_number query numbers each order's tracking items newest
            // create_date first and keeps rn 1, so an order joins at most one item; the left joins
            // keep orders lacking tracking, client or model, with nulls. WHERE 1 = 1 lets filter
            // text begin with AND.
            BaseSql = $@"
                       SELECT o.id,
       o.waybill_num,
       o.depot_code,
       o.sku,
       o.quantity,
       o.amount,
       o.ship_fee,
       o.insurance,
       o.other_fee,
       o.refer_no,
       o.memo,
       o.oper_memo,
       o.create_user,
       o.create_date,
       o.out_date,
       o.sign_date,
       o.modify_user,
       o.modify_date,
       o.status,
       o.receiver_name,
       o.receiver_addr,
       o.receiver_city,
       o.receiver_postcode,
       o.receiver_province,
       o.receiver_country,
       o.receiver_phone,
       o.receiver_sms,
       o.receiver_idnumber,
       o.receiver_taxnumber,
       o.insuraned,
       o.source,
       o.transfer_num,
       o.status_payment,
       o.memo1,
       o.memo2,
       o.memo3,
       o.memo4,
       o.memo5,
       o.manager_name,
       m.name               modelname,
       c.name               clientname,
       t.SOURCE,
t.TIME,
t.LOCATION,
t.INFO,
t.LOCAL_INFO,
t.STANDARD_INFO,
t.STANDARD_LOCATION, 
t.MEMO
  FROM t_sendout_order o
  left join (SELECT *
               FROM (select t.*,
                            row_number() over(partition by T.ORDER_ID order by T.Create_Date desc) rn
                       from t_tracking_item t)
              where rn = '1') t
    on o.id = t.order_id
  left join t_client c
    on o.client_id = c.id
  left join t_express_model m
    on o.model_code = m.code
                         WHERE 1 = 1 {{0}} {{1}}
                            ";

            BaseSqlOrder = @" ORDER BY o.CREATE_DATE desc";
            #endregion

            // The first query runs only after BaseSql and BaseSqlOrder are set.
            Query();
        }



        #endregion

        #region QueryCommand
        private void Query()
        {
            try
            {
                parameter = "";
                parameters = new List<object>();
                // With parameter empty, the text ends "WHERE 1 = 1  ORDER BY o.CREATE_DATE desc".
                QuerySql = string.Format(BaseSql, parameter, BaseSqlOrder);
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // Empties the rows already shown while the new query runs.
                    DataList?.Clear();
                    BackgroundWorker bw = new BackgroundWorker();
                    // DoWork runs on a worker thread; if the query throws, the message is shown
                    // there and e.Result stays null.
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            DataTable data = DataRequest.Query(QuerySql, parameters.ToArray(),
                            DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = data;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }

                    };
                    // RunWorkerCompleted is raised back on the thread that started the worker, so
                    // DataList is replaced there; after a failed query DataList becomes null and
                    // IsLoading is still cleared.
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        DataList = (DataTable)e.Result;
                        IsLoading = false;

                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        #region MenuCommand
        /// <summary>
        /// Works on rows whose IsSelected cell parses as true; Boolean.Parse throws on any text
        /// other than True or False, including a DBNull cell, which gives an empty string.
        /// </summary>
        private void Menu(string aOperType)
        {
            // Mod only checks that exactly one row is selected; zero rows, several rows or a null
            // DataList all show the same message.
            if (aOperType.Equals("Mod"))
            {
                List<string> selectIds = DataList?.AsEnumerable().Where((i) =>
                {
                    return Boolean.Parse(i["IsSelected"].ToString()) == true;
                }).Select(i => i["ID"].ToString()).ToList();
                if (selectIds == null || selectIds.Count != 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
            }
            if (aOperType.Equals("Del"))
            {
                // A null DataList makes dataRows null, which falls to the same message as an empty
                // selection.
                List<DataRow> dataRows = DataList?.AsEnumerable().Where((i) =>
                {
                    return Boolean.Parse(i["IsSelected"].ToString()) == true;
                }).ToList();
                if (dataRows != null && dataRows.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Tips.ConfirmDelete"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        try
                        {
                            List<Object> lsi = new List<object>();
                            foreach (DataRow row in dataRows)
                            {
                                // Each selected row becomes {"id": n}, so two rows give
                                // [{"id":5},{"id":9}]; int.Parse needs a whole-number ID.
                                Dictionary<string, int> dic = new Dictionary<string, int>();
                                dic.Add("id", int.Parse(row["ID"].ToString()));
                                lsi.Add(dic);
                            }

                            string json = JsonConvert.SerializeObject(lsi);
                            Result<Int32?> result = DataRequest.Post<Int32?>($"/XX/XX/XX", json, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                // On success the rows are removed from DataList directly, so the
                                // grid drops them without rerunning Query.
                                foreach (DataRow row in dataRows)
                                {
                                    DataList.Rows.Remove(row);
                                }
                            }
                            else
                            {
                                // On failure nothing is removed and the service message follows
                                // the failure text.
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }


                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Exception:" + e.Message);
                        }

                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }


        }
        #endregion

        #region UnLoadedCommad
        private void UnLoaded()
        {
        }
        #endregion


        #region Refresh
        /// <summary>
        /// Reruns the whole query, so a new table replaces every row, including its IsSelected
        /// state.
        /// </summary>
        private void Refresh()
        {
            Query();
        }
        #endregion

        #region SearchCommand
        public void Search(string str)
        {
        }
        #endregion

        #region RowDoubleClickCommand
        private void RowDoubleClick()
        {
        }
        #endregion

        #region RefreshRow
        /// <summary>
        /// Re-reads one order by wrapping BaseSql as a subquery filtered on id, then copies it over
        /// each DataList row with that ID so the grid updates in place. A null id does nothing; an
        /// empty result makes Rows[0] throw.
        /// </summary>
        private void RefreshRow(int? id)
        {
            if (!id.HasValue)
            {
                return;
            }

            string sql = string.Format(@"select * from
                                            ( {0} ) where id={1} ", BaseSql, id);
            DataTable temp = DataList.Clone();
            temp = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dRow = temp?.Rows[0];
            //更新DataTable，简单方法是找到改行，再重新进行赋值 

            //找到所有 [id]=selectedRow["id"] 的行 
            DataList.Select($"[ID] = {id}").ToList().ForEach(r =>
            {
                // ItemArray copies values by position, so the fetched row must have the same
                // columns in the same order as DataList.
                r.ItemArray = dRow.ItemArray;
            });
        }
        #endregion

        #region

        private void MenuInit()
        {
        }
        #endregion

        /// <summary>
        /// Inside this class the name MenuPermition means this nested type, so Permition exposes
        /// AddVisible, ModVisible and DelVisible rather than the dialog's OK and Cancel flags; each
        /// defaults to Visible.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _addVisibleVisibility;
            private Visibility _modVisibleVisibility;
            private Visibility _delVisibleVisibility;
            public Visibility AddVisible
            {
                get { return _addVisibleVisibility; }
                set
                {
                    _addVisibleVisibility = value;
                    RaisePropertyChanged("AddVisible");
                }
            }
            public Visibility ModVisible
            {
                get { return _modVisibleVisibility; }
                set
                {
                    _modVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }
            public Visibility DelVisible
            {
                get { return _delVisibleVisibility; }
                set
                {
                    _delVisibleVisibility = value;
                    RaisePropertyChanged("DelVisible");
                }
            }
        }

    }
}
