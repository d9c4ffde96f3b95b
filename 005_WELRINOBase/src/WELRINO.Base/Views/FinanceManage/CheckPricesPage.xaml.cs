/*
 * Page code-behind whose only step is InitializeComponent, loading the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// CheckPricesPage.xaml 的交互逻辑
    /// </summary>
    public partial class CheckPricesPage : Page
    {
        public CheckPricesPage()
        {
            InitializeComponent();
        }
    }
}
