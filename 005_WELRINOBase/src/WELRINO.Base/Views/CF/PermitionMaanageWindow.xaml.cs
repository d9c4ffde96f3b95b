/*
 * Permission management window that, once loaded, casts its data context to
 * PermitionMaanageWindowViewModel and runs that model's LoadedCommand.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.CF;

/// <summary>
/// PermitionMaanageWindow.xaml 的交互逻辑
/// </summary>
public partial class PermitionMaanageWindow : Window
{
    public PermitionMaanageWindow()
    {
        InitializeComponent();
        Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CF.PermitionMaanageWindowViewModel).LoadedCommand.Execute();
    }
}
