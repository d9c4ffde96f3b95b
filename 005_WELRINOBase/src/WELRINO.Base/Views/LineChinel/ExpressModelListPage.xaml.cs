/*
 * Runs LoadedCommand on the same ExpressModelSelectedViewModel type that
 * ExpressModelSelectedWindow uses. DataContext must be that type when Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// ExpressModelListPage.xaml 的交互逻辑
    /// </summary>
    public partial class ExpressModelListPage : Page
    {
        public ExpressModelListPage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ExpressModelSelectedViewModel).LoadedCommand.Execute();
        }
    }
}
