/*
 * Runs ReplenshImportWindowViewModel.InitCommand once the window loads. DataContext is read at
 * load time, so it may be set after construction, and any other type skips the call.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// ReplenshImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReplenshImportWindow : Window
    {
        public ReplenshImportWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FinanceManage.ReplenshImportWindowViewModel)?.InitCommand.Execute();
        }
    }
}
