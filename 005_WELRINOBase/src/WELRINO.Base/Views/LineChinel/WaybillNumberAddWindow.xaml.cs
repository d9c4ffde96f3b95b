/*
 * Window code-behind that only builds its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// WaybillNumberAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaybillNumberAddWindow : Window
    {
        public WaybillNumberAddWindow()
        {
            InitializeComponent();
        }
    }
}
