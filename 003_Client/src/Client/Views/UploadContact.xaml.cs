using Client.ViewModel;
using System.Windows;

namespace Client.Views
{
    /// <summary>
    /// 上传合同: the chosen PDF comes back in LocalTemplateFile with DialogResult true
    /// </summary>
    public partial class UploadContact : Window
    {
        /// <summary>
        /// Each window gets its own UploadContactWindowViewModel, so nothing chosen in an earlier
        /// opening carries over.
        /// </summary>
        public UploadContact()
        {
            InitializeComponent();
            DataContext = new UploadContactWindowViewModel();
        }

        public byte[] LocalTemplateFile { get; set; }
    }
}
