/*
 * Window code-behind that builds its XAML content in the constructor and has no other handlers or
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// DetailedBillInquiryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DetailedBillInquiryWindow : Window
    {
        public DetailedBillInquiryWindow()
        {
            InitializeComponent();
        }
    }
}
