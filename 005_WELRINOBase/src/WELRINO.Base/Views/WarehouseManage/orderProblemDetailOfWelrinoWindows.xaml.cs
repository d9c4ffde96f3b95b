/*
 * Code-behind for a window that shows an order problem's details. It assumes its DataContext is an
 * OrderProblemDetailOfWelrinoViewModel, and it forwards double-clicks on images and list rows to
 * that view model.
 */
using Common.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELRINO.Base.ViewModels;

namespace WELRINO.Views
{
    public partial class OrderProblemDetailOfWelrinoWindows : Window
    {
        public OrderProblemDetailOfWelrinoWindows()
        {
            InitializeComponent();
            // This runs on Loaded, so the DataContext is already set. The query runs first, then
            // the pictures are loaded.
            Loaded += (s, e) =>
            {
                var model = DataContext as OrderProblemDetailOfWelrinoViewModel;
                model.QueryCommand.Execute();
                model.LoadPicture();
            };
        }

        private void ImageClick(object sender, MouseButtonEventArgs e)
        {
            // Single clicks are ignored. A double-click opens the image in a modal ImageWindow.
            if (e.ClickCount > 1)
            {
                new ImageWindow { Source = (sender as Image).Source }.ShowDialog();
            }
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// 说明
        /// </summary>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The row is stored on the view model before the command runs, so the download uses
            // the clicked row.
            var listBoxItems = (sender as ListBox).SelectedItem as System.Data.DataRowView;
            var model = this.DataContext as OrderProblemDetailOfWelrinoViewModel;
            model.RowDescrible = listBoxItems;
            model.DownloadDescribeCommand.Execute();

        }

        /// <summary>
        /// 反馈
        /// </summary>
        private void ListBox_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            // Same pattern for the feedback list: RowFeeBack is set first, then
            // DownloadFeeBackCommand runs.
            var listBoxItems = (sender as ListBox).SelectedItem as System.Data.DataRowView;
            var model = this.DataContext as OrderProblemDetailOfWelrinoViewModel;
            model.RowFeeBack = listBoxItems;
            model.DownloadFeeBackCommand.Execute();
        }

    }


}
