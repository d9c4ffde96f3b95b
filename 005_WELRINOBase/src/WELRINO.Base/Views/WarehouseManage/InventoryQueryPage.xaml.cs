/*
 * Page code-behind that only builds its XAML layout; any querying has to come from bindings in the
 * markup.
 */
using Common;
using Common.Controls;
using Common.Model;
using Common.Utils;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 库存查询 Interaction logic for InventoryQueryPage.xaml
    /// </summary>
    public partial class InventoryQueryPage : Page
    {
        public InventoryQueryPage()
        {
            InitializeComponent();
        }
    }
}
