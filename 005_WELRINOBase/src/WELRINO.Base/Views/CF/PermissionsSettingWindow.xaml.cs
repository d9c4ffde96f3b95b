/*
 * Window that passes its string parameter to a new SettingPermissionsViewModel and uses that model
 * as its data context once the XAML components are built.
 */
using WELRINO.Base.ViewModels.CF;
using System.Windows;

namespace WELRINO.Base.Views.CF;

/// <summary>
/// PermissionsSettingWindow.xaml 的交互逻辑
/// </summary>
public partial class PermissionsSettingWindow : Window
{
    public PermissionsSettingWindow(string parameter)
    {
        this.InitializeComponent();
        this.DataContext = new SettingPermissionsViewModel(parameter);
    }
}
