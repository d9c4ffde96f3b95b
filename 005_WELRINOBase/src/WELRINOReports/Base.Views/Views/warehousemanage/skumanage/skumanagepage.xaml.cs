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
        }
        #endregion
    }
}
