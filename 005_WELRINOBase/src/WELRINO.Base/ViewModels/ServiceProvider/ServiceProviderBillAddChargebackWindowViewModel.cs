/*
 * Records a deduction against a service provider, optionally tied to one of that provider's bills.
 * Reading ServiceProviderId reloads the provider's bills into BillNumberList. Reading BillItem
 * copies the chosen bill's amount and number into DeductionAmount and BillNum. Because of this,
 * these getters fill the form whenever the view or Update reads them. Update checks the inputs in
 * a fixed order and rejects a bill number that already has a payment row. It then posts one JSON
 * payment to the server and closes the dialog with a true result on success.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Data;
using System.Windows;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// 服务商账单手工录入页面
    /// </summary>
    class ServiceProviderBillAddChargebackWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 服务商Id
        /// </summary>
        private int? _serviceProviderId;

        /// <summary>
        /// 付款日期
        /// </summary>
        private DateTime? _paymentDate;

        /// <summary>
        /// 扣款事由
        /// </summary>
        private string _description;

        /// <summary>
        /// 服务商账单列表
        /// </summary>
        private List<SpBill> _billNumberList;

        /// <summary>
        /// 服务商账单编号
        /// </summary>
        private string _billNum;

        /// <summary>
        /// 服务商Bill
        /// </summary>
        private SpBill _billItem;

        /// <summary>
        /// 扣除金额
        /// </summary>
        private decimal? _deductionAmount;

        /// <summary>
        /// 备注
        /// </summary>
        private string _memo;

        /// <summary>
        /// The window is passed as the command parameter so the view model can close it or set its
        /// DialogResult.
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand ClientDateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand TabItemClickCommand { get; private set; }
        public DelegateCommand TabItemClick2Command { get; private set; }

        /// <summary>
        /// 服务商Id
        /// </summary>
        public int? ServiceProviderId
        {
            // Each read while an id is set runs a database query and replaces BillNumberList, so
            // even the read inside Update refreshes the list.
            get
            {
                if (_serviceProviderId.HasValue)
                {
                    QueryBillNumListBySPId(_serviceProviderId);
                }
                return _serviceProviderId;
            }
            set
            {
                // The setter only stores and notifies; the bill list is loaded on the next read of
                // the property.
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        /// <summary>
        /// 付款日期
        /// </summary>
        public DateTime? PaymentDate
        {
            get { return _paymentDate; }
            set
            {
                _paymentDate = value;
                RaisePropertyChanged("PaymentDate");
            }
        }

        /// <summary>
        /// 扣款事由
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// 服务商账单列表
        /// </summary>
        public List<SpBill> BillNumberList
        {
            get { return _billNumberList; }
            set
            {
                _billNumberList = value;
                RaisePropertyChanged("BillNumberList");
            }
        }

        /// <summary>
        /// 服务商账单编号
        /// </summary>
        public string BillNum
        {
            get { return _billNum; }
            set
            {
                _billNum = value;
                RaisePropertyChanged("BillNum");
            }
        }

        /// <summary>
        /// 服务商账单对象
        /// </summary>
        public SpBill BillItem
        {
            get
            {
                // Reading a selected bill overwrites DeductionAmount and BillNum. For example, a
                // bill with BillAmount 120.50 sets DeductionAmount to 120.50, replacing any amount
                // typed after the selection, including at the read in Update.
                if (_billItem != null)
                {
                    DeductionAmount = _billItem.BillAmount;
                    BillNum = _billItem.BillNum;
                }

                return _billItem;
            }
            set
            {
                _billItem = value;
                RaisePropertyChanged("BillItem");
            }
        }

        /// <summary>
        /// 扣除金额
        /// </summary>
        public decimal? DeductionAmount
        {
            get { return _deductionAmount; }
            set
            {
                _deductionAmount = value;
                RaisePropertyChanged("DeductionAmount");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        /// <summary>
        /// 服务商账单信息实体类
        /// </summary>
        public class SpBill : Selectable
        {
            /// <summary>
            /// One entry of the provider's bill list, filled by QueryBillNumListBySPId from the ID,
            /// BILL_NUM and BILL_AMOUNT columns; every setter notifies the view.
            /// </summary>
            private int? _id;
            public int? Id
            {
                get { return _id; }
                set { _id = value; RaisePropertyChanged("Id"); }
            }

            private decimal? _billAmount;
            public decimal? BillAmount
            {
                get { return _billAmount; }
                set { _billAmount = value; RaisePropertyChanged("BillAmount"); }
            }

            private string _billNum;
            public string BillNum
            {
                get { return _billNum; }
                set { _billNum = value; RaisePropertyChanged("BillNum"); }
            }
        }

        #region constructor
        /// <summary>
        /// 服务商账单手工录入页面
        /// </summary>
        public ServiceProviderBillAddChargebackWindowViewModel()
        {
            UpdateCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            ClientDateCommand = new DelegateCommand(ClientDate);
            TabItemClickCommand = new DelegateCommand(TabItemClick);
            TabItemClick2Command = new DelegateCommand(TabItemClick2);
        }
        #endregion

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        /// <param name="win"></param>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// 切换Tab
        /// </summary>
        private void TabItemClick()
        {
            // Clears only the amount and leaves the selected bill and bill number in place.
            DeductionAmount = null;
        }

        /// <summary>
        /// 切换Tab
        /// </summary>
        private void TabItemClick2()
        {
            // Clears the amount, the selected bill and the bill number. BillNum becomes an empty
            // string, so QueryBillByBillNum passes and an empty billNum is posted.
            DeductionAmount = null;
            BillItem = null;
            BillNum = "";
        }

        /// <summary>
        /// 客户端时间
        /// </summary>
        public void ClientDate()
        {
            // Fills the payment date from the local machine clock.
            PaymentDate = DateTime.Now;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        public void Update(Window win)
        {
            try
            {
                // Nothing is validated or posted unless the user confirms with OK; Cancel returns
                // without a message.
                if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.Enum.PaymentType.Deduction"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // A zero id counts as missing. Reading the property here also reloads the bill
                    // list.
                    if (!ServiceProviderId.HasValue || ServiceProviderId == 0)
                    {
                        MessageBox.Show(Language.Get("Lang.ServiceProvider") + Language.Get("Lang.IsRequired"));
                        return;
                    }

                    // False means a payment row already refers to this bill number. An empty bill
                    // number always passes.
                    if (!QueryBillByBillNum(BillNum))
                    {
                        MessageBox.Show(Language.Get("Lang.BillPaid"));
                        return;
                    }

                    if (!PaymentDate.HasValue)
                    {
                        MessageBox.Show(Language.Get("Lang.PaymentDate") + Language.Get("Lang.IsRequired"));
                        return;
                    }

                    // Either a selected bill or a typed amount is required. Reading BillItem here
                    // also copies a selected bill's amount into DeductionAmount.
                    if (BillItem == null)
                    {
                        if (!DeductionAmount.HasValue)
                        {
                            MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.BillNumber") + Language.Get("Lang.Or") + Language.Get("Lang.DeductionAmount") + Language.Get("Lang.IsRequired"));
                            return;
                        }
                    }

                    // The posted amount falls back to 0 when DeductionAmount is null. This can
                    // happen when a bill is selected whose BillAmount is null, since the read
                    // above copies that null in.
                    decimal? deductionAmount = new decimal?(new decimal());
                    if (!DeductionAmount.HasValue)
                    {
                        deductionAmount = new decimal?(new decimal());
                    }
                    else
                    {
                        deductionAmount = DeductionAmount;
                    }

                    // A null bill number is sent as an empty string, and the memo goes through
                    // Convert<string> before serialisation.
                    var postJsonString =
                        JsonConvert.SerializeObject(new
                        {
                            serviceProviderId = ServiceProviderId,
                            billNum = string.IsNullOrEmpty(BillNum) ? "" : BillNum,
                            paymentDate = PaymentDate,
                            amount = deductionAmount,
                            description = Description,
                            memo = Memo.Convert<string>()
                        });

                    // This is the same add endpoint the payment window posts to. Only a Status of
                    // "success" counts as saved; otherwise the server's message is shown.
                    var result = DataRequest.Post<int?>("/serviceProviderBill/payment/add", postJsonString);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        // Setting DialogResult on a window shown with ShowDialog closes it and
                        // returns true to the caller.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + ": " + result.Message);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the query, serialisation or post is shown as its message, and
                // the dialog stays open.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 检测账单是否已支付
        /// </summary>
        /// <param name="billNum"></param>
        /// <returns></returns>
        private bool QueryBillByBillNum(string billNum)
        {
            // Returns true when the bill number is free: either it is empty or no payment row
            // carries it.
            if (string.IsNullOrEmpty(billNum))
            {
                return true;
            }

            // Single quotes are doubled so the bill number stays inside the SQL string literal.
            var sql = string.Format(@"SELECT ID FROM T_SERVICE_PROVIDER_PAYMENT WHERE BILL_NUM = '{0}'", billNum.Replace("'", "''"));
            DataTable cdt = DataRequest.Query(sql);

            // A null result is treated the same as an empty one, meaning the bill has no payment.
            if (cdt == null || cdt.Rows.Count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 服务商账单加载
        /// </summary>
        public void QueryBillNumListBySPId(int? serviceProviderId)
        {
            // With no id the existing list is left untouched.
            if (!serviceProviderId.HasValue)
            {
                return;
            }

            var sql = string.Format(@"SELECT CB.BILL_NUM AS BILL_NUM,CB.ID,CB.AMOUNT AS BILL_AMOUNT FROM T_SERVICE_PROVIDER_BILL CB WHERE CB.SERVICE_PROVIDER_ID = {0}", serviceProviderId);
            var dt = DataRequest.Query(sql);

            List<SpBill> list = new List<SpBill>();

            // Builds one SpBill per returned row; an empty result yields an empty list that
            // replaces the previous one.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                SpBill carrierInfo = new SpBill();
                carrierInfo.Id = Converter.Convert<int?>(dt.Rows[i]["ID"]);
                carrierInfo.BillNum = Converter.Convert<string>(dt.Rows[i]["BILL_NUM"]);
                carrierInfo.BillAmount = Converter.Convert<decimal?>(dt.Rows[i]["BILL_AMOUNT"]);

                list.Add(carrierInfo);
            }

            // Assigning the new list notifies the view so the bill selector rebinds.
            BillNumberList = list;
        }
    }
}
