/*
 * Backs a dialog that creates or renames one price list. The caller sets Id, leaving it null for a
 * new list, and runs Query, which sets the permission-driven price visibility and, when Id has a
 * value, loads the list's name from t_price. Save posts the name with status 2 to /price/add when
 * Id is null, or with the id to /price/update otherwise, and on success closes the passed window
 * with DialogResult true. The fee and document properties hold values for binding; Save's payload
 * does not include them.
 */
using Common;
using Common.Utils;
using Common.Views;
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// 供应商管理中编辑收费项目时的VIEWMODEL
    /// </summary>
    public class SupplierCostEditViewModel : NotificationObject
    {
        /// <summary>
        /// 查询指令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
      

        /// <summary>
        /// 保存指令
        /// </summary>
        public DelegateCommand<System.Windows.Window> SaveCommand { get; private set; }
        /// <summary>
        /// 取消指令
        /// </summary>
        public DelegateCommand<System.Windows.Window> CancelCommand { get; private set; }
      

        /// <summary>
        /// Save and Cancel take the dialog window as their command parameter, so the view must pass
        /// it; Query takes none.
        /// </summary>
        public SupplierCostEditViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
          
            SaveCommand = new DelegateCommand<System.Windows.Window>(Save);
            CancelCommand = new DelegateCommand<System.Windows.Window>(Cancel);
       
        }
        /// <summary>
        ///是否显示有权限的价格
        /// </summary>
        private bool _isDisplayM;

        /// <summary>
        /// Holds the result of the W_SupplierCost permission check made in Query.
        /// </summary>
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); }
        }

        /// <summary>
        ///有权限的价格matter
        /// </summary>
        private string _priceAuth;

        /// <summary>
        /// Holds "Visible" or "Collapsed", the names of WPF Visibility members, so a binding to a
        /// Visibility property can convert the string.
        /// </summary>
        public string PriceAuth
        {
            get { return _priceAuth; }
            set { _priceAuth = value; RaisePropertyChanged("PriceAuth"); }
        }

        /// <summary>
        /// 报价表Id
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }
     
        /// <summary>
        /// 报关费
        /// </summary>
        private decimal? _customsFee;

        /// <summary>
        /// The fee values are nullable, so an empty input stays null rather than becoming 0.
        /// </summary>
        public decimal? CustomsFee
        {
            get { return _customsFee; }
            set { _customsFee = value; RaisePropertyChanged("CustomsFee"); }
        }

        /// <summary>
        /// 燃油附加费
        /// </summary>
        private decimal? _fuelFee;

        public decimal? FuelFee
        {
            get { return _fuelFee; }
            set { _fuelFee = value; RaisePropertyChanged("FuelFee"); }
        }


        /// <summary>
        /// 资料费
        /// </summary>
        private decimal? _deliveryFee;
        public decimal? DeliveryFee
        {
            get { return _deliveryFee; }
            set { _deliveryFee = value; RaisePropertyChanged("DeliveryFee"); }
        }

        /// <summary>
        /// 单证费
        /// </summary>
        private decimal? _deliveryCharges;

        public decimal? DeliveryCharges
        {
            get { return _deliveryCharges; }
            set { _deliveryCharges = value; RaisePropertyChanged("DeliveryCharges"); }
        }
        /// <summary>
        /// 包装费
        /// </summary>
        private decimal? _packagingFee;

        public decimal? PackagingFee
        {
            get { return _packagingFee; }
            set { _packagingFee = value; RaisePropertyChanged("PackagingFee"); }
        }
        /// <summary>
        /// 查询费
        /// </summary>
        private decimal? _inspectionFee;

        public decimal? InspectionFee
        {
            get { return _inspectionFee; }
            set { _inspectionFee = value; RaisePropertyChanged("InspectionFee"); }
        }
        /// <summary>
        /// 其他附加费
        /// </summary>
        private decimal? _otherFee;

        public decimal? OtherFee
        {
            get { return _otherFee; }
            set { _otherFee = value; RaisePropertyChanged("OtherFee"); }
        }

        private decimal? _discount;

        public decimal? Discount
        {
            get { return _discount; }
            set { _discount = value; RaisePropertyChanged("Discount"); }
        }


        /// <summary>
        /// 超范围附加费
        /// </summary>
        private TextDocument _nonstandardFeeDocument = new TextDocument();
        /// <summary>
        /// Each document starts as a new empty TextDocument, so a bound editor has a document
        /// before any value is assigned.
        /// </summary>
        public TextDocument NonstandardFeeDocument
        {
            get { return _nonstandardFeeDocument; }
            set { _nonstandardFeeDocument = value; RaisePropertyChanged("NonstandardFeeDocument"); }
        }

        /// <summary>
        ///关税
        /// </summary>
        private TextDocument _tariffFeeDocument = new TextDocument();
        public TextDocument TariffFeeDocument
        {
            get { return _tariffFeeDocument; }
            set { _tariffFeeDocument = value; RaisePropertyChanged("TariffFeeDocument"); }
        }

        /// <summary>
        ///偏远费用
        /// </summary>
        private TextDocument _remoteCostDocument = new TextDocument();
        public TextDocument RemoteCostDocument
        {
            get { return _remoteCostDocument; }
            set { _remoteCostDocument = value; RaisePropertyChanged("RemoteCostDocument"); }
        }

        #region 查询
        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Visibility is set before the Id check, so it is refreshed even when the dialog is
            // for a new list.
            IsDisplayM = UserPermition.HasPermition("W_SupplierCost");
            if (IsDisplayM == true)
            {
                PriceAuth = "Visible";
            }
            else
            {
                PriceAuth = "Collapsed";
            }
            // A new list has nothing to load.
            if (!Id.HasValue)
            {
                return;
            }

            var sql = "select t.id,t.name from t_price t where t.id = ?";
            var dic = DataRequest.QueryDictionary(sql, new object[] { Id });

            // Without a result row, Name keeps whatever value it already had.
            if (dic == null)
            {
                return;
            }

            Name = Converter.Convert<string>(dic["NAME"]);
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="window">弹出窗口</param>
        public void Save(System.Windows.Window window)
        {
            // A null Id means a new list: the payload carries the name and a fixed status of 2,
            // and a blank name stops the save before posting.
            if (!Id.HasValue)
            {
                var param = new
                {
                    name = Converter.Convert<string>(Name),
                    status = 2
                };
                if (string.IsNullOrWhiteSpace(param.name))
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                    return;
                }

                try
                {
                    var json = JsonConvert.SerializeObject(param);
                    var result = DataRequest.Post<int?>("/price/add", json);

                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        // Setting DialogResult on a window shown with ShowDialog makes that call
                        // return true, which tells the caller the save succeeded.
                        window.DialogResult = true;
                        window.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    // On an exception the message is shown and the window stays open, so the user
                    // can retry.
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // An update sends the same name and status, plus the existing id.
                var param = new
                {
                    id = Converter.Convert<int?>(Id),
                    name = Converter.Convert<string>(Name),
                    status = 2
                };
                if (!param.id.HasValue)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));
                    return;
                }

                try
                {
                    var json = JsonConvert.SerializeObject(param);
                    var result = DataRequest.Post<int?>("/price/update", json);

                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        window.DialogResult = true;
                        window.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="window">弹出窗口</param>
        public void Cancel(System.Windows.Window window)
        {
            // Closes without setting DialogResult, so the caller does not get true back.
            window.Close();
        }
    }
}
