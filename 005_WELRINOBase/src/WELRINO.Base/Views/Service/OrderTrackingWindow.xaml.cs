/*
 * Queries through OrderTrackingViewModel on load. DataContext must already be that view model when
 * Loaded fires.
 */
using System.Windows;

namespace WELRINO.Base.Views.Service
{
    /// <summary>
    /// OrderTrackingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrderTrackingWindow : Window
    {
        public OrderTrackingWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.Service.OrderTrackingViewModel).QueryCommand.Execute();
        }
    }
}
