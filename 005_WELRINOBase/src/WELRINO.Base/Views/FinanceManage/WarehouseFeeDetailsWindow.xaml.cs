/*
 * Queries through WarehouseFeeDetailsViewModel when the window loads. DataContext is read at load
 * time, so the opener may set it after construction, and any other type skips the query.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// WarehouseFeeDetailsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseFeeDetailsWindow : Window
    {
        public WarehouseFeeDetailsWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.WarehouseFeeDetailsViewModel)?.QueryCommand.Execute();
        }
    }
}
