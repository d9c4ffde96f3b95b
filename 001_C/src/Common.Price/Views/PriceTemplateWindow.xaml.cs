using System.Windows;

namespace Common.Price.Views
{
    /// <summary>
    /// 选择价格模板
    /// </summary>
    public partial class PriceTemplateWindow : Window
    {
        /// <summary>
        /// The window has no code-behind logic beyond loading its XAML.
        /// </summary>
        public PriceTemplateWindow()
        {
            InitializeComponent();
        }
    }
}
