/*
 * Page code-behind that runs LoadedCommand, not QueryCommand, of its CustomerPricePageViewModel
 * data context on Loaded, and skips it when the data context is another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// CustomerPricePage.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerPricePage : Page
    {
        public CustomerPricePage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CustomerManage.CustomerPricePageViewModel)?.LoadedCommand.Execute();
        }
    }
}
