/*
 * Window code-behind that, once loaded, executes QueryCommand on its OrderTrackingViewModel data
 * context, so the query runs as soon as the window opens.
 */
using System.Windows;
using WELRINO.Base.ViewModels.CustomerManage;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// 订单轨迹 Interaction logic for OrderTrackingWindow.xaml
    /// </summary>
    public partial class OrderTrackingWindow : Window
    {
        public OrderTrackingWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as OrderTrackingViewModel).QueryCommand.Execute();
        }
    }
}
