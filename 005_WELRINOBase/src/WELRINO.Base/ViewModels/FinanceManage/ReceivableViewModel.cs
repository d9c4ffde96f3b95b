/*
 * Manages the receivable payment lines of one client bill for a grid and its edit fields. Query
 * reads the bill's lines from t_client_bill_receivable into the in-memory Data table. It fills
 * each line's remaining balance by looking up the client's pay account and posting it to
 * /fm/findPayAccount, then appends a pay-type-0 main-wallet row when the bill has no such line.
 * Selecting a row copies its columns into PayMethod, Money, Instructions and RemainAmountText,
 * which Meun's Save and Modify branches post back. After a successful Save, Modify, Delete or
 * AutomaticGeneration, Data is cleared and Query runs again. BillId, ClientId, AmountReceivable,
 * BillStatus and BillType are read by the queries and checks, so they need their values before
 * Query or any menu command runs.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class ReceivableViewModel : NotificationObject
    {
        /// <summary>
        /// The value "1" makes Save, Modify, Delete and AutomaticGeneration stop with the
        /// Lang.BillPaid message; any other value, including null, lets them continue.
        /// </summary>
        private string _billStatus;

        public string BillStatus
        {
            get { return _billStatus; }
            set
            {
                _billStatus = value;
                RaisePropertyChanged("BillStatus");
            }
        }

        /// <summary>
        /// Bill total that Query subtracts the loaded line amounts from; a null total makes that
        /// difference null under nullable arithmetic.
        /// </summary>
        private decimal? _amountReceivable;

        public decimal? AmountReceivable
        {
            get { return _amountReceivable; }
            set
            {
                _amountReceivable = value;
                RaisePropertyChanged("AmountReceivable");
            }
        }

        /// <summary>
        /// Query sets this twice: first to AmountReceivable minus the summed line amounts, then to
        /// the balance fetched for the main-wallet account. Delete and Clear copy its current value
        /// into RemainAmountText.
        /// </summary>
        private decimal? _mainWallet;

        public decimal? MainWallet
        {
            get { return _mainWallet; }
            set
            {
                _mainWallet = value;
                RaisePropertyChanged("MainWallet");
            }
        }

        /// <summary>
        /// Selected grid row: SelectionChanged copies from it, FindRemainAmount writes its
        /// REMAINAMOUNT column, and Modify sends its ID.
        /// </summary>
        private DataRowView _row;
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
        /// Pay type in the edit fields; 0 marks the main-wallet line, which Save and Modify refuse,
        /// and Delete and Clear reset the field to 0.
        /// </summary>
        private int? _payMethod;
        public int? PayMethod
        {
            get { return _payMethod; }
            set
            {
                _payMethod = value;
                RaisePropertyChanged("PayMethod");
            }
        }
        /// <summary>
        /// Amount as typed text; Save and Modify convert it to decimal? and stop with
        /// Lang.TheAmountCannotNull when the converted value is empty.
        /// </summary>
        private string _money;
        public string Money
        {
            get { return _money; }
            set
            {
                _money = value;
                RaisePropertyChanged("Money");
            }
        }
        private string _instructions;
        public string Instructions
        {
            get { return _instructions; }
            set
            {
                _instructions = value;
                RaisePropertyChanged("Instructions");
            }
        }

        private string _remainAmountText;
        public string RemainAmountText
        {
            get { return _remainAmountText; }
            set
            {
                _remainAmountText = value;
                RaisePropertyChanged("RemainAmountText");
            }
        }

        /// <summary>
        /// Grid source whose columns are fixed in the constructor. Query only appends to it, so
        /// every reload clears it first; Query can also replace it with a new table instance.
        /// </summary>
        private DataTable _data;

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        private int _billId;

        public int BillId
        {
            get { return _billId; }
            set
            {
                _billId = value;
                RaisePropertyChanged("BillId");
            }
        }


        private string _billType;

        public string BillType
        {
            get { return _billType; }
            set
            {
                _billType = value;
                RaisePropertyChanged("BillType");
            }
        }


        private int _clientId;

        public int ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }



        public DelegateCommand AutomaticGenerationCommand { get; private set; }
        public DelegateCommand SelectionChangeCommand { get; private set; }
        public DelegateCommand FindRemainAmountCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// Receives the menu button's string parameter; Meun acts on "Save", "Modify", "Delete" and
        /// "Clear" and ignores any other string.
        /// </summary>
        public DelegateCommand<string> MeunCommand { get; private set; }
        public ReceivableViewModel()
        {
            MeunCommand = new DelegateCommand<string>(Meun);
            // REMAINAMOUNT is typed decimal and is filled per pay type; IsSelected holds the
            // checkbox state that the Delete branch reads.
            Data = new DataTable();
            Data.Columns.Add("ID", typeof(int));
            Data.Columns.Add("PAY_TYPE", typeof(int));
            Data.Columns.Add("AMOUNT", typeof(string));
            Data.Columns.Add("DESCRIPTION", typeof(string));
            Data.Columns.Add("REMAINAMOUNT", typeof(decimal));
            Data.Columns.Add("IsSelected", typeof(Boolean));
            QueryCommand = new DelegateCommand(Query);
            FindRemainAmountCommand = new DelegateCommand(FindRemainAmount);
            SelectionChangeCommand = new DelegateCommand(SelectionChanged);
            AutomaticGenerationCommand = new DelegateCommand(AutomaticGeneration);
        }

        /// <summary>
        /// Refreshes the selected row's REMAINAMOUNT from its PAY_TYPE: 0 looks up the account
        /// whose bill type is null, 1 the account with bill type "1103", and 2 stores zero. Any
        /// other pay type leaves the column unchanged.
        /// </summary>
        public void FindRemainAmount()
        {
           if (Converter.Convert<int>(Converter.Convert<int>(Row["PAY_TYPE"])) == 0)
            {
                RemainAmount(null);
            }
            else if (Converter.Convert<int>(Row["PAY_TYPE"]) == 1)
            {
                RemainAmount("1103");
            }
            else if(Converter.Convert<int>(Row["PAY_TYPE"]) == 2)
            {
                Row["REMAINAMOUNT"] = Converter.Convert<Decimal>(0);
            }
        }

        /// <summary>
        /// Asks the server to generate receivable lines for the current bill, then reloads the
        /// grid. Any exception is caught and shown together with the Lang.GenerationFailure text.
        /// </summary>
        public void AutomaticGeneration()
        {
            try
            {
                if (BillStatus == "1")
                {
                    MessageBox.Show(Language.Get("Lang.BillPaid"));
                    return;
                }
                // The single bill id is wrapped in a list, so the body is a JSON array; for BillId
                // 42 it is [{"id":42}].
                List<Object> list = new List<Object>();
                var objDeleteReceivable = new { id = BillId };
                list.Add(objDeleteReceivable);
                string jsonStr = JsonConvert.SerializeObject(list);
                var result = DataRequest.Post<int?>("/fm/clientBill/generateReceivable", jsonStr, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.Success"));
                    // Query appends rows without removing any, so the old rows are cleared first
                    // to avoid duplicates.
                    Data.Clear();
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.Failed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Language.Get("Lang.GenerationFailure") + ex.ToString());
            }
        }

        /// <summary>
        /// Copies the selected row's four columns into the edit fields; with no selection the
        /// fields keep their previous values.
        /// </summary>
        public void SelectionChanged()
        {
            if (Row != null)
            {
                PayMethod = Converter.Convert<int?>(Row["PAY_TYPE"]);
                Money = Row["AMOUNT"].ToString();
                Instructions = Row["DESCRIPTION"].ToString();
                RemainAmountText = Row["REMAINAMOUNT"].ToString();
            }
        }

        /// <summary>
        /// Returns a client's remaining balance without touching Row, so Query can use it for rows
        /// that are not yet in Data. It first selects pay_account from t_client_payment for
        /// ClientId: a null type matches rows whose bill_type is null, and any other type matches
        /// that exact bill type. It then posts the client id and account to /fm/findPayAccount. It
        /// returns zero when the table is null or the post does not report success.
        /// </summary>
        public decimal GetRemainAmount(string type)
        {
            string sql1 = null;
            if (type == null)
            {
                sql1 = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type is null", ClientId);
            }
            else
            {
                sql1 = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type ='{1}'", ClientId, type);
            }
            DataTable table = DataRequest.Query(sql1, true);
            string payAccount = null;
            // When several payment rows match, the loop keeps the last account. When none match,
            // payAccount stays null and is still posted, e.g. {"clientId":"7","payAccount":null}.
            if (table != null)
            {
                foreach (DataRow row1 in table.Rows)
                {
                    payAccount = row1["PAY_ACCOUNT"].ToString();
                }
                var dic = new Dictionary<string, string>()
                {
                    {"clientId",ClientId.ToString()},{"payAccount",payAccount}
                };
                var dt = JsonConvert.SerializeObject(dic);
                var result = DataRequest.Post<string>("/fm/findPayAccount", dt, 300000);
                if (result.Status == "success")
                {
                    return Converter.Convert<decimal>(result.Data.ToString());
                }
            }
            return Decimal.Zero;
        }

        /// <summary>
        /// Runs the same lookup as GetRemainAmount but writes the result straight into the selected
        /// row. It posts only when at least one payment row matched. When no row matched or the
        /// post failed, total stays 0 and the column is set to 0.
        /// </summary>
        public void RemainAmount(string type)
        {
            string sql1 = null;
            decimal total = 0;
            if (type == null)
            {
                sql1 = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type is null", ClientId);
            }
            else
            {
                sql1 = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type ='{1}'", ClientId, type);
            }
            DataTable table = DataRequest.Query(sql1, true);
            string payAccount = null;
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row1 in table.Rows)
                {
                    payAccount = row1["PAY_ACCOUNT"].ToString();
                }
                var dic = new Dictionary<string, string>()
                {
                    {"clientId",ClientId.ToString()},{"payAccount",payAccount}
                };
                var dt = JsonConvert.SerializeObject(dic);
                var result = DataRequest.Post<string>("/fm/findPayAccount", dt, 300000);
                if (result.Status == "success")
                {
                    total = Converter.Convert<decimal>(result.Data.ToString());
                }
            }
            Row["REMAINAMOUNT"] = total;
        }

        /// <summary>
        /// Rebuilds the grid for BillId. Each loaded line gets a remaining balance chosen by its
        /// pay type: 0 uses the null-bill-type account, 1 uses bill type "1103", and 2 uses zero. A
        /// main-wallet row is then built from the unpaid remainder and the main-wallet balance.
        /// Callers clear Data first because rows are only appended.
        /// </summary>
        public void Query()
        {
            // Running total of line amounts; a single line with a null amount makes the whole sum
            // null.
            decimal? paySum = 0;
            string sql = string.Format(@"SELECT t.id, t.pay_type, t.amount, t.description
                                         FROM t_client_bill_receivable t
                                         where t.bill_id = '{0}'
                                         ",BillId);
            var temp = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
            foreach (DataRow tempRow in temp.Rows)
            {
                var row = Data.NewRow();

                row["ID"] = Converter.Convert<int>(tempRow["ID"]);
                paySum += Converter.Convert<decimal?>(tempRow["AMOUNT"]);
                tempRow["PAY_TYPE"].ToString();
                row["PAY_TYPE"] = Converter.Convert<int?>(tempRow["PAY_TYPE"]);
                row["AMOUNT"] = Converter.Convert<string>(tempRow["AMOUNT"]);
                row["DESCRIPTION"] = Converter.Convert<string>(tempRow["DESCRIPTION"]);
                if (Converter.Convert<int>(row["PAY_TYPE"]) == 0)
                {
                    row["REMAINAMOUNT"] = GetRemainAmount(null);
                }
                if (Converter.Convert<int>(row["PAY_TYPE"]) == 1)
                {
                    row["REMAINAMOUNT"] = GetRemainAmount(Converter.Convert<string>("1103"));
                }          
                if (Converter.Convert<int>(row["PAY_TYPE"]) == 2)
                {
                    row["REMAINAMOUNT"] = 0;
                }
                Data.Rows.Add(row);
            }
            // The main-wallet row has PAY_TYPE 0 and no ID, which is why the Delete branch skips
            // it.
            var newRow = Data.NewRow();
            newRow["PAY_TYPE"] = 0;
            // Example: AmountReceivable 100 with lines of 30 and 20 gives paySum 50, so this row's
            // AMOUNT starts at 50.
            MainWallet = AmountReceivable - paySum;
            newRow["AMOUNT"] = MainWallet;
            // Same main-wallet account lookup as GetRemainAmount(null), but the balance is stored
            // directly in the new row's REMAINAMOUNT.
            string sql2 = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type is null" ,ClientId);
            DataTable table = DataRequest.Query(sql2,true);
            string payAccount = null;
            if (table != null)
            {
                foreach (DataRow row1 in table.Rows)
                {
                    payAccount = row1["PAY_ACCOUNT"].ToString();
                }
                var dic = new Dictionary<string, string>()
                {
                    {"clientId",ClientId.ToString()},{"payAccount",payAccount}
                };
                var dt = JsonConvert.SerializeObject(dic);
                var result = DataRequest.Post<string>("/fm/findPayAccount", dt, 300000);
                if (result.Status == "success")
                {
                    newRow["REMAINAMOUNT"] = Converter.Convert<decimal>(result.Data.ToString());
                }
            }
            // MainWallet now holds the fetched balance instead of the remainder. The balance is
            // also shown as RemainAmountText, which runs before the early return below, so
            // Delete's earlier RemainAmountText value is always replaced.
            MainWallet = Converter.Convert<decimal?>(newRow["REMAINAMOUNT"]);
            paySum = MainWallet;
            RemainAmountText = paySum.ToString();
            // Both PAY_TYPE values are boxed ints, so object.Equals compares them by value. If any
            // loaded line already has pay type 0, the new row is discarded and the method returns
            // without setting PayMethod, Money or Instructions.
            foreach (DataRow row in Data.Rows)
            {
                if (object.Equals(row["PAY_TYPE"], newRow["PAY_TYPE"]))
                {
                    return ;
                }
            }
            Data.Rows.Add(newRow);
            PayMethod = 0;
            // Replacing Data with a new table built from its default view raises the Data change
            // notification, so bound controls switch to the new instance.
            Data = Data.DefaultView.ToTable();
            if (Data != null)
            {
                // Loads the main-wallet row's amount and description into the edit fields; a
                // DBNull description becomes an empty string through ToString.
                foreach (DataRow row in Data.Rows)
                {
                    if (Converter.Convert<int>(row["PAY_TYPE"]) == 0)
                    {
                        paySum = Converter.Convert<decimal?>(row["AMOUNT"]);
                        Money = paySum.ToString();
                        Instructions = row["DESCRIPTION"].ToString();
                    }
                }
            }        
        }

        /// <summary>
        /// Returns true when the bill already has at least one line with this pay type; a null pay
        /// type matches lines whose pay_type is null. Save uses it to allow one line per pay type.
        /// </summary>
        public bool IsExist(int? pay_type)
        {
            var where = "";
            if (!pay_type.HasValue)
            {
                where = string.Format(@" SELECT *
                           FROM t_client_bill_receivable t
                          where t.bill_id = '{0}'
                            and t.pay_type is null
                                    ", BillId);
            }
            else
            {
                where = string.Format(@" SELECT *
                           FROM t_client_bill_receivable t
                          where t.bill_id = '{0}'
                            and t.pay_type = {1}", BillId, pay_type);
            }
            var sql = DataRequest.Query(where, true);
            if (sql.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        public void Meun(string type)
        {
            switch (type)
            {
                // The checks run in this order, and the first one that fails shows its message and
                // stops: paid bill, pay type 1 on a "ZZ-EUB" bill, main-wallet pay type, pay type
                // already present, missing amount.
                case "Save":
                    {
                        if (BillStatus == "1")
                        {
                            MessageBox.Show(Language.Get("Lang.BillPaid"));
                            return;
                        }
                        // Serialized as, for example,
                        // {"billId":42,"payType":1,"amount":12.5,"instructions":"x"}.
                        var objAddReceivable = new { billId = BillId, payType = PayMethod, amount = Converter.Convert<decimal?>(Money), instructions = Instructions };
                        if (BillType == "ZZ-EUB")
                        {
                            if (objAddReceivable.payType == 1)
                            {
                                MessageBox.Show(Language.Get("Lang.EUBNoCompensation"));
                                return;
                            }
                        }
                        if (PayMethod == 0)
                        {
                            MessageBox.Show(Language.Get("Lang.DefaultPaymentMainWallet"));
                            return;
                        }
                        if (IsExist(PayMethod))
                        {
                            MessageBox.Show(Language.Get("Lang.PayMentExists"));
                            return;
                        }
                        if (!objAddReceivable.amount.HasValue)
                        {
                            MessageBox.Show(Language.Get("Lang.TheAmountCannotNull"));
                            return;
                        }
                        string jsonStr = JsonConvert.SerializeObject(objAddReceivable);
                        var result = DataRequest.Post<int?>("/fm/clientBill/addReceivable", jsonStr, 300000);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.SaveSuccess"));
                            Data.Clear();
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.SaveFailed")+ " "+result.Message);
                        };
                        break;
                    }
                // Runs the same checks as Save except the duplicate pay-type test, and also
                // requires a selected row with a non-null ID. The payload is the Save payload plus
                // the row's id. Exceptions are shown in full.
                case "Modify":
                    {
                        if (BillStatus == "1")
                        {
                            MessageBox.Show(Language.Get("Lang.BillPaid"));
                            return;
                        }
                        if (Row == null)
                        {
                            MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                            return;
                        }
                        try
                        {
                            var objModReceivable = new { id = Converter.Convert<int?>(Row["ID"]), billId = BillId, payType = PayMethod, amount = Converter.Convert<decimal?>(Money), instructions = Instructions };
                            if (BillType == "ZZ-EUB")
                            {
                                if (objModReceivable.payType == 1)
                                {
                                    MessageBox.Show(Language.Get("Lang.EUBNoCompensation"));
                                    return;
                                }
                            }
                            if (PayMethod == 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Alert.CannotUpdate", "Lang.Enum.PaymentMethod.0"));
                                return;
                            }
                            if (!objModReceivable.amount.HasValue)
                            {
                                MessageBox.Show(Language.Get("Lang.TheAmountCannotNull"));
                                return;
                            }
                            if (!objModReceivable.id.HasValue)
                            {
                                MessageBox.Show(Language.Get("Lang.Alert.NotExist", "Lang.Receivable"));
                                return;
                            }
                            string jsonStr = JsonConvert.SerializeObject(objModReceivable);
                            var result = DataRequest.Post<int?>("/fm/clientBill/updateReceivable", jsonStr, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.UpdateSuccess"));
                                Data.Clear();
                                Query();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateFailed")+" "+result.Message);
                            };

                        }

                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                            return;
                        }
                        break;
                    }
                case "Delete":
                    {
                        var row = Data.AsEnumerable().Where(p => Converter.Convert<bool>(p["IsSelected"]));
                        if (row == null || row.Count() <= 0)
                        {
                            var deleteRow = new List<DataRow>();
                            var rows = Data.Rows;
                            foreach (DataRow row1 in rows)
                            {
                                if (row1["IsSelected"].ToString().Equals("True"))
                                {
                                    deleteRow.Add(row1);
                                }
                            }
                            foreach (DataRow row1 in deleteRow)
                            {
                                Data.Rows.Remove(row1);
                            }
                            return;
                        }
                        // Builds one {"id":n} entry for each checked row. The main-wallet row has
                        // no ID, so it is skipped with the Lang.DefaultPaymentMainWallet message.
                        // If every checked row is skipped, nothing is posted.
                        try
                        {
                            if (BillStatus == "1")
                            {
                                MessageBox.Show(Language.Get("Lang.BillPaid"));
                                return;
                            }
                            List<Object> list = new List<Object>();
                            foreach (var item in row)
                            {
                                var objDeleteReceivable = new {
                                    id = Converter.Convert<int?>(item["ID"])
                                    };

                                if (!objDeleteReceivable.id.HasValue)
                                {
                                    MessageBox.Show(Language.Get("Lang.DefaultPaymentMainWallet"));
                                    continue;
                                }
                                list.Add(objDeleteReceivable);
                            }
                            if (list.Count == 0)
                            {
                                return;
                            }
                            string jsonStr = JsonConvert.SerializeObject(list);
                            var result = DataRequest.Post<int?>("/fm/clientBill/deleteReceivable", jsonStr, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                // Resets the edit fields before reloading so they do not keep
                                // values from a line that was just deleted.
                                PayMethod = 0;
                                Money = null;
                                Instructions = null;
                                RemainAmountText = MainWallet.ToString();
                                Data.Clear();
                                Query();

                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") +" "+result.Message);
                            };
                        }

                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }

                        break;
                    }
                // Only resets the edit fields; Data and the server are left untouched.
                case "Clear":
                    {
                        PayMethod = 0;
                        Money = null;
                        Instructions = null;
                        RemainAmountText = MainWallet.ToString();
                        break;
                    }
                 
            }
        }
    }
}
