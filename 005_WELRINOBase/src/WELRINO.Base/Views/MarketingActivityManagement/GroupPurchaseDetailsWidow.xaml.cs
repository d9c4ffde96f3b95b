/*
 * Queries through GroupPurchaseDetailsViewModel when the window loads. DataContext is read then,
 * so it may be set after construction, and a mismatched type skips the query.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// GroupPurchaseDetailsWidow.xaml 的交互逻辑
    /// </summary>
    public partial class GroupPurchaseDetailsWidow : Window
    {
        public GroupPurchaseDetailsWidow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.MarketingActivityManagement.GroupPurchaseDetailsViewModel)?.QueryCommand.Execute();
        }
    }
}
