/*
 * Runs ServiceProviderBillSettingViewModel.LoadCommand once the window loads. DataContext is read
 * at that moment and must already be that view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillSettingWindow : Window
    {
        public ServiceProviderBillSettingWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderBillSettingViewModel).LoadCommand.Execute();
        }
    }
}
