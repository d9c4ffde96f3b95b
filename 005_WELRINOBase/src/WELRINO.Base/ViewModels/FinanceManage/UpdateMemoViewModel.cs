/*
 * Backs a small dialog for editing the memo of one bill. Save posts BillId as it stands, together
 * with the trimmed memo, to the bill update endpoint and closes the dialog with DialogResult true
 * on success. Cancel closes it with false.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using Newtonsoft.Json;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Data;
using System.Runtime.CompilerServices;
using Common;
using Common.Utils;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class UpdateMemoViewModel : NotificationObject
    {
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }
        private string _billId;
        /// <summary>
        /// 账单Id
        /// </summary>
        public string BillId
        {
            get { return _billId; }
            set
            {
                _billId = value;
                this.RaisePropertyChanged("BillId");
            }
        }

        public UpdateMemoViewModel()
        {
            this.SaveCommand = new DelegateCommand<Window>(Save);
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
        }
        /// <summary>
        /// A null Memo makes Save do nothing, leaving the dialog open with no message. An empty or
        /// all-space memo is still sent, trimmed to "". On a failed status the message is shown and
        /// the dialog stays open for another try.
        /// </summary>
        public void Save(Window win)
        {
            if (Memo != null)
            {
                var reqeust = new
                {
                    billid = BillId,
                    memo = Memo.Trim()
                };
                string postdata = JsonConvert.SerializeObject(reqeust);
                Result<object> result = DataRequest.Post<object>("/fm/clientBill/update", postdata, 300000) ;
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window opened with ShowDialog closes it and
                    // returns true to the caller.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                }
            }
        }
        public void Cancel(Window win)
        {
            win.DialogResult = false;
        }
    }
}
