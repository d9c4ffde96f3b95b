/*
 * Runs WaybillNumberImportViewModel.InitCommand on load. DataContext is read at that moment and
 * must already be that view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// WaybillNumberImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaybillNumberImportWindow : Window
    {
        public WaybillNumberImportWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.LineChinel.WaybillNumberImportViewModel).InitCommand.Execute();
        }
    }
}
