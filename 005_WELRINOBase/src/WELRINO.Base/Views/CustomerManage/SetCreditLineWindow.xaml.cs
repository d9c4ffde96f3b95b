/*
 * Window code-behind that runs QueryCommand of its SetCreditLineViewModel data context, from the
 * ViewModels namespace, when the window loads.
 */
using System.Windows;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// SetCreditLineWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetCreditLineWindow : Window
    {
        public SetCreditLineWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.SetCreditLineViewModel).QueryCommand.Execute();
        }
    }
}
