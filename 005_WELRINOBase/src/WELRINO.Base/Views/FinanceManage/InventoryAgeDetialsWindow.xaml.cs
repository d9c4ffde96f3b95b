/*
 * Window code-behind that executes QueryCommand of its InventoryAgeDetialsViewModel data context
 * on Loaded, so the query uses the SKU, depot and dates already set on the view model.
 */
using System.Windows;
using WELRINO.Base.ViewModels.FinanceManage;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// InventoryAgeDetialsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryAgeDetialsWindow : Window
    {
        public InventoryAgeDetialsWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as InventoryAgeDetialsViewModel).QueryCommand.Execute();
        }
    }
}
