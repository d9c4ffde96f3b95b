/*
 * Window code-behind that, after loading its XAML, executes QueryCommand on its
 * CustomerDiscountSpecialViewModel data context each time Loaded fires.
 */
using System.Windows;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// CustomerDiscountSpecialWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerDiscountSpecialWindow : Window
    {
        public CustomerDiscountSpecialWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.CustomerManage.CustomerDiscountSpecialViewModel).QueryCommand.Execute();
        }
    }
}
