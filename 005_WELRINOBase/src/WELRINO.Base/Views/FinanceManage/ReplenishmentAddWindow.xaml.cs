/*
 * Runs ReplenishmentAddWindowViewModel.LoadedCommand on Loaded. DataContext is read at that
 * moment, so the opener may assign it after construction, and a mismatched type skips the call.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// ReplenishmentAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReplenishmentAddWindow : Window
    {
        public ReplenishmentAddWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.ReplenishmentAddWindowViewModel)?.LoadedCommand.Execute();
        }
    }
}
