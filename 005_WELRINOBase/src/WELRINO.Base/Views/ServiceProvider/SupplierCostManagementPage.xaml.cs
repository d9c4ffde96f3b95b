/*
 * Connects SupplierCostManagementViewModel to the page. Each load runs RefreshCommand, search text
 * is forwarded on every keystroke, and the price, area and price-item lists each run their own
 * selection command.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// SupplierCostManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierCostManagementPage : Page
    {
        public SupplierCostManagementPage()
        {
            InitializeComponent();
            Loaded += (s, e) => Vm.RefreshCommand.Execute();
        }

        /// <summary>
        /// Hard cast, evaluated on every access: a DataContext of another type throws
        /// InvalidCastException on first use.
        /// </summary>
        private ViewModels.ServiceProvider.SupplierCostManagementViewModel Vm => (ViewModels.ServiceProvider.SupplierCostManagementViewModel)DataContext;

        private void Search_TextChanged(object sender, TextChangedEventArgs e) => Vm.SearchAction(txtSearch.Text);

        /// <summary>
        /// Selection handlers also fire when code resets a list, for example during refresh, so
        /// these commands can run without user input.
        /// </summary>
        private void Price_SelectionChanged(object sender, SelectionChangedEventArgs e) => Vm.PriceSelectedCommand.Execute();

        private void Area_SelectionChanged(object sender, SelectionChangedEventArgs e) => Vm.AreaSelectedCommand.Execute();

        private void PriceItem_SelectionChanged(object sender, SelectionChangedEventArgs e) => Vm.PriceItemSelectionChangedCommand.Execute();
    }
}
