/*
 * Code-behind for a WPF page; its constructor only calls InitializeComponent to load the XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillPage.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillPage : Page
    {
        public ServiceProviderBillPage()
        {
            InitializeComponent();
        }
    }
}
