/*
 * Manages warehouse records for a WPF view. Rows are loaded from T_WAREHOUSE into a DataTable, and
 * the view edits the selected row, exposed as Row. Commands add a blank row, post the current row
 * to the server as JSON for insert or update, or delete it. The constructor builds the commands
 * and runs a query at once, so Data is filled before the view uses it. Query and Search both
 * replace Data and set SelectedIndex to 0 only while it is still null. Create and local deletes
 * change Data in place, while saves and server deletes go through DataRequest.Post.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.LineChinel
{
    public class WarehouseManagementViewModel : NotificationObject
    {
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand CreateCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// Set to Search by the constructor, so the view can pass a filter string straight in
        /// without going through a command.
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        DataTable _data;
        /// <summary>
        /// Base query that every load starts from; the trailing where 1=1 lets Search append a
        /// condition that begins with and.
        /// </summary>
        public string BaseSql { get; set; }
        public DataTable Data { get { return _data; } set { _data = value; this.RaisePropertyChanged("Data"); } }
        DataRowView _row;
        /// <summary>
        /// Current row, bound from the view; Save and Delete read this row and do nothing when it
        /// is null.
        /// </summary>
        public DataRowView Row { get { return _row; } set { _row = value; this.RaisePropertyChanged("Row"); } }
        int? _selectedIndex;
        /// <summary>
        /// Nullable so Query and Search can tell that no selection has been made yet; once it is
        /// set, reloads keep the existing index.
        /// </summary>
        public int? SelectedIndex { get { return _selectedIndex; } set { _selectedIndex = value; this.RaisePropertyChanged("SelectedIndex"); } }
        public WarehouseManagementViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand(Save);
            DeleteCommand = new DelegateCommand(Delete);
            CreateCommand = new DelegateCommand(Create);
            SearchAction = Search;
            BaseSql = string.Format("select * from T_WAREHOUSE t where 1=1");
            QueryCommand.Execute();
        }
        public void Query()
        {

            // The resulting table replaces Data as a whole, so any unsaved rows added by Create
            // are dropped on reload.
            Data = DataRequest.Query(BaseSql, DataColumnUtils.IsSelectedDefaultTrue);
            if (!SelectedIndex.HasValue)
            {
                SelectedIndex = 0;
            }
        }
        public void Save()
        {
            if (Row == null) return;

            // Copies the row's fields into an anonymous object whose property names become the
            // JSON keys sent to the server; a null ID marks a row not yet saved.
            var t = new { id = Converter.Convert<int?>(Row["ID"]), name = Converter.Convert<string>(Row["NAME"]), contactPerson = Converter.Convert<string>(Row["CONTACT_PERSON"]), contactNumber = Converter.Convert<string>(Row["CONTACT_PHONE"]), address = Converter.Convert<string>(Row["ADDRESS"]), };
            // For a new row with a name, the duplicate check runs before the required-field
            // checks; single quotes are doubled so the name can sit inside the SQL literal, and a
            // non-null result means that exact name already exists.
            if (Converter.Convert<string>(Row["NAME"]) != null)
            {
                if (!t.id.HasValue)
                {
                    if ((Dictionary<string, object>)DataRequest.QueryDictionary($"select * from T_WAREHOUSE where name= '{t.name.Replace("'", "''")}'") != null)
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Existed", "Lang.Name"));
                        return;
                    }
                }
            }


            // Name and address are required; the contact fields may be empty.
            if (string.IsNullOrEmpty(t.name))
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.DepotName"));
                return;
            }
            if (string.IsNullOrEmpty(t.address))
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.DepotAddress"));
                return;
            }
            var param = JsonConvert.SerializeObject(t);
            // A missing ID sends the row to the insert endpoint, otherwise to the update endpoint;
            // both branches pass the same 300000 argument and reload the list on success.
            if (!t.id.HasValue)
            {
                var result = DataRequest.Post<int?>("/warehouse/input", param, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
            else
            {
                var result = DataRequest.Post<int?>("/warehouse/update", param, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }

        }
        public void Create()
        {
            // Inserted at position 0 and selected, so the new row is the one shown for editing; it
            // has no ID until saved, so Save treats it as an insert.
            var newRow = Data.NewRow();
            newRow["NAME"] = Language.Get("Lang.NewWarehouse");
            Data.Rows.InsertAt(newRow, 0);
            SelectedIndex = 0;
        }
        public void Delete()
        {
            if (Row == null) return;
            int? id = Converter.Convert<int?>(Row["ID"]);
            // A row without an ID exists only in the local table, so it is removed without asking
            // or calling the server, and errors from the removal are ignored.
            if (!id.HasValue)
            {
                try
                {
                    Data.Rows.Remove(Row.Row);
                }
                catch (Exception)
                {


                }
                return;
            }
            else
            {
                // Only positive IDs are sent for deletion; zero or negative IDs show a data-check
                // message instead.
                int deliverNumber = Converter.Convert<int>(id);
                if (deliverNumber > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Depot"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // The ID is sent as a long under the key id.
                        var t = new Dictionary<string, long>();
                        t.Add("id", (long)deliverNumber);
                        try
                        {
                            var param = JsonConvert.SerializeObject(t);
                            var result = DataRequest.Post<int?>("/warehouse/delete", param, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                // On success the row is removed locally instead of reloading, so
                                // the current filter and the other rows stay as they are.
                                Data.Rows.Remove(Row.Row);
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }

            }

        }

        public void Search(string str)
        {

            string whereSql = "";
            string Sql = "";
            if (!string.IsNullOrEmpty(str))
            {
                // Adds a name substring filter on top of BaseSql, with quotes doubled as in Save.
                // Example: input ab'c yields and t.name like '%ab''c%'.
                whereSql = " and t.name like '%" + str.Replace("'", "''") + "%'";
                Sql = BaseSql + whereSql;
            }
            else
            {
                Sql = BaseSql;

            }
            // Like Query, this replaces Data and keeps any existing selection index.
            Data = DataRequest.Query(Sql, DataColumnUtils.IsSelectedDefaultTrue);
            if (!SelectedIndex.HasValue)
            {
                SelectedIndex = 0;
            }
        }
    }
}
