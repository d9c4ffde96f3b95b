/*
 * Backs a dialog that adds one line to an existing client bill, either an ordinary waybill item or
 * a replenishment item that also carries an amount and a description. Each command checks its own
 * inputs and posts JSON to the same add-bill-item endpoint, tagged with billItemType 1 or 2. On
 * success it closes the window passed in with a true DialogResult. Otherwise it lists the
 * per-waybill errors from the reply in a TextWindow. BillId and ClientId are set from outside and
 * sent unchecked.
 */
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// 详细账单新增DataContext
    /// </summary>
    internal class DetailedBillAddViewModel : NotificationObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DetailedBillAddViewModel()
        {
            // Both commands take the hosting window as their parameter so a successful add can set
            // its DialogResult.
            OrdinaryOrderCommand = new DelegateCommand<Window>(OrdinaryOrder);
            ReplenishmentOrderCommand = new DelegateCommand<Window>(ReplenishmentOrder);
        }
        /// <summary>
        /// 普通运单命令
        /// </summary>
        public DelegateCommand<Window> OrdinaryOrderCommand { get; private set; }
        /// <summary>
        /// 补款运单命令
        /// </summary>
        public DelegateCommand<Window> ReplenishmentOrderCommand { get; set; }

        /// <summary>
        /// 账单id
        /// </summary>
        private long? _billId;

        /// <summary>
        /// 账单id
        /// </summary>
        public long? BillId
        {
            get
            {
                return _billId;
            }
            set
            {
                // Neither command checks this; an unset id is sent as JSON null.
                _billId = value;
                RaisePropertyChanged("BillId");
            }
        }
        /// <summary>
        /// 客户id
        /// </summary>
        private int? _clientId;

        /// <summary>
        /// 客户id
        /// </summary>
        public int? ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// 普通运单运单号
        /// </summary>
        private string _waybillNumberOrdinary;

        /// <summary>
        /// 普通运单运单号
        /// </summary>
        public string WaybillNumberOrdinary
        {
            get
            {
                return _waybillNumberOrdinary;
            }
            set
            {
                // Each command reads only its own waybill field, so text typed for one kind of
                // item is ignored by the other.
                _waybillNumberOrdinary = value;
                RaisePropertyChanged("WaybillNumberOrdinary");
            }
        }
        /// <summary>
        /// 补款运单运单号
        /// </summary>
        private string _waybillNumberReplenishment;

        /// <summary>
        /// 补款运单运单号
        /// </summary>
        public string WaybillNumberReplenishment
        {
            get
            {
                return _waybillNumberReplenishment;
            }
            set
            {
                _waybillNumberReplenishment = value;
                RaisePropertyChanged("WaybillNumberReplenishment");
            }
        }
        /// <summary>
        /// 账单金额
        /// </summary>
        private decimal? _money;

        /// <summary>
        /// 账单金额
        /// </summary>
        public decimal? Money
        {
            get
            {
                return _money;
            }
            set
            {
                // Required only by ReplenishmentOrder; the ordinary item never sends it.
                _money = value;
                RaisePropertyChanged("Money");
            }
        }
        /// <summary>
        /// 账单描述
        /// </summary>
        private string _description;

        /// <summary>
        /// 账单描述
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// 普通运单提交事件
        /// </summary>
        /// <param name="win"></param>
        public void OrdinaryOrder(Window win)
        {
            try
            {
                // billItemType 1 marks an ordinary item, and the property names become the JSON
                // keys.
                var order = new { clientId = ClientId, billId = BillId, waybillNum = WaybillNumberOrdinary, billItemType = 1 };
                if (string.IsNullOrEmpty(order.waybillNum))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WaybillNumber"));
                    return;
                }
                var js = JsonConvert.SerializeObject(order);
                var result = DataRequest.Post<System.Collections.Generic.List<ViewModels.LineChinel.ReturnData>>("/fm/clientBill/addBillItem", js, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.AddSuccess"));
                    // Setting DialogResult closes the window only when it was opened with
                    // ShowDialog; otherwise WPF throws InvalidOperationException, which the catch
                    // below reports as a failed add even though the post succeeded.
                    win.DialogResult = true;
                }
                else
                {
                    // Each returned entry becomes one "Value:Message" line, and when the reply has
                    // no entry list the server's message is used instead.
                    string msg = "";
                    if (result.Data != null)
                    {
                        foreach (ViewModels.LineChinel.ReturnData data in result.Data)
                        {
                            msg += data.Value + ":" + data.Message + "\r\n";
                        }
                    }
                    else
                    {
                        msg += result.Message;
                    }
                    new TextWindow { Text = Language.Get("Lang.AddFailed") + "\r\n" + msg }.ShowDialog();
                }
            }
            catch (Exception eq)
            {
                MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + eq.Message);
            }
        }
        /// <summary>
        /// 补款运单提交事件
        /// </summary>
        /// <param name="win"></param>
        public void ReplenishmentOrder(Window win)
        {
            try
            {
                // billItemType 2 marks a replenishment item, which also sends amount and an
                // optional description.
                var order = new { clientId = ClientId, billId = BillId, waybillNum = WaybillNumberReplenishment, amount = Money, description = Description, billItemType = 2 };
                if (string.IsNullOrEmpty(order.waybillNum))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WaybillNumber"));
                    return;
                }
                // Only a missing amount is rejected; zero or negative amounts are posted as
                // entered.
                if (!order.amount.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Money"));
                    return;
                }
                var js = JsonConvert.SerializeObject(order);
                var result = DataRequest.Post<System.Collections.Generic.List<ViewModels.LineChinel.ReturnData>>("/fm/clientBill/addBillItem", js, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.AddSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    string msg = "";
                    if (result.Data != null)
                    {
                        foreach (ViewModels.LineChinel.ReturnData data in result.Data)
                        {
                            msg += data.Value + ":" + data.Message + "\r\n";
                        }
                        // The text shown is the same as in OrdinaryOrder, but here the window is
                        // opened separately in each branch.
                        new TextWindow { Text = Language.Get("Lang.AddFailed") + "\r\n" + msg }.ShowDialog();
                    }
                    else
                    {
                        new TextWindow { Text = Language.Get("Lang.AddFailed") + "\r\n" + result.Message }.ShowDialog();

                    }
                }
            }
            catch (Exception eq)
            {
                // Network or serialization errors are reported with the same failed-add prefix,
                // and the dialog stays open.
                MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + eq.Message);
            }
        }
    }
}
