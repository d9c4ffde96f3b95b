/*
 * Looks up a client's balance on a payment account: Query sends the chosen client id and payment
 * account to the server and puts the returned value in AccountBalance for the view to show.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class AccountBalanceViewModel : NotificationObject
    {
        /// <summary>
        /// 客户
        /// </summary>
        private int? _clientId;
        private string _accountBalance;
        private string _paymentAccount;
        private string _clientAddress;

        /// <summary>
        /// Bound to Query in the constructor, so the view's query button runs Query on the UI
        /// thread.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged(() => ClientId);
            }
        }

        public string AccountBalance
        {
            get { return _accountBalance; }
            set
            {
                _accountBalance = value;
                this.RaisePropertyChanged(() => AccountBalance);
            }
        }
        public string PaymentAccount
        {
            get { return _paymentAccount; }
            set
            {
                _paymentAccount = value;
                this.RaisePropertyChanged(() => PaymentAccount);
            }
        }
        public string ClientAddress
        {
            get { return _clientAddress; }
            set
            {
                _clientAddress = value;
                this.RaisePropertyChanged(() => ClientAddress);
            }
        }
        public AccountBalanceViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
        }
        /// <summary>
        /// Does nothing while ClientId is null, so a client must be chosen before querying. A
        /// non-success status leaves AccountBalance unchanged and shows nothing; only thrown
        /// exceptions reach the user.
        /// </summary>
        public void Query()
        {
            try
            {
                if (ClientId != null)
                {
                    // Both values are sent as strings, and a null PaymentAccount becomes an empty
                    // string; for client 12 with no account the body is
                    // {"clientId":"12","payAccount":""}.
                    string content = JsonConvert.SerializeObject(new Dictionary<string, string>() { { "clientId", ClientId.ToString() }, { "payAccount", PaymentAccount == null ? "" : PaymentAccount } });
                    // The timeout is 5 × 60000 ms, which is 300000 ms or five minutes, the same
                    // value the other requests pass directly.
                    Common.Result<string> result = DataRequest.Post<string>("/fm/findPayAccount", content, 5 * 60000);
                    if (result.Status == "success")
                    {
                        AccountBalance = result.Data.ToString();
                        PaymentAccount = PaymentAccount;
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure, including a timeout or a failed request, ends here with a
                // query-failed prefix and the exception text on a second line.
                MessageBox.Show("查询失败\r\n" + e.Message);
            }
        }
    }
}
