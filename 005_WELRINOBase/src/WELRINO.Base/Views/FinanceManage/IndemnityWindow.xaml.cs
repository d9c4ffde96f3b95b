/*
 * Window code-behind whose constructor only loads the XAML content; it holds no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// IndemnityWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IndemnityWindow : Window
    {
        public IndemnityWindow()
        {
            InitializeComponent();
        }
    }
}
