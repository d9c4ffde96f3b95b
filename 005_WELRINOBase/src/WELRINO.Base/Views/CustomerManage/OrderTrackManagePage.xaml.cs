/*
 * Order tracking page that, once loaded, runs the LoadedCommand of its
 * OrderTrackManagePageViewModel data context.
 */
using System.Windows.Controls;

namespace WELRINO.Base.Views.CustomerManage;

/// <summary>
/// OrderTrackManagePage.xaml 的交互逻辑
/// </summary>
public partial class OrderTrackManagePage : Page
{
    public OrderTrackManagePage()
    {
        InitializeComponent();
        Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CustomerManage.OrderTrackManagePageViewModel).LoadedCommand.Execute();
    }
}
