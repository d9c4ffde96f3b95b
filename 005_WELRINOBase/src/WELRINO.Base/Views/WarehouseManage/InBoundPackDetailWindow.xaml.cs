/*
 * Code-behind for a pack detail window: each Loaded event runs LoadedCommand on the
 * InBoundPackDetailWindowViewModel that must already be set as DataContext.
 */
using System.Windows.Controls;
using WELRINO.Base.Data;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InBoundPackDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InBoundPackDetailWindow : System.Windows.Window
    {
        public InBoundPackDetailWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.WarehouseManage.InBoundPackDetailWindowViewModel).LoadedCommand.Execute();
        }
    }
}
