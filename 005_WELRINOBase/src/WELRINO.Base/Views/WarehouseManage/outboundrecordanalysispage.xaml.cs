/*
 * Page code-behind that only builds its XAML layout; any statistics logic has to live elsewhere.
 */
using Common;
using Common.Controls;
using Common.Model;
using Common.Utils;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 出库统计 Interaction logic for OutBoundRecordAnalysisPage.xaml
    /// </summary>
    public partial class OutBoundRecordAnalysisPage : Page
    {
        public OutBoundRecordAnalysisPage()
        {
            InitializeComponent();
        }
    }
}
