using System.Windows.Controls;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 问题件管理 Interaction logic for OrderProblemOfWelrinoPage.xaml
    /// </summary>
    public partial class OrderProblemOfWelrinoPage : Page
    {
        public OrderProblemOfWelrinoPage()
        {
            InitializeComponent();
        }
    }
}
