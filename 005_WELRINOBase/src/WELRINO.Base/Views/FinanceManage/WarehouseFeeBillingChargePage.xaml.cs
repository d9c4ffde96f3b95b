/*
 * Code-behind for a WPF Page; its single constructor loads the XAML markup and adds no logic of
 * its own.
 */
using NPOI.HSSF.Util;
using NPOI.SS.Formula.Functions;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Forms;
using Common.Services;
using WELRINO.Base.Models;
using System.Windows;
using Common;
using Plugins;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// WarehouseFeeBillingCharge.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseFeeBillingChargePage : Page
    {
        public WarehouseFeeBillingChargePage()
        {
            // Loads the XAML tree, and no other setup follows.
            InitializeComponent();
        }
    }
}
