/*
 * Backs a dialog for picking bills of one service provider. Loaded, which FilterCommand also runs,
 * queries the provider's bills whose payment status is not 1 on a BackgroundWorker, raising
 * IsLoading while it runs, and puts the result in Data. OK gathers the ticked rows into DataRows
 * and closes the dialog with a true result; Cancel just closes it.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    public class BillSelectWindowViewModel : NotificationObject
    {
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand FilterCommand { get; private set; }
        public DelegateCommand<BillSelectWindow> OKCommand { get; private set; }
        public DelegateCommand<BillSelectWindow> CancelCommand { get; private set; }
        /// <summary>
        /// Must be set before Loaded runs, because its value is formatted straight into the query's
        /// where clause.
        /// </summary>
        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        private string _keyWords;
        public string KeyWords
        {
            get { return _keyWords; }
            set
            {
                _keyWords = value;
                RaisePropertyChanged("KeyWords");
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Ticked rows collected by OK. They are rows of Data itself, not copies.
        /// </summary>
        private List<DataRow> _dataRows = new List<DataRow>();
        public List<DataRow> DataRows
        {
            get { return _dataRows; }
            set
            {
                _dataRows = value;
                RaisePropertyChanged("DataRows");
            }
        }
        /// <summary>
        /// Column layout matching the query's result columns, built once in the constructor.
        /// </summary>
        private DataTable _template;
        public BillSelectWindowViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            FilterCommand = new DelegateCommand(Loaded);
            OKCommand = new DelegateCommand<BillSelectWindow>(OK);
            CancelCommand = new DelegateCommand<BillSelectWindow>(Cancel);
            _template = new DataTable();
            _template.Columns.Add("ID", typeof(int));
            _template.Columns.Add("BILL_NUM", typeof(string));
            _template.Columns.Add("AMOUNT", typeof(decimal));
            _template.Columns.Add("TOPAY", typeof(decimal));
            _template.Columns.Add("STATUS", typeof(int));
            _template.Columns.Add("CREATE_DATE", typeof(DateTime));
            _template.Columns.Add("MEMO", typeof(string));
        }

        /// <summary>
        /// Runs the query off the UI thread. IsLoading is raised at the start of the work and
        /// cleared in RunWorkerCompleted, so it is also cleared when the query throws and the error
        /// has been shown.
        /// </summary>
        public void Loaded()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork +=(object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    IsLoading = true;
                    DataTable template = _template.Clone();
                    // TOPAY is the bill amount minus all payment amounts recorded against the same
                    // BILL_NUM, and nvl makes it the full amount when there are no payments.
                    // Example: amount 500 with payments of 200 and 100 gives TOPAY 200.
                    template = Include.DataAccess.DataRequest
                                        .Query(
                                        string.Format(@"select t.id, t.BILL_NUM,
                                        t.AMOUNT,
                                       (t.amount - (select nvl(sum(payment_amount), 0)
                      FROM T_SERVICE_PROVIDER_PAY_ITEM
                     where bill_num = t.bill_num)) ToPay,
                                       t.payment_status STATUS,
                                        CREATE_DATE,
                                        MEMO
                                         from t_service_provider_bill t where  t.payment_status <>1 and t.service_provider_id = {0}", this.ServiceProviderId),
                                        DataColumnUtils.IsSelectedDefaultFalse, true);
                    this.Data = template;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            backgroundWorker.RunWorkerCompleted += delegate
            {
                IsLoading = false;
            };
            backgroundWorker.RunWorkerAsync();
        }
        /// <summary>
        /// A null Data does nothing. IsSelected values that convert to null or false are skipped.
        /// Setting DialogResult to true closes a window shown with ShowDialog. With no tick, a
        /// message appears and the dialog stays open.
        /// </summary>
        public void OK(BillSelectWindow win)
        {
            if (this.Data == null)
            {
                return;
            }
            foreach (DataRow item in this.Data.Rows)
            {
                bool? isSelected = Common.Utils.Converter.Convert<bool?>(item["IsSelected"]);
                if (isSelected != null)
                {
                    if (isSelected == true)
                    {
                        this.DataRows.Add(item);
                    }
                }
            }
            if (!DataRows.Count.Equals(0))
            {
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// Takes Window although the command is typed for BillSelectWindow. A null window is
        /// ignored, and errors from Close are shown in a message box.
        /// </summary>
        public void Cancel(Window win)
        {
            try
            {
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
