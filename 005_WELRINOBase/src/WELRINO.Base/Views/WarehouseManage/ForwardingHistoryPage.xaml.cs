/*
 * Queries through ForwardingHistoryPageViewModel on load. Despite its name the class derives from
 * Window, so it is opened as a window and not navigated to as a page.
 */
using System.Windows;
using WELRINO.Base.ViewModels.WarehouseManage;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 转寄历史 Interaction logic for ForwardingHistoryPage.xaml
    /// </summary>
    public partial class ForwardingHistoryPage : Window
    {
        public ForwardingHistoryPage()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ForwardingHistoryPageViewModel).QueryCommand.Execute();
        }
    }
}
