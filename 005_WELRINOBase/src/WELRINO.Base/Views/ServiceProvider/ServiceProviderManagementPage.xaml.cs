/*
 * Connects the page to ServiceProviderManagementViewModel. It queries on each load, filters on
 * each search keystroke and forwards grid selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderManagementPage : Page
    {
        public ServiceProviderManagementPage()
        {
            InitializeComponent();
            Loaded += (s, e) => Vm.QueryCommand.Execute();
        }

        /// <summary>
        /// Hard cast, evaluated on each access: a DataContext of another type throws
        /// InvalidCastException, and a null one passes through until a member is used.
        /// </summary>
        private ViewModels.ServiceProvider.ServiceProviderManagementViewModel Vm => (ViewModels.ServiceProvider.ServiceProviderManagementViewModel)DataContext;

        private void Search_TextChanged(object sender, TextChangedEventArgs e) => Vm.SearchAction(txtSearch.Text);

        /// <summary>
        /// SelectionChanged also fires on selections set by code, such as a reload that clears the
        /// grid, so the command runs then as well.
        /// </summary>
        private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e) => Vm.SelectionChangeCommand.Execute();
    }
}
