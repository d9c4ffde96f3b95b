/*
 * Window code-behind that only builds its XAML-defined content.
 */
using System.Windows;

namespace WELRINO.Base.Views.Service
{
    /// <summary>
    /// MessageWidow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWidow : Window
    {
        public MessageWidow()
        {
            InitializeComponent();
        }
    }
}
