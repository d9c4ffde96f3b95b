/*
 * Queries through TrackSelectedViewModel, from the CustomerManage view-model namespace, once the
 * window loads. DataContext must be that type by then.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// TrackSelectedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrackSelectedWindow : Window
    {
        public TrackSelectedWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.CustomerManage.TrackSelectedViewModel).QueryCommand.Execute();
        }
    }
}
