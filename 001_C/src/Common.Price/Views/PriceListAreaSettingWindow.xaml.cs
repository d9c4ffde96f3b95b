using Common.Price.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Common.Price.Views
{
    /// <summary>
    /// 价格表分区设置
    /// </summary>
    public partial class PriceListAreaSettingWindow : Window
    {
        public PriceListAreaSettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null unless DataContext is a PriceListAreaSettingViewModel, and every handler
        /// below needs one.
        /// </summary>
        private PriceListAreaSettingViewModel ViewModel => DataContext as PriceListAreaSettingViewModel;

        private void Window_Loaded(object sender, RoutedEventArgs e) => ViewModel.QueryCommand.Execute();

        /// <summary>
        /// Each text change passes the box's full current text to the search.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e) => ViewModel.SearchAction(((TextBox)sender).Text);

        private void Status_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel.SelectStatusCommand.Execute();

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel.PriceSelectedCommand.Execute();

        private void Cancel_Click(object sender, RoutedEventArgs e) => ViewModel.Cancel(this);
    }
}
