/*
 * Edits a contract definition: name, amount range, rate and the principal and bonus period counts.
 * Query loads these for an existing Id. Save checks each required field in turn, serializes the
 * values to JSON and posts them to /contract/add. On success it sets DialogResult to true and
 * closes the window passed as the command parameter. A null Id sends a payload without an id;
 * otherwise id is included. Amounts are typed as text and pass through ParseAmount, so text that
 * does not parse is treated as missing.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    public class ContractEditViewModel : NotificationObject
    {
        /// <summary>
        /// A null Id means a new contract: Query returns without loading, and Save builds the
        /// payload without an id field. It is a plain auto-property, so setting it raises no change
        /// notification.
        /// </summary>
        public int? Id { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// AmountMin and AmountMax are kept as text so the bound field accepts any input. Save
        /// converts them with ParseAmount, and Query fills them with the database value's ToString
        /// text.
        /// </summary>
        private string _amountMin;
        public string AmountMin
        {
            get { return _amountMin; }
            set
            {
                _amountMin = value;
                RaisePropertyChanged("AmountMin");
            }
        }
        private string _amountMax;
        public string AmountMax
        {
            get { return _amountMax; }
            set
            {
                _amountMax = value;
                RaisePropertyChanged("AmountMax");
            }
        }
        /// <summary>
        /// Rate is a percentage where the other view model uses it: its header query computes
        /// amount * rate / 100.
        /// </summary>
        private decimal? _rate;
        public decimal? Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                RaisePropertyChanged("Rate");
            }
        }
        private int? _numberOfPrincipalPeriods;
        public int? NumberOfPrincipalPeriods
        {
            get { return _numberOfPrincipalPeriods; }
            set
            {
                _numberOfPrincipalPeriods = value;
                RaisePropertyChanged("NumberOfPrincipalPeriods");
            }
        }
        private int? _numbeOfBonusPeriods;
        public int? NumbeOfBonusPeriods
        {
            get { return _numbeOfBonusPeriods; }
            set
            {
                _numbeOfBonusPeriods = value;
                RaisePropertyChanged("NumbeOfBonusPeriods");
            }
        }
        private decimal? _fuelCosts;
        public decimal? FuelCosts
        {
            get { return _fuelCosts; }
            set
            {
                _fuelCosts = value;
                RaisePropertyChanged("FuelCosts");
            }
        }
        private decimal? _deliveryFee;
        public decimal? DeliveryFee
        {
            get { return _deliveryFee; }
            set
            {
                _deliveryFee = value;
                RaisePropertyChanged("DeliveryFee");
            }
        }
        private decimal? _deliveryCharges;
        public decimal? DeliveryCharges
        {
            get { return _deliveryCharges; }
            set
            {
                _deliveryCharges = value;
                RaisePropertyChanged("DeliveryCharges");
            }
        }
        private decimal? _packagingFee;
        public decimal? PackagingFee
        {
            get { return _packagingFee; }
            set
            {
                _packagingFee = value;
                RaisePropertyChanged("PackagingFee");
            }
        }
        private decimal? _remoteCost;
        public decimal? RemoteCost
        {
            get { return _remoteCost; }
            set
            {
                _remoteCost = value;
                RaisePropertyChanged("RemoteCost");
            }
        }
        private decimal? _inspectionFee;
        public decimal? InspectionFee
        {
            get { return _inspectionFee; }
            set
            {
                _inspectionFee = value;
                RaisePropertyChanged("InspectionFee");
            }
        }
        private decimal? _otherFee;
        public decimal? OtherFee
        {
            get { return _otherFee; }
            set
            {
                _otherFee = value;
                RaisePropertyChanged("OtherFee");
            }
        }
        private decimal? _discount;
        public decimal? Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                RaisePropertyChanged("Discount");
            }
        }
        #region ---命令---
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public ContractEditViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.SaveCommand = new DelegateCommand<Window>(Save);
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
        }
        /// <summary>
        /// Does nothing without an Id. The ? placeholder takes Id through QueryDictionary. A null
        /// dictionary shows the fetch-failure message and leaves every field as it was.
        /// </summary>
        public void Query()
        {
            if (!this.Id.HasValue)
            {
                return;
            }
            var inSql = @"SELECT t.name, t.amount_min, t.amount_max, t.rate, t.periods_p, t.periods_g
                             FROM t_contract t  where t.id = ?";
            var dict = DataRequest.QueryDictionary(inSql, this.Id);
            if (dict == null)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.FailtoGetData"));
                return;
            }
            // Dictionary keys are upper-case column names. Name, Rate and the period counts go
            // through Converter. The two amounts are shown as their raw ToString text.
            Name = Converter.Convert<string>(dict["NAME"]);
            AmountMin = dict["AMOUNT_MIN"].ToString();
            AmountMax = dict["AMOUNT_MAX"].ToString();
            Rate = Converter.Convert<decimal?>(dict["RATE"]);
            NumberOfPrincipalPeriods = Converter.Convert<int?>(dict["PERIODS_P"]);
            NumbeOfBonusPeriods = Converter.Convert<int?>(dict["PERIODS_G"]);
        }

        /// <summary>
        /// Both branches build the same payload with status fixed at 1, then check the fields in
        /// the same order. Each check calls ToString on a possibly null value; a null nullable
        /// yields an empty string, so any missing field stops the save. For example, AmountMin
        /// "abc" parses to null, becomes "", and shows the required message for the minimum amount.
        /// </summary>
        public void Save(Window window)
        {
            if (this.Id == null)
            {
                var model = new
                {
                    name = Name,
                    amountMin = ParseAmount(AmountMin),
                    amountMax = ParseAmount(AmountMax),
                    periodsP = NumberOfPrincipalPeriods,
                    periodsG = NumbeOfBonusPeriods,
                    rate = Rate,
                    status = 1,
                };
                // Checks stop at the first failure, so a click shows at most one message, and the
                // window stays open for correction.
                if (string.IsNullOrEmpty(model.name))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }
                if (string.IsNullOrEmpty(model.amountMin.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.AmountMin"));
                    return;
                }
                if (string.IsNullOrEmpty(model.amountMax.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.AmountMax"));
                    return;
                }
                if (string.IsNullOrEmpty(model.periodsP.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.NumberOfPrincipalPeriods"));
                    return;
                }
                if (string.IsNullOrEmpty(model.periodsG.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.NumbeOfBonusPeriods"));
                    return;
                }
                if (string.IsNullOrEmpty(model.rate.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Rate"));
                    return;
                }
                // The timeout constant evaluates to 300000. Success sets DialogResult to true
                // before closing, so the code that opened the window with ShowDialog sees true and
                // can refresh.
                var value = JsonConvert.SerializeObject(model); const int timeout = 5 * 60 * 1000;
                var result = DataRequest.Post<int?>("/contract/add", value, timeout);
                if (result.Status == "success")
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    window.DialogResult = true;
                    window.Close();
                }
                else
                {
                    // On failure the window stays open with the entered values intact, so the user
                    // can retry. The message is the save-failed label, a space, and EH.Parse of
                    // the server message.
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
            else
            {
                // Same fields and checks as the new-contract branch, plus id. It is posted to the
                // same /contract/add endpoint.
                var model = new
                {
                    id = this.Id,
                    name = Name,
                    amountMin = ParseAmount(AmountMin),
                    amountMax = ParseAmount(AmountMax),
                    periodsP = NumberOfPrincipalPeriods,
                    periodsG = NumbeOfBonusPeriods,
                    rate = Rate,
                    status = 1,
                };
                if (string.IsNullOrEmpty(model.name))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }
                if (string.IsNullOrEmpty(model.amountMin.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.AmountMin"));
                    return;
                }
                if (string.IsNullOrEmpty(model.amountMax.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.AmountMax"));
                    return;
                }
                if (string.IsNullOrEmpty(model.periodsP.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.NumberOfPrincipalPeriods"));
                    return;
                }
                if (string.IsNullOrEmpty(model.periodsG.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.NumbeOfBonusPeriods"));
                    return;
                }
                if (string.IsNullOrEmpty(model.rate.ToString()))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Rate"));
                    return;
                }
                var value = JsonConvert.SerializeObject(model);const int timeout = 5 * 60 * 1000;
                var result = DataRequest.Post<int?>("/contract/add", value, timeout);
                if (result.Status == "success")
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    window.DialogResult = true;
                    window.Close();
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
        }
        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog call that opened this window
        /// returns false.
        /// </summary>
        public void Cancel(Window window)
        {
            window.Close();
        }
        /// <summary>
        /// Uses the current-culture decimal.TryParse. Null, empty or non-numeric text returns null
        /// rather than throwing. For example, "1500.5" gives 1500.5, and "" or "abc" gives null,
        /// which Save then reports as a required field.
        /// </summary>
        private static decimal? ParseAmount(string text)
        {
            decimal parsed;
            return decimal.TryParse(text, out parsed) ? parsed : (decimal?)null;
        }
        #endregion
    }
}
