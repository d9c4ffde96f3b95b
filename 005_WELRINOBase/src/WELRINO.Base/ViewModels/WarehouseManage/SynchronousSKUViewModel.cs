/*
 * Takes a list of SKUs, a depot and a date range, then asks the server to sync inventory history
 * for each SKU in turn. Synchronous stops at the first empty input with a message and runs the
 * posting loop on a BackgroundWorker. Failures are collected into one error text that the
 * completion handler shows; if there are none, a single sent message appears. Cancel closes the
 * window passed in as the command argument.
 */
using Common;
using Common.Utils;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using Newtonsoft.Json;

using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    class SynchronousSKUViewModel : NotificationObject
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public SynchronousSKUViewModel()
        {
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
            this.SynchronousCommand = new DelegateCommand(Synchronous);
        }

        private string _Skus;
        private DateTime? _startTime;
        private DateTime? _endTime;
        private string _depot;
        /// <summary>
        /// The date range as yyyy-MM-dd text. Both are set just before the worker starts and then
        /// read inside its loop.
        /// </summary>
        private string startTime;
        private string endTime;
        public DelegateCommand SynchronousCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public string Skus
        {
            get { return _Skus; }
            set
            {
                _Skus = value;
                this.RaisePropertyChanged("Skus");
            }
        }

        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }

        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }
        public string Depot
        {
            get { return _depot; }
            set
            {
                _depot = value;
                this.RaisePropertyChanged("Depot");
            }
        }


        private void Synchronous()
        {
            //判断是否有空字段
            if (string.IsNullOrEmpty(Skus))
            {
                System.Windows.Forms.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Validate.Required", "Lang.Sku"));
                return;
            }
            //判断是否有空字段
            if (string.IsNullOrEmpty(Depot))
            {
                System.Windows.Forms.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Validate.Required", "Lang.Depot"));
                return;
            }
            //判断是否有空字段
            if (StartTime == null)
            {
                System.Windows.Forms.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Validate.Required", "Lang.CreationDate"));
                return;
            }
            //判断是否有空字段
            if (EndTime == null)
            {
                System.Windows.Forms.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Validate.Required", "Lang.Date"));
                return;
            }
            startTime = StartTime?.ToString("yyyy-MM-dd");
            endTime = EndTime?.ToString("yyyy-MM-dd");
            // Splits on CRLF or a lone CR, so "A\r\nB" yields A and B. A lone LF is not a
            // separator, and a trailing line break leaves an empty entry that is still posted.
            string[] str = Regex.Split(Skus, "\r\n|\r", RegexOptions.IgnoreCase);

            string errMsg = string.Empty;
            // DoWork runs on a thread-pool thread, so the loop only reads Depot, the date strings
            // and the split SKUs and touches no UI.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {

                foreach (string id in str)
                {
                    var inputObj = new
                    {
                        startTime = this.startTime,
                        endTime = this.endTime,
                        depot = Depot,
                        sku = id
                    };
                    string input = JsonConvert.SerializeObject(inputObj);
                    Result<object> rt = DataRequest.Post<object>("/inventory/history/sync", input, 300000);
                    if (rt.Status != "success")
                    {
                        // Each failed SKU appends its message directly after the previous one. One
                        // failure does not stop the remaining SKUs from being posted.
                        errMsg += WELRINO.Base.Data.Language.Get("Lang.InstructionSentFail") + " " + id + ": " + EH.Parse(rt.Message);
                    }
                }
            };
            // When started from the WPF UI thread, RunWorkerCompleted is raised back on that
            // thread, so the messages shown here appear on it.
            bw.RunWorkerCompleted += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(errMsg))
                {
                    MessageUtils.Show(errMsg);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.InstructionSent"));
                }
            };
            bw.RunWorkerAsync();
        }

        //取消
        private void Cancel(Window win)
        {
            // Closes whichever window was supplied as the command argument.
            win.Close();
        }
    }
}
