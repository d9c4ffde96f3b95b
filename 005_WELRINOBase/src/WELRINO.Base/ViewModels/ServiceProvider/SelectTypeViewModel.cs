/*
 * Backs a dialog for choosing one or more service types of a service provider. Query loads the
 * provider's rows from t_service_type into DataTable. OK turns the ticked rows into a comma-joined
 * name list in ServiceType and a matching comma-joined id list in Result, then closes with a true
 * dialog result; Cancel closes with false.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    public class SelectTypeViewModel : NotificationObject
    {
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        private DataRow _row;
        public DataRow Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        private string _serviceType;
        public string ServiceType
        {
            get { return _serviceType; }
            set
            {
                _serviceType = value;
                RaisePropertyChanged("ServiceType");
            }
        }

        private string _result;
        public string Result
        {
            get { return _result; }
            set
            {
                _result = value;
                RaisePropertyChanged("Result");
            }
        }

        private Dictionary<string, object> _data = new Dictionary<string, object>();
        public Dictionary<string, object> Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        private int? _serviceTypeId;
        public int? ServiceTypeId
        {
            get { return _serviceTypeId; }
            set
            {
                _serviceTypeId = value;
                RaisePropertyChanged("ServiceTypeId");
            }
        }

        /// <summary>
        /// Query does nothing while this is null.
        /// </summary>
        private int? _serviceProvideId;
        public int? ServiceProvideId
        {
            get { return _serviceProvideId; }
            set
            {
                _serviceProvideId = value;
                RaisePropertyChanged("ServiceProvideId");
            }
        }
        public SelectTypeViewModel()
        {
            OKCommand = new DelegateCommand<Window>(OK);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            QueryCommand = new DelegateCommand(Query);
        }

        public Window Win { get; set; }

        /// <summary>
        /// A null query result keeps the previously loaded table.
        /// </summary>
        public void Query()
        {
            if (ServiceProvideId.HasValue)
            {
                var sql = string.Format(@"select * from t_service_type t where t.service_provider_id={0}", ServiceProvideId);
                DataTable dt = DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
                if (dt != null)
                {
                    DataTable = dt;
                }
            }

        }
        public void OK(Window window)
        {
            // bool.Parse needs every row's IsSelected to read as boolean text; any other text,
            // including an empty value, throws.
            var dt = DataTable == null ? null : DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()) == true).ToList();
            if (dt != null && dt.Count > 0)
            {
                // The two lists are filled in the same row order, so the nth name matches the nth
                // id. Example: ticked rows (3, Air) and (7, Sea) give ServiceType "Air,Sea" and
                // Result "3,7".
                List<string> type = new List<string>();
                List<string> id = new List<string>(); ;
                foreach (var item in dt)
                {
                    type.Add(item["NAME"].ToString());
                    id.Add(item["ID"].ToString());
                }
                ServiceType = string.Join(",", type);
                Result = string.Join(",", id);
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            else
            {
                // With nothing ticked or no table loaded, the dialog stays open.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
        }

        /// <summary>
        /// Sets a false result so a ShowDialog caller can tell cancel from OK. A null window is
        /// ignored.
        /// </summary>
        public void Cancel(Window window)
        {
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }

        }
    }
}
