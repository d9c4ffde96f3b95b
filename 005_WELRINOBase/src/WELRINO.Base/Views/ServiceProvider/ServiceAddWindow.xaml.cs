/*
 * Forwards the amount field's lost-focus event to ServiceAddWindowViewModel, which must be the
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// ServiceAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceAddWindow : Window
    {
        public ServiceAddWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs only when focus leaves the amount field, not on each keystroke, so the command sees
        /// the finished entry.
        /// </summary>
        private void Amount_LostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.ServiceProvider.ServiceAddWindowViewModel).LostFocusCommand.Execute();
        }
    }
}
