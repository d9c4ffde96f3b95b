/*
 * Window code-behind that only builds its XAML-defined content and attaches no handlers of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.FinanceManage
{
    /// <summary>
    /// UpdateMemoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateMemoWindow : Window
    {
        public UpdateMemoWindow()
        {
            InitializeComponent();
        }
    }
}
