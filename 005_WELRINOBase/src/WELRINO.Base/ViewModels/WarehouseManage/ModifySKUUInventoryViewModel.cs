/*
 * Backs a dialog for changing the inventory figure of one depot and SKU record. The window binds
 * the five properties, and Save serializes only Id and Inventory to JSON and posts them to
 * "/inventory/update". On a "success" status it shows a toast, copies Inventory onto the window
 * and sets DialogResult to true. Otherwise the server message or the exception text is shown and
 * the dialog stays open. Cancel closes the window passed as the command parameter.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel.Composition;
using Common.Utils;
using WELRINO.Base.Include;
using WELRINO.Base.Data;
using System.Windows;
using WELRINO.Base.Views.WarehouseManage;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    public class ModifySKUUInventoryViewModel : NotificationObject
    {
        #region Fields

        /// <summary>
        /// The update identifies the record by this key alone; Depot and SKU are shown but not
        /// sent.
        /// </summary>
        private int _id;

        private string _depot;

        private string _sku;

        private string _currentInventory;

        /// <summary>
        /// Holds the new value as typed; it is sent as a JSON string without any numeric check in
        /// this class.
        /// </summary>
        private string _inventory;

        #endregion

        #region Property

        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; private set; }

        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand<ModifySKUUInventoryWindow> SaveCommand { get; private set; }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        public string Depot
        {
            get { return _depot; }
            set
            {
                _depot = value;
                this.RaisePropertyChanged("Depot");
            }
        }

        public string SKU
        {
            get { return _sku; }
            set
            {
                _sku = value;
                this.RaisePropertyChanged("SKU");
            }
        }

        public string CurrentInventory
        {
            get { return _currentInventory; }
            set
            {
                _currentInventory = value;
                this.RaisePropertyChanged("CurrentInventory");
            }
        }

        public string Inventory
        {
            get { return _inventory; }
            set
            {
                _inventory = value;
                this.RaisePropertyChanged("Inventory");
            }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ModifySKUUInventoryViewModel()
        {
            // Save needs the concrete window type because it writes back its Inventory property,
            // while Cancel accepts any Window.
            SaveCommand = new DelegateCommand<ModifySKUUInventoryWindow>(Save);

            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="win"></param>
        private void Cancel(Window win)
        {
            win.Close();
        }

        public void Save(ModifySKUUInventoryWindow win)
        {
            try
            {
                // Produces {"Id":..., "Inventory":"..."}, leaving out Depot, SKU and
                // CurrentInventory.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    Id = Id,
                    Inventory = Inventory
                });
                var ret = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/inventory/update", json, 300000);

                if (ret.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));

                    // Set before DialogResult so the caller can read the new value once ShowDialog
                    // returns.
                    win.Inventory = Inventory;

                    win.DialogResult = true;
                }
                else
                {
                    // The comparison is exact and case-sensitive, so any other status counts as a
                    // failure and the dialog stays open for another try.
                    MessageBox.Show(ret.Message);
                }
            }
            catch (Exception ex)
            {
                // Failures in serialization, the request or the window end up here and are shown
                // in full.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
