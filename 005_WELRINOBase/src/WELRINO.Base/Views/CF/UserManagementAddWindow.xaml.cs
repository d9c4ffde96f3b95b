/*
 * Window code-behind that does nothing beyond InitializeComponent, which loads its XAML-defined
 * content.
 */
using System.Windows;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// UserManagementAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementAddWindow : Window
    {
        public UserManagementAddWindow()
        {
            InitializeComponent();
        }
    }
}
