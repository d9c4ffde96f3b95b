using System.Windows.Controls;

namespace WELRINO.Base.Views.OrderManagementFor8Exp
{
    /// <summary>
    /// 8Exp 订单管理 Interaction logic for OutBoundRecordQueryPage.xaml
    /// </summary>
    public partial class OutBoundRecordQueryPage : Page
    {
        public OutBoundRecordQueryPage()
        {
            InitializeComponent();
        }
    }
}
