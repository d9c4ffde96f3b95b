/*
 * Window code-behind that only loads its XAML content and defines no handlers or logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// ChangePeriodWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePeriodWindow : Window
    {
        public ChangePeriodWindow()
        {
            InitializeComponent();
        }
    }
}
