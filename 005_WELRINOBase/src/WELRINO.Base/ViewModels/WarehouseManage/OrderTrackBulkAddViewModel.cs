/*
 * View model for a dialog that posts one tracking event, keyed by waybill number, to the
 * "/tracking/batchAdd" service. The constructor reads a comma-separated config value into a
 * one-column table for binding and wires the commands. Track opens a selection dialog and copies
 * the chosen status and info back into bound properties. Save then checks the waybill number and
 * event, serializes the entered fields to JSON and closes the window with a true result on
 * success.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// Every setter raises PropertyChanged with a literal name, so renaming a property without its
    /// string leaves bindings stale.
    /// </summary>
    public class OrderTrackBulkAddViewModel : NotificationObject
    {
        /// <summary>
        /// Save and Close take the hosting window as the command parameter, so the view must pass
        /// it.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand TrackCommand { get; private set; }

        /// <summary>
        /// 运司时间
        /// </summary>
        private DateTime? _startTime;

        /// <summary>
        /// May stay null; Save then sends today's date instead.
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged("StartTime"); }
        }

        private string _location;

        public string Location
        {
            get { return _location; }
            set { _location = value; RaisePropertyChanged("Location"); }
        }

        private string _localInfo;

        public string LocalInfo
        {
            get { return _localInfo; }
            set { _localInfo = value; RaisePropertyChanged("LocalInfo"); }
        }

        private string _standardInfo;

        public string StandardInfo
        {
            get { return _standardInfo; }
            set { _standardInfo = value; RaisePropertyChanged("StandardInfo"); }
        }

        private string _trackingName;

        public string TrackingName
        {
            get { return _trackingName; }
            set { _trackingName = value; RaisePropertyChanged("TrackingName"); }
        }

        private string _trackingStatus;

        public string TrackingStatus
        {
            get { return _trackingStatus; }
            set { _trackingStatus = value; RaisePropertyChanged("TrackingStatus"); }
        }

        private string _memo;

        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        private DataTable _data;

        /// <summary>
        /// Built only in the constructor, one row per comma-separated config entry.
        /// </summary>
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        private string _costType;

        public string CostType
        {
            get { return _costType; }
            set { _costType = value; RaisePropertyChanged("CostType"); }
        }

        private string _apportionType;

        public string ApportionType
        {
            get { return _apportionType; }
            set { _apportionType = value; RaisePropertyChanged("ApportionType"); }
        }

        private decimal _amount;

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; RaisePropertyChanged("Amount"); }
        }

        private string _waybillNum;

        public string WaybillNum
        {
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged("WaybillNum"); }
        }

        

        public OrderTrackBulkAddViewModel()
        {
            string sql = string.Format("select t.value from t_config t where t.key='cost.type'");
            // Split keeps empty entries, so a value like "A,,B" yields three rows, one of them
            // blank.
            var l = DataRequest.QueryOne<string>(sql).Split(',');

            Data = new DataTable();
            Data.Columns.Add("Name", typeof(string));
            foreach (var t in l)
            {
                var dr = Data.NewRow();
                dr["Name"] = Converter.Convert<string>(t);
                Data.Rows.Add(dr);
            }

           

            TrackCommand = new DelegateCommand(Track);

            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);


        }
        public void Track()
        {
            TrackSelectedWindow QWin = new TrackSelectedWindow();

            // Fields are copied only when the selection dialog returns true; on cancel the earlier
            // values remain.
            if (QWin.ShowDialog() == true)
            {
                // All three values come from the same TrackSelectedViewModel instance behind the
                // dialog.
                TrackingStatus = (((TrackSelectedWindow)QWin).DataContext as ViewModels.CustomerManage.TrackSelectedViewModel).TrackingStatus;
                LocalInfo = (((TrackSelectedWindow)QWin).DataContext as ViewModels.CustomerManage.TrackSelectedViewModel).LocalInfo;
                StandardInfo = (((TrackSelectedWindow)QWin).DataContext as ViewModels.CustomerManage.TrackSelectedViewModel).StandardInfo;
            }
        }

        public void Save(Window win)
        {
            var obj = new
            {
                startTime = StartTime == null ? Converter.Convert<DateTime?>(DateTime.Now.ToString("yyyy-MM-dd")) : Converter.Convert<DateTime?>(StartTime),
                location = Location,
                localInfo = LocalInfo,
                standardInfo = StandardInfo,
                memo = Memo,
                waybillNum = WaybillNum,
                trackingStatus = TrackingStatus
            };
            // The waybill number is checked before the event, and either failure shows a message
            // and returns before any request.
            if (string.IsNullOrWhiteSpace(Converter.Convert<string>(obj.waybillNum)))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WaybillNumber"));
                return;
            }
            // Only StandardInfo stands for the event here; TrackingStatus and LocalInfo are sent
            // as they are.
            if (string.IsNullOrWhiteSpace(Converter.Convert<string>(obj.standardInfo)))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Event"));
                return;
            }

            try
            {

                // The anonymous object's lower-camel names become the JSON keys, so renaming them
                // changes the request body.
                string para = JsonConvert.SerializeObject(obj);

                var result = DataRequest.Post<int?>("/tracking/batchAdd", para, 300000);
                // Only the exact string "success" counts; any other status keeps the dialog open
                // for another try.
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult closes a window opened with ShowDialog and returns true
                    // to its caller.
                    win.DialogResult = true;

                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed"));
                }

            }
            catch (Exception ex)
            {
                // Errors from serializing or posting are shown as raw messages, and the dialog
                // stays open.
                MessageBox.Show(ex.Message);
            }
        }
        public void CloseWindown(Window win)
        {
            // Closing without setting DialogResult makes ShowDialog return false to the caller.
            win.Close();
        }
    }
}
