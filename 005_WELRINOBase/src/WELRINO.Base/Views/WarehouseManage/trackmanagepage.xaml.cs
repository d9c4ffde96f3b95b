/*
 * Page code-behind that builds its XAML layout and runs the view model's loaded command each time
 * the page loads.
 */
using Common;
using Common.Controls;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 运单管理 Interaction logic for TrackManagePage.xaml
    /// </summary>
    public partial class TrackManagePage : Page
    {
        public TrackManagePage()
        {
            InitializeComponent();
            // Throws if DataContext is not this view model type.
            Loaded += (s, e) => (DataContext as TrackManagePageViewModel).LoadedCommand.Execute();
        }
    }
}
