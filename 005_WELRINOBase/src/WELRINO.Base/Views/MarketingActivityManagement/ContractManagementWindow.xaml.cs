/*
 * Window code-behind that only builds its XAML-defined content, with no load-time command.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// ContractManagementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContractManagementWindow : Window
    {
        public ContractManagementWindow()
        {
            InitializeComponent();
        }
    }
}
