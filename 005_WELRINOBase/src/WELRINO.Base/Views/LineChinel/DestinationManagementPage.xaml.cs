/*
 * Passes search-box edits to DestinationManagementViewModel, which must be the page's DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// DestinationManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class DestinationManagementPage : Page
    {
        public DestinationManagementPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every keystroke and sends the whole current text of txtSearch, not just the
        /// change.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ViewModels.LineChinel.DestinationManagementViewModel).SearchAction(txtSearch.Text);
        }
    }
}
