/*
 * Runs ServiceProviderBillAddPaymentWindowViewModel.OperateCommand with the string "Init" as its
 * parameter once the window loads. The view model uses that argument to choose what to do, so the
 * string must match what it expects.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillAddPaymentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillAddPaymentWindow : Window
    {
        public ServiceProviderBillAddPaymentWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderBillAddPaymentWindowViewModel).OperateCommand.Execute("Init");
        }
    }
}
