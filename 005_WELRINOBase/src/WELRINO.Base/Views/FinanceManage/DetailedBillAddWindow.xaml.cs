/*
 * Window code-behind whose constructor only calls InitializeComponent to build the XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// DetailedBillAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DetailedBillAddWindow : Window
    {
        public DetailedBillAddWindow()
        {
            InitializeComponent();
        }
    }
}
