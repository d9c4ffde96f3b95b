/*
 * Backs a WPF window that shows one client bill with its line items, and lets the user edit, add,
 * delete and price-check items and save the bill's header fields. init is the central loader: it
 * builds an Oracle query from Id and the optional waybill list, fills ItemData, and copies header
 * values from the first returned row. Ok, Refresh and a confirmed Add all route back to init.
 * Assigning ItemData also recomputes BillingAmount from the table's AMOUNT column. Item edits and
 * deletes post to server endpoints and then patch the local DataTable in place, while Update posts
 * the header fields and closes the host window with a true dialog result.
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
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// View model for the detailed bill window; all state lives in notifying properties, and the
    /// constructor wires each command to a private or public handler below.
    /// </summary>
    class DetailedBillInquiryViewModel : NotificationObject
    {
        /// <summary>
        /// 修改Visible
        /// </summary>
        private Visibility _ModifyVisible = Visibility.Collapsed;
        /// <summary>
        /// ok按钮
        /// </summary>
        public DelegateCommand OkCommand { get; private set; }
        /// <summary>
        /// 修改Visible
        /// </summary>
        public Visibility ModifyVisible
        {
            get => _ModifyVisible;
            // Like every setter in this class, this raises PropertyChanged on each assignment,
            // even when the new value equals the old one.
            set { _ModifyVisible = value; RaisePropertyChanged("ModifyVisible"); }
        }
        /// <summary>
        /// 添加
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }
        /// <summary>
        /// 结算币种
        /// </summary>
        public DelegateCommand CurrencyUnitCommand { get; private set; }
        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// 更新日期
        /// </summary>
        public DelegateCommand DateClickCommand { get; private set; }
        /// <summary>
        /// 验证账单
        /// </summary>
        public DelegateCommand CheckBillCommand { get; private set; }
        /// <summary>
        /// 更新line
        /// </summary>
        public DelegateCommand UpdateRowCommand { get; private set; }


        /// <summary>
        /// ChangeRrowDetailVisibleCommand
        /// </summary>
        public DelegateCommand ChangeRrowDetailVisibleCommand { get; private set; }

        /// <summary>
        /// Bound to ChangeRrowClickDetailVisible, which always collapses the row details, unlike
        /// the toggle command above.
        /// </summary>
        public DelegateCommand ChangeRrowClickDetailVisibleCommand { get; private set; }


        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }
        /// <summary>
        /// 运单号
        /// </summary>
        private string _waybillNumber;
        /// <summary>
        /// Free text holding one waybill number per line; init splits it on CRLF, trims each piece
        /// and drops blank ones, so "A1\r\n \r\nB2" filters the items to A1 and B2.
        /// </summary>
        public string WaybillNumber
        {
            get => _waybillNumber;
            set { _waybillNumber = value; RaisePropertyChanged("WaybillNumber"); }
        }
        /// <summary>
        /// 账单ID
        /// </summary>
        private long? _id;
        /// <summary>
        /// Bill key that drives init: null makes the query filter on bill id 0 and resets
        /// DeductionDate, and Update refuses to save while it is null or 0. init overwrites it from
        /// BILL_ID whenever a row comes back.
        /// </summary>
        public long? Id
        {
            get => _id;
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        /// <summary>
        /// 客户ID
        /// </summary>
        private int? _clientId;
        /// <summary>
        /// Filled by Client() from the client picker and handed to the add-item window together
        /// with Id.
        /// </summary>
        public int? ClientId
        {
            get => _clientId;
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }
        /// <summary>
        /// 客户名称
        /// </summary>
        private string _clientName;
        public string ClientName
        {
            get => _clientName;
            set { _clientName = value; RaisePropertyChanged("ClientName"); }
        }
        /// <summary>
        /// 账单金额
        /// </summary>
        private decimal? _billingAmount;
        /// <summary>
        /// Derived, not edited: the ItemData setter sets it to the sum of the AMOUNT column, and
        /// Update sends it as billAmount.
        /// </summary>
        public decimal? BillingAmount
        {
            get => _billingAmount;
            set { _billingAmount = value; RaisePropertyChanged("BillingAmount"); }
        }
        /// <summary>
        /// 账单状态
        /// </summary>
        private int? _billingStatus;
        public int? BillingStatus
        {
            get => _billingStatus;
            set { _billingStatus = value; RaisePropertyChanged("BillingStatus"); }
        }
        /// <summary>
        /// 扣款日期
        /// </summary>
        private DateTime? _deductionDate;
        /// <summary>
        /// init sets this to the current time when Id is null, then replaces it with BILL_DATE if
        /// the query returns a row; DateClick also resets it to now.
        /// </summary>
        public DateTime? DeductionDate
        {
            get => _deductionDate;
            set { _deductionDate = value; RaisePropertyChanged("DeductionDate"); }
        }
        /// <summary>
        /// 客户经理
        /// </summary>
        private string _managerName;
        public string ManagerName
        {
            get => _managerName;
            set { _managerName = value; RaisePropertyChanged("ManagerName"); }
        }
        /// <summary>
        /// 账单编号
        /// </summary>
        private string _billNumber;
        public string BillNumber
        {
            get => _billNumber;
            set { _billNumber = value; RaisePropertyChanged("BillNumber"); }
        }
        /// <summary>
        /// 扣款说明
        /// </summary>
        private string _deductionInstructions;
        public string DeductionInstructions
        {
            get => _deductionInstructions;
            set { _deductionInstructions = value; RaisePropertyChanged("DeductionInstructions"); }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _memo;
        public string Memo
        {
            get => _memo;
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }
        /// <summary>
        /// 备注1
        /// </summary>
        private string _Memo1;
        public string Memo1
        {
            get => _Memo1;
            set { _Memo1 = value; RaisePropertyChanged("Memo1"); }
        }
        /// <summary>
        /// 备注2
        /// </summary>
        private string _Memo2;
        public string Memo2
        {
            get => _Memo2;
            set { _Memo2 = value; RaisePropertyChanged("Memo2"); }
        }
        /// <summary>
        /// 订单数量
        /// </summary>
        private int _quantityOfOrder;
        /// <summary>
        /// Set to the number of rows in ItemData after a load.
        /// </summary>
        public int QuantityOfOrder
        {
            get => _quantityOfOrder;
            set { _quantityOfOrder = value; RaisePropertyChanged("QuantityOfOrder"); }
        }
        /// <summary>
        /// 结算状态
        /// </summary>
        private int? _paymentStatus;
        public int? PaymentStatus
        {
            get => _paymentStatus;
            set { _paymentStatus = value; RaisePropertyChanged("PaymentStatus"); }
        }
        /// <summary>
        /// 结算方式
        /// </summary>
        private int? _paymentMethod;
        public int? PaymentMethod
        {
            get => _paymentMethod;
            set { _paymentMethod = value; RaisePropertyChanged("PaymentMethod"); }
        }


        /// <summary>
        /// 是否显示C
        /// </summary>
        private string _isShowC = "Collapsed";

        /// <summary>
        /// Holds a Visibility name as a string and starts out as "Collapsed"; nothing in this class
        /// changes it.
        /// </summary>
        public string IsShowC
        {
            get => _isShowC;
            set { _isShowC = value; RaisePropertyChanged("IsShowC"); }
        }
        /// <summary>
        /// 设置按钮是否可用
        /// </summary>
        ///
        #region 设置按钮可用
        private bool _isReadonly;
        /// <summary>
        /// init sets this to true when a bill Id is present and false otherwise, writing the
        /// backing field directly, so that path raises no change notification.
        /// </summary>
        public bool IsReadonly
        {
            get => _isReadonly;
            set { _isReadonly = value; RaisePropertyChanged("IsReadonly"); }
        }
        #endregion
        /// <summary>
        /// 列表
        /// </summary>
        private DataTable _itemData;
        public DataTable ItemData
        {
            get => _itemData;
            // Setting the table also refreshes BillingAmount before the ItemData notification
            // fires, so bindings to both see consistent values.
            set
            {
                _itemData = value;
                // Compute sums the AMOUNT column over every row, because the filter "true" matches
                // all rows; for rows with amounts 10 and 2.5 this yields 12.5. A null table
                // short-circuits to null.
                BillingAmount = Converter.Convert<decimal?>(_itemData?.Compute("sum(amount)", "true"));
                RaisePropertyChanged("ItemData");
            }
        }

        /// <summary>
        /// 行
        /// </summary>
        private DataRowView _Row;
        /// <summary>
        /// The row currently selected in the grid; UpdateRow reads its fee columns and writes the
        /// new AMOUNT back through it.
        /// </summary>
        public DataRowView Row
        {
            get => _Row;
            set
            {
                _Row = value;

                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// RrowDetailVisible
        /// isSelected=false,visible=collapsed
        /// isSelected=true,visible=VisibleWhenSelected
        /// </summary>
        private string _RrowDetailVisible;
        /// <summary>
        /// Holds a DataGrid RowDetailsVisibilityMode name as a string. It starts out null, so the
        /// first toggle sets it to "Collapsed" rather than showing the details.
        /// </summary>
        public string RrowDetailVisible
        {
            get => _RrowDetailVisible;
            set
            {
                _RrowDetailVisible = value;
                RaisePropertyChanged("RrowDetailVisible");
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public DetailedBillInquiryViewModel()
        {
            // Commands are wired once here; CurrencyUnitCommand is not assigned in this
            // constructor.
            OkCommand = new DelegateCommand(Ok);
            UpdateCommand = new DelegateCommand<Window>(Update);
            ClientCommand = new DelegateCommand(Client);
            DateClickCommand = new DelegateCommand(DateClick);
            CheckBillCommand = new DelegateCommand(CheckBill);
            UpdateRowCommand = new DelegateCommand(UpdateRow);
            ChangeRrowDetailVisibleCommand = new DelegateCommand(ChangeRrowDetailVisible);
            ChangeRrowClickDetailVisibleCommand = new DelegateCommand(ChangeRrowClickDetailVisible);
            RefreshCommand = new DelegateCommand(Refresh);
            DeleteCommand = new DelegateCommand(Delete);
            AddCommand = new DelegateCommand(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);

        }
        /// <summary>
        /// ok
        /// </summary>
        private void Ok()
        {
            // Ok and Refresh both just reload the bill and its items through init.
            init();

        }
        private void Refresh()
        {
            init();
        }
        /// <summary>
        /// ADD窗体
        /// </summary>

        public void Add()
        {
            // Opens the add-item dialog with the current bill and client ids placed in its view
            // model, and reloads the list only when the dialog returns true.
            DetailedBillAddWindow w = new DetailedBillAddWindow();

            (w.DataContext as DetailedBillAddViewModel).BillId = Id;
            (w.DataContext as DetailedBillAddViewModel).ClientId = ClientId;
            if (w.ShowDialog() == true)
            {
                init();
            }
        }

        private void ChangeRrowDetailVisible()
        {
            // Toggles between "Collapsed" and "VisibleWhenSelected"; any other value, including
            // the initial null, becomes "Collapsed".
            if (RrowDetailVisible == "Collapsed")
            {
                RrowDetailVisible = "VisibleWhenSelected";
            }
            else
            {
                RrowDetailVisible = "Collapsed";
            }
        }
        private void ChangeRrowClickDetailVisible()
        {
            // Always collapses the details, whatever the current mode is.
            RrowDetailVisible = "Collapsed";

        }

        /// <summary>
        /// 修改line
        /// </summary>
        private void UpdateRow()
        {
            // Sends the selected row's fees and memos to the server, and on success rewrites the
            // row's AMOUNT locally instead of reloading the whole list; with no row selected it
            // does nothing.
            try
            {
                if (Row != null)
                {
                    // The payload's amount is the row's current AMOUNT value; the recalculated
                    // total below is applied only to the local row.
                    var orderItemModel = new
                    {
                        id = Converter.Convert<int>(Row["ID"]),
                        amount = Converter.Convert<decimal>(Row["AMOUNT"]),
                        shipFee = Converter.Convert<decimal>(Row["SHIP_FEE"]),
                        insurance = Converter.Convert<decimal>(Row["INSURANCE"]),
                        otherFee = Converter.Convert<decimal>(Row["OTHER_FEE"]),
                        baseFee = Converter.Convert<decimal>(Row["BASE_FEE"]),
                        pickFee = Converter.Convert<decimal>(Row["PICK_FEE"]),
                        packFee = Converter.Convert<decimal>(Row["PACK_FEE"]),
                        checkFee = Converter.Convert<decimal>(Row["CHECK_FEE"]),
                        remoteFee = Converter.Convert<decimal>(Row["REMOTE_FEE"]),
                        tariffFee = Converter.Convert<decimal>(Row["TARIFF_FEE"]),
                        nonStandardFee = Converter.Convert<decimal>(Row["NON_STANDARD_FEE"]),
                        fuelFee = Converter.Convert<decimal>(Row["FUEL_FEE"]),
                        memo1 = Converter.Convert<string>(Row["MEMO1"]),
                        memo2 = Converter.Convert<string>(Row["MEMO2"])
                    };
                    string json = JsonConvert.SerializeObject(orderItemModel);
                    Result<string> result = DataRequest.Post<string>("/fm/clientBill/updateBillItem", json, 300000);
                    if (result.Status == "success")
                    {
                        // Recomputes AMOUNT as the sum of the eleven fee fields, the same set init
                        // adds up in SQL; for example, ship 10 plus fuel 1.5 with all other fees 0
                        // gives 11.5.
                        Row["AMOUNT"] = orderItemModel.shipFee + orderItemModel.insurance + orderItemModel.otherFee + orderItemModel.baseFee + orderItemModel.pickFee + orderItemModel.packFee + orderItemModel.checkFee + orderItemModel.remoteFee + orderItemModel.tariffFee + orderItemModel.nonStandardFee + orderItemModel.fuelFee;
                        MessageUtils.SaveSuccess();
                    }
                    else
                    {
                        // EH.Parse turns the server's message into the text shown in the failure
                        // dialog.
                        MessageUtils.SaveFailed(EH.Parse(result.Message));
                    }

                }

            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown unchanged, so the
                // command's caller still sees it.
                Console.WriteLine(ex);
                throw;
            }

        }


        /// <summary>
        /// 检验账单
        /// </summary>
        private void CheckBill()
        {
            // Shared by the worker and completion lambdas: each problem row appends one line here,
            // and an empty string at completion means every checked row passed.
            string errStr = "";
            try
            {
                // A deferred LINQ query over rows whose IsSelected parses as true; it is
                // enumerated once by Count() and again by the worker's foreach.
                EnumerableRowCollection<DataRow> dataList = ItemData?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
                // With a null table the null-conditional makes this comparison false, so the
                // method does nothing and shows no message.
                if (dataList?.Count() > 0)
                {
                    // Pricing calls one server endpoint per row, so the loop runs on a
                    // BackgroundWorker to keep the window responsive while it runs.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (object sender, DoWorkEventArgs e) =>
                      {
                          try
                          {
                              foreach (DataRow dataRow in dataList)
                              {
                                  string waybillNumber = dataRow["WAYBILL_NUM"].ToString();
                                  // Replenishment items are skipped; each one costs one database
                                  // query through IsReplenishment and is reported in errStr.
                                  if (IsReplenishment(Converter.Convert<int?>(dataRow["ID"])))
                                  {
                                      dataRow["RowResult"] = "Is a replenishment bill";
                                      errStr += $" {waybillNumber} {dataRow["RowResult"]} \r\n ";
                                      continue;
                                  }
                                  var megs = new
                                  {
                                      waybillNum = waybillNumber
                                  };
                                  string json = JsonConvert.SerializeObject(megs);
                                  // Asks the server for the expected price of this waybill; the
                                  // returned dictionary supplies the fee components read below.
                                  var result = DataRequest.Post<Dictionary<string, object>>("/welrino/sendout/price", json, 300000);
                                  decimal? amount = Converter.Convert<decimal?>(dataRow["AMOUNT"]);

                                  if (result.Status == "success")
                                  {

                                      // Each component falls back to 0 when the server value
                                      // converts to null, so one missing fee does not void the
                                      // whole sum.
                                      decimal? remoteFee = Converter.Convert<decimal?>(result.Data["remoteFee"]) ?? 0;
                                      decimal? insuranceFee = Converter.Convert<decimal?>(result.Data["insuranceFee"]) ?? 0;
                                      decimal? nonStandardFee = Converter.Convert<decimal?>(result.Data["nonStandardFee"]) ?? 0;
                                      decimal? otherFee = Converter.Convert<decimal?>(result.Data["otherFee"]) ?? 0;
                                      decimal? discount = Converter.Convert<decimal?>(result.Data["discount"]) ?? 0;
                                      decimal? shipFee = Converter.Convert<decimal?>(result.Data["shipFee"]) ?? 0;
                                      decimal? pickFee = Converter.Convert<decimal?>(result.Data["pickFee"]) ?? 0;

                                      // Expected price is the sum of six components; for example,
                                      // remote 2, insurance 1 and ship 20 with the others at 0
                                      // gives 23, which is stored in RowResult and compared with
                                      // the stored AMOUNT.
                                      decimal? rowResult = remoteFee + insuranceFee + nonStandardFee + otherFee + shipFee + pickFee;
                                      dataRow["RowResult"] = rowResult.ToString();

                                      if (amount != null)
                                      {
                                          if (rowResult != null)
                                          {
                                              // CHECK_RESULT codes: 1 means the amounts match, 2
                                              // means overcharged and 3 means underpaid or zero.
                                              // Decimal equality ignores scale, so an AMOUNT of
                                              // 23.00 matches 23; an AMOUNT of 25 against 23 gives
                                              // 2, and 20 gives 3.
                                              if (amount.Equals(rowResult))
                                              {
                                                  //相等
                                                  dataRow["CHECK_RESULT"] = 1;
                                                  // Even when the amounts match, a zero amount is
                                                  // flagged with code 3 and the AmountIsZero message.
                                                  if (amount == 0)
                                                  {
                                                      dataRow["CHECK_RESULT"] = 3;
                                                      errStr = errStr + " " + waybillNumber + ":" + Language.Get("Lang.AmountIsZero") + " \r\n ";
                                                  }
                                              }
                                              else if (amount > rowResult)
                                              {
                                                  //超收
                                                  dataRow["CHECK_RESULT"] = 2;
                                                  errStr = errStr + " " + waybillNumber + ":" + Language.Get("Lang.Overcharged") + " \r\n ";
                                              }
                                              else
                                              {
                                                  //补收
                                                  dataRow["CHECK_RESULT"] = 3;
                                                  errStr = errStr + " " + waybillNumber + ":" + Language.Get("Lang.LessMoney") + " \r\n ";
                                              }
                                          }
                                          else
                                          {
                                              dataRow["CHECK_RESULT"] = 3;
                                              errStr = errStr + " " + waybillNumber + ":" + Language.Get("Lang.AmountIsZero") + " \r\n ";
                                          }
                                      }
                                      else if (rowResult != null)
                                      {
                                          dataRow["CHECK_RESULT"] = 3;
                                          errStr = errStr + " " + waybillNumber + ":" + Language.Get("Lang.LessMoney") + " \r\n ";
                                      }
                                      else
                                      {
                                          dataRow["CHECK_RESULT"] = 3;
                                          errStr = errStr + " " + waybillNumber + ":" + Language.Get("Lang.AmountIsZero") + " \r\n ";

                                      }
                                  }
                                  else
                                  {
                                      // When the pricing call fails, RowResult holds the failure
                                      // text plus the server message, and CHECK_RESULT is left as
                                      // it was.
                                      dataRow["RowResult"] = Language.Get("Lang.FailedCheckBill") + result.Message;
                                      errStr += $" {waybillNumber} {dataRow["RowResult"]} \r\n ";
                                  }
                              }
                          }
                          catch (Exception e1)
                          {
                              // An exception stops the loop for all remaining rows; its message is
                              // appended so that completion shows the failure dialog.
                              errStr = errStr + "  " + e1.Message + " \r\n ";
                              MessageBox.Show(e1.Message);
                          }
                      };
                    // BackgroundWorker raises this event on the thread that started it, so the
                    // summary dialog opens on the UI thread once every row is processed.
                    bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                      {
                          if (String.IsNullOrEmpty(errStr))
                          {
                              MessageUtils.ShowText(Language.Get("Lang.SuccessCheckBill"));
                          }
                          else
                          {
                              MessageUtils.ShowText(Language.Get("Lang.FailedCheckBill"), errStr, true);
                          }
                      };
                    // Starts the worker and returns at once; the results arrive through the
                    // completion handler.
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // This catch covers only the setup above; exceptions inside DoWork are handled by
                // the worker's own catch.
                MessageBox.Show(Language.Get("Lang.RunFailed") + ":" + ex.Message);
            }
        }

        /// <summary>
        /// Looks up the item's TYPE with a positional parameter and returns true only when TYPE
        /// equals 2; a null or DBNull TYPE returns false.
        /// </summary>
        private bool IsReplenishment(int? id)
        {
            List<object> list = new List<object>();
            Dictionary<string, object> map = new Dictionary<string, object>();
            string sql = $@"select type from t_client_bill_item where id = ? ";
            list.Add(id);
            map = DataRequest.QueryDictionary(sql, list.ToArray(), true);
            if (map["TYPE"] != null && map["TYPE"] != DBNull.Value)
            {
                int type = Converter.Convert<int>(map["TYPE"]);
                if (type.Equals(2))
                {
                    //补款单
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            try
            {
                // Collects the IDs of every row whose IsSelected parses as true; an exception
                // anywhere in this method is shown by the outer catch.
                List<string> ids = ItemData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Bill"),
                            Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel,
                            MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> parameters = new List<object>();
                        foreach (string s in ids)
                        {
                            // Each id becomes its own object, so the JSON body is an array such as
                            // [{"id":5},{"id":9}].
                            Dictionary<string, long> map = new Dictionary<string, long>();
                            map.Add("id", long.Parse(s.ToString()));
                            parameters.Add(map);
                        }

                        try
                        {
                            string json = JsonConvert.SerializeObject(parameters);
                            Result<int?> result = DataRequest.Post<int?>("/fm/clientBill/deleteBillItem", json, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                // ToList materializes the selected rows first, so removing them
                                // does not change the collection while the loop is still walking
                                // it. Rows are picked again by IsSelected, not by the posted ids.
                                foreach (DataRow deletedRow in ItemData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                                {
                                    ItemData.Rows.Remove(deletedRow);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception ex)
                        {

                            MessageBox.Show(ex.Message);
                            return;
                        }


                    }

                }
                else
                {
                    // Shown when no row is checked; no request is sent in that case.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }


        }
        /// <summary>
        /// 初始化执行select查询
        /// </summary>
        public void init()
        {

            // Builds the WHERE suffix appended to the "1 = 1" base condition: a bill filter that
            // is always present, plus a waybill filter when WaybillNumber has text.
            string where = "";
            if (Id != null)
            {
                // A loaded bill sets the read-only flag; with no Id the query filters on bill id 0
                // and the deduction date defaults to now.
                _isReadonly = true;
                where += string.Format(" AND CB.ID ={0}", Id);
            }
            else
            {
                _isReadonly = false;
                where += string.Format(" AND CB.id=0");
                //默认当前时间
                DeductionDate = DateTime.Now;
            }

            List<string> waybillList = new List<string>();
            // Splitting happens only on CRLF, so entries separated by a lone "\n" stay together as
            // one value.
            if (!string.IsNullOrWhiteSpace(WaybillNumber))
            {
                foreach (var item in Regex.Split(WaybillNumber, "\r\n", RegexOptions.IgnoreCase))
                {
                    if (!item.ToString().Trim().Equals(""))
                    {
                        string waybillNumber = item.ToString().Trim();
                        waybillList.Add(waybillNumber);
                    }

                }
                where += $"  and ({BuildOracleInClause(waybillList, " CBI.WAYBILL_NUM ")}) ";
            }

            // Left joins from the bill keep the bill's columns even for items without a matching
            // order or model. The amount column is the NULL-as-zero sum of the same eleven fees
            // that UpdateRow adds up.
            string sql = $@"
                                          select o.create_date,
                                                 o.OUT_DATE,
                                                   o.status ostatus,
                                                   cbi.id,
                                                   cbi.waybill_num,
                                                   cbi.transfer_num,
                                                   cbi.weight,
                                                   (select d.name from t_des d where d.code = cbi.des) des,
                                                   cbi.payment_method,
                                                   c.manager_name,
                                                   cbi.ship_fee,
                                                   cbi.insurance,
                                                   cbi.other_fee,
                                                   cbi.base_fee,
                                                   cbi.pick_fee,
                                                   cbi.pack_fee,
                                                   cbi.check_fee,
                                                   cbi.remote_fee,
                                                   cbi.tariff_fee,
                                                   cbi.non_standard_fee,
                                                   cbi.fuel_fee,
                                                   decode(cbi.ship_fee, null, 0, cbi.ship_fee) +
                                                   decode(cbi.insurance, null, 0, cbi.insurance) +
                                                   decode(cbi.other_fee, null, 0, cbi.other_fee) +
                                                   decode(cbi.base_fee, null, 0, cbi.base_fee) +
                                                   decode(cbi.pick_fee, null, 0, cbi.pick_fee) +
                                                   decode(cbi.pack_fee, null, 0, cbi.pack_fee) +
                                                   decode(cbi.check_fee, null, 0, cbi.check_fee) +
                                                   decode(cbi.remote_fee, null, 0, cbi.remote_fee) +
                                                   decode(cbi.tariff_fee, null, 0, cbi.tariff_fee) +
                                                   decode(cbi.non_standard_fee, null, 0, cbi.non_standard_fee) +
                                                   decode(cbi.fuel_fee, null, 0, cbi.fuel_fee) amount,
                                                   cbi.status,
                                                   cbi.memo,
                                                   cbi.memo1,
                                                   cbi.memo2,
                                                   cb.id as bill_id,
                                                   cb.bill_date,
                                                   cb.bill_num,
                                                   o.amount orderamount,
                                                   o.model_code,
                                                   o.discount,
                                                   m.name,
                                                   cb.payment_status,
                                                   cb.memo as bill_memo,
                                                   cb.create_user,
                                                   cb.status as bill_status,
                                                   c.name as client_name
                                              from t_client_bill cb
                                              left join t_client_bill_item cbi
                                                on cb.id = cbi.bill_id
                                              left join t_client c
                                                on c.id = cb.client_id
                                              left join t_sendout_order o
                                                on o.waybill_num = cbi.waybill_num
                                              left join t_express_model m
                                                on o.model_code = m.code
                                             WHERE 1 = 1 {where}";
            // Appends the CHECK_RESULT, RowResult and IsSelected UI columns used by CheckBill and
            // Delete, and assigning ItemData recomputes BillingAmount.
            ItemData = DataRequest.Query(sql, new DataColumn[] { DataColumnUtils.CHECK_RESULT, DataColumnUtils.RowResult, DataColumnUtils.IsSelectedDefaultFalse }, true);


            // Every row carries the same bill columns, so the header fields are read from the
            // first row only.
            if (ItemData != null && ItemData.Rows.Count > 0)
            {
                QuantityOfOrder = ItemData.Rows.Count;
                var item = ItemData.Rows[0];
                ClientName = Converter.Convert<string>(item["CLIENT_NAME"] == null ? "" : item["CLIENT_NAME"]);
                DeductionDate = Converter.Convert<DateTime?>(item["BILL_DATE"] == null ? null : item["BILL_DATE"]);
                BillNumber = Converter.Convert<string>(item["BILL_NUM"] == null ? "" : item["BILL_NUM"]);
                Id = Converter.Convert<long?>(item["BILL_ID"] == null ? 0 : item["BILL_ID"]);

                BillingStatus = Converter.Convert<int?>(item["BILL_STATUS"] == null ? null : item["BILL_STATUS"]);
                PaymentMethod = Converter.Convert<int?>(item["PAYMENT_METHOD"] == null ? "" : item["PAYMENT_METHOD"]);
                PaymentStatus = Converter.Convert<int?>(item["PAYMENT_STATUS"] == null ? "" : item["PAYMENT_STATUS"]);

                // MEMO here is the item column cbi.memo of the first row; the bill's own memo
                // comes back under BILL_MEMO.
                Memo = Converter.Convert<string>(item["MEMO"] == null ? "" : item["MEMO"]);
                Memo1 = Converter.Convert<string>(item["MEMO1"] == null ? "" : item["MEMO1"]);
                Memo2 = Converter.Convert<string>(item["MEMO2"] == null ? "" : item["MEMO2"]);
                ManagerName = Converter.Convert<string>(item["MANAGER_NAME"] == null ? "" : item["MANAGER_NAME"]);
            }
            else
            {
                // Fallback for when the item query returns nothing: it reads only the bill header
                // and client, with Id written straight into the SQL text.
                string sql2 = $@"
                                          SELECT
                                            CB.ID AS BILL_ID,
                                            CB.BILL_DATE,
                                            CB.BILL_NUM,
                                            --CB.BILL_AMOUNT,
                                            CB.PAYMENT_STATUS,
                                            CB.MEMO AS BILL_MEMO,
                                            CB.CREATE_USER,
                                            CB.STATUS AS BILL_STATUS,
                                            C.NAME AS CLIENT_NAME,
                                            C.MANAGER_NAME
                                            FROM T_CLIENT_BILL CB
                                            LEFT JOIN T_CLIENT C
                                            ON C.ID = CB.CLIENT_ID
                                                WHERE 1=1  AND CB.ID = {Id}";

                // Only the IsSelected column is added here; this header-only result has no amount
                // or check columns.
                ItemData = DataRequest.Query(sql2, DataColumnUtils.IsSelectedDefaultFalse);


                // Header values are copied only when ClientName is still empty, so a client
                // already chosen through Client() is kept.
                if (ItemData != null && ItemData.Rows.Count > 0 && string.IsNullOrEmpty(this.ClientName))
                {
                    QuantityOfOrder = ItemData.Rows.Count;
                    var item = ItemData.Rows[0];
                    ClientName = Converter.Convert<string>(item["CLIENT_NAME"] == null ? "" : item["CLIENT_NAME"]);
                    DeductionDate = Converter.Convert<DateTime?>(item["BILL_DATE"] == null ? null : item["BILL_DATE"]);
                    BillNumber = Converter.Convert<string>(item["BILL_NUM"] == null ? "" : item["BILL_NUM"]);
                    Id = Converter.Convert<long?>(item["BILL_ID"] == null ? 0 : item["BILL_ID"]);
                    BillingStatus = Converter.Convert<int?>(item["BILL_STATUS"] == null ? null : item["BILL_STATUS"]);
                    PaymentStatus = Converter.Convert<int?>(item["PAYMENT_STATUS"] == null ? "" : item["PAYMENT_STATUS"]);
                    Memo = Converter.Convert<string>(item["MEMO"] == null ? "" : item["MEMO"]);
                    ManagerName = Converter.Convert<string>(item["MANAGER_NAME"] == null ? "" : item["MANAGER_NAME"]);
                }
            }


        }
        /// <summary>
        /// Oracle allows at most 1000 expressions in one IN list, so values are split into chunks
        /// of 1000 joined with OR; for example, 2500 values yield three IN clauses of 1000, 1000
        /// and 500. Single quotes are doubled, so O'B becomes 'O''B'.
        /// </summary>
        private static string BuildOracleInClause(List<string> values, string column)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                IEnumerable<string> chunk = values.Skip(i).Take(1000).Select(v => "'" + v.Replace("'", "''") + "'");
                parts.Add($"{column} IN ({string.Join(",", chunk)})");
            }
            return string.Join(" OR ", parts);
        }
        /// <summary>
        /// 更新日期
        /// </summary>
        public void DateClick()
        {
            // Resets the deduction date to the current time.
            DeductionDate = DateTime.Now;
        }
        /// <summary>
        /// 客户名称选择窗体
        /// </summary>
        public void Client()
        {
            // Opens the client picker; on a true result it stores the chosen id and name, then
            // queries the client's data and uses only MANAGER_NAME from the reply.
            ClientSelectWindow w = new ClientSelectWindow();

            if (w.ShowDialog() == true)
            {
                ClientId = w.ClientId;
                ClientName = w.ClientName;
                string where = "";
                // A null ClientId produces the condition C.ID=null, which SQL comparison never
                // treats as true.
                if (ClientId == null)
                {
                    where += string.Format("AND C.ID=null");
                }
                else
                {
                    where += string.Format("AND C.ID={0}", ClientId);
                }

                // BALANCE is the sum of receipts with status 1 minus the sum of payments with
                // status 1, each counted as 0 when absent; it is selected but not read below.
                string sql = $@"
                                                SELECT C.ID AS CLIENTID,
                                                        C.MANAGER_NAME AS MANAGER_NAME,
                                                        NVL(TR.RECEIPT_AMOUNT, 0) - NVL(TP.PAYMENT_AMOUNT, 0) BALANCE

                                                    FROM T_CLIENT C
                                                    LEFT JOIN (SELECT R.CLIENT_ID, SUM(AMOUNT) RECEIPT_AMOUNT
                                                                FROM T_RECEIPT R
                                                                WHERE R.STATUS = 1
                                                                GROUP BY R.CLIENT_ID) TR
                                                    ON TR.CLIENT_ID = C.ID
                                                    LEFT JOIN (SELECT P.CLIENT_ID, SUM(AMOUNT) PAYMENT_AMOUNT
                                                                FROM T_CLIENT_PAYMENT P
                                                                WHERE P.STATUS = 1
                                                                GROUP BY P.CLIENT_ID) TP
                                                    ON TP.CLIENT_ID = C.ID
                                                    WHERE 1=1
                                                    {where}
                                                    ";

                Dictionary<string, object> secectValue = DataRequest.QueryDictionary(sql, null, true);

                // ManagerName is updated only when the lookup returns a dictionary.
                if (secectValue != null)
                {
                    ManagerName = Converter.Convert<string>(secectValue["MANAGER_NAME"]);

                }
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        public void Update(Window win)
        {
            // Saving needs an existing bill, so a null or 0 Id returns silently without posting
            // anything.
            if (Id == null || Id == 0)
            {
                return;
            }

            // Posts the header fields; billAmount is the value derived when ItemData was last
            // assigned.
            string json = JsonConvert.SerializeObject(new { id = Id, billAmount = BillingAmount, status = BillingStatus, paymentStatus = PaymentStatus, memo = Memo, memo1 = Memo1, memo2 = Memo2 });

            Result<int?> result = DataRequest.Post<int?>("/fm/ClientBill/update", json, 300000);

            if (result.Status == "success")
            {
                MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                // Setting DialogResult closes a window opened with ShowDialog and reports true to
                // whoever opened it.
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="win"></param>
        public void CloseWindown(Window win)
        {
            // Closes the dialog and reports false to the window that opened it.
            win.DialogResult = false;
        }
    }
}
