/*
 * Backs an inbound-tracking grid: Query builds a WHERE clause and an ordered list of positional
 * parameters from the filter properties, fills BaseSql, and runs it on a BackgroundWorker that
 * either replaces DataList or appends the next block of rows to it. The shared parameters field
 * must stay aligned with the ? placeholders in the order they appear, which is why
 * BuildOracleSqlIn adds its values while the filter text is still being built. The selection
 * commands work on the IsSelected column of DataList, with SaveSelected keeping a copy in SaveData
 * that Return puts back. Export maps the grid's saved column layout, or a fixed default list, onto
 * an export window, and Menu opens bulk-add or tracking dialogs for the checked rows.
 */
using Common;
using Common.Ext.Models;
using Common.Ext;
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.WarehouseManage;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// 功能说明：入库跟踪管理
    /// </summary>
    internal class InBoundTrackManageWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Query template whose {0} slot takes the AND conditions and {1} the ORDER BY; both sit on
        /// one line so RefreshRow can strip them with one single-line pattern. All joins are LEFT
        /// JOINs, so orders without client, package, forward or track data still appear with nulls.
        /// SKUQ joins the order's package lines as SKU=quantity text sorted by SKU, e.g. A1=5,B2=0,
        /// with a null received quantity read as 0. F keeps the highest-id forward record per
        /// client number, TRACK the newest track per order. DAYS is 0 for status 0, else days since
        /// that track rounded up, so 2.3 becomes 3.
        /// </summary>
        private string BaseSql = @"
                 SELECT
       decode( i.status,0,0 ,ceil(sysdate -track.time )) days,
       i.id,
       i.client_id,
       i.depot_code,
       i.contact,
       i.contact_tel,
       i.status,
       i.memo,
       i.create_user,
       i.create_date,
       i.modify_user,
       i.modify_date,
       i.WAREHOUSE_ID,
       i.source,
       i.provider,
       i.shipping_num,
       i.transport_mode,
       i.transport_num,
       i.transport_param,
       cli.service_user_name,
       cli.Settler_Name,
       cli.id                cli_id,
       cli.MANAGER_NAME,
       cli.name              cli_name,
       SKQ.SENDINID,
       SKQ.SKUQ,
       f.status              fstatus,
       f.memo                fmemo,
       track.POS             TRACK_POS,
       track.PLACE           TRACK_PLACE,
       track.INFO            TRACK_INFO,
       --track.TRACK_STATUS,
       track.MEMO        TRACK_MEMO,
       track.CREATE_USER TRACK_CREATE_USER,
       track.CREATE_DATE TRACK_CREATE_DATE,
       track.MODIFY_USER TRACK_MODIFY_USER,
       track.MODIFY_DATE TRACK_MODIFY_DATE,
       track.TIME        TRACK_TIME,
       track.SOURCE      TRACK_SOURCE
  from T_SENDIN_ORDER I
  LEFT JOIN t_client cli
    on cli.id = i.client_id
  LEFT JOIN (SELECT SENDINID,
                    xmlagg(xmlparse(content SKU || '=' || QUANTITY || ',' wellformed) order by SKU)
                    .getclobval() SKUQ
               FROM (SELECT P.SENDIN_ORDER_ID SENDINID,
                            PD.SKU SKU,
                            nvl(PD.RECEIVE_QTY, 0) QUANTITY
                       FROM T_PACKAGE P, T_PACKAGE_DETAIL PD
                      WHERE P.ID = PD.PACKAGE_ID /*and nvl(PD.RECEIVE_QTY,0)>0*/
                     )
              GROUP BY SENDINID) SKQ
    ON SKQ.SENDINID = I.ID
  left join (select *
               from (select t.*,
                            row_number() over(partition by T.client_number order by T.id desc) rn
                       from T_ORDER_FORWARD t
                      where 1 = 1)
              where rn = '1') f
    on i.transport_num = f.client_number
  left join (SELECT *
               FROM (select t.*,
                            row_number() over(partition by T.send_order_id order by T.time desc) rn
                       from T_ORDER_TRACK t)
              where rn = '1') track
    on i.id = track.send_order_id  
                         WHERE 1 = 1 {0} {1}
                            ";
        /// <summary>
        /// Fills the {1} slot of BaseSql in Query; RefreshRow removes the slot instead, since its
        /// lookup of a single ID needs no order.
        /// </summary>
        private string BaseSqlOrder = " ORDER BY i.id";

        /// <summary>
        /// Positional values for the ? placeholders of the current query, recreated at the start of
        /// every Query call. Values must be added in exactly the order their placeholders appear in
        /// the final text; BuildOracleSqlIn appends to this list directly, so it can only run after
        /// Query has created it.
        /// </summary>
        private List<object> parameters;

        /// <summary>
        /// 导出Excel
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 保存选中
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }

        /// <summary>
        /// 返回
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 保存选中
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        /// <summary>
        ///删除选中的行
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// 货主选择命令
        /// </summary>
        public DelegateCommand ClientCommand { get; set; }
        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// 卸载命令
        /// </summary>
        public DelegateCommand UnLoadedCommand { get; set; }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// 全查询
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }

        /// <summary>
        /// 双击命令
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }

        /// <summary>
        /// 查询回调函数
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// 菜单命令
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }

        private string _selectionFormat;
        /// <summary>
        /// 选择的条目
        /// </summary>
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

        /// <summary>
        /// Holds the text of a Visibility value for the element bound to it; the SaveData setter
        /// switches it to Visible once a non-empty copy exists, and Return sets it back to
        /// Collapsed.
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

        /// <summary>
        /// Copy of the rows that were checked when SaveSelected ran. The setter writes _visible
        /// directly and raises Visible itself, and only for a table with at least one row;
        /// assigning null or an empty table leaves Visible as it was.
        /// </summary>
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        /// <summary>
        /// Row figure that a full query (type 1) hands to PageArgument.RowsStart; Query reads it
        /// but does not change it.
        /// </summary>
        private int _pageCount;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// Warehouse id compared for equality with i.WAREHOUSE_ID when not empty.
        /// </summary>
        private string _warehouse;
        public string Warehouse
        {
            get { return _warehouse; }
            set
            {
                _warehouse = value;
                RaisePropertyChanged("Warehouse");
            }
        }

        /// <summary>
        /// Table bound to the grid; full queries and the selection commands replace it, and type 2
        /// queries append to it. Its IsSelected column is what every selection command and the
        /// Track menu read.
        /// </summary>
        private DataTable _dataList;
        /// <summary>
        /// 数据列表
        /// </summary>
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
        /// <summary>
        /// 行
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

        private int? _selectedIndex;
        /// <summary>
        /// 表格行索引
        /// </summary>
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Set to true inside the background work and back to false when the worker completes,
        /// whether or not rows came back.
        /// </summary>
        private bool? _isLoading = false;
        /// <summary>
        /// 加载
        /// </summary>
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Matched as a substring of the client name; the Client command fills it from the client
        /// selection dialog.
        /// </summary>
        private string _ClientName;
        /// <summary>
        /// ClientName
        /// </summary>
        public string ClientName
        {
            get { return _ClientName; }
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        /// <summary>
        /// With StartTime and EndTime both set, Query filters an inclusive range of creation days;
        /// with only one set, it matches that single day.
        /// </summary>
        private DateTime? _startTime;
        /// <summary>
        /// StartTime
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        private DateTime? _endTime;
        /// <summary>
        /// EndTime
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        private string _stagnationDay;
        /// <summary>
        /// StagnationDay
        /// </summary>
        public string StagnationDay
        {
            get { return _stagnationDay; }
            set
            {
                _stagnationDay = value;
                RaisePropertyChanged("StagnationDay");
            }
        }


        private IList<ExpressModel> _channelList;
        public IList<ExpressModel> ChannelList
        {
            get { return _channelList; }
            set
            {
                _channelList = value;
                RaisePropertyChanged("ChannelList");
            }
        }

        /// <summary>
        /// Status choices built in the constructor from InboundStatus; Query reads the entries
        /// whose IsSelected is true.
        /// </summary>
        private IList<IntEntry> _dataStatus;
        /// <summary>
        /// 状态
        /// </summary>
        public IList<IntEntry> DataStatus
        {
            get { return _dataStatus; }
            set
            {
                _dataStatus = value;
                RaisePropertyChanged("dataStatus");
            }
        }


        private IList<StringEntry> _trackList;
        /// <summary>
        /// 配送状态
        /// </summary>
        public IList<StringEntry> TrackList
        {
            get { return _trackList; }
            set
            {
                _trackList = value;
                RaisePropertyChanged("TrackList");
            }
        }


        /// <summary>
        /// Null adds no delivery condition; 1 keeps orders whose latest forward record has status
        /// SUCCESS, and any other value keeps orders whose forward record is missing or not
        /// SUCCESS.
        /// </summary>
        private int? _isDelivered;
        /// <summary>
        /// IsDelivered
        /// </summary>
        public int? IsDelivered
        {
            get { return _isDelivered; }
            set
            {
                _isDelivered = value;
                RaisePropertyChanged("IsDelivered");
            }
        }

        /// <summary>
        /// Free text of waybill numbers, one per line; Query matches each non-blank trimmed line
        /// against both the transport number and the shipping number.
        /// </summary>
        private string _waybillNum;
        /// <summary>
        /// 运单号
        /// </summary>
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }

        /// <summary>
        /// Searched as a substring of the aggregated SKUQ text, so a short value also matches any
        /// longer SKU that contains it.
        /// </summary>
        private string _sku;
        /// <summary>
        /// SKU
        /// </summary>
        public string SKU
        {
            get { return _sku; }
            set
            {
                _sku = value;
                RaisePropertyChanged("SKU");
            }
        }

        /// <summary>
        /// Compared with the client's MANAGER_NAME; this condition is added independently of the
        /// permission filter, so both can apply in the same query.
        /// </summary>
        private string _handlePerson;
        /// <summary>
        /// 处理人
        /// </summary>
        public string HandlePerson
        {
            get { return _handlePerson; }
            set
            {
                _handlePerson = value;
                RaisePropertyChanged("HandlePerson");
            }
        }

        /// <summary>
        /// Compared for equality with i.depot_code.
        /// </summary>
        private string _Depot;
        /// <summary>
        ///仓库
        /// </summary>
        public string Depot
        {
            get { return _Depot; }
            set
            {
                _Depot = value;
                RaisePropertyChanged("Depot");
            }
        }





        /// <summary>
        /// Menu visibility flags exposed through Permition; MenuInit turns both on during
        /// construction.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();


        /// <summary>
        /// 构造函数
        /// </summary>
        public InBoundTrackManageWindowViewModel()
        {
            // Binds every command to its handler; DataStatus is filled here because Query reads
            // it, and MenuInit makes both menu entries visible as part of construction.
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            ClientCommand = new DelegateCommand(Client);
            LoadedCommand = new DelegateCommand(Loaded);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand<string>(Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SearchAction = Search;
            MenuCommand = new DelegateCommand<string>(Menu);
            // Optional is set before ProvideValue is called, so the list it returns is built with
            // that setting.
            var inboundStatus = new InboundStatus();
            inboundStatus.Optional = true;
            DataStatus = inboundStatus.ProvideValue();
            MenuInit();



        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="grid"></param>
        private void Export(DataGrid grid)
        {
            // Nothing can be exported until a query has produced a table with columns.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            // The grid's ColumnManager id is the key under which its column layout is stored;
            // without an id the saved layout is not used.
            string ColumnId = (string)grid.GetValue(Common.Ext.ColumnManager.IdProperty);

            // Reads the serialized column settings; when there is no entry for this grid, columns
            // stays empty and the fixed default list below is used instead.
            ColumnSettingModel settingModel = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();
            if (settingModel != null && ColumnId != null && settingModel.Setting.ContainsKey(ColumnId))
            {
                columns = settingModel.Setting[ColumnId];
            }

            List<Common.Export.ExcelGridTextColumn> headers = new List<Common.Export.ExcelGridTextColumn>();
            //列头
            foreach (Column col in columns)
            {
                // Headers are matched by their localized text, so depot, warehouse and state
                // columns get converters that turn stored codes into display names; every other
                // saved column exports its bound path unchanged.
                if (col.Header.Equals(Language.Get("Lang.Depot")))
                {
                    headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE", delegate (object value)
                    {

                        return CommonUtils.GetDepotNameByCode(value.ToString());

                    }
                    ));
                }
                else if (col.Header.Equals(Language.Get("Lang.Warehouse")))
                {
                    headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Warehouse"), "WAREHOUSE_ID", delegate (object value)
                    {

                        return CommonUtils.GetWarehouseNameByCode(value.ToString());

                    }
                    ));
                }
                else if (col.Header.Equals(Language.Get("Lang.State")))
                {
                    headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", delegate (object value)
                    {

                        return ResourceUtils.Enum("InboundStatus", value);

                    }
                    ));
                }
                else
                {
                    headers.Add(new Common.Export.ExcelGridTextColumn(col.Header, col.Path));
                }
            }
            // No saved layout for this grid: fall back to a fixed set of columns, in this order,
            // covering stagnation days, order, client, forward and latest-track fields.
            if (headers.Count.Equals(0))
            {
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.NumberOfdaysOfStagnation"), "DAYS"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE", delegate (object value)
                {

                    return CommonUtils.GetDepotNameByCode(value.ToString());

                }
               ));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Warehouse"), "WAREHOUSE_ID", delegate (object value)
                {

                    return CommonUtils.GetWarehouseNameByCode(value.ToString());

                }
                ));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ContactsUser"), "CONTACT"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ContactPhone"), "CONTACT_TEL"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", delegate (object value)
                {

                    return ResourceUtils.Enum("InboundStatus", value);

                }
                ));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CREATE_USER"), "CREATE_USER"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Modifier"), "MODIFY_USER"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.MODIFY_DATE"), "MODIFY_DATE"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Source"), "SOURCE"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ServiceProvider"), "PROVIDER"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ShippingNumber"), "SHIPPING_NUM"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TransshipmentMode"), "TRANSPORT_MODE"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TransshipmentNumber"), "TRANSPORT_NUM"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TransshipmentParameters"), "TRANSPORT_PARAM"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLI_NAME"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.IsTransfered"), "FSTATUS"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ReturnValue"), "FMEMO"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LastUpdateTime"), "TRACK_TIME"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LatestTrackSource"), "TRACK_SOURCE"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LastUpdatedLocation"), "TRACK_PLACE"));
                headers.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LatestTrackInformation"), "TRACK_INFO"));
            }

            // The export window receives the current DataList, so rows removed or kept by the
            // selection commands are reflected in the export.
            var exportWindow = new Common.Export.ExportWindow();
            (exportWindow.DataContext as Common.Export.ExportViewModel).DataSouce = DataList;
            (exportWindow.DataContext as Common.Export.ExportViewModel).Columns = headers;
            (exportWindow.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.TrackManage");
            exportWindow.Show();
        }

        /// <summary>
        /// 删除选中
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {

                // DataList is null until the first query completes.
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Checked rows are collected into a list first, because removing rows while
                // enumerating the table would fail; bool.Parse throws on text other than true or
                // false, and the catch shows that as a message.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow row in list)
                {
                    DataList.Rows.Remove(row);
                }
                // Reassigning the same table raises the DataList change notification so bound
                // views refresh after the removals.
                DataList = DataList;
            }
            catch (Exception o)
            {
                MessageBox.Show(o.Message);
            }

        }

        /// <summary>
        /// 保存选中
        /// </summary>
        public void SaveSelected()
        {
            try
            {

                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Clone copies only the schema; each checked row's values go in through ItemArray
                // because a DataRow that belongs to DataList cannot be added to another table.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (DataRow row in list)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                // Stores the copy so later removals from DataList do not affect it; a non-empty
                // copy also makes Visible show.
                SaveData = dataTable;
                
            }
            catch (Exception o)
            {
                MessageBox.Show(o.Message);
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Return()
        {
            try
            {
                // DataList then refers to the same table as SaveData, so edits made to DataList
                // afterwards also change that copy until SaveSelected stores a new one. If nothing
                // was saved, DataList becomes null.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception o)
            {
                MessageBox.Show(o.Message);
            }

        }

        /// <summary>
        /// 留下选中的数据
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {

                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (DataRow row in list)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                // DataList is replaced by a new table holding copies of only the checked rows;
                // running SaveSelected beforehand is what lets Return bring the wider set back.
                DataList = dataTable;

            }
            catch (Exception o)
            {
                MessageBox.Show(o.Message);
            }
        }

        /// <summary>
        /// 货主
        /// </summary>
        public void Client()
        {
            // ClientName changes only when the dialog returns true; cancelling keeps the previous
            // value.
            var win = new Views.WIN.ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                ClientName = win.ClientName;
            }
        }

        /// <summary>
        /// 页面加载时
        /// </summary>
        private void Loaded()
        {
       
        }


        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="type">1,覆盖查询2，向下查询</param>
        private void Query(string type)
        {
            try
            {
                // filter gathers the user criteria; queryStatus holds the delivery condition, kept
                // apart so it is appended after the empty-filter check and does not by itself lift
                // the 30-day default.
                string filter = "";
                string queryStatus = "";
                parameters = new List<object>();
                // With the SendInTrackData permission, results are limited to clients whose
                // manager name equals the current user's Name from the application properties.
                if (UserPermition.HasPermition("SendInTrackData"))
                {
                    filter += " and  cli.MANAGER_NAME= ? ";
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }
                //客户端名称
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // Oracle concatenation wraps the bound value in % wildcards, so the client
                    // name itself stays a parameter rather than part of the SQL text.
                    filter += " and cli.name like '%'||?||'%'";
                    parameters.Add(ClientName);
                }
                //sku
                if (!string.IsNullOrEmpty(SKU))
                {
                    filter += " and SKQ.SKUQ like '%'||?||'%' ";
                    parameters.Add(SKU);
                }
                //仓库
                if (!string.IsNullOrEmpty(Warehouse))
                {
                    filter += " and i.WAREHOUSE_ID = ? ";
                    parameters.Add(Warehouse);
                }

                List<string> SqlInList;
                //状态
                if (DataStatus != null)
                {
                    // Values of the checked status entries.
                    var selectedSatus = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();
                    if (selectedSatus.Count > 0)
                    {
                        // A checked entry with a null value means no status restriction, so no
                        // condition or parameters are added and every status matches.
                        if (!selectedSatus.Contains(null))
                        {
                            string sqlORIn = "";
                            // Each value is added to parameters together with one placeholder,
                            // keeping the two in the same order.
                            foreach (var item in selectedSatus)
                            {
                                parameters.Add(item);
                                sqlORIn += ",?";
                            }
                            if (!sqlORIn.Contains(Language.Get("Lang.None")))
                            {
                                // Substring(1) drops the leading comma, so checked values 1 and 3
                                // produce i.status in (?,?).
                                filter += $"and i.status  in ({sqlORIn.Substring(1)}) ";
                            }
                        }
                       
                    }
                }

                //开始创建时间
                if (StartTime != null && EndTime != null)
                {
                    // Both bounds set: the creation day is compared as yyyy-MM-dd text, which
                    // sorts in calendar order, giving an inclusive range from the start day to the
                    // end day. Each parameter is added next to its placeholder so the order holds.
                    parameters.Add(StartTime?.ToString("yyyy-MM-dd"));
                    filter += $" and to_char(i.CREATE_DATE,'yyyy-MM-dd') >= ?";
                    parameters.Add(EndTime?.ToString("yyyy-MM-dd"));
                    filter += $" and to_char(i.CREATE_DATE,'yyyy-MM-dd') <= ?";
                }
                else if ((EndTime ?? StartTime) != null)
                {
                    // Only one bound set: EndTime ?? StartTime picks whichever is present and
                    // matches that single day.
                    parameters.Add((EndTime ?? StartTime)?.ToString("yyyy-MM-dd"));
                    filter += $" and to_char(i.CREATE_DATE,'yyyy-MM-dd') = ? ";
                }


                //已派件
                if (IsDelivered != null)
                {
                    // IsDelivered is boxed and compared with Equals(1), which is true only for the
                    // value 1.
                    if (IsDelivered.Equals(1))
                    {
                        queryStatus += " and nvl(f.STATUS,'') = 'SUCCESS'";
                    }
                    else
                    {
                        queryStatus += " and nvl(f.STATUS,'0') <> 'SUCCESS'";
                    }
                }
                
                SqlInList = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNum))
                {
                    // Splits on CRLF or CR line breaks; each piece is trimmed and blank pieces are
                    // skipped, so empty lines add nothing to the list.
                    var wayBillNumRegex = System.Text.RegularExpressions.Regex.Split(WaybillNum, "\r\n|\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    foreach (var item in wayBillNumRegex)
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string id = item.ToString().Trim();
                            SqlInList.Add(id);
                        }
                    }

                    // Matches any listed number against either transport_num or shipping_num. Each
                    // BuildOracleSqlIn call appends its values to parameters, transport_num first,
                    // matching the placeholder order in this text, so the list is bound twice.
                    filter += $"and ({BuildOracleSqlIn(SqlInList, " i.transport_num ")} or {BuildOracleSqlIn(SqlInList, " i.shipping_num ")})";

                }

                //仓库
                if (!string.IsNullOrEmpty(Depot))
                {
                    filter += " and i.depot_code = ? ";
                    parameters.Add(Depot);
                }

                //处理人
                if (!string.IsNullOrEmpty(HandlePerson))
                {
                    filter += " and  cli.MANAGER_NAME= ? ";
                    parameters.Add(HandlePerson);
                }

                if (filter == "")
                {
                    // With no criteria at all, only orders created within the last 30 days are
                    // returned.
                    filter += $" AND TRUNC(i.CREATE_DATE)>SYSDATE-30 ";
                }
                filter += queryStatus;

                // Type 1 starts over from PageCount with RowsEnd 0; type 2 moves the shared
                // PageArgument bounds forward by 5000, so after a type 1 with PageCount 5000, one
                // type 2 gives RowsEnd 5000 and RowsStart 10000. Any other type keeps the previous
                // values.
                switch (type)
                {
                    case "1":
                        Common.Model.PageArgument.RowsStart = PageCount;
                        Common.Model.PageArgument.RowsEnd = 0;
                        break;
                    case "2":
                        Common.Model.PageArgument.RowsEnd = Common.Model.PageArgument.RowsStart;
                        Common.Model.PageArgument.RowsStart += 5000;
                        break;
                }

                // {0} takes filter and {1} the ORDER BY; the composed text and both row bounds go
                // to SqlUtils.ConvertSql, and QuerySql keeps the result for the worker.
                QuerySql = string.Format(SqlUtils.ConvertSql(String.Format(BaseSql, filter, BaseSqlOrder), Common.Model.PageArgument.RowsStart, Common.Model.PageArgument.RowsEnd), new object[0]);

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // A full query empties the current table at once so old rows are not shown
                    // while the new ones load.
                    if (type == "1") { DataList?.Clear(); }
                    BackgroundWorker worker = new BackgroundWorker();
                    // Runs on a background thread; on failure the error is shown and e.Result
                    // stays null, so the completion handler leaves DataList unchanged.
                    worker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            DataTable dataTable = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataTable;
                        }
                        catch (Exception o)
                        {
                            MessageBox.Show(o.Message);
                        }


                    };
                    // A full query, or any result when DataList is null, replaces the table; a
                    // type 2 query appends copies of the new rows via ItemArray, since rows of the
                    // result table cannot be added directly.
                    worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        var table = e.Result as DataTable;
                        if (table != null)
                        {
                            if (type == "1" || DataList == null) { DataList = table; }
                            else if (type == "2")
                            {
                                foreach (var item in table.Rows)
                                {
                                    DataList.Rows.Add((item as DataRow).ItemArray);
                                }
                            }

                            // TotalCount covers all rows gathered so far, not only the latest
                            // block.
                            TotalCount = DataList.Rows.Count;
                        }
                        // The empty-result toast also appears when the work failed and no table
                        // existed yet.
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }

            }
            catch (Exception o)
            {
                MessageBox.Show(o.Message);
            }
        }

        /// <summary>
        /// 菜单
        /// </summary>
        /// <param name="aOperType"></param>
        private void Menu(string aOperType)
        {
            // Builds the waybill text from the SHIPPING_NUM of each checked row, each followed by
            // CRLF, so rows S1 and S2 give S1, CRLF, S2, CRLF; this local variable hides the
            // WaybillNum property.
            if (aOperType.Equals("BulkAdd"))
            {
                string WaybillNum = "";
                if (DataList != null)
                {
                    var checkSelected = (from i in DataList.AsEnumerable() where bool.Parse(i["IsSelected"].ToString()) == true select i["SHIPPING_NUM"].ToString()).ToList();
                    if (checkSelected.Count > 0)
                    {
                        foreach (var item in checkSelected)
                        {
                            WaybillNum = WaybillNum + item + "\r\n";
                        }
                    }
                }
                var win = new OrderTrackBulkAddWindow();
                (win.DataContext as OrderTrackBulkAddViewModel).WaybillNum = WaybillNum;
                // After a confirmed bulk add, a full query reloads the grid.
                if (win.ShowDialog() == true)
                {
                    Query("1"); ;
                }
            }

            if (aOperType.Equals("Track"))
            {
                // DataList?. yields null when nothing is loaded; ValidateSelectData.ValidateOne
                // decides whether the checked rows allow opening the tracking window, and list[0]
                // is read only after it returns true.
                List<DataRow> list = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (ValidateSelectData.ValidateOne(list))
                {
                    // The order's ID is converted to int? and handed to the tracking window.
                    var dosomething = Common.Utils.Converter.Convert<int?>(list[0]["ID"]);

                    var win = new InboundOrderTrackingWindow();
                    (win.DataContext as InboundOrderTrackingViewModel).Id = dosomething;
                    win.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 卸载时
        /// </summary>
        private void UnLoaded()
        {

        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            Query("1");
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {

        }

        /// <summary>
        /// 双击事件
        /// </summary>
        private void RowDoubleClick()
        {
            
        }

        /// <summary>
        /// Visibility flags for the BulkAdd and Track menu entries; each setter raises change
        /// notification so bound menu items update, and both start Collapsed.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// <summary>
            /// 批量增加
            /// </summary>
            private Visibility _bulkAddVisible = Visibility.Collapsed;
            public Visibility BulkAddVisible
            {
                get { return _bulkAddVisible; }
                set
                {
                    _bulkAddVisible = value;
                    RaisePropertyChanged("BulkAddVisible");
                }
            }

            /// <summary>
            /// 跟踪
            /// </summary>
            private Visibility _trackVisible = Visibility.Collapsed;
            public Visibility TrackVisible
            {
                get { return _trackVisible; }
                set
                {
                    _trackVisible = value;
                    RaisePropertyChanged("TrackVisible");
                }
            }
        }

        /// <summary>
        /// Replacing the whole MenuPermition object raises Permition so bindings read both flags
        /// again.
        /// </summary>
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
        /// 刷新指定行
        /// </summary>
        /// <param name="id"></param>
        private void RefreshRow(int? id)
        {
            // Reloads one order by ID and copies its values into the matching DataList rows; a
            // null id does nothing.
            if (id == null)
            {
                return;
            }
            // The pattern removes {0} {1} together: without Singleline, . stops at line breaks,
            // and both slots sit on one line of BaseSql, so the inner query runs without filter or
            // order while the outer WHERE picks the ID. RN 0 is placed first among the columns.
            var selectSql = string.Format(@"select 0 RN,t.* from
                                            ( {0} )t where t.ID={1} ", System.Text.RegularExpressions.Regex.Replace(BaseSql, @"\{.*\}", ""), id);
            DataTable data = DataRequest.Query(selectSql, DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dRow = data?.Rows[0];

            // DataTable.Select with [ID] = id finds every row with that ID, and each one takes the
            // fetched row's values through ItemArray, which needs the two tables to share a column
            // layout.
            List<DataRow> listRow = DataList.Select(string.Format("[ID] = {0}",id)).ToList();
            listRow.ForEach(r => { r.ItemArray = dRow.ItemArray; });
        }


        /// <summary>
        /// Builds an IN test of column against values, splitting it into groups of at most 1000
        /// placeholders joined by OR, since Oracle limits an IN list to 1000 expressions. With 2500
        /// values this yields groups of 1000, 1000 and 500 and appends all 2500 to parameters in
        /// order; an empty list yields 1 = 0, which matches nothing and adds no parameters.
        /// </summary>
        private string BuildOracleSqlIn(List<string> values, string column)
        {
            if (values.Count == 0)
            {
                return " 1 = 0 ";
            }
            var groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                parameters.AddRange(chunk);
                groups.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
            }
            return "(" + string.Join(" or ", groups) + ")";
        }

        /// <summary>
        /// Makes both menu entries visible with no condition; Permition starts with both Collapsed.
        /// </summary>
        private void MenuInit()
        {
            Permition.BulkAddVisible = System.Windows.Visibility.Visible;
            Permition.TrackVisible = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 数据总数
        /// </summary>
        private int _totalCount;
        /// <summary>
        /// Set after each completed query to the number of rows in DataList.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Last composed statement; the background worker reads it when it runs, after Query has
        /// assigned it.
        /// </summary>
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
    }
}
