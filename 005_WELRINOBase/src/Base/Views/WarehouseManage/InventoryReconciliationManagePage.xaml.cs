using Base.Models;
using WELRINO.Base.Models;
using Base.ViewModels;
using Base.Views.WIN;
using Common;
using Common.Controls;
using Common.Enums;
using Common.Langs;
using NPOI.HSSF.UserModel;
using System.Windows;
using System.Windows.Controls;
using Common.Services;
using WELRINO.Base.Services;
using static Common.Services.ExcelService;
using Common.Models.Config;
using Excel = NPOI.SS.UserModel;
using DebugCl = NLog.Targets.DebugTarget;
using System.Windows.Forms;
using Plugins;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InventoryReconciliationManagePage.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryReconciliationManagePage : Page
    {
        public InventoryReconciliationManagePage()
        {
            InitializeComponent();
        }
    }
}
