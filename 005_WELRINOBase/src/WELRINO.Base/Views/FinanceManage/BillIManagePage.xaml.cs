/*
 * Page code-behind that executes LoadedCommand of its BillIManagePageViewModel data context on
 * Loaded, and skips it when the data context is not that type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// BillIManagePage.xaml 的交互逻辑
    /// </summary>
    public partial class BillIManagePage : Page
    {
        public BillIManagePage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.BillIManagePageViewModel)?.LoadedCommand.Execute();
        }
    }
}
