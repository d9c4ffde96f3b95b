/*
 * Runs AddCostViewModel.LoadCommand once the window loads. DataContext must be that view model by
 * then, though it may be assigned after construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// AddCostWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddCostWindow : Window
    {
        public AddCostWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.AddCostViewModel).LoadCommand.Execute();
        }
    }
}
