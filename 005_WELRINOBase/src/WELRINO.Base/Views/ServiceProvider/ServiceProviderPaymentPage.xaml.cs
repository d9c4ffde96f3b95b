using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderPaymentPage.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderPaymentPage : Page
    {
        public ServiceProviderPaymentPage()
        {
            InitializeComponent();
        }
    }
}
