/*
 * Queries through AddGroupPurchaseViewModel once the window loads. DataContext may be assigned
 * after construction, and a null or mismatched one makes the null-conditional skip the query.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.MarketingActivityManagement
{
    /// <summary>
    /// AddGroupPurchaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddGroupPurchaseWindow : Window
    {
        public AddGroupPurchaseWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.MarketingActivityManagement.AddGroupPurchaseViewModel)?.QueryCommand.Execute();
        }
    }
}
