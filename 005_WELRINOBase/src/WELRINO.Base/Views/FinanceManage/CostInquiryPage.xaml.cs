/*
 * Page code-behind that loads its XAML content and adds no code of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// CostInquiryPage.xaml 的交互逻辑
    /// </summary>
    public partial class CostInquiryPage : Page
    {
        public CostInquiryPage()
        {
            InitializeComponent();
        }
    }
}
