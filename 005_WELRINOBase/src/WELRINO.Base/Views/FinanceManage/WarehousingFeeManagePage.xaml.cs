/*
 * Runs WarehousingFeeManagePageViewModel.LoadedCommand each time the page loads, including reloads
 * after navigation. A null or mismatched DataContext skips the call.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// WarehousingFeeManagePage.xaml 的交互逻辑
    /// </summary>
    public partial class WarehousingFeeManagePage : Page
    {
        public WarehousingFeeManagePage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.WarehousingFeeManagePageViewModel)?.LoadedCommand.Execute();
        }
    }
}
