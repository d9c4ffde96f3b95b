/*
 * Loads the window's XAML and on Loaded runs InitCommand; the data context must already be an
 * OrderProblemAddWindowViewModel, as the cast result is not null-checked.
 */
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.Views
{
    /// <summary>
    /// OrderProblemAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrderProblemAddWindow : Window
    {
        public OrderProblemAddWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as WELRINO.Base.ViewModels.OrderProblemAddWindowViewModel).InitCommand.Execute();
        }
    }

}
