/*
 * Page code-behind that only loads its XAML-defined content, with no event handlers or logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// CustomerCompensationListPage.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerCompensationListPage : Page
    {
        public CustomerCompensationListPage()
        {
            InitializeComponent();
        }
    }
}
