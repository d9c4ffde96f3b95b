/*
 * Code-behind for the SynchronousSKU window; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// SynchronousSKU.xaml 的交互逻辑
    /// </summary>
    public partial class SynchronousSKU : Window
    {
        public SynchronousSKU()
        {
            InitializeComponent();
        }
    }
}
