/*
 * Runs ExpressModelSelectedViewModel.LoadedCommand on load. ExpressModelListPage uses the same
 * view model type, and DataContext must already be set when Loaded fires.
 */
using System.Windows;
using WELRINO.Base.ViewModels;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// 渠道选择 Interaction logic for ExpressModelSelectedWindow.xaml
    /// </summary>
    public partial class ExpressModelSelectedWindow : Window
    {
        public ExpressModelSelectedWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ExpressModelSelectedViewModel).LoadedCommand.Execute();
        }
    }
}
