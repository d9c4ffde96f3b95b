/*
 * Window code-behind that only builds its XAML-defined content and starts no load-time query.
 */
using System.Windows;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InventoryVerificationDiffWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryVerificationDiffWindow : Window
    {
        public InventoryVerificationDiffWindow()
        {
            InitializeComponent();
        }
    }
}
