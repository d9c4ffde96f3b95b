/*
 * Sends search-box text to TrackSettingViewModel, which must be the page's DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRINO.Base.Views.LineChinel
{
    /// <summary>
    /// TrackSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class TrackSettingPage : Page
    {
        public TrackSettingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires on each text change and passes the full current contents of txtSearch.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ViewModels.TrackSettingViewModel).SearchAction(txtSearch.Text);
        }
    }
}
