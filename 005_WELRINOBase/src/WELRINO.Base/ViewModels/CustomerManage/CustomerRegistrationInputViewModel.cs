/*
 * Backs a WPF edit dialog for one client record. Query loads the row whose id matches Id into the
 * Data dictionary, the view edits that dictionary, and either update or updateAndsave posts the
 * whole record as JSON to /client/update. The two save paths build the same payload and differ
 * only in the batch_update flag (1 or 2) and in updateAndsave also requiring mobile phone and
 * email. Id must be set before Query runs, and Query must have filled Data before either save
 * command does anything. A successful save sets the window's DialogResult to true, which reports
 * success to whoever opened the dialog.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using static System.Net.Mime.MediaTypeNames;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerRegistrationInputViewModel : NotificationObject
    {
       
        private bool _isDisplayM;
        private string _clientAuditingAuth;
        /// <summary>
        /// Key of the client to load; when it has no value Query returns without touching Data.
        /// </summary>
        private int? _id;

        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> UpdateAndSaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// Holds the loaded client row keyed by column name. The save methods read it under
        /// upper-case keys such as NAME and MOBILE_PHONE, and bindings edit it in place, so the
        /// same instance carries the user's changes to the save.
        /// </summary>
        private Dictionary<string, object> _data;

        public bool IsDisplayM
        {
            get => _isDisplayM;
            set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); }
        }
        public string ClientAuditingAuth
        {
            get => _clientAuditingAuth;
            set { _clientAuditingAuth = value; RaisePropertyChanged("ClientAuditingAuth"); }
        }
        public int? Id
        {
            get => _id;
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        public Dictionary<string, object> Data
        {
            get => _data;
            set { _data = value; RaisePropertyChanged("Data"); }
        }


       


        /// <summary>
        /// Binds each command to its handler; the three window commands receive the dialog window
        /// as their parameter so they can close it or set its result.
        /// </summary>
        public CustomerRegistrationInputViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            UpdateAndSaveCommand = new DelegateCommand<Window>(updateAndsave);
            CloseCommand = new DelegateCommand<Window>(Close);
        }

        /// <summary>
        /// Runs a parameterised select on t_client with Id as the only argument and replaces Data
        /// with the result, which raises the change notification the view binds to. Any failure is
        /// shown in a message box and leaves the previous Data in place.
        /// </summary>
        public void Query()
        {

            if (!Id.HasValue) return;
            try
            {
                string sql = string.Format($@" 
                                                select t.id,
                                                       t.mobile_phone,
                                                       t.telephone,
                                                       t.email,
                                                       t.name,
                                                       t.manager_name,
                                                       t.qq,
                                                       t.wechat,
                                                       t.msn,
                                                       t.skype,
                                                       t.fax,
                                                       t.country,
                                                       t.province,
                                                       t.city,
                                                       t.address
                                                  from t_client t where t.id=?");


                this.Data = Include.DataAccess.DataRequest.QueryDictionary(sql, new object[] { this.Id }, true);

            }
            catch (Exception ex)
            {
                MessageBox.Show("查询失败\r\n" + ex.Message);
            }

        }

        /// <summary>
        /// Saves without requiring phone or email: after the name check it serialises every edited
        /// field, mapping null values to empty strings, and posts with batch_update set to 1.
        /// </summary>
        public void update(Window win)
        {
            if (this.Data != null)
            {
                // Name is the one required field here; an empty name stops the save before any
                // request is sent.
                if (this.Data["NAME"].ToString() == "")
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                    return;
                }
                try
                {
                    // Null entries become empty strings so the JSON carries every text field as a
                    // string, while id passes through Converter as a nullable int.
                    string json = JsonConvert.SerializeObject(new
                    {
                        id = Converter.Convert<int?>(this.Data["ID"]),
                        name = this.Data["NAME"] == null ? "" : this.Data["NAME"].ToString(),
                        telephone = this.Data["TELEPHONE"] == null ? "" : this.Data["TELEPHONE"].ToString(),
                        mobilePhone = this.Data["MOBILE_PHONE"] == null ? "" : this.Data["MOBILE_PHONE"].ToString(),
                        email = this.Data["EMAIL"] == null ? "" : this.Data["EMAIL"].ToString(),
                        managerName = this.Data["MANAGER_NAME"] == null ? "" : this.Data["MANAGER_NAME"].ToString(),
                        country = this.Data["COUNTRY"] == null ? "" : this.Data["COUNTRY"].ToString(),
                        province = this.Data["PROVINCE"] == null ? "" : this.Data["PROVINCE"].ToString(),
                        city = this.Data["CITY"] == null ? "" : this.Data["CITY"].ToString(),
                        address = this.Data["ADDRESS"] == null ? "" : this.Data["ADDRESS"].ToString(),
                        qq = this.Data["QQ"] == null ? "" : this.Data["QQ"].ToString(),
                        wechat = this.Data["WECHAT"] == null ? "" : this.Data["WECHAT"].ToString(),
                        msn = this.Data["MSN"] == null ? "" : this.Data["MSN"].ToString(),
                        skype = this.Data["SKYPE"] == null ? "" : this.Data["SKYPE"].ToString(),
                        fax = this.Data["FAX"] == null ? "" : this.Data["FAX"].ToString(),
                        batch_update = 1
                    });

                    // Only a Status of exactly "success" counts as saved; any other status shows
                    // the failure message and leaves the window open for another try.
                    var ret = DataRequest.Post<int?>("/client/update", json, 300000);
                    if (ret.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // returns true to the caller.
                        win.DialogResult = true;
                    }
                    else
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }
        /// <summary>
        /// Stricter save: name, mobile phone and email must all be non-empty, checked in that order
        /// so the first missing one is reported, and the payload is posted with batch_update set to
        /// 2.
        /// </summary>
        public void updateAndsave(Window win)
        {
            if (this.Data != null)
            {
                if (this.Data["NAME"].ToString() == "")
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                    return;
                }
                if (string.IsNullOrEmpty(this.Data["MOBILE_PHONE"].ToString()))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.MobliePhone"));
                    return;
                }
                if (string.IsNullOrEmpty(this.Data["EMAIL"].ToString()))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Email"));
                    return;
                }

                try
                {
                    // Same field mapping as update; only the batch_update value differs, so a
                    // change to the field list has to be made in both places.
                    string json = JsonConvert.SerializeObject(new
                    {
                        id = Converter.Convert<int?>(this.Data["ID"]),
                        name = this.Data["NAME"] == null ? "" : this.Data["NAME"].ToString(),
                        telephone = this.Data["TELEPHONE"] == null ? "" : this.Data["TELEPHONE"].ToString(),
                        mobilePhone = this.Data["MOBILE_PHONE"] == null ? "" : this.Data["MOBILE_PHONE"].ToString(),
                        email = this.Data["EMAIL"] == null ? "" : this.Data["EMAIL"].ToString(),
                        managerName = this.Data["MANAGER_NAME"] == null ? "" : this.Data["MANAGER_NAME"].ToString(),
                        country = this.Data["COUNTRY"] == null ? "" : this.Data["COUNTRY"].ToString(),
                        province = this.Data["PROVINCE"] == null ? "" : this.Data["PROVINCE"].ToString(),
                        city = this.Data["CITY"] == null ? "" : this.Data["CITY"].ToString(),
                        address = this.Data["ADDRESS"] == null ? "" : this.Data["ADDRESS"].ToString(),
                        qq = this.Data["QQ"] == null ? "" : this.Data["QQ"].ToString(),
                        wechat = this.Data["WECHAT"] == null ? "" : this.Data["WECHAT"].ToString(),
                        msn = this.Data["MSN"] == null ? "" : this.Data["MSN"].ToString(),
                        skype = this.Data["SKYPE"] == null ? "" : this.Data["SKYPE"].ToString(),
                        fax = this.Data["FAX"] == null ? "" : this.Data["FAX"].ToString(),
                        batch_update = 2
                    });

                    var ret = DataRequest.Post<int?>("/client/update", json, 300000);
                    if (ret.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
         
        }

        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog caller sees false rather than true.
        /// </summary>
        public void Close(Window win)
        {
            win.Close();
        }
        

    }
}
