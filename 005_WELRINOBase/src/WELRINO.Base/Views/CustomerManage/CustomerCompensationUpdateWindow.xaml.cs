/*
 * Once loaded, the window runs the compensation view model's QueryCommand with the editor control
 * as its parameter. The null-conditional skips this when the data context is another type.
 */
#nullable disable
using Smith.WPF.HtmlEditor;
using System.Windows;

namespace WELRINO.Base.Views.CustomerManage;

/// <summary>
/// CustomerCompensationUpdateWindow.xaml 的交互逻辑
/// </summary>
public partial class CustomerCompensationUpdateWindow : Window
{
    public CustomerCompensationUpdateWindow()
    {
        InitializeComponent();
        Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CustomerManage.CustomerCompensationUpdateViewModel)?.QueryCommand.Execute(editor);
    }
}
