/*
 * Window code-behind that runs QueryCommand of its CustomerClaimsAddViewModel on Loaded; the
 * null-conditional call skips this when the data context is null or another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// CustomerClaimsAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerClaimsAddWindow : Window
    {
        public CustomerClaimsAddWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CustomerManage.CustomerClaimsAddViewModel)?.QueryCommand.Execute();
        }
    }
}
