/*
 * Page code-behind that only builds its XAML-defined content and handles no events of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// ReplenishmentPage.xaml 的交互逻辑
    /// </summary>
    public partial class ReplenishmentPage : Page
    {
        public ReplenishmentPage()
        {
            InitializeComponent();
        }
    }
}
