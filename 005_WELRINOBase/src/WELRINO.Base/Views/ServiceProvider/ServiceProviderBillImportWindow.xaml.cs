/*
 * Queries through ServiceProviderBillImportWindowViewModel when the window loads. DataContext may
 * be set after construction but must be that type when Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillImportWindow : Window
    {
        public ServiceProviderBillImportWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderBillImportWindowViewModel).QueryCommand.Execute();
        }
    }
}
