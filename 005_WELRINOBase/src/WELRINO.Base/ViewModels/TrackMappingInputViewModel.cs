/*
 * Backs a dialog that adds or edits one t_tracking_map entry: network, match and variable
 * expressions, tracking code, local and standard descriptions, status and memo. A null Id means
 * add mode. A caller that sets Id and runs QueryCommand gets the stored row copied into the bound
 * properties. update posts either to /tracking/updateTrackingMap with the Id or to
 * /tracking/addTrackingMap without it, and sets DialogResult on success so the opener can refresh.
 * Track and SelectNetwork open child dialogs and copy the chosen values back.
 */
using Common;
using Common.Models;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;
using WELRINO.Base.ViewModels.CustomerManage;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace WELRINO.Base.ViewModels
{
    public class TrackMappingInputViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; set; }

        public DelegateCommand<Window> UpdateCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand SelectNetworkCommand { get; private set; }
        public DelegateCommand TrackCommand { get; private set; }

        /// <summary>
        /// True when the user holds the W_TrackingMap permission. It is fixed in the constructor,
        /// and TrackingMapAuth carries the same answer as Visible or Collapsed text.
        /// </summary>
        private bool _isDisplayM;
        /// <summary>
        /// 编辑权限
        /// </summary>
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                this.RaisePropertyChanged("IsDisplayM");
            }
        }

        private string _manageAuth;
        /// <summary>
        /// 编辑权限
        /// </summary>

        public string TrackingMapAuth
        {
            get { return _manageAuth; }
            set
            {
                _manageAuth = value;
                this.RaisePropertyChanged("TrackingMapAuth");
            }
        }


        /// <summary>
        /// Network list loaded once in the constructor from TrackingNetwork.ProvideValue, for the
        /// view to choose from.
        /// </summary>
        private DataTable _trackNetData;
        public DataTable TrackNetData
        {
            get { return _trackNetData; }
            set
            {
                _trackNetData = value;
                this.RaisePropertyChanged("MyProperty");

            }

        }
        /// <summary>
        /// 跟踪状态
        /// </summary>
        private string _trackingStatus;
        /// <summary>
        /// Along with LocalInfo, StandardInfo and TrackCode, filled either by Query from the stored
        /// row or by Track from the selection dialog.
        /// </summary>
        public string TrackingStatus
        {
            get { return _trackingStatus; }
            set
            {
                _trackingStatus = value;
                this.RaisePropertyChanged("TrackingStatus");
            }
        }
        /// <summary>
        /// 跟踪本地说明 
        /// </summary>
        private string _localInfo;
        public string LocalInfo
        {
            get { return _localInfo; }
            set
            {
                _localInfo = value;
                this.RaisePropertyChanged("LocalInfo");
            }
        }
        /// <summary>
        /// 跟踪标准说明
        /// </summary>
        private string _standardInfo;
        public string StandardInfo
        {
            get { return _standardInfo; }
            set
            {
                _standardInfo = value;
                this.RaisePropertyChanged("StandardInfo");
            }
        }

        private int? _id;
        /// <summary>
        /// Null selects the add branch in update. TrackMappingViewModel sets it right after
        /// creating the window: null for Add, the selected row's ID for Update.
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 跟踪网络 
        /// </summary>
        private string _trackNetwork;
        public string TrackNetwork
        {
            get { return _trackNetwork; }
            set
            {
                _trackNetwork = value;
                this.RaisePropertyChanged("TrackNetwork");
            }
        }

        /// <summary>
        /// Configuration entries from TrackingConfig.ProvideValue, filled in the constructor.
        /// </summary>
        private IList<StringEntry> _dataTrackingConfig;
        public IList<StringEntry> DataTrackingConfig
        {
            get { return _dataTrackingConfig; }
            set
            {
                _dataTrackingConfig = value;
                this.RaisePropertyChanged("DataTrackingConfig");
            }
        }
        /// <summary>
        /// 跟踪映射表达式 
        /// </summary>
        private string _matchExpression;
        public string MatchExpression
        {
            get { return _matchExpression; }
            set
            {
                _matchExpression = value;
                this.RaisePropertyChanged("MatchExpression");
            }
        }

        /// <summary>
        /// 跟踪代码 
        /// </summary>
        private string _trackCode;
        public string TrackCode
        {
            get { return _trackCode; }
            set
            {
                _trackCode = value;
                this.RaisePropertyChanged("TrackCode");
            }
        }
        /// <summary>
        /// 代码表达式 
        /// </summary>
        private string _variableExpression;
        public string VariableExpression
        {
            get { return _variableExpression; }
            set
            {
                _variableExpression = value;
                this.RaisePropertyChanged("VariableExpression");
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        private int? _status;
        /// <summary>
        /// Nullable, so an unset status is serialized as null in the JSON rather than 0.
        /// </summary>
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// 备注 
        /// </summary>
        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }

        private string _visibility;
        /// <summary>
        /// Id可见性
        /// </summary>
        public string Visibility
        {
            // Recomputed from Id on every read, so whatever the setter stored is overwritten. Id 7
            // gives Visible, while a null or zero Id gives Collapsed because the lifted comparison
            // null > 0 is false.
            get
            {
                if (this.Id > 0)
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
                this.RaisePropertyChanged("Visibility");
            }
        }


        /// <summary>
        /// Raw row from Query, read below by upper-case column names; update builds its payload
        /// from the individual properties, not from this dictionary.
        /// </summary>
        private Dictionary<string, object> _data;
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        public TrackMappingInputViewModel()
        {
            IsDisplayM = UserPermition.HasPermition("W_TrackingMap");
            if (IsDisplayM)
            {
                TrackingMapAuth = "Visible";
            }
            else
            {
                TrackingMapAuth = "Collapsed";
            }
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SelectNetworkCommand = new DelegateCommand(SelectNetwork);
            TrackCommand = new DelegateCommand(Track);
            // Both lookup sources are filled once per dialog instance, independent of whether Id
            // is set later.
            DataTrackingConfig = new TrackingConfig().ProvideValue();
            TrackNetData = new TrackingNetwork().ProvideValue();

        }
        /// <summary>
        /// Fetches the row for Id and spreads its columns over the bound properties, each setter
        /// raising its own notification. If Data is null or a key is missing, copying stops part
        /// way. Properties already set keep their new values, and the error is shown.
        /// </summary>
        public void Query()
        {
            try
            {

                string sql = @"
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
                // Id fills the single ? placeholder of the select.
                this.Data = DataRequest.QueryDictionary(sql, new object[] { this.Id }, true);
                this.TrackNetwork = Converter.Convert<string>(this.Data["TRACKING_NETWORK"]);
                this.TrackCode = Converter.Convert<string>(this.Data["TRACKING_CODE"]);
                this.MatchExpression = Converter.Convert<string>(this.Data["MATCH_EXPRESSION"]);
                this.VariableExpression = Converter.Convert<string>(this.Data["VARIABLE_EXPRESSION"]);
                this.Status = Converter.Convert<int?>(this.Data["STATUS"]);
                this.Memo = Converter.Convert<string>(this.Data["MEMO"]);
                TrackingStatus = Converter.Convert<string>(this.Data["TRACKING_STATUS"]);
                LocalInfo = Converter.Convert<string>(this.Data["LOCAL_INFO"]);
                StandardInfo = Converter.Convert<string>(this.Data["STANDARD_INFO"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Chooses the branch by Id: a non-null Id goes with the payload to the update endpoint,
        /// and a null Id omits it and calls the add endpoint. Both branches post the current
        /// property values. Only a result status of exactly success sets DialogResult; any other
        /// status shows the failure text followed directly by the server message.
        /// </summary>
        public void update(Window win)
        {

            if (this.Id != null)
            {
                try
                {
                    // Newtonsoft writes these property names as declared, so the JSON carries
                    // trackNetwork in lower camel case beside Pascal-case keys such as
                    // MatchExpression and TrackingStatus.
                    var data = new
                    {
                        Id = Converter.Convert<int?>(this.Id),
                        trackNetwork = Converter.Convert<string>(this.TrackNetwork),
                        MatchExpression = Converter.Convert<string>(this.MatchExpression),
                        TrackCode = Converter.Convert<string>(this.TrackCode),
                        VariableExpression = Converter.Convert<string>(this.VariableExpression),
                        Status = Converter.Convert<int?>(this.Status),
                        Memo = Converter.Convert<string>(this.Memo),
                        LocalInfo = this.LocalInfo,
                        StandardInfo = this.StandardInfo,
                        TrackingStatus = this.TrackingStatus
                    };
                    // Rejects the entry whose text equals the localized Lang.None. A null
                    // TrackNetwork reaches ToString here, and the resulting exception is reported
                    // by the catch below.
                    if (data.trackNetwork.ToString() == Language.Get("Lang.None"))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.TrackingNetwork"));
                        return;
                    }
                    string jsonData = JsonConvert.SerializeObject(data);
                 
                    
                    Result<int?> result = DataRequest.Post<int?>("/tracking/updateTrackingMap", jsonData);

                    
   
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        // Closing through DialogResult lets the opener's ShowDialog return true,
                        // which makes TrackMappingViewModel run its Query again.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {

                    // The add payload has no Id, so the server receives only the entered values.
                    var data = new
                    {
                        trackNetwork = Converter.Convert<string>(this.TrackNetwork),
                        MatchExpression = Converter.Convert<string>(this.MatchExpression),
                        TrackCode = Converter.Convert<string>(this.TrackCode),
                        VariableExpression = Converter.Convert<string>(this.VariableExpression),
                        Status = Converter.Convert<int?>(this.Status),
                        Memo = Converter.Convert<string>(this.Memo),
                        LocalInfo = this.LocalInfo,
                        StandardInfo = this.StandardInfo,
                        TrackingStatus = this.TrackingStatus
                    };
                    // The null test must come before the Lang.None comparison, because that
                    // comparison calls ToString on the value.
                    if (data.trackNetwork == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.TrackingNetwork"));
                        return;
                    }
                    if (data.trackNetwork.ToString() == Language.Get("Lang.None"))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.TrackingNetwork"));
                        return;
                    }
                    // Catches blank text that passed the two checks above, for example three
                    // spaces, and answers with the Required message instead of the Select one.
                    if (string.IsNullOrWhiteSpace(data.trackNetwork))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.TrackingNetwork"));
                        return;
                    }

                    string jsonData = JsonConvert.SerializeObject(data);


                    Result<int?> result = DataRequest.Post<int?>("/tracking/addTrackingMap", jsonData);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Opens the tracking selection dialog modally. Only a true result copies status, both
        /// descriptions and the code back, so cancelling leaves the fields unchanged. The window's
        /// DataContext must be a TrackSelectedViewModel; otherwise the cast yields null and the
        /// property read throws.
        /// </summary>
        public void Track()
        {
            var trackSelectedWindow = new TrackSelectedWindow();
            Nullable<bool> dialogResult = trackSelectedWindow.ShowDialog();

            if (dialogResult == true)
            {
                this.TrackingStatus = (trackSelectedWindow.DataContext as TrackSelectedViewModel).TrackingStatus;
                this.LocalInfo = (trackSelectedWindow.DataContext as TrackSelectedViewModel).LocalInfo;
                this.StandardInfo = (trackSelectedWindow.DataContext as TrackSelectedViewModel).StandardInfo;
                this.TrackCode= (trackSelectedWindow.DataContext as TrackSelectedViewModel).Track_code;
            }
        }

        /// <summary>
        /// On a true dialog result, the selector view model's Result becomes TrackNetwork, which
        /// update validates later. An exception while reading it is shown in a message box.
        /// </summary>
        public void SelectNetwork()
        {
            var TrackSelect = new TrackNetworkSelectWindow();
            Nullable<bool> dialogResult = TrackSelect.ShowDialog();

            if (dialogResult == true)
            {
                try
                {
                    string track_network = (TrackSelect.DataContext as TrackNetworkSelectWindowViewModel).Result;
                    this.TrackNetwork = track_network;

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Closes without DialogResult, so the opener's ShowDialog returns false and no refresh
        /// follows.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
