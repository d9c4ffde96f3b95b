/*
 * Window code-behind that executes QueryCommand of its CustomerPriceDetailWindowViewModel data
 * context when loaded, and does nothing if the data context is not that type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.CustomerManage
{
    /// <summary>
    /// CustomerPriceDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerPriceDetailWindow : Window
    {
        public CustomerPriceDetailWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.CustomerManage.CustomerPriceDetailWindowViewModel)?.QueryCommand.Execute();
        }
    }
}
