/*
 * Code-behind for a record page that only builds its XAML-declared content and adds no logic
 * beyond InitializeComponent.
 */
using System.Windows.Controls;
using WELRINO.Base.Views;
using WELRINO.Base.Views.WarehouseManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// InBoundRecordPage.xaml 的交互逻辑
    /// </summary>
    public partial class InBoundRecordPage : Page
    {
        public InBoundRecordPage()
        {
            InitializeComponent();
        }
    }
}
