/*
 * Creates or edits one service provider payment made up of several bill lines held in DataTable.
 * When PaymentRow is null the dialog works on a new payment. Otherwise Operate("Init") copies the
 * header fields from PaymentRow, and Query reloads the saved lines from
 * T_SERVICE_PROVIDER_PAY_ITEM. The view drives Operate with a string key to initialise, pick bills
 * through BillSelectWindow, recompute the total or delete checked rows. Save turns each row into
 * an item, validates the header, and posts an add or update request depending on PaymentRow.
 * TatalAmount is only changed by Init and Calculate, so Calculate must run after line amounts
 * change for Save to send the current sum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

using WELRINO.Base.Views.ServiceProvider;
using Common.Utils;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    class ServiceProviderBillAddPaymentWindowViewModel : NotificationObject
    {
        private Visibility _editVisible;
        private DataTable _dataTable;
        private DataRowView _row;
        private bool _isLoading;
        private Visibility _menuVisible;
        private int? _id;
        private int? _serviceProviderId;
        private DateTime? _paymentDate;
        private string _aymentAccountName;
        private string _Payer;
        private string _PaymentNumber;
        private string _memo;
        private DataRowView _paymentRow;
        private int? _paymentId;

        public ServiceProviderBillAddPaymentWindowViewModel()
        {
            // The starting schema holds the columns that Chose fills and Save reads, plus the
            // IsSelected flag that Delete checks. Query later replaces the whole table, so edited
            // payments take their columns from the query instead.
            this.DataTable = new DataTable();
            this.DataTable.Columns.Add("ID", typeof(int));
            this.DataTable.Columns.Add("BILL_NUM", typeof(string));
            this.DataTable.Columns.Add("AMOUNT", typeof(decimal));
            this.DataTable.Columns.Add("TOPAY", typeof(decimal));
            this.DataTable.Columns.Add("PAYMENT_AMOUNT", typeof(decimal));
            this.DataTable.Columns.Add("MEMO", typeof(string));
            this.DataTable.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.Close);
            this.QueryCommand = new DelegateCommand(this.Query);
            this.OperateCommand = new DelegateCommand<string>(this.Operate);
        }

        public Visibility EditVisible
        {
            get { return _editVisible; }
            set
            {
                _editVisible = value;
                RaisePropertyChanged("EditVisible");
            }
        }

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// 总金额
        /// </summary>
        private double? _tatalAmount = 0;
        /// <summary>
        /// The total is a double while line amounts are decimal; it is summed by Calculate and sent
        /// as the payment amount.
        /// </summary>
        public double? TatalAmount
        {
            get { return _tatalAmount; }
            set
            {
                _tatalAmount = value;
                RaisePropertyChanged("TatalAmount");
            }
        }
        /// <summary>
        /// 编辑数据
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        #region 菜单访问权限
        public Visibility MenuVisible
        {
            get { return _menuVisible; }
            set
            {
                _menuVisible = value;
                RaisePropertyChanged("MenuVisible");
            }
        }
        #endregion

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }
        /// <summary>
        /// 支付方式
        /// </summary>
        private int? _payMethod = 2;
        /// <summary>
        /// The field starts at 2, but Init sets it to null for a new payment, so a method has to be
        /// chosen before Save accepts it.
        /// </summary>
        public int? PayMethod
        {
            get { return _payMethod; }
            set
            {
                _payMethod = value;
                RaisePropertyChanged("PayMethod");
            }
        }

        public DateTime? PaymentDate
        {
            get { return _paymentDate; }
            set
            {
                _paymentDate = value;
                RaisePropertyChanged("PaymentDate");
            }
        }

        public string PaymentAccountName
        {
            get { return _aymentAccountName; }
            set
            {
                _aymentAccountName = value;
                RaisePropertyChanged("PaymentAccountName");
            }
        }
        public string Payer
        {
            get { return _Payer; }
            set
            {
                _Payer = value;
                RaisePropertyChanged("Payer");
            }
        }
        /// <summary>
        /// 支付单号
        /// </summary>
        public string PaymentNumber
        {
            get { return _PaymentNumber; }
            set
            {
                _PaymentNumber = value;
                RaisePropertyChanged("PaymentNumber");
            }
        }


        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        public DataRowView PaymentRow
        {
            get { return _paymentRow; }
            set
            {
                _paymentRow = value;
                RaisePropertyChanged("PaymentRow");
            }
        }
        /// <summary>
        /// Set by Init from the ID of PaymentRow; Query filters the saved lines by this value.
        /// </summary>
        public int? PamentId
        {
            get { return _paymentId; }
            set
            {
                _paymentId = value;
                RaisePropertyChanged("PamentId");
            }
        }
        public DelegateCommand<string> OperateCommand { get; set; }
        public DelegateCommand QueryCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CloseCommand { get; set; }
        public DelegateCommand SelectionChangedCommand { get; set; }
        /// <summary>
        /// Dispatches on the key sent by the view. An unknown key does nothing, and a null key
        /// throws from the Equals call.
        /// </summary>
        private void Operate(string aOper)
        {
            if (aOper.Equals("Init"))
            {
                // A new payment starts with a zero total, today's date and the current account as
                // payer, with the other fields blank.
                if (this.PaymentRow == null)
                {
                    this.TatalAmount = 0;
                    this.PayMethod = null;
                    this.PaymentDate = DateTime.Now;
                    this.PaymentAccountName = "";
                    // The payer defaults to the application-wide "Account" property set elsewhere
                    // in the program.
                    this.Payer = Application.Current.Properties["Account"].ToString();
                    this.PaymentNumber = "";
                    this.Memo = "";
                    return;
                }

                // When editing, every header field is copied from the selected payment row before
                // its lines are loaded.
                this.PamentId = this.PaymentRow["ID"].Convert<int?>();
                this.ServiceProviderId = this.PaymentRow["SERVICE_PROVIDER_ID"].Convert<int?>();
                this.TatalAmount = this.PaymentRow["AMOUNT"].Convert<double?>();
                this.PayMethod = this.PaymentRow["PAYMENT_METHOD"].Convert<int?>();
                this.PaymentDate = this.PaymentRow["PAYMENT_DATE"].Convert<DateTime?>();
                this.PaymentAccountName = this.PaymentRow["payment_account"].Convert<string>();
                this.Payer = this.PaymentRow["PAYMENT_USER"].Convert<string>();
                this.PaymentNumber = this.PaymentRow["PAYMENT_NUM"].Convert<string>();
                this.Memo = this.PaymentRow["MEMO"].Convert<string>();
                // Replaces DataTable with the saved lines, dropping the constructor's empty
                // schema.
                this.Query();
            }
            else if (aOper.Equals("Chose"))
            {
                // A provider is required because the selection window is filtered by it.
                if (this.ServiceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Supply"));
                    return;
                }

                var win = new BillSelectWindow();
                (win.DataContext as BillSelectWindowViewModel).ServiceProviderId = this.ServiceProviderId;
                // ShowDialog blocks until the selection window closes, and only a true result adds
                // rows.
                var result = win.ShowDialog();
                if (result == true)
                {
                    // Each chosen bill is appended with its number, amount, outstanding amount and
                    // memo. ID and PAYMENT_AMOUNT are left unset for the user to fill in the grid.
                    foreach (DataRow item in (win.DataContext as BillSelectWindowViewModel).DataRows)
                    {
                        DataRow row = this.DataTable.NewRow();
                        row["BILL_NUM"] = item["BILL_NUM"];
                        row["AMOUNT"] = item["AMOUNT"];
                        row["TOPAY"] = item["TOPAY"];
                        row["MEMO"] = item["MEMO"];
                        this.DataTable.Rows.Add(row);
                    }
                }
            }
            else if (aOper.Equals("Calculate"))
            {
                // Resets, then sums PAYMENT_AMOUNT over all rows. For example, 100 and 50.5 give
                // 150.5. If any row converts to null, the lifted addition turns the total null for
                // the rest of the loop, and Save then asks for an amount.
                TatalAmount = 0;
                foreach (DataRow item in DataTable.Rows)
                {
                    this.TatalAmount = this.TatalAmount + item["PAYMENT_AMOUNT"].Convert<double?>();
                }
            }
            else if (aOper.Equals("Delete"))
            {
                if (DataTable == null)
                    return;
                // 先找出真正需要删除的行集合，再进行遍历删除
                List<DataRow> selectedDataRow = new List<DataRow>();
                foreach (DataRow dr in DataTable.Rows)   // 提前构建要删除行的集合
                {
                    // A checked row is recognised by comparing the flag's text with "True", which
                    // is what a true boolean prints.
                    if (dr["IsSelected"].ToString().Equals("True"))
                    {
                        selectedDataRow.Add(dr);
                    }
                }
                // Removing from Rows while enumerating Rows throws InvalidOperationException,
                // which is why the rows to remove are gathered in a separate list first.
                foreach (DataRow dr in selectedDataRow)  // 遍历这个集合进行删除
                {
                    DataTable.Rows.Remove(dr);
                }
            }
        }

        /// <summary>
        /// Loaded lines get a null ToPay column and an IsSelected column defaulting to false, so
        /// checked-row deletion works on them too.
        /// </summary>
        private void Query()
        {
            //子表数据
            this.DataTable = DataRequest.Query(
            string.Format("SELECT t.id ,t.BILL_NUM,t.AMOUNT, null ToPay,t.PAYMENT_AMOUNT,t.memo FROM T_SERVICE_PROVIDER_PAY_ITEM t where  PAYMENT_ID = {0}", this.PamentId),DataColumnUtils.IsSelectedDefaultFalse,true);
        }

        private void Close(Window win)
        {
            win.Close();
        }

        private void Save(Window win)
        {
            // An empty grid is rejected before any header field is checked.
            if (this.DataTable == null || this.DataTable.Rows.Count.Equals(0))
            {
                MessageBox.Show(Language.Get("Lang.PleasePerfectInfo"));
                return;
            }

            #region 操作子表
            // Each line carries the existing payment's id when editing and null when adding,
            // together with its bill number, amounts and memo.
            List<object> childDatas = new List<object>();
            foreach (DataRow item in this.DataTable.Rows)
            {
                childDatas.Add(new
                {
                    //id为主表id 
                    T_SP_PAYMENT_ID = this.PaymentRow == null ? null : this.PaymentRow["id"],
                    billNum = item["BILL_NUM"],
                    amount = item["AMOUNT"],
                    paymentAmount = item["PAYMENT_AMOUNT"],
                    memo = item["MEMO"]
                });
            }
            #endregion
            #region 新增
            // A null PaymentRow means a new payment; otherwise the same fields are sent to the
            // update endpoint with the payment id.
            if (PaymentRow == null)
            {
                // The date is sent as formatted text, and the amount is TatalAmount as last set by
                // Init or Calculate, not recomputed here.
                var post = new
                {
                    serviceProviderId = this.ServiceProviderId,
                    paymentNumber = this.PaymentNumber,
                    paymentDate = this.PaymentDate?.ToString("yyyy-MM-dd HH:mm:ss"),
                    amount = this.TatalAmount,
                    memo = this.Memo,
                    paymentMethod = this.PayMethod,
                    paymentAccount = this.PaymentAccountName,
                    paymentUser = this.Payer,
                    items = childDatas,
                };

                // Checks run in order: provider, amount, method, payer, then account. The first
                // failure shows its prompt and leaves the dialog open.
                if (post.serviceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.ServiceProvider"));
                    return;
                }
                if (post.amount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.Money"));
                    return;
                }
                if (post.paymentMethod == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.PayMethod"));
                    return;
                }
                if (string.IsNullOrEmpty(post.paymentUser))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.Payer"));
                    return;
                }
                // The boxed comparison is true only when the method is 8; every other method also
                // requires an account name.
                if (!post.paymentMethod.Equals(8))
                {
                    if (string.IsNullOrEmpty(post.paymentAccount))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.PaymentAccountName"));
                        return;
                    }
                }

                var postJsonString = JsonConvert.SerializeObject(post);
                // On failure the add path shows a generic message and does not include the
                // server's text.
                var result = DataRequest.Post<int?>("/serviceProviderBill/payment/add", postJsonString);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.AddSuccess"));
                    // Setting DialogResult closes the modal dialog and returns true to its caller.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed"));
                }
            }
            #endregion
            #region 编辑
            else
            {
                // Identical to the add payload except for the id taken from PaymentRow, which
                // tells the server which payment to update.
                var post = new
                {
                    id = Converter.Convert<int?>(PaymentRow["ID"]),
                    serviceProviderId = this.ServiceProviderId,
                    paymentNumber = this.PaymentNumber,
                    paymentDate = this.PaymentDate?.ToString("yyyy-MM-dd HH:mm:ss"),
                    amount = this.TatalAmount,
                    memo = this.Memo,
                    paymentMethod = this.PayMethod,
                    paymentAccount = this.PaymentAccountName,
                    paymentUser = this.Payer,
                    items = childDatas,
                };

                if (post.serviceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.ServiceProvider"));
                    return;
                }
                if (post.amount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.Money"));
                    return;
                }
                if (post.paymentMethod == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.PayMethod"));
                    return;
                }
                if (string.IsNullOrEmpty(post.paymentUser))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.Payer"));
                    return;
                }
                if (!post.paymentMethod.Equals(8))
                {
                    if (string.IsNullOrEmpty(post.paymentAccount))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Input", "Lang.PaymentAccountName"));
                        return;
                    }
                }

                // Serialisation and post errors on the edit path are caught and shown after the
                // update-failed text.
                try
                {
                    var postJsonString = JsonConvert.SerializeObject(post);
                    
                    var result = DataRequest.Post<int?>("/serviceProviderBill/payment/update", postJsonString);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        // The server's message is appended so the user sees why the update was
                        // refused.
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + "," + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + "," + ex.Message);
                }
            }
            #endregion
        }

    }
}
