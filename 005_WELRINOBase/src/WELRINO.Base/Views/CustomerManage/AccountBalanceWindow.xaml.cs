/*
 * Window code-behind whose Loaded handler runs QueryCommand on its AccountBalanceViewModel data
 * context, so the query starts once the window is shown.
 */
using System.Windows;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// AccountBalanceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AccountBalanceWindow : Window
    {
        public AccountBalanceWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.CustomerManage.AccountBalanceViewModel).QueryCommand.Execute();
        }
    }
}
