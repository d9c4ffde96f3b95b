/*
 * Code-behind for a tools page whose reload-cache button opens a ReloadCacheWindow modelessly, so
 * the page stays usable while that window is open.
 */
using System.Windows.Controls;

namespace WELRINO.Base.Views.CF
{
    /// <summary>
    /// ToolsPage.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsPage : Page
    {
        public ToolsPage()
        {
            InitializeComponent();
        }

        private void btnReloadCacheData_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Base.Views.WIN.ReloadCacheWindow reloadCacheWindow = new WIN.ReloadCacheWindow();
            reloadCacheWindow.Show();
        } 
    }
}
