/*
 * Backs a dialog that edits one role. The caller sets Id, QueryCommand loads that t_role row into
 * Data for the view to bind, and UpdateCommand posts the edited id, name, description and status
 * as JSON to the role update endpoint. Update depends on Query having run first: Data stays null
 * until then, and the update step reads its values by the upper-case column keys that the lookup
 * yields.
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
    public class RolePermissionsEditViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }

        /// <summary>
        /// Null until Query assigns a result. The update step treats null as "nothing loaded" and
        /// returns without a message.
        /// </summary>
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

        public RolePermissionsEditViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(Close);
        }

        /// <summary>
        /// Skips the lookup when Id has no value. A failed lookup only shows the error and leaves
        /// Data as it was, so an earlier row stays editable.
        /// </summary>
        public void Query()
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
            }
        }

        public void update(Window win)
        {
            if (Data == null)
            {
                return;
            }
            try
            {
                // Reads ID, NAME, DESCRIPTION and STATUS through the indexer, so Data must hold
                // these keys as Query's select yields them. The PERMISSION column that Query also
                // loads is not part of the request.
                var req = new
                {
                    id = Converter.Convert<int?>(Data["ID"]),
                    name = Converter.Convert<string>(Data["NAME"]),
                    description = Converter.Convert<string>(Data["DESCRIPTION"]),
                    status = Converter.Convert<int?>(Data["STATUS"]),
                };
                // Name is checked before id, so a row that lacks both shows only the name message.
                if (string.IsNullOrWhiteSpace(req.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleName"));
                    return;
                }
                if (!req.id.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleId"));
                    return;
                }
                var jsonData = JsonConvert.SerializeObject(req);
                var result = DataRequest.Post<int?>("/role/update", jsonData, 300000);
                // Any result other than exactly "success" shows the failure text plus the parsed
                // message and keeps the dialog open, with the edited values still in Data.
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    // Closes a dialog opened with ShowDialog and hands true back as its result.
                    win.DialogResult = true;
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

        public void Close(Window win)
        {
            win.Close();
        }
    }
}
