/*
 * Runs OrderUpdateViewModel.LoadedCommand with dg as its parameter once the window loads. dg
 * exists only after InitializeComponent, so the call waits for Loaded.
 */
using System.Windows;
using WELRINO.Base.ViewModels.WarehouseManage;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 批量修改订单 Interaction logic for OrderUpdateWindow.xaml
    /// </summary>
    public partial class OrderUpdateWindow : Window
    {
        public OrderUpdateWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as OrderUpdateViewModel).LoadedCommand.Execute(dg);
        }
    }
}
