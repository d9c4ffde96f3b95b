/*
 * Calls WarehouseInfo_ModViewModel.Quety directly as a method, not through a command, once the
 * window loads. DataContext must be that type by then.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// WarehouseInfo_Mod.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseInfo_Mod : Window
    {
        public WarehouseInfo_Mod()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.LineChinel.WarehouseInfo_ModViewModel).Quety();
        }
    }
}
