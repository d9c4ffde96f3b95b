/*
 * Window code-behind that loads its XAML and, on Loaded, runs QueryCommand of its
 * AccountReceivableInputViewModel data context; the null-conditional call skips any other data
 * context.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// AccountReceivableInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AccountReceivableInputWindow : Window
    {
        public AccountReceivableInputWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.AccountReceivableInputViewModel)?.QueryCommand.Execute();
        }
    }
}
