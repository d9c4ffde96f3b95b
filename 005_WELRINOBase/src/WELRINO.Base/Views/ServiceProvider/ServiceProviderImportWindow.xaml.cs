using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderImportWindow : Window
    {
        public ServiceProviderImportWindow()
        {
            InitializeComponent();
            // The as-cast gives null if DataContext is not this view model, and Execute then
            // throws; DataContext must be set before Loaded fires.
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderImportViewModel).InitCommand.Execute();
        }
    }
}
