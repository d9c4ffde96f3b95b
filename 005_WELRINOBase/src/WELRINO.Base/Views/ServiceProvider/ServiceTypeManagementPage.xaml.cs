/*
 * Connects the page to ServiceTypeManagementViewModel. It queries on each load, sends search text
 * on each keystroke and forwards grid selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceTypeManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceTypeManagementPage : Page
    {
        public ServiceTypeManagementPage()
        {
            InitializeComponent();
            Loaded += (s, e) => Vm.QueryCommand.Execute();
        }

        /// <summary>
        /// Hard cast, evaluated on every access: a DataContext of another type throws
        /// InvalidCastException, and a null one fails only when a member is read.
        /// </summary>
        private ViewModels.ServiceProvider.ServiceTypeManagementViewModel Vm => (ViewModels.ServiceProvider.ServiceTypeManagementViewModel)DataContext;

        private void Search_TextChanged(object sender, TextChangedEventArgs e) => Vm.SearchAction(txtSearch.Text);

        /// <summary>
        /// Also fires when code changes the selection, such as a refresh after a query.
        /// </summary>
        private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e) => Vm.SelectionChangeCommand.Execute();
    }
}
