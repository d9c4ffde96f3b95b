/*
 * Dialog code-behind whose constructor only builds the XAML-declared layout and adds no logic of
 * its own.
 */
using Common;
using Common.Controls;
using Common.Model;
using Common.Utils;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 运单批量添加弹窗
    /// </summary>
    public partial class OrderTrackBulkAddWindow
    {
        #region 构造函数
        public OrderTrackBulkAddWindow()
        {
            // Builds the element tree from the paired XAML.
            InitializeComponent();
        }
        #endregion
    }
}
