/*
 * Links ServiceProviderBillingDetailsViewModel to the window. The view model queries on load and
 * runs CurrencyCommand when the currency selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceProviderBillingDetailsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderBillingDetailsWindow : Window
    {
        public ServiceProviderBillingDetailsWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.ServiceProviderBillingDetailsViewModel).QueryCommand.Execute();
        }

        /// <summary>
        /// SelectionChanged also fires when the selection is set by code or binding, for example
        /// while data loads, so CurrencyCommand can run without any user action.
        /// </summary>
        private void Currency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ViewModels.ServiceProvider.ServiceProviderBillingDetailsViewModel).CurrencyCommand.Execute();
        }
    }
}
