/*
 * Shows one group-purchase activity and its participants. Query reads the activity row for Id into
 * summary properties and derives a group status label from the used weight, the weight limit and
 * the end time. It then loads the participant list into Data and writes that label into every
 * participant's STATUS. Export asks the server for a detail file for the same Id, receives it as
 * Base64 text, and writes it to a path the user picks. The constructor wires the commands but
 * loads nothing, so Id must be set and Query run by the caller.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    class GroupPurchaseDetailsViewModel : NotificationObject
    {
        DataTable _saveData;
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand ChangeDamagesCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DataTable SaveData
        {
            get { return _saveData; }
            set { _saveData = value; RaisePropertyChanged("SaveData"); }
        }

        int? _isCanShip;
        public int? IsCanShip
        {
            get { return _isCanShip; }
            set { _isCanShip = value; RaisePropertyChanged("IsCanShip"); }
        }


        /// <summary>
        /// Query and Export both use this value directly, so it must be set before either runs.
        /// </summary>
        long? _id;
        public long? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }
        /// <summary>
        /// Holds the participant rows. Query replaces this table with one whose STATUS column holds
        /// the group-level label.
        /// </summary>
        DataTable _data;

        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }
        string _groupBuyingName;
        /// <summary>
        /// 团购名称
        /// </summary>
        public string GroupBuyingName
        {
            get { return _groupBuyingName; }
            set { _groupBuyingName = value; RaisePropertyChanged("GroupBuyingName"); }
        }

        /// <summary>
        /// 拼团状态
        /// </summary>
        string _makeGroupStatus;
        public string MakeGroupStatus
        {
            get { return _makeGroupStatus; }
            set { _makeGroupStatus = value; RaisePropertyChanged("MakeGroupStatus"); }
        }
        string _titile;

        public string Titile
        {
            get { return _titile; }
            set { _titile = value; RaisePropertyChanged("Titile"); }
        }
        /// <summary>
        /// 团购状/状态(0:启用;1:不启用)
        /// </summary>

        int? _groupBuyingStatus;
        public int? GroupBuyingStatus
        {
            get { return _groupBuyingStatus; }
            set { _groupBuyingStatus = value; RaisePropertyChanged("GroupBuyingStatus"); }
        }

        //团购价
        string _groupBuyingPrice;

        public string GroupBuyingPrice
        {
            get { return _groupBuyingPrice; }
            set { _groupBuyingPrice = value; RaisePropertyChanged("GroupBuyingPrice"); }
        }

        /// <summary>
        /// 参考重量
        /// </summary>
        decimal? _referenceWeight;

        public decimal? ReferenceWeight
        {
            get { return _referenceWeight; }
            set { _referenceWeight = value; RaisePropertyChanged("ReferenceWeight"); }
        }

        /// <summary>
        /// 已使用重量
        /// </summary>
        decimal? _useWeight;

        public decimal? UseWeight
        {
            get { return _useWeight; }
            set { _useWeight = value; RaisePropertyChanged("UseWeight"); }
        }
        /// <summary>
        /// 团购商品名称
        /// </summary>
        string _groupPurchaseProductName;
        public string GroupPurchaseProductName
        {
            get { return _groupPurchaseProductName; }
            set { _groupPurchaseProductName = value; RaisePropertyChanged("GroupPurchaseProductName"); }
        }
        DateTime? _startTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged("StartTime"); }
        }
        DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        DateTime? _endTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged("EndTime"); }
        }
        public GroupPurchaseDetailsViewModel()
        {
            ExportCommand = new DelegateCommand(Export);
            QueryCommand = new DelegateCommand(Query);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);

        }
        /// <summary>
        /// 导出明细
        /// </summary>
        public void Export()
        {
            // The request body is {"id":<Id>}. The response Data is cast to string and
            // Base64-decoded, so the server must return the file in that form.
            var dic = new { id = Id };
            string strdic = JsonConvert.SerializeObject(dic);
            var json = DataRequest.Post<object>("/group/download", strdic, 300000);
            if (json.Status == "success")
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "Excel文件|*.xls;*.xlsx";
                sfd.RestoreDirectory = true;
                // The default file name is the localized label followed by today's date in
                // yyyyMMdd form and .xlsx.
                sfd.FileName = Language.Get("Lang.GroupDetails") + DateTime.Now.ToString("yyyyMMdd") + ".xlsx";

                // Decoding and writing happen only if the user confirms. Cancelling drops the
                // downloaded content without a message.
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    byte[] bytes = Convert.FromBase64String((string)json.Data);

                    // Any existing file at the chosen path is removed before writing. IO
                    // exceptions from the delete or the write are not caught in this method.
                    if (File.Exists(sfd.FileName))
                    {
                        File.Delete(sfd.FileName);
                    }
                    File.WriteAllBytes(sfd.FileName, bytes);
                    if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Process.Start with a file path opens the file in the program associated
                        // with its type.
                        Process.Start(sfd.FileName);
                    }
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.DownloadFailed") + json.Message);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Reads the activity with two computed columns. category_name joins the item category
            // names with wm_concat, and useWeight sums weight × quantity over all participant
            // items of this activity. For example, items of 2 × 3 and 1.5 × 2 give 9. Id is
            // formatted directly into the SQL text.
            string sql = string.Format("SELECT t.*,\r\n                                           (SELECT wm_concat(i.category_name)\r\n                                              FROM t_group_activity_item i\r\n                                             where t.id = i.group_activity_id) category_name,\r\n                                           (SELECT sum(pi.weight * pi.quantity)\r\n                                              FROM t_group_participate p \r\n                                              left join t_group_participate_item pi\r\n                                                on p.id = pi.group_participate_id\r\n                                              where p.group_activity_id = t.id\r\n                                             ) useWeight\r\n                                      FROM t_group_activity t\r\n                                     where t.id={0}", Id);
            DataTable dataTable = DataRequest.Query(sql, true);

            // If several rows come back, the last one wins. If none come back, every property
            // keeps its previous value.
            foreach (DataRow dr in dataTable.Rows)
            {
                GroupBuyingName = Converter.Convert<string>(dr["GROUP_NAME"].ToString());
                GroupBuyingStatus = Converter.Convert<int?>(dr["STATUS"].ToString());
                GroupBuyingPrice = Converter.Convert<string>(dr["GROUP_PRICE"].ToString());
                // Each value goes through ToString first, so a DBNull reaches the converter as an
                // empty string.
                UseWeight = Converter.Convert<decimal?>(dr["USEWEIGHT"].ToString());
                ReferenceWeight = Converter.Convert<decimal?>(dr["WEIGHT_LIMIT"].ToString());
                GroupPurchaseProductName = Converter.Convert<string>(dr["CATEGORY_NAME"].ToString());
                // The times are converted from the raw column value, not from its string form.
                StartTime = Common.Utils.Converter.Convert<DateTime?>(dr["BEGIN_TIME"]);
                EndTime = Common.Utils.Converter.Convert<DateTime?>(dr["END_TIME"]);
            }
            // Reaching or passing the weight limit means success regardless of time. Otherwise, a
            // time past EndTime means failure, and anything else means in progress. For example,
            // with a limit of 100, used 100 gives success, used 80 after the end gives failure,
            // and used 80 before the end gives in progress. If only one weight is null, both
            // comparisons are false; if both are null, == is true and the result is success. A
            // null EndTime makes the time test false, which gives in progress.
            if ((UseWeight > ReferenceWeight) || (UseWeight == ReferenceWeight))
            {
                MakeGroupStatus = "拼团成功";
            }
            else
            {
                if (DateTime.Now > EndTime)
                {
                    MakeGroupStatus = "拼团失败";
                }
                else
                {
                    MakeGroupStatus = "拼团中";
                }

            }


            // Lists participants newest first. Each participant's items are joined into one items
            // string of category(length, width, height, quantity, weight, value). Grouping by
            // gp.id keeps participants with the same name apart, and rownum numbers the rows in
            // the ordered result.
            string sql2 = string.Format(@"select tt.*, rownum
                                                      from (select t.*
                                                              from (select gp.name,
                                                                           gp.contact,
                                                                           gp.contact_tel,
                                                                           gp.manager_name,
                                                                           gp.create_date,
                                                                           gp.status,
                                                                           wm_concat(ai.category_name || '(' || '长:' || i.length ||',宽:' || i.width || ',高:' || i.height ||',数量:' || i.quantity || ',重量:' || i.weight ||',价值:' || i.value || ')') items
                                                                      from T_GROUP_PARTICIPATE gp
                                                                      left join T_GROUP_PARTICIPATE_ITEM  i
                                                                        on gp.id = i.group_participate_id
                                                                      left join t_group_activity_item ai
                                                                        on ai.id = i.group_activity_item_id
                                                                     where gp.group_activity_id ={0}
                                                                     group by gp.id,
                                                                              gp.name,
                                                                              gp.contact,
                                                                              gp.contact_tel,
                                                                              gp.manager_name,
                                                                              gp.create_date,
                                                                              gp.status) t
                                                             order by t.create_date desc) tt
                                                    ", Id);
            // This local Data hides the property until the assignment below, so the rows are
            // edited before the view is notified.
            var Data = DataRequest.Query(sql2, DataColumnUtils.IsSelectedDefaultFalse);
            // Every participant's STATUS is replaced by the group-level label computed above,
            // replacing the value read from the database.
            foreach (var item in Data.Rows)
            {
                ((DataRow)(item))["STATUS"] = MakeGroupStatus;
            }
            // Assigning the property raises PropertyChanged once, with the finished table.
            this.Data = Data;

        }
        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void CloseWindown(Window win)
        {
            // Closes the window without setting DialogResult.
            win.Close();
        }
    }
}
