/*
 * Page code-behind that only calls InitializeComponent to load its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// IndemnityPage.xaml 的交互逻辑
    /// </summary>
    public partial class IndemnityPage : Page
    {
        public IndemnityPage()
        {
            InitializeComponent();
        }
    }
}
