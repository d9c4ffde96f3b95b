/*
 * Page code-behind that only builds its XAML layout, despite the class being named as a window.
 */
using Common;
using Common.Controls;
using Common.Model;
using Common.Utils;
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 商品弹窗 Interaction logic for SkuQueryWindow.xaml
    /// </summary>
    public partial class SKUQueryWindow : Page
    {
        public SKUQueryWindow()
        {
            InitializeComponent();
        }
    }
}
