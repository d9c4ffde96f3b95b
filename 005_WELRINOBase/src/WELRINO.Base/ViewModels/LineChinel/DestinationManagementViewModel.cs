/*
 * Drives the destination list screen. It holds a DataTable of destinations with an IsSelected
 * column, toolbar button visibility driven by user permissions, and one MenuCommand whose string
 * argument picks refresh, add, modify or delete. The constructor sets the permissions, wires
 * SearchAction to Search, and then executes "Ref" to fill the grid. Delete and modify act on the
 * rows whose IsSelected is true, not on Row. Add and modify open DestinationEditWindow modally and
 * then reload. Search runs the same query as Query with an optional filter on name and code.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.LineChinel;

namespace WELRINO.Base.ViewModels.LineChinel
{
    public class DestinationManagementViewModel : NotificationObject
    {

        /// <summary>
        /// Query and Search each replace the whole table, so any checks the user made are dropped
        /// on reload.
        /// </summary>
        DataTable _dataTable;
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
        /// Each button starts Collapsed and becomes Visible only when MenuInit finds the matching
        /// permission.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// <summary>
            /// 添加按钮是否可见
            /// </summary>
            Visibility _addVisibleVisibility = Visibility.Collapsed;
            public Visibility AddVisible
            {
                get { return _addVisibleVisibility; }
                set
                {
                    _addVisibleVisibility = value;
                    RaisePropertyChanged("AddVisible");
                }
            }
            /// <summary>
            /// 修改按钮是否可见
            /// </summary>
            Visibility _saveVisibleVisibility = Visibility.Collapsed;
            public Visibility ModVisible
            {
                get { return _saveVisibleVisibility; }
                set
                {
                    _saveVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }
            /// <summary>
            /// 删除按钮是否可见
            /// </summary>
            Visibility _delVisibleVisibility = Visibility.Collapsed;
            public Visibility DelVisible
            {
                get { return _delVisibleVisibility; }
                set
                {
                    _delVisibleVisibility = value;
                    RaisePropertyChanged("DelVisible");
                }
            }

        }
        public DelegateCommand<string> MenuCommand { get; private set; }
        /// <summary>
        /// A settable delegate so the view can start a search with its text. The constructor points
        /// it at Search.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                // A null value (the mixed state) only notifies. True or false is written into
                // every row's IsSelected column.
                if (_IsSelectAll != null && DataTable != null)
                {
                    foreach (var row in DataTable.Rows)
                    {
                        ((DataRow)row)["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }

        MenuPermition _permition = new MenuPermition();

        public MenuPermition Permition
        {
            get { return _permition; }
            set { _permition = value; RaisePropertyChanged("Permition"); }
        }

        public DestinationManagementViewModel()
        {
            MenuInit();
            SearchAction = Search;
            MenuCommand = new DelegateCommand<string>(MenuClick);
            // Goes through MenuClick to Query, so the grid is filled by the end of construction.
            MenuCommand.Execute("Ref");
        }

        /// <summary>
        /// The argument is compared case-sensitively in separate if blocks, so an unknown value
        /// does nothing and a null argument throws at the first Equals.
        /// </summary>
        private void MenuClick(string aOperType)
        {
            if (aOperType.Equals("Ref"))
            {
                Query();
            }
            if (aOperType.Equals("Add"))
            {
                DestinationEditWindow aWin = new DestinationEditWindow();
                // Add reloads on Closed whatever the dialog result, whereas Mod reloads only when
                // DialogResult is true.
                aWin.Closed += delegate (object sender, EventArgs e)
               {
                   Query();
               };
                aWin.ShowDialog();

            }
            if (aOperType.Equals("Del"))
            {
                // Selection is read with ToString and bool.Parse, so each IsSelected value must
                // parse as True or False. A DBNull becomes an empty string and throws
                // FormatException.
                var checkedIds = DataTable?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (checkedIds == null || checkedIds.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                else
                {
                    // Only an OK answer goes on to build and send the request.
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Des"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Builds a JSON array with one object per checked row. For example, IDs 3
                        // and 7 serialize to [{"id":3},{"id":7}].
                        List<object> para = new List<object>();
                        foreach (var id in checkedIds)
                        {
                            var list = new Dictionary<string, long>();
                            list.Add("id", long.Parse(id.ToString()));
                            para.Add(list);
                        }
                        try
                        {
                            var str = JsonConvert.SerializeObject(para);
                            // All checked rows go in one request. On success the table is
                            // reloaded; on failure it is left as it is.
                            Result<int?> result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/des/delete", str, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                Query();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from serializing or from the request is shown as its
                            // message, and the table is not reloaded.
                            MessageBox.Show(ex.Message);
                            return;
                        }

                    }

                }
            }
            if (aOperType.Equals("Mod"))
            {
                var checkedIds = DataTable?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (checkedIds == null || checkedIds.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                else if (checkedIds.Count != 1)
                {
                    MessageBox.Show(Language.Get("Lang.OnlyOneCanBeSelected"));
                    return;
                }
                // The ID text is converted to int? and handed to the edit dialog's view model
                // through the window's DataContext.
                int? id = Converter.Convert<int?>(checkedIds[0]);
                DestinationEditWindow aWin = new DestinationEditWindow();
                (aWin.DataContext as DestinationEditViewModel).Id = id;
                aWin.ShowDialog();
                // ShowDialog blocks until the dialog closes, so DialogResult is read afterwards.
                // Only a successful save (true) triggers a reload.
                if (aWin.DialogResult == true)
                {
                    Query();
                }
            }
        }
        /// <summary>
        /// 初始化权限
        /// </summary>
        private void MenuInit()
        {
            // Each permission is checked on its own. A permission the user lacks leaves that
            // button Collapsed.
            if (UserPermition.HasPermition("DesAdd")) { Permition.AddVisible = Visibility.Visible; }
            if (UserPermition.HasPermition("DesDelete")) { Permition.DelVisible = Visibility.Visible; }
            if (UserPermition.HasPermition("DesUpdate")) { Permition.ModVisible = Visibility.Visible; }
        }

        public void Query()
        {
            string sql = @"
                select t.id,
                       t.name,
                       t.code,
                       t.postcode_expression,
                       t.phone_expression,
                       t.memo,
                       t.create_user,
                       t.create_date,
                       t.modify_user,
                       t.modify_date,
                       t.status,
                       (select count(t3.postcode) from t_des_postcode t3 where t3.des_id = t.id) as postcode_count,
                       (
                         case 
                           when t.alias is not null and tmp.alias is not null then t.alias||' | '||tmp.alias 
                           when t.alias is null then tmp.alias 
                           else t.alias
                          end
                       ) alias
                  from t_des t
             left join 
                      (
                       select t1.des_id,listagg(t1.alias,' | ') within group (order by des_id) as alias 
                         from t_des_alias t1 
                   inner join t_des t2 on t1.des_id = t2.id
                        where upper(t1.alias) != upper(t2.alias) group by des_id
                      ) tmp
                    on t.id = tmp.des_id order by t.modify_date desc
                            ";
            // Orders by modify_date descending so recently changed destinations come first. The
            // alias column joins the record's own alias with the differing extra aliases, and
            // falls back to whichever one exists when the other is null.
            DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public void Search(string str)
        {
            string where = "";
            // Empty or null input uses where 1=1, so the same template returns all rows.
            if (string.IsNullOrEmpty(str))
            {
                where = "where 1=1";
            }
            else
            {
                // The keyword is upper-cased and its single quotes are doubled before it goes into
                // the SQL text. For example, "ab" gives where t.name like '%AB%' or t.code like
                // '%AB%'. The columns themselves are compared as stored.
                string keyword = str.ToUpper().Replace("'", "''");
                where = $"where t.name like '%{keyword}%' or t.code like '%{keyword}%'";
            }
            // The filter goes after the join's on clause, so it restricts the outer t_des rows,
            // and ordering stays by modify_date descending.
            string sql = $@"
                select t.id,
                       t.name,
                       t.code,
                       t.postcode_expression,
                       t.phone_expression,
                       t.memo,
                       t.create_user,
                       t.create_date,
                       t.modify_user,
                       t.modify_date,
                       t.status,
                       (select count(t3.postcode) from t_des_postcode t3 where t3.des_id = t.id) as postcode_count,
                       (
                         case 
                           when t.alias is not null and tmp.alias is not null then t.alias||' | '||tmp.alias 
                           when t.alias is null then tmp.alias 
                           else t.alias
                          end
                       ) alias
                  from t_des t
             left join 
                      (
                       select t1.des_id,listagg(t1.alias,' | ') within group (order by des_id) as alias 
                         from t_des_alias t1 
                   inner join t_des t2 on t1.des_id = t2.id
                        where upper(t1.alias) != upper(t2.alias) group by des_id
                      ) tmp
                    on t.id = tmp.des_id {where}  order by t.modify_date desc";
            DataTable = WELRINO.Base.Include.DataAccess.DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

    }
}
