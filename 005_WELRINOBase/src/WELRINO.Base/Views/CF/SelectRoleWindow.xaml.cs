/*
 * Window code-behind that only loads its XAML content, with no logic of its own.
 */
using System.Windows;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// SelectRoleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectRoleWindow : Window
    {
        public SelectRoleWindow()
        {
            InitializeComponent();
        }
    }
}
