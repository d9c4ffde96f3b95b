/*
 * Customer claims management page whose code-behind only builds the components declared in its
 * XAML.
 */
#nullable disable
using System.Windows.Controls;

namespace WELRINO.Base.Views.CustomerManage;

/// <summary>
/// CustomerClaimsManagementPage.xaml 的交互逻辑
/// </summary>
public partial class CustomerClaimsManagementPage : Page
{
    public CustomerClaimsManagementPage()
    {
        InitializeComponent();
    }
}
