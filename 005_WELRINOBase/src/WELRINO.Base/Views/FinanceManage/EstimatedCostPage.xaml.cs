/*
 * Page code-behind whose constructor only loads the XAML-defined content, with no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// EstimatedCostPage.xaml 的交互逻辑
    /// </summary>
    public partial class EstimatedCostPage : Page
    {
        public EstimatedCostPage()
        {
            InitializeComponent();
        }
    }
}
