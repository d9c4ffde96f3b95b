/*
 * Window code-behind that executes QueryCommand of its CostInfoViewModel data context on Loaded,
 * and does nothing when the data context is another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FM
{
    /// <summary>
    /// CostInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CostInfoWindow : Window
    {
        public CostInfoWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.FM.CostInfoViewModel)?.QueryCommand.Execute();
        }
    }
}
