/*
 * Edits which permissions a role holds, using two tables: `DataTable` lists the available
 * permissions and `SelectedList` those assigned to the role. The role's id and name are kept in
 * the `Data` dictionary. `Init` rebuilds `SelectedList` by reading the role's comma-separated
 * permission codes from `T_role` and copying the matching rows out of `DataTable`. That means
 * `DataTable` must be filled and `Data["Id"]` set before `Init` runs. `LeftDoubleClick` copies
 * checked available rows into `SelectedList` and `RightDoubleClick` removes checked ones by
 * `CODE`. `OK` joins the remaining codes into one string, posts it to `/role/update`, and closes
 * the window with `DialogResult` true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using WELRINO.Base.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Common.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    class PermitionAuthorizationViewModel : NotificationObject
    {
        private DataRow _selectRow;
        /// <summary>
        /// Holds the role being edited under the keys "Name" and "Id". `Init`, `Query` and `OK` all
        /// read `Data["Id"]`.
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();
        private DataRow _row;

        public DelegateCommand RightDoubleClickCommand { get; private set; }
        public DelegateCommand LeftDoubleClickCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        public DataRow SelectRow
        {
            get { return _selectRow; }
            set
            {
                _selectRow = value;
                RaisePropertyChanged("SelectRow");
            }
        }

        public DataRow Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// 权限字符串
        /// </summary>
        private string _permitionStr;
        /// <summary>
        /// Filled by `OK` with the codes of `SelectedList` joined by commas, for example "A,B".
        /// </summary>
        public string PermitionStr
        {
            get { return _permitionStr; }
            set
            {
                _permitionStr = value;
                RaisePropertyChanged("PermitionStr");
            }
        }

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
        /// 所有权限
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>
        /// 已选择权限
        /// </summary>
        private DataTable _selectedList;
       /// <summary>
       /// 已选择权限
       /// </summary>
        public DataTable SelectedList
        {
            get { return _selectedList; }
            set
            {
                _selectedList = value;
                RaisePropertyChanged("SelectedList");
            }
        }

        /// <summary>
        /// Both keys are added up front so later lookups by "Name" and "Id" find an entry instead
        /// of throwing `KeyNotFoundException`.
        /// </summary>
        public PermitionAuthorizationViewModel()
        {
            Data.Add("Name", null);
            Data.Add("Id",null );
            InitCommand = new DelegateCommand(Init);
            QueryCommand = new DelegateCommand(Query);
            OKCommand = new DelegateCommand<Window>(OK);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            RightDoubleClickCommand = new DelegateCommand(RightDoubleClick);
            LeftDoubleClickCommand = new DelegateCommand(LeftDoubleClick);

        }

        /// <summary>
        /// 添加権限
        /// </summary>
        private void LeftDoubleClick()
        {
            // Copies every checked available row by value. `SelectedList` is a clone of
            // `DataTable`'s schema, so the `ItemArray` lines up column for column, including
            // `IsSelected`.
            var selectedPermitions = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
            //已选择权限
            if (selectedPermitions != null)
            {
                foreach (var permition in selectedPermitions)
                {
                        SelectedList.Rows.Add(permition.ItemArray);
                    
                }
            }
        }

        /// <summary>
        /// 移出権限
        /// </summary>
        private void RightDoubleClick()
        {
            // The matching rows are first gathered in `deldata` and removed after both loops.
            // Removing rows from `SelectedList.Rows` while enumerating it would throw.
            var selectedPermitions = SelectedList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
            List<DataRow> deldata = new List<DataRow>();
            //已选择权限
            if (selectedPermitions != null)
            {
                foreach (DataRow permition in SelectedList.Rows)
                {
                    foreach (var dr in selectedPermitions)
                    {
                        // Matches by `CODE` text, so a row with the same code as any checked row
                        // is removed too. Example: rows A (checked), B, A (unchecked) lose both A
                        // rows.
                        if (permition["CODE"].Equals(dr["CODE"].ToString()))
                        {
                            deldata.Add(permition);
                        }
                    }
                }
            }
            foreach (var dr in deldata)
            {
                SelectedList.Rows.Remove(dr);
            }
        }
        /// <summary>
        /// 当前角色已拥有的权限
        /// </summary>
        public DataTable QuerySelectedPermition()
        {
            // `Clone` copies only the columns, so an empty id, an id that is not a number, or a
            // missing role all return an empty table with `DataTable`'s schema.
            var list = DataTable.Clone();
            if (String.IsNullOrEmpty(Data["Id"].ToString()))
            {
                return list;
            }
            long id;
            if (!long.TryParse(Data["Id"].ToString(), out id))
            {
                return list;
            }
               
            // The id is put into the SQL text only after `long.TryParse` succeeds, so the text is
            // a plain integer.
            var sql = $@"SELECT t.permission FROM T_role t where id = {id}";
            var table = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            if (table==null||table.Rows.Count==0)
            {
                return list;
            }
            // Splits the stored list on commas; for example "A,B" gives ["A","B"].
            var array = Regex.Split(table.Rows[0]["PERMISSION"].ToString(), ",", RegexOptions.IgnoreCase);
            // The result follows `DataTable`'s row order, not the stored order. A stored code that
            // is absent from `DataTable` is dropped.
            foreach (DataRow p in DataTable.Rows)
            {
                foreach (var i in array)
                {
                    if (p["CODE"].Equals(i))
                    {
                        try
                        {
                            // Any exception from adding a row is swallowed and that row is
                            // skipped.
                            list.Rows.Add((p as DataRow).ItemArray);

                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            //权限列表
            Query();
            // Rebuilt from the stored role data, replacing any unsaved additions or removals.
            SelectedList = QuerySelectedPermition();
        }

        public void Query()
        {
            if (String.IsNullOrEmpty(Data["Id"].ToString()))
            {
                return;
            }
            if (Data["Name"] == null)
            {
                return;
            }
            var name = Data["Name"];
        }

        public void OK(Window win)
        {
            // Without a role id nothing is posted and the window stays open.
            if (String.IsNullOrEmpty(Data["Id"].ToString()))
            {
                return;
            }
            var permitions = SelectedList.AsEnumerable();
            if (permitions != null)
            {
                foreach (var p in permitions)
                {
                    // Appends each code and a comma to whatever `PermitionStr` already holds.
                    // Starting from null with rows A and B this gives "A,B,", and the trim below
                    // turns it into "A,B". An empty `SelectedList` posts an empty string.
                    PermitionStr = PermitionStr + p["CODE"] + ",";
                }
                PermitionStr = (PermitionStr ?? string.Empty).TrimEnd(',');
                // Serializes to a body such as `{"id":5,"permission":"A,B"}`, where `id` is
                // whatever object `Data["Id"]` holds.
                var strPost = JsonConvert.SerializeObject(new { id = Data["Id"], permission = PermitionStr });
                var result = DataRequest.Post<int?>("/role/update", strPost, 300 * 1000);
                if (result.Status=="success")
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(result.Message));
                }
                // The window is closed with `DialogResult` true after either the success or the
                // failure message.
                if (win != null)
                {
                    win.DialogResult = true;
                    win.Close();
                }
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            return;
            
        }
        /// <summary>
        /// Closing without setting `DialogResult` makes a `ShowDialog` caller receive false.
        /// </summary>
        public void Cancel(Window win)
        {
            if (win != null)
            {
                win.Close();
            }
        }
    }
}
