/*
 * Window code-behind that loads its XAML and, once loaded, executes QueryCommand of its
 * OrganizationInputViewModel data context.
 */
using System.Windows;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// OrganizationInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrganizationInputWindow : Window
    {
        public OrganizationInputWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CF.OrganizationInputViewModel).QueryCommand.Execute();
        }
    }
}
