/*
 * Backs a dialog that picks one PDF from disk and hands its bytes back to the UploadContact
 * window. SelectFile stores both the path and the file contents. Save copies the bytes into the
 * window's LocalTemplateFile and sets DialogResult true, while Cancel sets it to false. Memo and
 * BillId are exposed for binding but are not read here.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using Client.Data;
using Client.Views;
using System.IO;
using Microsoft.Win32;
using Common.Utils;

namespace Client.ViewModel
{
    class UploadContactWindowViewModel : NotificationObject
    {
        private string _filePath;
        private byte[] _localTemplateFile;
        private string _memo;
        private string _billId;
        public DelegateCommand SelectFileCommand { get; private set; }
        public DelegateCommand<UploadContact> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public string FilePath { get { return _filePath; } set { _filePath = value; RaisePropertyChanged("FilePath"); } }
        public byte[] LocalTemplateFile { get { return _localTemplateFile; } set { _localTemplateFile = value; RaisePropertyChanged("LocalTemplateFile"); } }
        public string Memo { get { return _memo; } set { _memo = value; RaisePropertyChanged("Memo"); } }
        public string BillId { get { return _billId; } set { _billId = value; RaisePropertyChanged("BillId"); } }
        public UploadContactWindowViewModel()
        {
            SelectFileCommand = new DelegateCommand(this.SelectFile);
            SaveCommand = new DelegateCommand<UploadContact>(this.Save);
            CancelCommand = new DelegateCommand<Window>(this.Cancel);
        }
        public void SelectFile()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "pdf files|*.pdf";
            // ShowDialog returns a nullable bool, so only an explicit true counts. Cancelling
            // leaves the earlier path and bytes unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                if (File.Exists(openFileDialog.FileName))
                {
                    FilePath = openFileDialog.FileName;
                    // The whole file is read into memory when it is selected, so later changes to
                    // the file on disk are not picked up.
                    LocalTemplateFile = File.ReadAllBytes(openFileDialog.FileName);
                }
            }
        }

        public void Save(UploadContact win)
        {
            // Nothing happens until a file has been chosen, because FilePath stays null until
            // then.
            if (FilePath == null) { return; }
            win.LocalTemplateFile = LocalTemplateFile;
            win.DialogResult = true;
        }
        public void Cancel(Window win)
        {
            win.DialogResult = false;
        }
    }
}
