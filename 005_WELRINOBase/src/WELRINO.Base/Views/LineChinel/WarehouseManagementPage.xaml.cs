/*
 * Sends search text to WarehouseManagementViewModel, which must be the page's DataContext for the
 * handler to work.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// WarehouseManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseManagementPage : Page
    {
        public WarehouseManagementPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every keystroke with the complete current text of txtSearch, so the view model
        /// sees each intermediate value.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ViewModels.LineChinel.WarehouseManagementViewModel).SearchAction(txtSearch.Text);
        }
    }
}
