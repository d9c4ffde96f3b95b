/*
 * Loads and saves the header of one price list, shown as a dialog. When Id has a value, Query
 * reads name, discount and memo from t_price and Save posts to /price/update. When Id is null,
 * Query does nothing and Save posts a new list to /price/add. Name is the only field checked
 * before posting. A successful save sets the window's DialogResult to true and closes it, while a
 * failure leaves the window open with the server's message shown.
 */
using System;
using System.Linq;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.LineChinel
{   /// <summary>
    /// 价格表新增修改
    /// </summary>
    public class PriceListEditViewModel : NotificationObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PriceListEditViewModel()
        {
            // Save and Cancel take the dialog window as their command parameter so they can close
            // it.
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }


        /// <summary>
        /// Id
        /// </summary>
        public int? Id { get; set; }


        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string _name;


        public decimal? CustomsFees
        {
            get { return _customsFees; }
            set
            {
                _customsFees = value;
                RaisePropertyChanged("CustomsFees");
            }
        }
        private decimal? _customsFees;


        public decimal? FuelCosts
        {
            get { return _fuelCosts; }
            set
            {
                _fuelCosts = value;
                RaisePropertyChanged("FuelCosts");
            }
        }
        private decimal? _fuelCosts;


        public decimal? DeliveryFee
        {
            get { return _deliveryFee; }
            set
            {
                _deliveryFee = value;
                RaisePropertyChanged("DeliveryFee");
            }
        }
        private decimal? _deliveryFee;


        public decimal? DeliveryCharges
        {
            get { return _deliveryCharges; }
            set
            {
                _deliveryCharges = value;
                RaisePropertyChanged("DeliveryCharges");
            }
        }
        private decimal? _deliveryCharges;


        public decimal? PackagingFee
        {
            get { return _packagingFee; }
            set
            {
                _packagingFee = value;
                RaisePropertyChanged("PackagingFee");
            }
        }
        private decimal? _packagingFee;


        public decimal? RemoteCost
        {
            get { return _remoteCost; }
            set
            {
                _remoteCost = value;
                RaisePropertyChanged("RemoteCost");
            }
        }
        private decimal? _remoteCost;


        public decimal? InspectionFee
        {
            get { return _inspectionFee; }
            set
            {
                _inspectionFee = value;
                RaisePropertyChanged("InspectionFee");
            }
        }
        private decimal? _inspectionFee;


        public decimal? OtherFee
        {
            get { return _otherFee; }
            set
            {
                _otherFee = value;
                RaisePropertyChanged("OtherFee");
            }
        }
        private decimal? _otherFee;


        public decimal? Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                RaisePropertyChanged("Discount");
            }
        }
        private decimal? _discount;

        /// <summary>
        /// Kept from Query only so an update sends the stored memo back unchanged; no property
        /// exposes it.
        /// </summary>
        private string _memo;


        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }


        public DelegateCommand<Window> CancelCommand { get; private set; }


        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // A new price list has nothing to load, so the fields keep their current values.
            if (!Id.HasValue)
            {
                return;
            }

            var sql = @"select t.id,
      t.name,
      t.discount,
      t.create_user,
      t.create_date,
      t.modify_user,
      t.modify_date,
      t.status,
      t.memo  from t_price t  where t.id = ?";
            // Id fills the ? placeholder. A null row, meaning nothing was loaded, shows an error
            // and leaves the fields as they were.
            var row = DataRequest.QueryDictionary(sql, new object[] { Id });
            if (row == null)
            {
                MessageBox.Show(Language.Get("Lang.FailtoGetData"));
                return;
            }
            // Column keys are upper case here, matching how the row dictionary is read; create and
            // modify columns are selected but not copied.
            Name = Converter.Convert<string>(row["NAME"]);
            Discount = Converter.Convert<decimal?>(row["DISCOUNT"]);
            _memo = Converter.Convert<string>(row["MEMO"]);
        }


        /// <summary>
        /// 保存
        /// </summary>
        public void Save(Window window)
        {
            // The branch on Id decides between creating and updating, and also which fields are
            // sent.
            if (!Id.HasValue)
            {
                // New lists are sent with an empty memo and no status; the server assigns the id.
                var data = new { name = Name, discount = Discount, memo = "" };
                // Null or empty names are rejected before any request is made.
                if (string.IsNullOrEmpty(data.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }

                var json = JsonConvert.SerializeObject(data);
                var result = DataRequest.Post<int?>("/price/add", json, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult works only for a window opened with ShowDialog; it ends
                    // that call with true.
                    window.DialogResult = true;
                    window.Close();
                    return;
                }
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                return;
            }
            else
            {
                // Updates always send status 1 and fall back to an empty memo when none was
                // loaded.
                var data = new { id = Id, name = Name, discount = Discount, status = 1, memo = _memo ?? "" };
                if (string.IsNullOrEmpty(data.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }
                var json = JsonConvert.SerializeObject(data);
                var result = DataRequest.Post<int?>("/price/update", json, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    window.DialogResult = true;
                    window.Close();
                    return;
                }
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
            }

        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="window"></param>
        public void Cancel(Window window)
        {
            // Closes without setting DialogResult, so the ShowDialog call that opened this window
            // does not return true.
            window.Close();
        }
    }
}
