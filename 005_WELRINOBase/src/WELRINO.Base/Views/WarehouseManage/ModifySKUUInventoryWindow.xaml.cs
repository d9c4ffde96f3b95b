using System.Windows;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 修改库存 Interaction logic for ModifySKUUInventoryWindow.xaml
    /// </summary>
    public partial class ModifySKUUInventoryWindow : Window
    {
        /// <summary>
        /// 保存后的库存数量
        /// </summary>
        public string Inventory { get; set; }

        public ModifySKUUInventoryWindow()
        {
            InitializeComponent();
        }
    }
}
