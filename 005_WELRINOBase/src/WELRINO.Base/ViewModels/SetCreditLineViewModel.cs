/*
 * Edits the settlement terms of one client in a dialog. The caller sets Id, and Query loads that
 * client's row from t_client into the Data dictionary. update then sends Id together with the
 * settlement mode, credit limit and pay days held in Data, as JSON, to the /client/update service.
 * On success it sets the dialog result so the opener sees true, while CloseWindown closes without
 * one. The constructor decides from the W_ClientBalance permission whether editing is shown.
 */
using Common;
using Common.Models;
using Common.Utils;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace WELRINO.Base.ViewModels
{
    public class SetCreditLineViewModel : NotificationObject
    {

        public DelegateCommand QueryCommand { get;set; }

        public DelegateCommand<Window> UpdateCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// Whether the user holds the W_ClientBalance permission; set once in the constructor.
        /// </summary>
        private bool _isDisplayM;

        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                this.RaisePropertyChanged("IsDisplayM");
            }
        }

        /// <summary>
        /// Visibility name as text, Visible or Collapsed, derived from IsDisplayM in the
        /// constructor; it is not recalculated if IsDisplayM changes later.
        /// </summary>
        private string _clientBalanceAuth;

        public string ClientBalanceAuth
        {
            get { return _clientBalanceAuth; }
            set
            {
                _clientBalanceAuth = value;
                this.RaisePropertyChanged("ClientBalanceAuth");
            }
        }

        /// <summary>
        /// Client id whose row Query loads; it must be set before Query runs, since it is the only
        /// parameter of the select.
        /// </summary>
        private int? _id;

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string _clientName;

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// Row returned by Query, keyed by column name. update reads SETTLEMENT_MODE, CREDIT_LIMIT
        /// and PAYDAYS from it, so edits must land in this dictionary to be saved.
        /// </summary>
        private Dictionary<string, object> _data;
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        public SetCreditLineViewModel()
        {
            IsDisplayM = UserPermition.HasPermition("W_ClientBalance");
            if (IsDisplayM)
            {
                ClientBalanceAuth = "Visible";
            }
            else
            {
                ClientBalanceAuth = "Collapsed";
            }
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        public void Query()
        {
            try
            {
                string sql = @"
                                 select
                                        c. id as clientid,
                                        c. name as clientname,
                                        c.settlement_mode,
                                        c.paydays,
                                        c.credit_limit
                                        from t_client c where c.id=?";

                // Id fills the single ? placeholder. If the call throws, Data keeps its previous
                // value and the error text is shown.
                this.Data = DataRequest.QueryDictionary(sql,new object[] {this.Id}, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Does nothing while Data is null, which holds until a Query has assigned it.
        /// </summary>
        public void update(Window win)
        {
            if (this.Data != null)
            {
                try
                {
                    // CreditLimit goes out as a string and Paydays as a nullable int. A key
                    // missing from Data makes the dictionary indexer throw, and the catch below
                    // shows that message.
                    var data = new
                    {
                        Id = Converter.Convert<int?>(this.Id),
                        SettlementMode = Converter.Convert<string>(this.Data["SETTLEMENT_MODE"]),
                        CreditLimit = Converter.Convert<string>(this.Data["CREDIT_LIMIT"]),  
                        Paydays = Converter.Convert<int?>(this.Data["PAYDAYS"])
                    };
                    string jsonData = JsonConvert.SerializeObject(data);
                    Result<int?> result = DataRequest.Post<int?>("/client/update", jsonData);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // makes ShowDialog return true.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog caller gets false.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
