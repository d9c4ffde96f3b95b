/*
 * Edits one client's discount rows, one per express model, in a dialog. The client is picked
 * through ClientSelectWindow, and Query then loads that client's rows into DataTable, with the
 * three discounts scaled by 100 into percentages for the grid to edit in place. AddLine and
 * DeleteLine add blank rows or drop rows marked IsSelected. Detail edits a row's SPECIAL_DISCOUNT
 * text in its own dialog and refreshes the SPECIAL mark. Save validates every row, divides the
 * percentages back by 100 and posts the client id with the whole table as JSON to
 * /client/discount, setting the window's DialogResult to true only on success.
 */
using Common;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Views.CustomerManage;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Linq;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerDiscountDetailViewModel : NotificationObject
    {
        private bool _isDisplayM;
        private string _clientDiscountAuth;
        private DataRowView _row;
        private DataTable _dataTable;
        /// <summary>
        /// Public backing fields for ClientName and ClientId; writing them directly skips the
        /// change notification that the properties raise.
        /// </summary>
        public string _clientName;
        public int? _clientId;

        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand DetailCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }

        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }
        public string ClientDiscountAuth
        {
            get { return _clientDiscountAuth; }
            set
            {
                _clientDiscountAuth = value;
                RaisePropertyChanged("ClientDiscountAuth");
            }
        }
        /// <summary>
        /// Currently selected grid row; Detail does nothing while it is null.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// Assigning a new table raises the change notification so the bound grid rebinds; edits
        /// made inside the existing table raise nothing here.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }


        /// <summary>
        /// Only wires the commands; no rows load until a client is chosen through Client, which
        /// sets ClientId and runs Query.
        /// </summary>
        public CustomerDiscountDetailViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            DetailCommand = new DelegateCommand(Detail);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            ClientCommand = new DelegateCommand(Client);
        }

       
        /// <summary>
        /// Only a confirmed selection changes the client and reloads; cancelling leaves the current
        /// client and rows as they were.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow clientSelectWindow = new ClientSelectWindow();
            if ((bool)clientSelectWindow.ShowDialog())
            {
                ClientId = clientSelectWindow.ClientId;
                ClientName = clientSelectWindow.ClientName;
                Query();
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Discounts are stored as fractions and shown as percentages, so 0.85 becomes 85; Save
            // divides by 100 again. SPECIAL is ✘ when special_discount is null or empty and ✔
            // otherwise. The single ? placeholder takes ClientId.
            string sql = $@"
                select t.id,
                       t.client_id,
                       t.discount0 * 100 as discount0,
                       t.discount1 * 100 as discount1,
                       t.discount2 * 100 as discount2,
                       t.create_user,
                       t.create_date,
                       t.modify_user,
                       t.modify_date,
                       t.status,
                       t.memo,
                       m.id                 express_model_id,
                       m.name               express_model_name,
                       c.name               client_name,
                       c.manager_name,
                       t.special_discount,
                       decode(nvl(length(to_char(t.special_discount)),0),0,'✘','✔') special 
                  from t_client_discount t
                  left join t_express_model m
                    on t.express_model_id = m.id
                  left join t_client c
                    on t.client_id = c.id
                 where t.client_id = ?
                ";
            try
            {
                // The old table is cleared before the request, so if the request throws the grid
                // is left showing the emptied old table.
                DataTable?.Clear();
                DataTable = DataRequest.Query(sql, new object[] { ClientId }, DataColumnUtils.IsSelectedDefaultFalse, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// 服务明细
        /// </summary>
        public void Detail()
        {
            // Without a selected row the command does nothing.
            if (Row != null)
            {
                // The special-discount dialog's view model is seeded with the row's ID and current
                // special text before the dialog is shown.
                CustomerDiscountSpecialWindow win = new CustomerDiscountSpecialWindow();
                (win.DataContext as CustomerDiscountSpecialViewModel).Id = Converter.Convert<int?>(Row["ID"]);
                (win.DataContext as CustomerDiscountSpecialViewModel).Special = Converter.Convert<string>(Row["SPECIAL_DISCOUNT"]);
                // Only a confirmed dialog writes back; the SPECIAL mark is recomputed locally with
                // the same empty-or-not rule as the query's decode, so the grid stays consistent
                // without a reload.
                if ((bool)win.ShowDialog())
                {
                    Row["SPECIAL_DISCOUNT"] = (win.DataContext as CustomerDiscountSpecialViewModel).Special;
                    if (string.IsNullOrEmpty(Row["SPECIAL_DISCOUNT"].ToString()))
                        Row["SPECIAL"] = "✘";
                    else
                        Row["SPECIAL"] = "✔";
                }
            }
        }

       
        /// <summary>
        /// Closes without setting DialogResult, so the caller's ShowDialog returns false.
        /// </summary>
        public void Close(Window win)
        {
            win.Close();
        }
        //增加一行
        public void AddLine()
        {
            // No table exists until Query has run at least once.
            if (DataTable == null)
                return;
            DataRow dr = DataTable.NewRow();
            DataTable.Rows.Add(dr);
            // Copying through the default view makes DataTable a new instance, which raises the
            // notification that makes the grid show the added row; the copy holds the rows in the
            // view's current sort and filter order.
            DataTable = DataTable.DefaultView.ToTable();
        }
        /// <summary>
        /// 删除选中行
        /// </summary>
        public void DeleteLine()
        {
            // Rows are collected first and removed afterwards because removing from Rows while
            // enumerating it throws.
            List<DataRow> delRows = new List<DataRow>();
            foreach (DataRow item in DataTable.Rows)
            {
                // The flag is compared as text, so only a value whose string form is exactly True
                // counts; DBNull gives an empty string and the row is kept.
                if (item["IsSelected"].ToString().Equals("True"))
                {
                    delRows.Add(item);
                }
            }
            foreach (var row in delRows)
            {
                // Removal only changes the table in memory; removed rows are simply absent from
                // what Save later posts.
                DataTable.Rows.Remove(row);
            }
        }
       

        /// <summary>
        /// Checks run in order; the first failure shows a message and returns before anything is
        /// posted, leaving the dialog open.
        /// </summary>
        public void Save(Window win)
        {
            // Percent scale: the grid holds 0 to 100 and storage holds fractions.
            int nhundred = 100;
            if (DataTable == null || DataTable.Rows.Count.Equals(0))
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }
            List<object> l = new List<object>();
            DataRowCollection drc = DataTable.Rows;

            if (!ClientId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Client"));
                return;
            }
            // Keys are the express model ids already accepted; only the keys matter, so a second
            // row with the same model fails validation.
            Dictionary<int?, bool> dItems = new Dictionary<int?, bool>();
            foreach (DataRow dr in drc)
            {
                int? expressModelId = Converter.Convert<int?>(dr["EXPRESS_MODEL_ID"]);
                decimal? discount0 = Converter.Convert<decimal?>(dr["DISCOUNT0"]);
                decimal? discount1 = Converter.Convert<decimal?>(dr["DISCOUNT1"]);
                decimal? discount2 = Converter.Convert<decimal?>(dr["DISCOUNT2"]);
                string special = Converter.Convert<string>(dr["SPECIAL_DISCOUNT"]);


                if (!expressModelId.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ExpressModel"));
                    return;
                }
                // A row needs at least one of the three discounts; empty ones are posted as null.
                if (!discount0.HasValue && !discount1.HasValue && !discount2.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Discount"));
                    return;
                }


                // Bounds are inclusive: 0 and 100 pass, while -1 or 100.5 fail.
                if ((discount0.HasValue && (discount0 < 0 || discount0 > nhundred))
                        || (discount1.HasValue && (discount1 < 0 || discount1 > nhundred))
                        || (discount2.HasValue && (discount2 < 0 || discount2 > nhundred)))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Discount"));
                    return;
                }


                if (dItems.ContainsKey(expressModelId))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Repeat", "Lang.ExpressModel"));
                    return;
                }


                // Example: 85 becomes 0.85 and 7.5 becomes 0.075; empty discounts stay null.
                discount0 = discount0.HasValue ? discount0 / (decimal)nhundred : discount0;
                discount1 = discount1.HasValue ? discount1 / (decimal)nhundred : discount1;
                discount2 = discount2.HasValue ? discount2 / (decimal)nhundred : discount2;

                // The anonymous type's member names become the JSON property names in the posted
                // body.
                var item = new
                {
                    expressModelId = Converter.Convert<int?>(dr["EXPRESS_MODEL_ID"]),
                    discount0 = discount0,
                    discount1 = discount1,
                    discount2 = discount2,
                    special = special

                };

                dItems[item.expressModelId] = true;
                l.Add(item);
            }
            // The whole table for the client goes in one request, as clientId plus discountTable.
            var data = new
            {
                clientId = ClientId,
                discountTable = l
            };


            string body = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            Result<int?> result = DataRequest.Post<int?>("/client/discount", body, 300000);
            // Success is decided by an exact comparison of the status string with success.
            if (result.Status == "success")
            {

                Toast.Show(Language.Get("Lang.SaveSuccess"));
                // Setting DialogResult closes the dialog and makes its ShowDialog return true; on
                // failure the dialog stays open with the edits intact.
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                return;
            }
        }









    }
}
