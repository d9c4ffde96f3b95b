/*
 * Edits one organization in a dialog. Id selects the record: Query loads it from t_organization
 * into the Data dictionary, and the view binds to Data and to a Visibility string derived from Id.
 * Save reads the fields back from Data. It decides between add and update by the ID stored in
 * Data, not by Id, then validates the fields and posts JSON to the server. A successful save
 * closes the dialog with DialogResult true.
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
    public class OrganizationInputViewModel : NotificationObject
    {
        #region Property
        int? _id;
        public int? Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                RaisePropertyChanged("Id");
                // Visibility is computed from Id, so it is announced here whenever Id changes.
                RaisePropertyChanged("Visibility");
            }
        }

        Dictionary<string, object> _data;
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// A string rather than a Visibility value: "Collapsed" for a new organization with no Id,
        /// and "Visible" once an Id is set.
        /// </summary>
        public string Visibility
        {
            get
            {
                return Id == null ? "Collapsed" : "Visible";
            }
        }
        #endregion

        #region DelegateCommand
        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }
        #endregion

        public OrganizationInputViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        /// <summary>
        /// Loads the single organization whose id equals Id. Any failure is shown in a message box
        /// and leaves Data as it was.
        /// </summary>
        public void Query()
        {
            try
            {
                string sql = @"
                            select
                                o.id,
	                            o.name,
	                            o.alias,
	                            o.type,
	                            o.address,
	                            o.contact,
                                o.status,
                                o.memo,
	                            o.phone
                            from
	                            t_organization o where o.id = ?";
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save(Window win)
        {
            // Without loaded or prepared Data there is nothing to save, and the dialog stays open.
            if (Data == null)
                return;

            try
            {
                // The ID in Data decides the path: null means add and anything else means update.
                // The Id property is not consulted.
                int? id = Converter.Convert<int?>(Data["ID"]);
                if (id == null)
                {
                    // The add request carries no id and no status. Every listed key must exist in
                    // Data, or the indexer throws and the catch below shows the error.
                    var model = new
                    {
                        name = Converter.Convert<string>(Data["NAME"]),
                        alias = Converter.Convert<string>(Data["ALIAS"]),
                        type = Converter.Convert<string>(Data["TYPE"]),
                        address = Converter.Convert<string>(Data["ADDRESS"]),
                        contact = Converter.Convert<string>(Data["CONTACT"]),
                        phone = Converter.Convert<string>(Data["PHONE"]),
                        memo = Converter.Convert<string>(Data["MEMO"])
                    };
                    // IsNullOrWhiteSpace treats a name or type made only of spaces as missing.
                    if (string.IsNullOrWhiteSpace(model.name))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(model.type))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Types"));
                        return;
                    }
                    var modelStr = JsonConvert.SerializeObject(model);
                    Common.Result<int?> result = DataRequest.Post<int?>("/organization/add", modelStr);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.AddSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed"));
                    }
                }
                else
                {
                    // The update request includes id and status, so status joins name and type as
                    // a required field.
                    var model = new
                    {
                        id = id,
                        name = Converter.Convert<string>(Data["NAME"]),
                        alias = Converter.Convert<string>(Data["ALIAS"]),
                        type = Converter.Convert<string>(Data["TYPE"]),
                        address = Converter.Convert<string>(Data["ADDRESS"]),
                        contact = Converter.Convert<string>(Data["CONTACT"]),
                        phone = Converter.Convert<string>(Data["PHONE"]),
                        status = Converter.Convert<string>(Data["STATUS"]),
                        memo = Converter.Convert<string>(Data["MEMO"])
                    };
                    if (string.IsNullOrWhiteSpace(model.name))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(model.type))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Types"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(model.status))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.State"));
                        return;
                    }
                    var modelStr = JsonConvert.SerializeObject(model);
                    Common.Result<int?> result = DataRequest.Post<int?>("/organization/update", modelStr);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        // On success the dialog closes with true. A failed add or update shows a
                        // generic message without the server text and leaves the dialog open for
                        // another try.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Missing dictionary keys and request failures end up here, shown as the exception
                // message with the dialog still open.
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            // Close is called without setting DialogResult, so a ShowDialog caller receives false.
            win.Close();
        }
    }
}
