/*
 * Backs a role-picker dialog. The constructor loads the role table, and the user ticks rows
 * through their IsSelected column. OK turns the ticked rows into comma-separated RoleName and
 * RoleId strings and closes with a true result. Cancel closes with a false result and leaves both
 * strings as they were.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Data;

namespace WELRINO.Base.ViewModels.RPT
{
    public class SelectRoleViewModel : NotificationObject
    {
        /// <summary>
        /// Role rows bound to the view. OK expects them to have IsSelected, NAME and ID columns.
        /// </summary>
        private DataTable _dataTable;

        private DataRow _row;

        private string _roleName;
        private string _roleId;

        private Dictionary<string, object> _data = new Dictionary<string, object>();

        public DelegateCommand<System.Windows.Window> OKCommand { get; private set; }

        public DelegateCommand<System.Windows.Window> CancelCommand { get; private set; }


        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }


        public SelectRoleViewModel()
        {
            OKCommand = new DelegateCommand<System.Windows.Window>(OK);
            CancelCommand = new DelegateCommand<System.Windows.Window>(Cancel);

            // Loaded once, at construction. OK later reads whatever IsSelected values the view has
            // written into it.
            DataTable = new Role().ProvideValue();
        }

        public System.Windows.Window Win { get; set; }

        public void OK(System.Windows.Window window)
        {
            // Boolean.Parse accepts only "True" or "False" text, so an IsSelected cell holding
            // anything else throws a FormatException. That includes DBNull, whose text is empty.
            List<DataRow> selectedRoles = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
            if (selectedRoles != null)
            {
                List<string> roleNames = new List<string>();
                List<string> roleIds = new List<string>();
                foreach (var dataRow in selectedRoles)
                {
                    // A row whose NAME equals the localized Lang.None text is skipped even when
                    // ticked, so it adds neither a name nor an ID.
                    if (dataRow["NAME"].ToString() != Language.Get("Lang.None"))
                    {
                        roleNames.Add(dataRow["NAME"].ToString());
                        roleIds.Add(dataRow["ID"].ToString());

                    }
                }

                // Names and IDs are added in the same order, so position n in RoleName matches
                // position n in RoleId. Ticked Admin(1) and Clerk(4) give "Admin,Clerk" and "1,4";
                // no ticks give two empty strings.
                RoleName = string.Join(",", roleNames);
                RoleId = string.Join(",", roleIds);
                // With a null window, only the two strings are updated and nothing closes.
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }



        }

        public void Cancel(System.Windows.Window window)
        {
            if (window != null)
            {
                // A false DialogResult lets a ShowDialog caller tell Cancel apart from OK.
                window.DialogResult = false;
                window.Close();
            }
        }


        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        public DataRow Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        public string RoleName
        {

            get { return _roleName; }
            set
            {
                _roleName = value;
                this.RaisePropertyChanged("RoleName");
            }
        }


        public string RoleId
        {

            get { return _roleId; }
            set
            {
                _roleId = value;
                this.RaisePropertyChanged("RoleId");
            }
        }
    }
}
