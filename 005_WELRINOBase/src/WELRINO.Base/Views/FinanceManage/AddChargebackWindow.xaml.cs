/*
 * Window code-behind that executes QueryCommand of its AddChargebackViewModel data context when
 * loaded, and skips it when the data context is not that type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// AddChargebackWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddChargebackWindow : Window
    {
        public AddChargebackWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.AddChargebackViewModel)?.QueryCommand.Execute();
        }
    }
}
