/*
 * Window code-behind that only builds its XAML-defined content, with no load-time work.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// TrackNetworkSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrackNetworkSelectWindow : Window
    {
        public TrackNetworkSelectWindow()
        {
            InitializeComponent();
        }
    }
}
