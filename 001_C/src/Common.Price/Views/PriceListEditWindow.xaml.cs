using System.Windows;
using WELRINO.Base.ViewModels.LineChinel;

namespace Common.Price.Views
{
    /// <summary>
    /// 价格表新增修改 (Id is set after construction, so the query runs on load)
    /// </summary>
    public partial class PriceListEditWindow : Window
    {
        public PriceListEditWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// By the time Loaded fires, DataContext must be a PriceListEditViewModel, or the cast
        /// gives null.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) => (DataContext as PriceListEditViewModel).QueryCommand.Execute();
    }
}
