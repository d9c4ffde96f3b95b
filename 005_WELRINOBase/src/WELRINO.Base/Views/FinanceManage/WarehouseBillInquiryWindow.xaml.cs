/*
 * Queries through WarehouseBillInquiryViewModel when the window loads, so it opens already filled.
 * DataContext is read then, and a null or mismatched one skips the query.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// WarehouseBillInquiryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseBillInquiryWindow : Window
    {
        public WarehouseBillInquiryWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.WarehouseBillInquiryViewModel)?.QueryCommand.Execute();
        }
    }
}
