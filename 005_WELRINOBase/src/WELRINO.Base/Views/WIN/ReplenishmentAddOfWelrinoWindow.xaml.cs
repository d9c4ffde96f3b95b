/*
 * Runs ReplenishmentAddOfWelrinoWindowViewModel.LoadedCommand once the window loads. DataContext
 * is read then, so it may be assigned after construction but must be that type.
 */
using System.Windows;
using WELRINO.Base.ViewModels;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// 新增补收 Interaction logic for ReplenishmentAddOfWelrinoWindow.xaml
    /// </summary>
    public partial class ReplenishmentAddOfWelrinoWindow : Window
    {
        public ReplenishmentAddOfWelrinoWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ReplenishmentAddOfWelrinoWindowViewModel).LoadedCommand.Execute();
        }
    }
}
