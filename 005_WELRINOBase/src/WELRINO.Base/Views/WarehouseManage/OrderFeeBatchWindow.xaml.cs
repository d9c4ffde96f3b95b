/*
 * Window code-behind that builds its XAML layout and, once loaded, runs the refresh command of a
 * finance view model bound as DataContext.
 */
using Common.Controls;
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 批量添加弹窗界面 Interaction logic for OrderFeeBatchWindow.xaml
    /// </summary>
    public partial class OrderFeeBatchWindow : Window
    {
        public OrderFeeBatchWindow()
        {
            InitializeComponent();
            // DataContext is read only when Loaded fires, so it only has to be set by then; a null
            // or different type makes this throw.
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.OrderFeeBatchViewModel).RefreshCommand.Execute();
        }
    }
}
