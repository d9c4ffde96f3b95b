using System.Windows;

namespace WELRINO.Base.Views.OrderManagementFor8Exp
{
    /// <summary>
    /// 批量修改备注 Interaction logic for OrderUpdateBatchWindow.xaml
    /// </summary>
    public partial class OrderUpdateBatchWindow : Window
    {
        public OrderUpdateBatchWindow()
        {
            InitializeComponent();
        }
    }
}
