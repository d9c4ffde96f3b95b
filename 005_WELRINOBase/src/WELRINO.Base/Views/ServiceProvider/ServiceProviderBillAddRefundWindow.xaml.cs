/*
 * Runs ServiceProviderBillAddRefundWindowViewModel.InitCommand once the window loads. DataContext
 * is read at that time and must already be that view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillAddRefundWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillAddRefundWindow : Window
    {
        public ServiceProviderBillAddRefundWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderBillAddRefundWindowViewModel).InitCommand.Execute();
        }
    }
}
