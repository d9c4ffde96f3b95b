/*
 * Window code-behind that only builds its XAML-defined content, with no load-time work.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// WarehouseInfo_Add.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseInfo_Add : Window
    {
        public WarehouseInfo_Add()
        {
            InitializeComponent();
        }
    }
}
