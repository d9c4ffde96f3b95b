/*
 * Code-behind for a detail window: once the XAML is built, each Loaded event runs LoadedCommand on
 * the InBoundDetailViewModel that must already be its DataContext.
 */
using System.Windows.Controls;
using WELRINO.Base.Data;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InBoundDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InBoundDetailWindow : System.Windows.Window
    {
        public InBoundDetailWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.WarehouseManage.InBoundDetailViewModel).LoadedCommand.Execute();
        }
    }
}
