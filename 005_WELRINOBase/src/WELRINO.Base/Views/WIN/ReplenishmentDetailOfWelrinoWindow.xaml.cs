/*
 * Queries through ReplenishmentDetailOfWelrinoWindowViewModel once the window loads. DataContext
 * is read at that moment, so it may be set after construction but must be that view model.
 */
using System.Windows;
using WELRINO.Base.ViewModels;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// 补收明细 Interaction logic for ReplenishmentDetailOfWelrinoWindow.xaml
    /// </summary>
    public partial class ReplenishmentDetailOfWelrinoWindow : Window
    {
        public ReplenishmentDetailOfWelrinoWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ReplenishmentDetailOfWelrinoWindowViewModel).QueryCommand.Execute();
        }
    }
}
