/*
 * Window code-behind that builds its XAML layout and starts the view model's query as soon as the
 * window is loaded.
 */
using Common.Controls;
using Common.Utils;
using System.Windows;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 盘点差异窗口 Interaction logic for InventoryRecWindow.xaml
    /// </summary>
    public partial class InventoryRecWindow : Window
    {
        public InventoryRecWindow()
        {
            InitializeComponent();
            // If DataContext is not this view model type, the as-cast yields null and the handler
            // throws.
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.WarehouseManage.InventoryRecWindowViewModel).QueryCommand.Execute();
        }
    }
}
