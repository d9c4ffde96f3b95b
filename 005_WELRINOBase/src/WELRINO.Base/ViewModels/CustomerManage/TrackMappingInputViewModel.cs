/*
 * Backs the dialog that creates or edits one tracking-map record. Query loads an existing record
 * by Id into the bound properties, so Id must be set first. Track and SelectNetwork open modal
 * pickers and copy their results back into these properties. update builds a JSON payload from the
 * same properties and posts it to an edit endpoint when Id has a value, or to an add endpoint when
 * it does not. After a successful post it closes the dialog with DialogResult true, which the
 * caller reads to reload its list.
 */
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Windows;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class TrackMappingInputViewModel : NotificationObject
    {
        private bool _isDisplayM;

        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); }
        }

        private string _manageAuth;
        public string TrackingMapAuth
        {
            get { return _manageAuth; }
            set { _manageAuth = value; RaisePropertyChanged("TrackingMapAuth"); }
        }


        private DataTable _trackNetData;

        public DataTable TrackNetData
        {
            get { return _trackNetData; }
            set { _trackNetData = value; RaisePropertyChanged("MyProperty"); }
        }

        private string _trackingStatus;
        public string TrackingStatus
        {
            get { return _trackingStatus; }
            set { _trackingStatus = value; RaisePropertyChanged("TrackingStatus"); }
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

        /// <summary>
        /// A null Id means the dialog is adding a new record; any value means it is editing that
        /// record. The value steers Query, update and Visibility.
        /// </summary>
        private int? _id;
        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        private string _trackNetwork;
        /// <summary>
        /// 跟踪网络
        /// </summary>
        public string TrackNetwork
        {
            get { return _trackNetwork; }
            set { _trackNetwork = value; RaisePropertyChanged("TrackNetwork"); }
        }
        private string _matchExpression;

        public DelegateCommand QueryCommand { get; set; }
        /// <summary>
        /// Filled once in the constructor from the tracking configuration provider; nothing in this
        /// class changes it afterwards.
        /// </summary>
        private System.Collections.Generic.IList<Common.Models.StringEntry> _dataTrackingConfig;

        public System.Collections.Generic.IList<StringEntry> DataTrackingConfig
        {
            get { return _dataTrackingConfig; }
            set
            {
                _dataTrackingConfig = value; RaisePropertyChanged("DataTrackingConfig");
            }
        }
        /// <summary>
        /// 匹配表达式
        /// </summary>
        public string MatchExpression
        {
            get { return _matchExpression; }
            set { _matchExpression = value; RaisePropertyChanged("MatchExpression"); }
        }

        private string _trackCode;
        /// <summary>
        /// 跟踪码
        /// </summary>
        public string TrackCode
        {
            get { return _trackCode; }
            set { _trackCode = value; RaisePropertyChanged("TrackCode"); }
        }

        private string _variableExpression;
        /// <summary>
        /// 变量表达式
        /// </summary>
        public string VariableExpression
        {
            get { return _variableExpression; }
            set { _variableExpression = value; RaisePropertyChanged("VariableExpression"); }
        }


        private int? _status;
        /// <summary>
        /// 状态
        /// </summary>
        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        private string _visibility;
        public string Visibility
        {
            get
            {
                // Lifted comparison: a null Id compares as false. So Id = 5 gives "Visible", while
                // Id = null or Id = 0 gives "Collapsed". The getter recomputes from Id on every
                // read, so a value passed to the setter is not what the next read returns.
                if (Id > 0)
                {
                    _visibility = "Visible";
                }
                else
                {
                    _visibility = "Collapsed";
                }
                return _visibility;
            }
            set
            {
                _visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }


        /// <summary>
        /// Holds the raw row returned by Query, keyed by upper-case column names. The individual
        /// properties are copied out of it.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> _data;

        public System.Collections.Generic.Dictionary<string, object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public DelegateCommand<System.Windows.Window> UpdateCommand { get; private set; }
        public DelegateCommand<System.Windows.Window> CloseCommand { get; private set; }
        public DelegateCommand SelectNetworkCommand { get; private set; }

        public DelegateCommand TrackCommand { get; private set; }
        /// <summary>
        /// Only wires up the commands and loads the lookup data. It does not load a record, so
        /// Query has to be invoked after the caller has assigned Id.
        /// </summary>
        public TrackMappingInputViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.UpdateCommand = new DelegateCommand<Window>(update);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
            this.SelectNetworkCommand = new DelegateCommand(SelectNetwork);
            this.TrackCommand = new DelegateCommand(Track);
            
            this.DataTrackingConfig = new WELRINO.Base.Data.TrackingConfig().ProvideValue();
            //跟踪网络配置
            this.TrackNetData = DataProvider.LoadConnectedTrackNetwrok();
        }

        public void Track()
        {
            // Modal picker. Its values are copied only when ShowDialog returns true, so cancelling
            // leaves the four fields unchanged.
            WELRINO.Base.Views.WIN.TrackSelectedWindow window = new Base.Views.WIN.TrackSelectedWindow();
            var result = window.ShowDialog();
            if (result == true)
            {
                // Each line casts the window's DataContext with as, so a DataContext of another
                // type gives null and a NullReferenceException here. This method does not catch
                // it.
                this.TrackingStatus = (window.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackSelectedViewModel).TrackingStatus;
                this.LocalInfo = (window.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackSelectedViewModel).LocalInfo;
                this.StandardInfo = (window.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackSelectedViewModel).StandardInfo;
                this.TrackCode = (window.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackSelectedViewModel).Track_code;
            }
        }

        public void SelectNetwork()
        {
            WELRINO.Base.Views.WIN.TrackNetworkSelectWindow win = new WELRINO.Base.Views.WIN.TrackNetworkSelectWindow();
            var result = win.ShowDialog();
            if (result == true)
            {
                try
                {
                    // If the DataContext is not the expected view model, the as-cast yields null.
                    // The resulting exception is caught below and shown as a message, and
                    // TrackNetwork keeps its old value.
                    var r = (win.DataContext as WELRINO.Base.ViewModels.CustomerManage.TrackNetworkSelectWindowViewModel).Result;
                    this.TrackNetwork = r;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void Query()
        {
            try
            {
                // Parameterised by position: the single ? is bound to Id through the object array
                // passed below. "where 1 = 1" is a constant-true clause.
                string q = @"
                                select t1.id,
                            t1.tracking_network,
                            t1.tracking_code,
                            t1.match_expression,
                            t1.variable_expression,
                            t1.status,
                            t1.tracking_status,
                            t1.local_info,
                            t1.standard_info,
                            t1.memo
                       from t_tracking_map t1
                         where 1 = 1  and t1.id=?";
                // The dictionary keys are the column names in upper case. The indexer lookups
                // below throw KeyNotFoundException if a key is absent, and the catch turns that
                // into a message box.
                Data = WELRINO.Base.Include.DataAccess.DataRequest.QueryDictionary(q, new object[] { Id }, true);
                TrackNetwork = Common.Utils.Converter.Convert<string>(Data["TRACKING_NETWORK"]);
                TrackCode = Common.Utils.Converter.Convert<string>(Data["TRACKING_CODE"]);
                MatchExpression = Common.Utils.Converter.Convert<string>(Data["MATCH_EXPRESSION"]);
                VariableExpression = Common.Utils.Converter.Convert<string>(Data["VARIABLE_EXPRESSION"]);
                Status = Common.Utils.Converter.Convert<int?>(Data["STATUS"]);
                Memo = Common.Utils.Converter.Convert<string>(Data["MEMO"]);
                TrackingStatus = Common.Utils.Converter.Convert<string>(Data["TRACKING_STATUS"]);
                LocalInfo = Common.Utils.Converter.Convert<string>(Data["LOCAL_INFO"]);
                StandardInfo = Common.Utils.Converter.Convert<string>(Data["STANDARD_INFO"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void update(Window win)
        {
            try
            {
                //修改
                if (this.Id != null)
                {
                    // Json.NET uses the anonymous members' names as written for the JSON keys.
                    // This edit payload therefore sends "Memo", "LocalInfo", "StandardInfo" and
                    // "TrackingStatus" with capital first letters next to the camel-cased keys.
                    var info = new
                    {
                        id = Converter.Convert<int?>(Id),
                        trackNetwork = Converter.Convert<string>(TrackNetwork),
                        matchExpression = Converter.Convert<string>(MatchExpression),
                        trackCode = Converter.Convert<string>(TrackCode),
                        variableExpression = Converter.Convert<string>(VariableExpression),
                        status = Converter.Convert<int?>(Status),
                        Memo = Converter.Convert<string>(Memo),
                        LocalInfo = LocalInfo,
                        StandardInfo = StandardInfo,
                        TrackingStatus = TrackingStatus
                    };
                    // The "Lang.None" text is the placeholder row the list view inserts into its
                    // network table. Picking it counts as no network chosen.
                    if (info.trackNetwork.ToString() == WELRINO.Base.Data.Language.Get("Lang.None"))
                    {
                        System.Windows.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Alert.Select", "Lang.TrackingNetwork"));
                        return;
                    }
                    string json = JsonConvert.SerializeObject(info);
                    var updateTrackingMapResult = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/tracking/updateTrackingMap", json, 300000);
                    if (updateTrackingMapResult.Status == "success")
                    {
                        Common.Utils.Toast.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it. The
                        // caller then sees true and reloads its grid.
                        win.DialogResult = true;
                    }
                    else
                    {
                        // The server's message is appended directly after the localized failure
                        // text, with no separator.
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateFailed") + updateTrackingMapResult.Message);
                    }
                }
                else
                {//添加
                    // This add payload has no id and uses lower-case "memo". The other keys match
                    // the edit payload.
                    var info = new
                    {
                        trackNetwork = Converter.Convert<string>(TrackNetwork),
                        matchExpression = Converter.Convert<string>(MatchExpression),
                        trackCode = Converter.Convert<string>(TrackCode),
                        variableExpression = Converter.Convert<string>(VariableExpression),
                        status = Converter.Convert<int?>(Status),
                        memo = Converter.Convert<string>(Memo),
                        LocalInfo = LocalInfo,
                        StandardInfo = StandardInfo,
                        TrackingStatus = TrackingStatus
                    };
                    // The null check has to run before the ToString comparison below, because
                    // calling ToString on a null string throws.
                    if (info.trackNetwork == null)
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Alert.Select", "Lang.TrackingNetwork"));
                        return;
                    }
                    if (info.trackNetwork.ToString() == WELRINO.Base.Data.Language.Get("Lang.None"))
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Alert.Select", "Lang.TrackingNetwork"));
                        return;
                    }
                    // Catches the empty or whitespace-only value that passed the two earlier
                    // checks, and shows the "required" message rather than the "select" message.
                    if (string.IsNullOrWhiteSpace(info.trackNetwork))
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Alert.Required", "Lang.TrackingNetwork"));
                        return;
                    }


                    string json = JsonConvert.SerializeObject(info);
                    var addTrackingMapResult = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/tracking/addTrackingMap", json, 300000);
                    if (addTrackingMapResult.Status == "success")
                    {
                        Common.Utils.Toast.Show(WELRINO.Base.Data.Language.Get("Lang.SaveSuccess"));
                        // Same close-with-true handshake as the edit path, so the caller's
                        // ShowDialog result drives its refresh.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SaveFailed") + addTrackingMapResult.Message);
                    }

                }

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

    }
}
