/*
 * Runs OutboundRecordEditViewModel.LoadedCommand with sv as its parameter when the window loads.
 * DataContext must already be that view model by then.
 */
using System.Windows;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// 出库单编辑 Interaction logic for OutBoundRecordEditWindow.xaml
    /// </summary>
    public partial class OutBoundRecordEditWindow : Window
    {
        public OutBoundRecordEditWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as OutboundRecordEditViewModel).LoadedCommand.Execute(sv);
        }
    }
}
