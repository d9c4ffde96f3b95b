/*
 * WPF Page code-behind in the WarehouseManage namespace; construction only builds its XAML
 * content, and the class holds no state or handlers of its own.
 */
using WELRINO.Base.Models;
using Common;
using Common.Controls;
using NPOI.HSSF.UserModel;
using System.Windows;
using System.Windows.Controls;
using Common.Services;
using static Common.Services.ExcelService;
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
            // Creates the XAML-declared controls for the page.
            InitializeComponent();
        }
    }
}
