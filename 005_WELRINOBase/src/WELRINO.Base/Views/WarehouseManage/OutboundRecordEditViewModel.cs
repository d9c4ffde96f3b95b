/*
 * Backs the window that views and edits one outbound order. Loaded takes the ID from Row and fills
 * Data with the order joined to its client, TrackData with its tracking entries and GoodsData with
 * its goods lines; save then posts a chosen subset of Data's receiver, memo and status fields to
 * the edit endpoint and closes the dialog on success. UpdateSkuWeight posts the weight from
 * SelectRow for its SKU, under the order's waybill number, to a separate endpoint. Every bound
 * property raises PropertyChanged on set, so replacing a table or the dictionary refreshes the
 * view, and Row must be set before the loaded command runs.
 */
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using NPOI.HSSF.Model;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Dynamic;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using System.Windows.Documents;
using WELRINO.Base.Utils;
using Newtonsoft.Json.Linq;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using WELRINO.Base.Models;

namespace WELRINO.Base.Views.WarehouseManage
{
    public class OutboundRecordEditViewModel : NotificationObject
    {

        //修改网单的SKU重量权限
        private Visibility _modifySkuWeightVisible = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed and is switched to Visible only in the constructor, when the user holds
        /// the UpdateSkuWeight permission; permission changes after construction are not reflected.
        /// </summary>
        public Visibility ModifySkuWeightVisible
        {
            get => _modifySkuWeightVisible;
            set
            {
                _modifySkuWeightVisible = value;
                RaisePropertyChanged("ModifySkuWeightVisible");
            }
        }

        /// <summary>
        /// 绑定的当前选择的行
        /// </summary>
        private DataRowView _selectRow;
        /// <summary>
        /// Row currently selected among the order's detail rows; UpdateSkuWeight reads its SKU and
        /// WEIGHT columns and does nothing while it is null. Like the other properties here, the
        /// setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public DataRowView SelectRow
        {
            get { return _selectRow; }
            set { _selectRow = value; RaisePropertyChanged("SelectRow"); }
        }

        /// <summary>
        /// 绑定的行
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// Row that identifies the order to open; Loaded reads only its ID column, so it must be
        /// set before the loaded command fires or nothing is loaded.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        /// <summary>
        /// 绑定的数据
        /// </summary>
        private Dictionary<string, object> _data;
        /// <summary>
        /// Column-name-to-value view of the order header, read back by save and by UpdateSkuWeight
        /// (WAYBILL_NUM). Its keys come from whatever query last filled it, and a missing key makes
        /// the indexer throw KeyNotFoundException.
        /// </summary>
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// 绑定的操作日志数据
        /// </summary>
        private DataTable _operLogData;
        /// <summary>
        /// Source table for Export, which refuses to run while it is null or has no columns.
        /// </summary>
        public DataTable OperLogData
        {
            get { return _operLogData; }
            set { _operLogData = value; RaisePropertyChanged("OperLogData"); }
        }

        /// <summary>
        /// 绑定的查史数据
        /// </summary>
        private DataTable _trackData;
        /// <summary>
        /// Tracking entries of the order, newest first, filled by Loaded.
        /// </summary>
        public DataTable TrackData
        {
            get { return _trackData; }
            set { _trackData = value; RaisePropertyChanged("TrackData"); }
        }

        /// <summary>
        /// 绑定的货物明细数据
        /// </summary>
        private DataTable _goodsData;
        /// <summary>
        /// Goods lines of the order joined with their goods master data, filled by Loaded.
        /// </summary>
        public DataTable GoodsData
        {
            get { return _goodsData; }
            set { _goodsData = value; RaisePropertyChanged("GoodsData"); }
        }

        /// <summary>
        /// 绑定加载的命令
        /// </summary>
        public DelegateCommand<ScrollViewer> LoadedCommand { get; private set; }
        /// <summary>
        /// 绑定修改指定网单SKU重量命令
        /// </summary>
        public DelegateCommand<DataGrid> UpdateSkuWeightCommand { get; private set; }

        /// <summary>
        /// 绑定保存的命令
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        /// <summary>
        /// 绑定关闭的命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }


        /// <summary>
        /// 绑定选择角色的命令
        /// </summary>
        public DelegateCommand SelectRoleCommand { get; private set; }

        /// <summary>
        /// 导出命令
        /// </summary>
        public DelegateCommand<DataGrid> ExportsCommand { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OutboundRecordEditViewModel()
        {
            #region 权限管理
            if (UserPermition.HasPermition("UpdateSkuWeight"))
            {
                ModifySkuWeightVisible = Visibility.Visible;
            }
            #endregion

            // The loaded command expects the ScrollViewer to reposition, and save and close expect
            // the owning Window as command parameter, since the view model holds no window
            // reference of its own.
            LoadedCommand = new DelegateCommand<ScrollViewer>(Loaded);
            SaveCommand = new DelegateCommand<Window>(save);
            UpdateSkuWeightCommand = new DelegateCommand<DataGrid>(UpdateSkuWeight);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);

            //增加空数据
            Data = new Dictionary<string, object>();
            // Data is first an empty dictionary, then replaced by a query whose 1=2 condition
            // matches no rows, giving the bound form a starting value before Loaded runs. A
            // failing query is logged and rethrown, so the view model cannot be constructed unless
            // this database call succeeds.
            try
            {
                Data = DataRequest.QueryDictionary($@"select s.*,c.name from T_SENDIN_ORDER s,t_client c where  1=2");
            }
            catch (Exception ex) { Console.WriteLine(ex); throw; }

        }


        /// <summary>
        /// 更改指定SKU重量
        /// </summary>
        private void UpdateSkuWeight(DataGrid grid)
        {
            try
            {
                if (SelectRow != null)
                {
                    // The weight is read as decimal? so the request field can carry an absent
                    // value.
                    decimal? weight = SelectRow["WEIGHT"].Convert<decimal?>();
                    List<Object> data = new List<Object>();
                    // The update is wrapped in a one-element list, so the body is a JSON array of
                    // objects with the keys sku, weight and waybillNum exactly as declared in
                    // UpdateRowParameter; WAYBILL_NUM comes from the loaded order, tying the SKU
                    // to this order's waybill.
                    data.Add(new UpdateRowParameter
                    {
                        waybillNum = Data["WAYBILL_NUM"].ToString(),
                        sku = SelectRow["SKU"].Convert<string>(),
                        weight = weight
                    });
                    var result = DataRequest.Post<BatchResult>("/welrino/sendout/updateWeight", JsonConvert.SerializeObject(data), 300000);
                    // Only the exact status string "success" counts as success; any other status,
                    // including a differently cased one, takes the failure branch.
                    if (result.Status == "success")
                    {
                        MessageUtils.SaveSuccess();
                    }
                    else
                    {
                        string msg = "";
                        if (result.Data != null)
                        {
                            foreach (var item in result.Data.errorList)
                            {
                            }
                        }
                        else
                        {
                            // The server message is appended only when result.Data is null;
                            // otherwise msg is left as built by the loop above.
                            msg += result.Message;
                        }
                        System.Windows.MessageBox.Show(Language.Get("Lang.UpdateFailed") + "\r\n" + msg);

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged to the console and rethrown to the command's caller, unlike
                // save, which reports them itself.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// 加载业务信息
        /// </summary>
        public void Loaded(ScrollViewer sc)
        {
            // Without a Row nothing is loaded and the ScrollViewer is left where it is.
            if (Row != null)
            {
                // ID is read as a nullable int and passed as the positional parameter of all three
                // queries below.
                int? id = Row["ID"].Convert<int?>();
                //加载详情
                try
                {
                    // The comma join with t_client on client_id means an order whose client row is
                    // missing yields no row; the ? placeholder keeps the id out of the SQL text.
                    Data = DataRequest.QueryDictionary($@"select s.*,c.name from T_SENDOUT_ORDER s,t_client c where s.client_id = c.id and  s.id = ?", new object[] { id }, true);
                    // Sorting by time descending and then by id descending puts the newest entry
                    // first and orders entries sharing a timestamp by id.
                    TrackData = DataRequest.Query("SELECT * FROM t_tracking_item where order_id = ? order by time desc,id desc ", new object[] { id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                    // Goods columns are aliased with a g_ prefix so the names, HS code and
                    // declared value from t_goods stay distinct from any columns of the same name
                    // in i.*.
                    GoodsData = DataRequest.Query($"SELECT i.*,g.goods_cn_name g_goods_cn_name,g.goods_en_name g_goods_en_name,g.hs_code g_hs_code,g.declare_value g_declare_value FROM t_sendout_item i, t_goods g where i.goods_id = g.id and  sendout_order_id =  ?", new object[] { id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                }
                catch (Exception ex) { Console.WriteLine(ex); throw; }
                // Runs only after all three queries succeed; a failing query rethrows before the
                // scroll.
                sc.ScrollToVerticalOffset(616);
            }
        }

        private void Export(DataGrid grid)
        {
            // Export needs OperLogData with at least one column; otherwise a data-required message
            // is shown and no window opens.
            if (OperLogData == null || OperLogData.Columns.Count == 0)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            // Each ExcelGridTextColumn pairs a localized header with a column name in OperLogData,
            // optionally with a converter applied to the cell value.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            // STATUS values are turned into text through the OutboundStatus resource enum instead
            // of being exported as raw codes.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter(value =>
            {
                return ResourceUtils.Enum("OutboundStatus", value);
            })));
            // DEPOT_CODE is replaced by the depot name looked up from the code.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE", new Common.Export.ExcelGridConverter(value =>
            {
                return CommonUtils.GetDepotNameByCode(value.ToString());
            })));


            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Quantity"), "QUANTITY"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "ALL_WEIGHT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Money"), "AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ShipFee"), "SHIP_FEE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Insuraned"), "INSURANCE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OtherFee"), "OTHER_FEE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NO"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OPER_MEMO"), "OPER_MEMO"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo1"), "MEMO1"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo2"), "MEMO2"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo3"), "MEMO3"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo4"), "MEMO4"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo5"), "MEMO5"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CREATE_USER"), "CREATE_USER"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationDate"), "CREATE_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OUT_DATE"), "OUT_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SIGN_DATE"), "SIGN_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Modifier"), "MODIFY_USER"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.MODIFY_DATE"), "MODIFY_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceivePName"), "RECEIVER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveAddress"), "RECEIVER_ADDR"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveCity"), "RECEIVER_CITY"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceivePostCode"), "RECEIVER_POSTCODE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveProvince"), "RECEIVER_PROVINCE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveCountry"), "RECEIVER_COUNTRY"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RECEIVER_PHONE"), "RECEIVER_PHONE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiverID"), "RECEIVER_IDNUMBER"));                      
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiverTaxNumber"), "RECEIVER_TAXNUMBER"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ISINSURANED"), "INSURANED"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Source"), "SOURCE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DispatchNum"), "TRANSFER_NUM"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLI_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Channel"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TrackingNetwork"), "TRACKING_NETWORK"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ForwardStatus"), "FORWARDSTATUS"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Info"), "FORWARDMEMO"));


            // The table, column list and localized name are handed to the export window's
            // ExportViewModel, and the window is then shown modelessly.
            ExportWindow exportWindow = new ExportWindow();
            ((exportWindow.DataContext) as ExportViewModel).DataSouce = this.OperLogData;
            ((exportWindow.DataContext) as ExportViewModel).Columns = columns;
            ((exportWindow.DataContext) as ExportViewModel).Name = Language.Get("Lang.OutBoundQuery");
            exportWindow.Show();
        }

        /// <summary>
        /// 保存业务信息
        /// </summary>
        public void save(Window win)
        {
            // With no Data there is nothing to send, so save returns silently.
            if (Data == null) { return; }
            // The anonymous object's property names become the JSON keys sent to the edit
            // endpoint, lower-case id and upper-case column names; only these receiver, memo,
            // model and status fields are sent, so edits to other Data entries are not saved. A
            // key missing from Data throws KeyNotFoundException, which the catch below reports.
            try
            {
                //网单实例
                string jsonParam = JsonConvert.SerializeObject(new
                {
                    id = Data["ID"].Convert<Int32?>(),
                    RECEIVER_NAME = Data["RECEIVER_NAME"].Convert<string>(),//收件人
                    RECEIVER_ADDR = Data["RECEIVER_ADDR"].Convert<string>(),//收件地址
                    RECEIVER_CITY = Data["RECEIVER_CITY"].Convert<string>(),//收件人城市
                    RECEIVER_POSTCODE = Data["RECEIVER_POSTCODE"].Convert<string>(),//收件人邮编
                    RECEIVER_PROVINCE = Data["RECEIVER_PROVINCE"].Convert<string>(),//收件人州
                    RECEIVER_COUNTRY = Data["RECEIVER_COUNTRY"].Convert<string>(),//国家二字码
                    RECEIVER_PHONE = Data["RECEIVER_PHONE"].Convert<string>(),//收件人电话
                    RECEIVER_SMS = Data["RECEIVER_SMS"].Convert<string>(),//收件人手机号码

                    RECEIVER_IDNUMBER = Data["RECEIVER_IDNUMBER"].Convert<string>(),//ID编号
                    RECEIVER_TAXNUMBER = Data["RECEIVER_TAXNUMBER"].Convert<string>(),//税金号

                    OPER_MEMO = Data["OPER_MEMO"].Convert<string>(),//操作备注
                    MODEL_CODE = Data["MODEL_CODE"].Convert<string>(),


                    MEMO = Data["MEMO"].Convert<string>(),//备注
                    MEMO1 = Data["MEMO1"].Convert<string>(),//备注
                    MEMO2 = Data["MEMO2"].Convert<string>(),
                    MEMO3 = Data["MEMO3"].Convert<string>(),
                    MEMO4 = Data["MEMO4"].Convert<string>(),
                    MEMO5 = Data["MEMO5"].Convert<string>(),
                    STATUS = Data["STATUS"].Convert<Int32?>()//状态
                });
                var result = DataRequest.Post<int?>("/welrino/sendout/edit", jsonParam, 300000);
                //判断修改，信息是否保存成功
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    // Setting DialogResult to true closes a window shown with ShowDialog and
                    // reports success to whoever opened it.
                    win.DialogResult = true;
                }
                else
                {
                    // On any non-success status the window stays open so the user can correct the
                    // fields and retry.
                    System.Windows.MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + EH.Parse(result.Message));
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are shown to the user and swallowed, leaving the window open,
                // unlike the other methods, which rethrow.
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void CloseWindown(Window win)
        {
            // Closes without saving; DialogResult stays unset, so a ShowDialog caller gets false.
            win.Close();
        }
    }
    /// <summary>
    /// Shape of one item in the weight-update request body; Newtonsoft serializes its property
    /// names unchanged, so they are the JSON keys the endpoint receives.
    /// </summary>
    internal class UpdateRowParameter
    {
        public string sku { get; set; }
        public decimal? weight { get; set; }
        public string waybillNum { get; set; }
    }

}
