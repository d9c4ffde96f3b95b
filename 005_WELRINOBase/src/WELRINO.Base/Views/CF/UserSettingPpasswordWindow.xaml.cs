/*
 * Loads its XAML, then on each Loaded event executes QueryCommand on the
 * UserSettingPpasswordViewModel set as DataContext, so its query runs when the window opens.
 */
using System.Windows;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// UserSettingPpasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserSettingPpasswordWindow : Window
    {
        public UserSettingPpasswordWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CF.UserSettingPpasswordViewModel).QueryCommand.Execute();
        }
    }
}
