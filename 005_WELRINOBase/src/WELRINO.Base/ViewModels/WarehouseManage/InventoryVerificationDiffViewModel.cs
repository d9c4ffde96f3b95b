/*
 * Holds one SKU's platform and warehouse quantities for a dialog and derives from them the size
 * and direction of their difference. ConfirmCommand ends the dialog through the window passed as
 * its parameter.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// 库存核对差异: 平台数量与仓库数量及其差异, 确认后 DialogResult = true
    /// </summary>
    public class InventoryVerificationDiffViewModel : NotificationObject
    {
        public DelegateCommand<Window> ConfirmCommand { get; private set; }

        private string _sku;
        public string SKU
        {
            get { return _sku; }
            set { _sku = value; RaisePropertyChanged("SKU"); }
        }

        private string _depotCode;
        public string DepotCode
        {
            get { return _depotCode; }
            set { _depotCode = value; RaisePropertyChanged("DepotCode"); }
        }

        private DateTime _pointTiming;
        public DateTime PointTiming
        {
            get { return _pointTiming; }
            set { _pointTiming = value; RaisePropertyChanged("PointTiming"); }
        }

        private DateTime? _syncTime;
        public DateTime? SyncTime
        {
            get { return _syncTime; }
            set { _syncTime = value; RaisePropertyChanged("SyncTime"); }
        }

        private int? _currentAvailableQuantity;
        public int? CurrentAvailableQuantity
        {
            get { return _currentAvailableQuantity; }
            set { _currentAvailableQuantity = value; RaisePropertyChanged("CurrentAvailableQuantity"); }
        }

        private int? _platformQuantity;
        public int? PlatformQuantity
        {
            get { return _platformQuantity; }
            // Also notifies DifferenceQuantity and DifferenceType, since both are computed from
            // this value and have no setter of their own.
            set { _platformQuantity = value; RaisePropertyChanged("PlatformQuantity"); RaisePropertyChanged("DifferenceQuantity"); RaisePropertyChanged("DifferenceType"); }
        }

        private int? _warehousingQuantity;
        public int? WarehousingQuantity
        {
            get { return _warehousingQuantity; }
            // Raises the same notifications as PlatformQuantity, so the derived values refresh
            // when either quantity changes.
            set { _warehousingQuantity = value; RaisePropertyChanged("WarehousingQuantity"); RaisePropertyChanged("DifferenceQuantity"); RaisePropertyChanged("DifferenceType"); }
        }

        /// <summary>
        /// 差异数量(同核对页: 平台数量-仓库数量 的绝对值)
        /// </summary>
        public int DifferenceQuantity
        {
            // Null quantities count as 0: platform 5 with warehouse null gives 5, and platform 3
            // with warehouse 8 also gives 5.
            get { return Math.Abs((PlatformQuantity ?? 0) - (WarehousingQuantity ?? 0)); }
        }

        /// <summary>
        /// 差异类型(同核对页: 正差/无差异/逆差)
        /// </summary>
        public string DifferenceType
        {
            get
            {
                int diff = (PlatformQuantity ?? 0) - (WarehousingQuantity ?? 0);
                // Platform 3 and warehouse 8 give diff -5 and 逆差; both null give 0 and 无差异.
                return diff > 0 ? "正差" : diff == 0 ? "无差异" : "逆差";
            }
        }

        public InventoryVerificationDiffViewModel()
        {
            // WPF accepts DialogResult only on a window opened with ShowDialog, and setting it
            // closes that window.
            ConfirmCommand = new DelegateCommand<Window>(win => win.DialogResult = true);
        }
    }
}
