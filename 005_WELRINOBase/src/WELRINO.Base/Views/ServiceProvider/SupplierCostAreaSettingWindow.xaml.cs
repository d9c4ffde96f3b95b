/*
 * Connects SupplierCostAreaSettingViewModel to the window. It queries on load, filters on each
 * search keystroke, reacts to area selection and applies the status choice when its drop-down
 * closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// SupplierCostAreaSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierCostAreaSettingWindow : Window
    {
        public SupplierCostAreaSettingWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => Vm.QueryCommand.Execute();
        }

        /// <summary>
        /// Hard cast, evaluated on each access, so DataContext must be this view model or the
        /// handlers throw.
        /// </summary>
        private ViewModels.ServiceProvider.SupplierCostAreaSettingViewModel Vm => (ViewModels.ServiceProvider.SupplierCostAreaSettingViewModel)DataContext;

        private void Search_TextChanged(object sender, TextChangedEventArgs e) => Vm.SearchAction(txtSearch.Text);

        /// <summary>
        /// Runs PriceSelectedCommand, not an area-named command, when the area selection changes.
        /// </summary>
        private void Area_SelectionChanged(object sender, SelectionChangedEventArgs e) => Vm.PriceSelectedCommand.Execute();

        /// <summary>
        /// Runs on DropDownClosed rather than SelectionChanged, so the command runs once per close
        /// even if the selection is unchanged.
        /// </summary>
        private void Status_DropDownClosed(object sender, System.EventArgs e) => Vm.SelectStatusCommand.Execute();
    }
}
