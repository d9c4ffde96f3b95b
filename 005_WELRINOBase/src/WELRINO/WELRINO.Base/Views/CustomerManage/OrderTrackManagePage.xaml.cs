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
    }
}
