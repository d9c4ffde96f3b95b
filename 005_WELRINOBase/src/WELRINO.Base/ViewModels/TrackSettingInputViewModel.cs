/*
 * Drives the add/edit dialog for one tracking-event configuration. The caller sets Id beforehand:
 * null selects add mode, while a value lets Query load that record into the bound fields and makes
 * update post changes. Query does nothing until Id has a value, so it has to run after the caller
 * assigns it. The status choices are kept twice, as an unfiltered list and as the list the view
 * shows, so type-ahead filtering can always be undone. A successful save sets the window's
 * DialogResult to true, which TrackSettingViewModel checks before reloading its list.
 */
using Common;
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels
{
    /// <summary>
    /// 运输事件新增,修改
    /// </summary>
    public class TrackSettingInputViewModel : NotificationObject
    {
        /// <summary>
        /// The command parameter is the text typed into the status picker; it is passed to
        /// SelectTrackNetwrok.
        /// </summary>
        public DelegateCommand<string> SelectTrackNetwrokCommand { get; set; }

        public DelegateCommand QueryCommand { get; set; }

        /// <summary>
        /// Master copy of the status options. Filtering never modifies it; it is only read to
        /// rebuild DataTrackStatus.
        /// </summary>
        private IList<IntEntry> _saveTrackStatus;

        public IList<IntEntry> SaveTrackStatus
        {
            get { return _saveTrackStatus; }
            set
            {
                _saveTrackStatus = value;
                RaisePropertyChanged("SaveTrackStatus");
            }
        }


        /// <summary>
        /// The list the view shows. SelectTrackNetwrok replaces it with a filtered subset or with
        /// the master list.
        /// </summary>
        private IList<IntEntry> _dataTrackStatus;

        public IList<IntEntry> DataTrackStatus
        {
            get { return _dataTrackStatus; }
            set
            {
                _dataTrackStatus = value;
                RaisePropertyChanged("DataTrackStatus");
            }
        }

        /// <summary>
        /// ID
        /// </summary>
        private int? _id;

        /// <summary>
        /// Null means the dialog is adding a record. Both Query and update branch on this value,
        /// and the Visibility getter reads it.
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 运输事件编码
        /// </summary>
        private string _code;

        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// 本地事件名称
        /// </summary>
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 事件
        /// </summary>
        private string _alias;

        public string Alias
        {
            get { return _alias; }
            set
            {
                _alias = value;
                RaisePropertyChanged("Alias");
            }
        }

        /// <summary>
        /// 运输事件状态
        /// </summary>
        private int? _trackStatus;

        /// <summary>
        /// The update payload converts this value to a string, while the add payload sends it as an
        /// int?.
        /// </summary>
        public int? TrackStatus
        {
            get { return _trackStatus; }
            set
            {
                _trackStatus = value;
                RaisePropertyChanged("TrackStatus");
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        private int? _status;

        /// <summary>
        /// Loaded by Query and sent only by the add branch; the update payload has no status field.
        /// </summary>
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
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
                RaisePropertyChanged("Memo");
            }
        }


        #region 是否可见

        private string _visibility;
        public string Visibility
        {
            // The getter ignores any stored value and derives it from Id on every read. For
            // example, Id 12 gives "Visible", while null or 0 gives "Collapsed", because a lifted
            // comparison with null is false.
            get
            {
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
        #endregion



        private Dictionary<string, object> _data;

        /// <summary>
        /// Holds the raw record from Query. Its keys are the upper-case column names that Query
        /// reads back.
        /// </summary>
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TrackSettingInputViewModel()
        {
            SelectTrackNetwrokCommand = new DelegateCommand<string>(SelectTrackNetwrok);
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);

            // Both lists start from TrackStatus.ProvideValue, so before any filtering they offer
            // the same options.
            DataTrackStatus = new TrackStatus().ProvideValue();
            SaveTrackStatus = new TrackStatus().ProvideValue();
        }

        /// <summary>
        /// Empty text restores the master list. Otherwise entries whose Name contains the text are
        /// kept, using case-sensitive string.Contains; for example, "Arr" keeps "Arrived" but not
        /// "arrived".
        /// </summary>
        public void SelectTrackNetwrok(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                DataTrackStatus = SaveTrackStatus;
                return;
            }
            DataTrackStatus = (from i in SaveTrackStatus where i.Name.Contains(text) select i).ToList();
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            if (!Id.HasValue) return;

            try
            {
                // Looks up a single config row by primary key; the ? placeholder is bound to Id
                // below.
                var sql = @"
                                select t.id,
                                       t.code,
                                       t.name,
                                       t.alias,
                                       t.status,
                                       t.memo,
                                       t.create_user,
                                       t.create_date,
                                       t.modify_user,
                                       t.modify_date,
                                       t.tracking_status
                                  from t_tracking_config t
                                 where 1 = 1  
                                   and t.id = ?";
                // The property setters below raise change notifications so the dialog's fields
                // show the loaded record. Any failure during the lookup or the key reads is
                // reported in a message box.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
                Code = Data["CODE"].Convert<string>();
                Name = Data["NAME"].Convert<string>();
                Alias = Data["ALIAS"].Convert<string>();
                Memo = Data["MEMO"].Convert<string>();
                Status = Data["STATUS"].Convert<int?>();
                TrackStatus = Data["TRACKING_STATUS"].Convert<int?>();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void update(Window win)
        {
            // Id decides the path: a value edits through updateTrackingConfig, while null creates
            // through addTrackingConfig.
            if (Id != null)
            {  
                #region 单条修改
                try
                {
                    var args = JsonConvert.SerializeObject(new
                    {
                        id = Id.Convert<int?>(),
                        code = Code.Convert<string>(),
                        name = Name.Convert<string>(),
                        alias = Alias.Convert<string>(),
                        trackStatus = TrackStatus.Convert<string>(),
                        memo = Memo.Convert<string>()
                    });

                    // Only a result whose Status equals the success enum's name counts as saved;
                    // any other result shows the server message and keeps the dialog open.
                    Result<int?> result = DataRequest.Post<int?>("/tracking/updateTrackingConfig", args);
                    if (result.Status == EnumStatus.success.ToString())
                    {
                        // 成功
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // makes ShowDialog return true, which triggers the caller's reload.
                        win.DialogResult = true;
                    }
                    else
                    {
                        // 失败
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                #endregion
            }
            else
            {
                #region 单条新增
                try
                {
                    // The add payload keeps the raw property types, includes status and has no id.
                    var args = new
                    {
                        code = Code,
                        name = Name,
                        alias = Alias,
                        trackStatus = TrackStatus,
                        status = Status,
                        memo = Memo
                    };
                    // Code is the only required field. A blank code shows a message and returns
                    // with the dialog still open.
                    if (string.IsNullOrWhiteSpace(args.code))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.TrackCode")); return;
                    }
                    var json = JsonConvert.SerializeObject(args);
                    Result<int?> result = DataRequest.Post<int?>("/tracking/addTrackingConfig", json);
                    if (result.Status == EnumStatus.success.ToString())
                    {
                        // 成功
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        // 失败
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                #endregion
            }
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, so the caller skips
        /// its reload.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
