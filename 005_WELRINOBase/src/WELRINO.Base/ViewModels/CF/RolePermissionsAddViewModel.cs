/*
 * Backs a dialog that creates a role. The view binds to Data, and SaveCommand takes the name and
 * description out of it, requires a non-blank name, and posts both as JSON to the role add
 * endpoint. On success it closes the dialog with a true result. QueryCommand can instead fill Data
 * from the t_role row chosen by Id, and CloseCommand just closes the window passed in as the
 * command parameter.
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
using WELRINO.Base.Views.CF;

namespace WELRINO.Base.ViewModels.CF
{
    public class RolePermissionsAddViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }
        /// <summary>
        /// Starts as an empty dictionary rather than null, so Add can look up keys before anything
        /// has been loaded; Add reads a missing key as null.
        /// </summary>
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
        public RolePermissionsAddViewModel()
        {
            QueryCommand = new DelegateCommand(query);
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(Close);
        }

        /// <summary>
        /// Does nothing until Id has a value. Otherwise it replaces Data with the t_role row for
        /// that id, so values typed into the previous dictionary are dropped.
        /// </summary>
        public void query()
        {
            if (!Id.HasValue)
            {
                return;
            }

            try
            {
                var sql =
                @"
                                select
	                                t.id,
	                                t.name,
	                                t.description,
	                                t.permission,
	                                t.status
                                from
	                                t_role t where t.id=?";
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Rethrows after showing the message, so the error also reaches whatever invoked
                // the command.
                throw;
            }
        }

        public void Add(Window win)
        {
            try
            {
                // The ContainsKey guards keep a fresh, empty Data from throwing. With no NAME
                // entry, name is null and the check below stops the save.
                var add_role = new
                {
                    name = (Data.ContainsKey("NAME") ? Converter.Convert<string>(Data["NAME"]) : null),
                    description = (Data.ContainsKey("DESCRIPTION") ? Converter.Convert<string>(Data["DESCRIPTION"]) : null)
                };
                // Whitespace counts as missing: a NAME of "   " shows the required-field message
                // and nothing is posted.
                if (string.IsNullOrWhiteSpace(add_role.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleName"));
                    return;
                }
                var jsonData = JsonConvert.SerializeObject(add_role);
                var ret = DataRequest.Post<int?>("/role/add", jsonData, 300000);

                // Only the exact status string "success" counts. Anything else shows the failure
                // text with the parsed server message and leaves the dialog open for another try.
                if (ret.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.AddSuccess"));
                    // Setting DialogResult on a window opened with ShowDialog closes it and makes
                    // ShowDialog return true to the caller.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + " " + EH.Parse(ret.Message));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Close(Window win)
        {
            win.Close();
        }
    }
}
