/*
 * Runs the ReceivableViewModel query once the window loads; the null-conditional skips the call
 * when DataContext is unset or of another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// ReceivableWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReceivableWindow : Window
    {
        public ReceivableWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.ReceivableViewModel)?.QueryCommand.Execute();
        }
    }
}
