/*
 * Page code-behind that only builds its XAML-defined content and starts nothing when it loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// GroupBuyingActivityManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class GroupBuyingActivityManagementPage : Page
    {
        public GroupBuyingActivityManagementPage()
        {
            InitializeComponent();
        }
    }
}
