/*
 * Drives a dialog that applies one memo to a batch of express orders. The caller fills DataRow
 * with the chosen order rows and the user edits Memo. SaveCommand then runs Save, which pairs each
 * row's ID with that memo, posts the list as JSON, and closes the dialog with a true result only
 * when the server reports success. CancelCommand just closes the window.
 */
using System.Collections.Generic;
using System.Data;
using Common;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using System.Windows;

namespace WELRINO.Base.ViewModels.OrderManagementFor8Exp
{
    public class OrderUpdateBatchViewModel : NotificationObject
    {
        private string _numbers;

        /// <summary>
        /// Rows of the orders to update. Save reads only each row's ID column, so this must be set
        /// before saving.
        /// </summary>
        private EnumerableRowCollection<DataRow> _dataRow;

        /// <summary>
        /// Memo text that is written unchanged onto every order in the batch.
        /// </summary>
        private string _memo;

        private int _field;

        private int? _value1;
        private int? _value2;
        private string _value3;
        private string _value4;

        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand<System.Windows.Window> SaveCommand { get; set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<System.Windows.Window> CancelCommand { get; set; }




        public string Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                this.RaisePropertyChanged("Numbers");
            }
        }

        public EnumerableRowCollection<DataRow> DataRow
        {
            get { return _dataRow; }
            set
            {
                _dataRow = value;
                this.RaisePropertyChanged("DataRow");
            }
        }


        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }

        public int Field
        {
            get { return _field; }
            set
            {
                _field = value;
                this.RaisePropertyChanged("Field");
            }
        }




        public int? Value1
        {
            get { return _value1; }
            set
            {
                _value1 = value;
                this.RaisePropertyChanged("Value1");
            }
        }

        public int? Value2
        {
            get { return _value2; }
            set
            {
                _value2 = value;
                this.RaisePropertyChanged("Value2");
            }
        }

        public string Value3
        {
            get { return _value3; }
            set
            {
                _value3 = value;
                this.RaisePropertyChanged("Value3");
            }
        }

        public string Value4
        {
            get { return _value4; }
            set
            {
                _value4 = value;
                this.RaisePropertyChanged("Value4");
            }
        }

        public OrderUpdateBatchViewModel()
        {
            ////此处new一个保存命令
            SaveCommand = new DelegateCommand<Window>(Save);

            ////此处new一个关闭命令
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }


        //保存方法
        public void Save(System.Windows.Window win)

        {
            List<object> inputList = new List<object>();
            // If DataRow is null, this foreach throws. An ID that is not integer text makes
            // int.Parse throw a FormatException before anything is sent.
            foreach (var item in DataRow)
            {
                // Each entry serializes as an id/memo pair; IDs 7 and 9 with memo "late" give
                // [{"id":7,"memo":"late"},{"id":9,"memo":"late"}].
                var input = new {
                    id = int.Parse(item["ID"].ToString()), memo = Memo };
                inputList.Add(input);
            }

            string input2 = JsonConvert.SerializeObject(inputList);
            // The whole batch goes in one request. The returned Status string picks the branch
            // below, and Message carries the server's failure text.
            Result<string> update = DataRequest.Post<string>("/expressOrder/update", input2, 300000);
            if(update.Status == "success")
            {
                Common.Utils.Toast.Show(Language.Get("Lang.RunSuccess"));
                // A true DialogResult tells the caller the batch was saved. On failure the dialog
                // stays open, so the user can change the memo and retry.
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.RunFailed")+" "+ update.Message);
            }
        }
        //关闭方法
        public void Cancel(System.Windows.Window win)

        {

            // Closes without setting DialogResult, so a ShowDialog caller gets false, the same as
            // any unsaved exit.
            win.Close();
        }

    }
}
