/*
 * Backs a WPF window that loads, edits and saves one service-provider bill with its item lines.
 * Nothing loads until QueryCommand runs init, which queries the bill's items joined to the bill
 * header into ItemData and copies the header columns into the bindable properties. AddLineCommand
 * and DeleteLineCommand change the rows of ItemData. UpdateCommand checks the required header
 * fields, totals the item amounts, serializes the header and items to JSON and posts them, setting
 * the dialog result on success. Id must be set before QueryCommand runs for an existing bill to be
 * loaded; with no Id, init prepares a new bill instead.
 */
using Common.Utils;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using ItemsList = System.Collections.Generic.List<object>;
namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// 服务商账单维护ViewModel
    /// </summary>
    class ServiceProviderBillAddWindowViewModel : NotificationObject
    {
        private long? _id;
        private string _currency;
        private decimal? _exchangeRate;
        private DateTime? _createDate;
        private string _memo;
        private string _billNum;
        private decimal? _amount;
        private int? _orderCount;
        private decimal? _originalAmount;
        private int? _serviceProviderId;
        private int? _paymentStatus;
        private DataTable _itemData;
        private DataRowView _row;

        /// <summary>
        /// init assigns this backing field directly, bypassing the IsReadonly setter, so those
        /// assignments raise no PropertyChanged notification.
        /// </summary>
        private bool _isReadonly;





        /// <summary>
        /// Each command is created once in the constructor; the Window-typed commands expect the
        /// window as the command parameter.
        /// </summary>
        public DelegateCommand QueryCommand { get; set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }

        /// <summary>
        /// Resets CreateDate to the current time through UpdateDate; CreateDate is not among the
        /// fields Update puts in its payload.
        /// </summary>
        public DelegateCommand DateClickCommand { get; private set; }

        /// <summary>
        /// 账单Id
        /// </summary>
        public long? Id
        {
            get
            {
                return _id;
            }
            set
            {
                this._id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 服务商Id
        /// </summary>
        public int? ServiceProviderId
        {
            get
            {
                return _serviceProviderId;
            }
            set
            {
                this._serviceProviderId = value;
                this.RaisePropertyChanged("ServiceProviderId");
            }
        }




        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                this._memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }
        /// <summary>
        /// 账单号
        /// </summary>
        public string BillNum
        {
            get
            {
                return _billNum;
            }
            set
            {
                this._billNum = value;
                this.RaisePropertyChanged("BillNum");
            }
        }



        /// <summary>
        /// 货币
        /// </summary>
        public string Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                this._currency = value;
                this.RaisePropertyChanged("Currency");
            }
        }


        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? ExchangeRate
        {
            get
            {
                return _exchangeRate;
            }
            set
            {
                this._exchangeRate = value;
                this.RaisePropertyChanged("ExchangeRate");
            }
        }


        public decimal? Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                this._amount = value;
                this.RaisePropertyChanged("Amount");
            }
        }


        public int? OrderCount
        {
            get
            {
                return _orderCount;
            }
            set
            {
                this._orderCount = value;
                this.RaisePropertyChanged("OrderCount");
            }
        }


        public decimal? OriginalAmount
        {
            get
            {
                return _originalAmount;
            }
            set
            {
                this._originalAmount = value;
                this.RaisePropertyChanged("OriginalAmount");
            }
        }
        /// <summary>
        /// 生成日期
        /// </summary>
        public DateTime? CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                this._createDate = value;
                this.RaisePropertyChanged("CreateDate");
            }
        }
        public int? PaymentStatus
        {
            get => _paymentStatus;
            set
            {
                _paymentStatus = value;
                RaisePropertyChanged(nameof(PaymentStatus));
            }
        }
        public DataTable ItemData { get => _itemData; set { _itemData = value; RaisePropertyChanged(nameof(ItemData)); } }
        /// <summary>
        /// The setter also raises a notification for the name Editable, so bindings on that name
        /// re-evaluate whenever the current row changes.
        /// </summary>
        public DataRowView Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged(nameof(Row));
                RaisePropertyChanged("Editable");
            }
        }

        public bool IsReadonly { get => _isReadonly; set { _isReadonly = value; RaisePropertyChanged(nameof(IsReadonly)); } }




        /// <summary>
        /// Only wires each command to its handler; no query runs here.
        /// </summary>
        public ServiceProviderBillAddWindowViewModel()
        {

            this.QueryCommand = new DelegateCommand(this.init);
            this.UpdateCommand = new DelegateCommand<Window>(this.Update);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.AddLineCommand = new DelegateCommand(this.AddLine);
            this.DeleteLineCommand = new DelegateCommand(this.DeleteLine);
            this.DateClickCommand = new DelegateCommand(this.UpdateDate);


        }

        /// <summary>
        /// Builds one extra WHERE clause from Id, runs the joined query into ItemData and, if any
        /// row came back, fills the header properties from that row.
        /// </summary>
        public void init()
        {
            string wheres = "";
            if (Id.HasValue)
            {
                _isReadonly = true;
                // The nullable Id formats as its plain number, so Id 42 gives "AND SPB.ID =42"
                // after the "WHERE 1=1" anchor.
                wheres += string.Format("AND SPB.ID ={0}", Id);
            }
            else
            {
                _isReadonly = false;
                // For a new bill the filter on bill id 0 still gives ItemData the full column
                // layout, with rows only for items whose bill has id 0; CreateDate is stamped here
                // because no header row will supply it.
                wheres += string.Format("AND SPB.id=0");
                CreateDate = DateTime.Now;
            }
            // Because the WHERE clause tests SPB columns, only items whose bill matches are kept;
            // header columns that share a name with item columns are aliased (TOTAL_AMOUNT,
            // BILL_CREATE_DATE, BILL_MEMO, BILL_CREATE_USER), and every row repeats the same
            // header values.
            string sql = string.Format(@"
                                        SELECT
                                          SPBI.ID,
                                          SPBI.BILL_ID,
                                          SPBI.CLIENT_ID,
                                          SPBI.WAYBILL_NUM,
                                          SPBI.TRANSFER_NUM,
                                          SPBI.WEIGHT,
                                          SPBI.AMOUNT,
                                          SPBI.SERVICE_PROVIDER_WEIGHT,
                                          SPBI.SERVICE_PROVIDER_AMOUNT,
                                          SPBI.DIFF_WEIGHT,
                                          SPBI.DIFF_AMOUNT,
                                          SPBI.DESCRIPTION,
                                          SPBI.MEMO,
                                          SPBI.STATUS,
                                          SPB.SERVICE_PROVIDER_ID,
                                          SPB.BILL_NUM,
                                        SPB.AMOUNT AS TOTAL_AMOUNT,
                                        SPB.ORDER_COUNT,
                                        SPB.ORIGINAL_AMOUNT,
                                        SPB.CURRENCY,
                                        SPB.EXCHANGE_RATE,
                                        SPB.CREATE_USER AS BILL_CREATE_USER,
                                        SPB.CREATE_DATE AS BILL_CREATE_DATE,
                                        SPB.PAYMENT_STATUS,
                                        SPB.MEMO AS BILL_MEMO
                                        FROM T_SERVICE_PROVIDER_BILL_ITEM SPBI
                                        LEFT JOIN T_SERVICE_PROVIDER_BILL SPB
                                        ON SPB.ID =  SPBI.BILL_ID
                                             WHERE 1=1
                                            {0}"
        , wheres);

            // The second argument is passed through to DataRequest.Query; DeleteLine later reads
            // an IsSelected column from this table.
            ItemData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            // The header comes from the first row only, since each row carries the same bill
            // columns; with no rows the header properties keep their current values. Memo is not
            // assigned here, so BILL_MEMO is not copied into it.
            if (ItemData != null && ItemData.Rows.Count > 0)
            {
                DataRow row = ItemData.Rows[0];
                Currency = Converter.Convert<string>(row["CURRENCY"] == null ? "" : row["CURRENCY"]);
                OrderCount = Converter.Convert<int?>(row["ORDER_COUNT"] == null ? "0" : row["ORDER_COUNT"]);
                BillNum = Converter.Convert<string>(row["BILL_NUM"] == null ? "" : row["BILL_NUM"]);
                // Id is overwritten with the row's BILL_ID, which matches the Id used in the
                // filter.
                Id = Converter.Convert<long?>(row["BILL_ID"] == null ? "" : row["BILL_ID"]);
                Amount = Converter.Convert<decimal?>(row["TOTAL_AMOUNT"] == null ? "" : row["TOTAL_AMOUNT"]);
                OriginalAmount = Converter.Convert<decimal?>(row["ORIGINAL_AMOUNT"] == null ? "" : row["ORIGINAL_AMOUNT"]);
                ExchangeRate = Converter.Convert<decimal?>(row["EXCHANGE_RATE"] == null ? "" : row["EXCHANGE_RATE"]);
                CreateDate = Converter.Convert<DateTime?>(row["BILL_CREATE_DATE"] == null ? "" : row["BILL_CREATE_DATE"]);
                ServiceProviderId = Converter.Convert<int?>(row["SERVICE_PROVIDER_ID"] == null ? "" : row["SERVICE_PROVIDER_ID"]);
                PaymentStatus = Converter.Convert<int?>(row["PAYMENT_STATUS"] == null ? "" : row["PAYMENT_STATUS"]);
            }

        }

        /// <summary>
        /// Closes the window passed as the command parameter without saving.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Appends an empty row, then replaces ItemData with a copy made from its default view;
        /// assigning a new table through the setter raises PropertyChanged so the grid rebinds.
        /// </summary>
        public void AddLine()
        {
            DataRow row = ItemData.NewRow();
            ItemData.Rows.Add(row);
            ItemData = ItemData.DefaultView.ToTable();
        }

        /// <summary>
        /// Removes the selected rows from ItemData in place; the table instance is not replaced, so
        /// no ItemData notification is raised.
        /// </summary>
        public void DeleteLine()
        {
            // Rows are collected first and removed in a second loop, because removing from Rows
            // while enumerating it throws InvalidOperationException.
            List<DataRow> removeRows = new List<DataRow>();
            foreach (DataRow row in ItemData.Rows)
            {
                // A row counts as selected only when its IsSelected cell equals the string "True".
                if (row["IsSelected"].Equals("True"))
                {
                    removeRows.Add(row);
                }
            }
            foreach (DataRow row in removeRows)
            {
                ItemData.Rows.Remove(row);
            }
        }
        /// <summary>
        /// Validates, builds the payload and posts it; every validation failure shows a message and
        /// returns before anything is sent.
        /// </summary>
        public void Update(Window win)
        {
            try
            {
                // Checks run in a fixed order: service provider, currency, exchange rate, then at
                // least one item row; only the first failure is reported.
                if (ServiceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Alert.Required", Language.Get("Lang.ServiceProvider")));
                    return;
                }

                if (string.IsNullOrEmpty(Currency))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Alert.Required", Language.Get("Lang.Currency")));
                    return;
                }

                if (ExchangeRate == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Alert.Required", Language.Get("Lang.ExchangeRate")));
                    return;
                }

                if (ItemData.Rows.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }



                // Id is null for a new bill and is serialized as null; BillNum, Memo and
                // PaymentStatus are sent as they stand, even when empty or null.
                Dictionary<string, object> data = new Dictionary<string, object>();//新建dic数据
                data.Add("id", this.Id);
                data.Add("currency", this.Currency);
                data.Add("exchangeRate", this.ExchangeRate);
                data.Add("billNum", this.BillNum);
                data.Add("memo", this.Memo);
                data.Add("serviceProviderId", this.ServiceProviderId);
                data.Add("paymentStatus", this.PaymentStatus);

                ItemsList list = new ItemsList();

                decimal amount = 0;

                // Each row is converted to an anonymous object, with missing numeric cells falling
                // back to "0" before conversion.
                foreach (DataRow row in ItemData.Rows)
                {
                    decimal weight = Converter.Convert<decimal>(row["WEIGHT"] == null ? "0" : row["WEIGHT"]);
                    decimal itemAmount = Converter.Convert<decimal>(row["AMOUNT"] == null ? "0" : row["AMOUNT"]);

                    decimal serviceProviderWeight = Converter.Convert<decimal>(row["SERVICE_PROVIDER_WEIGHT"] == null ? "0" : row["SERVICE_PROVIDER_WEIGHT"]);
                    decimal serviceProviderAmount = Converter.Convert<decimal>(row["SERVICE_PROVIDER_AMOUNT"] == null ? "0" : row["SERVICE_PROVIDER_AMOUNT"]);

                    // Differences are absolute: weight 2.5 against provider weight 3.0 gives
                    // diffWeight 0.5, and amount 10 against provider amount 12 gives diffAmount 2.
                    decimal diffWeight = Math.Abs(weight - serviceProviderWeight);
                    decimal diffAmount = Math.Abs(itemAmount - serviceProviderAmount);

                    // The bill total sums only the row AMOUNT values, not the provider amounts.
                    amount += itemAmount;
                    // The anonymous property names become the JSON keys of each item; id and
                    // billId keep the raw cell values, while waybill and transfer numbers are sent
                    // as strings.
                    var model = new
                    {
                        id = row["ID"] == null ? "0" : row["ID"],//主键ID
                        billId = row["BILL_ID"] == null ? "0" : row["BILL_ID"],//账单ID 

                        waybillNum = row["WAYBILL_NUM"] == null ? "0" : row["WAYBILL_NUM"].ToString(),
                        transferNum = row["TRANSFER_NUM"] == null ? "0" : row["TRANSFER_NUM"].ToString(),

                        weight,
                        amount = itemAmount,

                        serviceProviderWeight,
                        serviceProviderAmount,

                        description = row["DESCRIPTION"] == null ? "" : row["DESCRIPTION"].ToString(),
                        memo = row["MEMO"] == null ? "" : row["MEMO"].ToString(),

                        diffWeight,
                        diffAmount
                    };
                    list.Add(model);
                }

                // ExchangeRate was already required above, so this branch always runs; a total of
                // 100 with rate 7.1 gives originalAmount 710.0.
                if (ExchangeRate != null)
                    data.Add("originalAmount", amount * ExchangeRate);
                // orderCount is the number of rows in ItemData, including rows left empty by
                // AddLine.
                data.Add("orderCount", ItemData.Rows.Count);
                data.Add("amount", amount);
                data.Add("itemsList", list);


                string json = JsonConvert.SerializeObject(data);
                // The whole bill and its items go in a single post.
                Common.Result<int?> result = DataRequest.Post<int?>("/serviceProviderBill/add", json, 300000);

                // Only a Status of exactly "success" counts; setting DialogResult on a window
                // opened with ShowDialog closes it and returns true to the caller, so the caller
                // can refresh.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed"));
                }
            }
            catch (Exception e)
            {
                // Any exception, such as from a failed conversion or the post, is shown as a
                // message and the window stays open.
                MessageBox.Show(e.Message);
            }

        }
        /// <summary>
        /// Sets CreateDate to the current local time.
        /// </summary>
        public void UpdateDate()
        {
            CreateDate = DateTime.Now;
        }





    }
}
