/*
 * Code-behind for a tracking management page that does nothing beyond building its XAML-declared
 * content.
 */
using System.Windows.Controls;
using WELRINO.Base.Views;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InBoundTrackManagePage.xaml 的交互逻辑
    /// </summary>

    public partial class InBoundTrackManagePage : Page
    {
        public InBoundTrackManagePage()
        {
            InitializeComponent();
        }

    }
    
}
