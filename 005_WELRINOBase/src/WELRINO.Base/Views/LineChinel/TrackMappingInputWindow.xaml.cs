/*
 * Queries through TrackMappingInputViewModel on load. The class sits in the Views namespace rather
 * than Views.LineChinel, so its XAML x:Class must name it that way.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views
{
    /// <summary>
    /// TrackMappingInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrackMappingInputWindow : Window
    {
        public TrackMappingInputWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.TrackMappingInputViewModel).QueryCommand.Execute();
        }
    }
}
