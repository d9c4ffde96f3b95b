/*
 * Loads the window's XAML, then on the Loaded event runs QueryCommand of its
 * TrackSettingInputViewModel data context.
 */
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.Views
{
    /// <summary>
    /// TrackSettingInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrackSettingInputWindow : Window
    {
        public TrackSettingInputWindow()
        {
            InitializeComponent();
            // The cast result is not null-checked, so the data context must already be that view
            // model when the window loads.
            Loaded += (s, e) => (DataContext as ViewModels.TrackSettingInputViewModel).QueryCommand.Execute();
        }
    }
}
