/*
 * Runs ShippingFeeManagementPageViewModel.LoadedCommand whenever the page loads, which happens
 * again each time it is re-added to a visual tree. A mismatched DataContext skips the call.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// ShippingFeeManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class ShippingFeeManagementPage : Page
    {
        public ShippingFeeManagementPage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.ShippingFeeManagementPageViewModel)?.LoadedCommand.Execute();
        }
    }
}
