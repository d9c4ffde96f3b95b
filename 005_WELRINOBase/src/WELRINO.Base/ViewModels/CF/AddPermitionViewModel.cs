/*
 * Drives a dialog for adding one permission. The user enters a code, name, description and parent
 * code through change-notifying properties, and SaveCommand and CancelCommand receive the hosting
 * Window as their parameter. Save trims the fields and checks the required ones. It then posts
 * them as JSON to the server and reports the outcome through the window's DialogResult.
 * MenuPermition is a separate bindable holder for the visibility of an OK and a Cancel button.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System.Data;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    class AddPermitionViewModel: NotificationObject
    {
        string _code;
        string _name;
        string _description;
        string _pCode;
        DataRow _row;
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public string Code
        {
            get
            {
                return _code;
            }

            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        public string PCode
        {
            get
            {
                return _pCode;
            }

            set
            {
                _pCode = value;
                RaisePropertyChanged("PCode");
            }
        }
        public DataRow Row
        {
            get
            {
                return _row;
            }

            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        public AddPermitionViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// Builds a trimmed snapshot of the inputs, validates it, posts it, and then closes the
        /// dialog through DialogResult.
        /// </summary>
        private void Save(Window win)
        {
            // The null-conditional Trim keeps unset fields null instead of throwing, and the
            // checks below treat null and empty the same way.
            var model = new
            {
                code = Code?.Trim(),
                name = Name?.Trim(),
                description = Description?.Trim(),
                pcode = PCode?.Trim()
            };
            // The required fields are checked in the order code, name, parent code, and each
            // failure shows a message and stops at the first one. Description may be empty.
            if (string.IsNullOrEmpty(model.code))
            {
                MessageUtils.Required(Language.Get("Lang.Code"));
                return;
            }
            if (string.IsNullOrEmpty(model.name))
            {
                MessageUtils.Required(Language.Get("Lang.Name"));
                return;
            }
            if (string.IsNullOrEmpty(model.pcode))
            {
                MessageUtils.Required(Language.Get("Lang.ParentCode"));
                return;
            }
            // The anonymous object serializes with the lowercase property names code, name,
            // description and pcode.
            var modelStr = JsonConvert.SerializeObject(model);
            Common.Result<string> result = DataRequest.Post<string>("/permition/add", modelStr);
            if (result.Status == "success")
            {
                Toast.Show(Language.Get("Lang.AddSuccess"));
                // Setting DialogResult on a window opened with ShowDialog closes it, and the
                // caller sees true here.
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + EH.Parse(result.Message));
                // A failed add also closes the dialog, but the caller sees false, after the
                // message with the parsed server error.
                win.DialogResult = false;
            }
        }
        private void Cancel(Window win)
        {
            // Close is used here without setting DialogResult, so a ShowDialog caller receives
            // false.
            win.Close();
        }

        /// <summary>
        /// Holds only two Visibility values, each raising its own change notification. Nothing else
        /// in this class reads them.
        /// </summary>
        public class MenuPermition: NotificationObject
        {
            Visibility _okVisibility;
            Visibility _cancelVisibility;

            public Visibility OkVisibility
            {
                get
                {
                    return _okVisibility;
                }

                set
                {
                    _okVisibility = value;
                    RaisePropertyChanged("OkVisibility");
                }
            }

            public Visibility CancelVisibility
            {
                get
                {
                    return _cancelVisibility;
                }

                set
                {
                    _cancelVisibility = value;
                    RaisePropertyChanged("CancelVisibility");
                }
            }
        }
    }
}
