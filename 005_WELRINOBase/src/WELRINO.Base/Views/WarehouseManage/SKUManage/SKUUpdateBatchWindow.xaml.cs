/*
 * Window code-behind whose constructor only builds the XAML layout, with no handlers or state
 * added here.
 */
using Common.Controls;
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage.SKUManage
{
    /// <summary>
    /// 批量修改弹窗界面 Interaction logic for SKUUpdateBatchWindow.xaml
    /// </summary>
    public partial class SKUUpdateBatchWindow : Window
    {
        #region 构造函数
        public SKUUpdateBatchWindow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
