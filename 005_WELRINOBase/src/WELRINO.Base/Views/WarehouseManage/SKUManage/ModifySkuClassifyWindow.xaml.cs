/*
 * Window code-behind whose constructor only builds the XAML layout, leaving any behavior to the
 * markup.
 */
using Common;
using Common.Controls;
using Common.Model;
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage.SKUManage
{
    /// <summary>
    /// Interaction logic for ModifySkuClassifyWindow.xaml
    /// </summary>
    public partial class ModifySkuClassifyWindow : Window
    {
        #region 构造函数
        public ModifySkuClassifyWindow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
