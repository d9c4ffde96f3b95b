/*
 * Queries through DestinationEditViewModel on load. The hard `as` plus member access means
 * DataContext must already be that view model when Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// DestinationEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DestinationEditWindow : Window
    {
        public DestinationEditWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ViewModels.LineChinel.DestinationEditViewModel).QueryCommand.Execute();
        }
    }
}
