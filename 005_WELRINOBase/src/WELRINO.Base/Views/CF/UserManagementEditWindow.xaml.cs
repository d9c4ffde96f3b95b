/*
 * Window code-behind that loads its XAML and, on Loaded, runs QueryCommand of its data context,
 * which the cast expects to be UserManagementEditViewModel.
 */
using System.Windows;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// UserManagementEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementEditWindow : Window
    {
        public UserManagementEditWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CF.UserManagementEditViewModel).QueryCommand.Execute();
        }
    }
}
