/*
 * Page code-behind that only builds its XAML layout, with no event handling or state of its own.
 */
using Common;
using Common.Controls;
using Common.Utils;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 出库记录 Interaction logic for OutBoundRecordQueryPage.xaml
    /// </summary>
    public partial class OutBoundRecordQueryPage : Page
    {
        public OutBoundRecordQueryPage()
        {
            InitializeComponent();
        }

    }
}
