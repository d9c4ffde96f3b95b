/*
 * Runs BillSelectWindowViewModel.LoadedCommand on load. DataContext is read at that moment, so it
 * can be set after the constructor but before the window is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// BillSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BillSelectWindow : Window
    {
        public BillSelectWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.BillSelectWindowViewModel).LoadedCommand.Execute();
        }
    }
}
