/*
 * Queries through ClinetContractUpdateViewModel when the window loads. DataContext is read at that
 * moment, and the null-conditional skips the query when it is unset or another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// ClinetContractUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClinetContractUpdateWindow : Window
    {
        public ClinetContractUpdateWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.MarketingActivityManagement.ClinetContractUpdateViewModel)?.QueryCommand.Execute();
        }
    }
}
