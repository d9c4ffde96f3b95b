/*
 * Page code-behind that ties the view model to the page's lifetime. Loading hands the page to the
 * view model's loaded command, and unloading runs its unload command.
 */
using Common;
using Common.Controls;
using Common.Model;
using Common.Utils;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// SKU管理 Interaction logic for SKUManagePage.xaml
    /// </summary>
    public partial class SKUManagePage : Page
    {
        #region 构造函数
        public SKUManagePage()
        {
            InitializeComponent();
            // Passes the page itself, so the view model gets a reference to this view.
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.WarehouseManage.SKUQueryWindowViewModel).LoadedCommand.Execute(this);
            // Loaded and Unloaded can each fire again if the page is re-added to the visual tree.
            Unloaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.WarehouseManage.SKUQueryWindowViewModel).UnLoadedCommand.Execute();
        }
        #endregion
    }
}
