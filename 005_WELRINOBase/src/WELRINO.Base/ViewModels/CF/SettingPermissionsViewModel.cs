/*
 * Loads one role's id and permission row into a dictionary and lets the user send it back to the
 * server. The constructor queries the role table by the given id and fills Data. UpdateCommand
 * posts Data's id and permission as JSON and shows the outcome in a message box. CancelCommand
 * clears Data, and every set of Data raises a change notification so bound views refresh.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    public class SettingPermissionsViewModel : NotificationObject
    {
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        private Dictionary<string, object> _data = null;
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
        /// <summary>
        /// With a null or empty parameter no query runs and Data stays null, so update does
        /// nothing.
        /// </summary>
        public SettingPermissionsViewModel(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                var sql =
                @"
                                select
	                                t .id,
	                                t .permission
                                from
	                                t_role t where t.id=?";
                Data = DataRequest.QueryDictionary(sql, new object[] { parameter }, true);
            }
            UpdateCommand = new DelegateCommand(update);
            CancelCommand = new DelegateCommand(cancel);
        }

        public void update()
        {
            if (Data != null)
            {
                try
                {
                    // If either key is absent the indexer throws KeyNotFoundException, which the
                    // catch below reports like any other failure.
                    var req = new
                    {
                        id = Data["ID"],
                        permission = Data["PERMISSION"]
                    };
                    var jsonData = JsonConvert.SerializeObject(req);
                    var result = DataRequest.Post<int?>("/role/update", jsonData, 300000);
                    // Only the exact status "success" counts as success; any other status shows
                    // the failure text with the parsed server message appended.
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(result.Message));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void cancel()
        {
            // Once Data is null, update skips everything until a new dictionary is assigned.
            Data = null;
        }
    }
}
