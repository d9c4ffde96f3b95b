using System.Windows;

namespace Common.Export
{
    /// <summary>
    /// 导出窗口(DataContext 为 ExportViewModel)
    /// </summary>
    public partial class ExportWindow : Window
    {
        public ExportWindow()
        {
            InitializeComponent();
        }
    }
}
