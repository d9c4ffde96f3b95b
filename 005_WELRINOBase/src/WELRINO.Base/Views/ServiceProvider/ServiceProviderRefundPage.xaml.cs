using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderRefundPage.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderRefundPage : Page
    {
        public ServiceProviderRefundPage()
        {
            InitializeComponent();
        }
    }
}
