/*
 * Queries through ContractEditViewModel once the window loads. A DataContext that is null or
 * another type leaves the query skipped instead of throwing.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// ContractEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContractEditWindow : Window
    {
        public ContractEditWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.MarketingActivityManagement.ContractEditViewModel)?.QueryCommand.Execute();
        }
    }
}
