/*
 * Backs a small dialog that collects a batch number. Save shows a localized alert when BatchNumber
 * is empty; otherwise it sets the window's DialogResult to true, which ends a modal dialog and
 * leaves BatchNumber for the caller. CloseWindown closes without a result.
 */
using System.Collections.Generic;
using System.Windows;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Common.Models;
using WELRINO.Base.Models;


namespace WELRINO.Base.ViewModels.WIN
{
    public class GetBatchNumberViewModel : NotificationObject
    {
        #region FileDialogCommands
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        #endregion FileDialogCommands

        #region FileDialogProperites
        private int? _id;
        /// <summary>
        /// Setting Id also raises PropertyChanged for "Visibility", so any binding on that name is
        /// re-read whenever Id changes.
        /// </summary>
        public int? Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.RaisePropertyChanged("Id");
                RaisePropertyChanged("Visibility");
            }
        }

        private string _batchNumber;
        public string BatchNumber
        {
            get
            {
                return this._batchNumber;
            }
            set
            {
                this._batchNumber = value;
                this.RaisePropertyChanged("BatchNumber");
            }
        }
     

        private IList<Common.Models.StringEntry> _batchData;
        public IList<Common.Models.StringEntry> BatchData
        {
            get
            {
                return this._batchData;
            }
            set
            {
                this._batchData = value;
                this.RaisePropertyChanged("BatchData");
            }
        }
        #endregion FileDialogProperites

        #region Constructor
        public GetBatchNumberViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.SaveCommand = new DelegateCommand<Window>(Save);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        #endregion Constructor

        #region Commands
        public void Query()
        {
            #region sql

            #endregion sql
        }

        public void Save(Window win)
        {
            // Only null or "" trigger the alert; a whitespace-only batch number passes.
            if (string.IsNullOrEmpty(this.BatchNumber))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.BatchNumber"));
                return;
            }

            // On a window opened with ShowDialog this closes it and makes ShowDialog return true.
            // On a window opened with Show, WPF throws InvalidOperationException.
            win.DialogResult = true;

        }

        /// <summary>
        /// Closes without a DialogResult, so a modal ShowDialog call returns false.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
        #endregion Commands

        #region TotalTabSelection
        #endregion TotalTabSelection
    }
}
