/*
 * Queries through ClinetContractBatchAddViewModel when the window loads. DataContext is read at
 * load time, so the opener can set it after construction, and any other type skips the query.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// ClinetContractBatchAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClinetContractBatchAddWindow : Window
    {
        public ClinetContractBatchAddWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.MarketingActivityManagement.ClinetContractBatchAddViewModel)?.QueryCommand.Execute();
        }
    }
}
