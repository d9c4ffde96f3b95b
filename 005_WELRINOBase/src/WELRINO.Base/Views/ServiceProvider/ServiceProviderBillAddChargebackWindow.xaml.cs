/*
 * Window code-behind that only builds its XAML-defined content, with no load-time work.
 */
using System.Windows;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillAddChargebackWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillAddChargebackWindow : Window
    {
        public ServiceProviderBillAddChargebackWindow()
        {
            InitializeComponent();
        }
    }
}
