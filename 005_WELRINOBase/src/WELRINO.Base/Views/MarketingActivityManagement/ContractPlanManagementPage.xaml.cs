/*
 * Page code-behind that only builds its XAML-defined content, with no event handlers or load-time
 * work.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// ContractPlanManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContractPlanManagementPage : Page
    {
        public ContractPlanManagementPage()
        {
            InitializeComponent();
        }
    }
}
