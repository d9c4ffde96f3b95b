/*
 * Page code-behind that only builds its XAML-defined content and adds no handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// WaybillNumberManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class WaybillNumberManagementPage : Page
    {
        public WaybillNumberManagementPage()
        {
            InitializeComponent();
        }
    }
}
