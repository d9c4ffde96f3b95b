using Client.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Client.View
{
    /// <summary>
    /// 客户资料新增/修改 (Id is set after construction, so the query runs on load)
    /// </summary>
    public partial class CustomerDataManagementInputWindow : Window
    {
        public CustomerDataManagementInputWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until a CustomerDataManagementInputViewModel is the DataContext; both handlers
        /// below dereference it without a check.
        /// </summary>
        private CustomerDataManagementInputViewModel ViewModel => DataContext as CustomerDataManagementInputViewModel;

        private void Window_Loaded(object sender, RoutedEventArgs e) => ViewModel.QueryCommand.Execute();

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel.SelectionChangeCommand.Execute();
    }
}
