/*
 * Queries through SupplierCostEditViewModel on load. DataContext must already be that view model
 * when Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.ServiceProvider
{
    /// <summary>
    /// SupplierCostEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierCostEditWindow : Window
    {
        public SupplierCostEditWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.ServiceProvider.SupplierCostEditViewModel).QueryCommand.Execute();
        }
    }
}
