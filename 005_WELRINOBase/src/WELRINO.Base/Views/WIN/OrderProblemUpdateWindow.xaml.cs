/*
 * Runs OrderProblemUpdateWindowViewModel.LoadedCommand with dg as its parameter once the window
 * loads. dg is a named XAML element that exists only after InitializeComponent.
 */
using System.Windows;
using WELRINO.Base.ViewModels;

namespace WELRINO.Base.Views.WIN
{
    /// <summary>
    /// 问题件批量编辑 Interaction logic for OrderProblemUpdateWindow.xaml
    /// </summary>
    public partial class OrderProblemUpdateWindow : Window
    {
        public OrderProblemUpdateWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as OrderProblemUpdateWindowViewModel).LoadedCommand.Execute(dg);
        }
    }
}
