using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderPayDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderPayDetail : Window
    {
        public ServiceProviderPayDetail()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderPayDetailViewModel).LoadedCommand.Execute();
        }
    }
}
