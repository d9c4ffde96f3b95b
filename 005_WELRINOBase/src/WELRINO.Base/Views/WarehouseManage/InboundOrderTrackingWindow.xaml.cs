/*
 * Code-behind for an order tracking window whose Loaded event runs QueryCommand on the
 * InboundOrderTrackingViewModel expected as DataContext, so data is queried on open.
 */
using System.Windows.Controls;
using WELRINO.Base.Data;
namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InboundOrderTrackingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InboundOrderTrackingWindow : System.Windows.Window
    {
        public InboundOrderTrackingWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.WarehouseManage.InboundOrderTrackingViewModel).QueryCommand.Execute();
        }
    }
}
