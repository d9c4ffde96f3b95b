/*
 * Lets a user load a batch of outbound orders by ID, edit each order's fees, recompute prices from
 * the server and post the edited fees back. Query fills Data from t_sendout_order with every fee
 * twice: an editable column and an _OLD copy that acts as the baseline. ReCalc overwrites only the
 * _OLD columns with server-priced values. Reset copies _OLD back into the editable columns for
 * rows ticked in IsSelected, and Save posts the editable fees and then reloads through Query.
 * Query, ReCalc and Reset run their work on a BackgroundWorker and raise IsLoading for the
 * duration, while Save runs on the calling thread.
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
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using DataAccess = WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// Data is the state every command shares. Until the first Query fills it, Save and ReCalc do
    /// nothing and Reset asks the user to select data.
    /// </summary>
    public class OrderFeeBatchViewModel : NotificationObject
    {
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand ReCalcCommand { get; private set; }
        /// <summary>
        /// Both grid commands act on the DataGrid's current cell selection and write through each
        /// cell's DataRowView, not through Data directly.
        /// </summary>
        public DelegateCommand<DataGrid> KeyDownPasteCommand { get; private set; }
        public DelegateCommand<DataGrid> KeyDownDeleteCommand { get; private set; }
        public DelegateCommand ResetCommand { get; private set; }


        /// <summary>
        /// Set once in the constructor from the W_Billing permission; nothing here changes it
        /// afterwards.
        /// </summary>
        private Visibility _feeVisibility;
        public Visibility FeeVisibility
        {
            get { return _feeVisibility; }
            set { _feeVisibility = value; RaisePropertyChanged("FeeVisibility"); }
        }
        /// <summary>
        /// Raw comma-separated input. Query trims, splits and filters it on each call, so it may
        /// contain blanks and stray spaces.
        /// </summary>
        private string _ids;
        public string Ids
        {
            get { return _ids; }
            set { _ids = value; RaisePropertyChanged("Ids"); }
        }
        /// <summary>
        /// Set true at the start of each background job. It goes back to false in the job's
        /// completion handler, which runs whether or not the job's catch fired.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// Replaced wholesale by each Query. ReCalc, Reset and the grid commands change rows in
        /// place, which never goes through this setter.
        /// </summary>
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }
        public OrderFeeBatchViewModel()
        {
            // The commands are created either way; the permission only decides the FeeVisibility
            // value.
            if (UserPermition.HasPermition("W_Billing"))
                FeeVisibility = Visibility.Visible;
            else
                FeeVisibility = Visibility.Collapsed;
            RefreshCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand(Save);
            ReCalcCommand = new DelegateCommand(ReCalc);
            KeyDownPasteCommand = new DelegateCommand<DataGrid>(KeyDownPaste);
            KeyDownDeleteCommand = new DelegateCommand<DataGrid>(KeyDownDelete);
            ResetCommand = new DelegateCommand(Reset);
        }
        public void Query()
        {
            // Blank or null input returns before Data is cleared, so the previous result stays in
            // Data.
            if (Ids == null || string.IsNullOrWhiteSpace(Ids))
                return;
            // Example: "A1, ,B-2 ,x y" splits into "A1", " ", "B-2 " and "x y". The blank piece is
            // skipped, "B-2" is kept after trimming, and "x y" fails the character check below,
            // which leaves A1 and B-2.
            var arr = System.Text.RegularExpressions.Regex.Split(Ids.Trim(), ",", RegexOptions.IgnorePatternWhitespace);
            var itemList = new List<string>();
            foreach (var item in arr)
            { 
                if(!item.ToString().Trim().Equals(""))
                {
                    var singleWaybill = item.ToString().Trim();
                    //处理一下退件单号
                    var returnNo = WaybillNumberRule.ReturnNo(singleWaybill);
                    //处理退件
                    if (!string.IsNullOrEmpty(returnNo))
                    {
                        singleWaybill = returnNo;
                    }
                    // Only letters, digits, underscore and hyphen pass, and other entries are
                    // dropped without a message. The surviving entries are spliced into the SQL
                    // text below rather than bound as parameters, so this check limits which
                    // characters can reach it.
                    if (!Regex.IsMatch(singleWaybill, "^[A-Za-z0-9_-]+$"))
                        continue;
                    itemList.Add(singleWaybill);
                }
            }
            // The IN condition is built over o.ID, so entries are matched against the order ID
            // column, not waybill_num.
            string strSQLIn = SqlUtils.getOracleSQLIn(itemList, "o.ID");
            var paramter = string.Format("where ({0})", strSQLIn);
            // Clearing the old table before the worker starts empties it at once instead of when
            // the new table arrives. On the first call Data is null and ?. skips this step.
            this.Data?.Clear();
            var w = new System.ComponentModel.BackgroundWorker();
            w.DoWork += (sender, e)  =>
            {
                try
                {
                    IsLoading = true; 
                    // Each fee is selected twice, once as the editable column and once as an _OLD
                    // copy with the same value; the _OLD set is what Reset restores and what
                    // ReCalc overwrites. decode(x, 0, 0, x) yields x in each case, and to_number
                    // makes the column numeric.
                    string query = string.Format(@"
                                                select o.id,
                                                       o.amount total_amount,
                                                       o.waybill_num,
                                                       to_number(decode(o.fuel_fee, 0, 0, o.fuel_fee)) as fuel_fee,
                                                       to_number(decode(o.pick_fee, 0, 0, o.pick_fee)) as pick_fee,
                                                       to_number(decode(o.ship_fee, 0, 0, o.ship_fee)) as ship_fee,
                                                       to_number(decode(o.pack_fee, 0, 0, o.pack_fee)) as pack_fee,
                                                       to_number(decode(o.check_fee, 0, 0, o.check_fee)) as check_fee,
                                                       to_number(decode(o.remote_fee, 0, 0, o.remote_fee)) as remote_fee,
                                                       to_number(decode(o.other_fee, 0, 0, o.other_fee)) as other_fee,
                                                       to_number(decode(o.insurance, 0, 0, o.insurance)) as insurance_fee,
                                                       to_number(decode(o.tariff_fee, 0, 0, o.tariff_fee)) as tariff_fee,
                                                       to_number(decode(o.non_standard_fee, 0, 0, o.non_standard_fee)) as non_standard_fee,
                                                       to_number(decode(o.discount, 0, 0, o.discount)) as discount,
       
                                                       to_number(decode(o.amount,0,0,o.amount)) as total_amount_old,
                                                       to_number(decode(o.fuel_fee, 0, 0, o.fuel_fee)) as fuel_fee_old,
                                                       to_number(decode(o.pick_fee, 0, 0, o.pick_fee)) as pick_fee_old,
                                                       to_number(decode(o.ship_fee, 0, 0, o.ship_fee)) as ship_fee_old,
                                                       to_number(decode(o.pack_fee, 0, 0, o.pack_fee)) as pack_fee_old,
                                                       to_number(decode(o.check_fee, 0, 0, o.check_fee)) as check_fee_old,
                                                       to_number(decode(o.remote_fee, 0, 0, o.remote_fee)) as remote_fee_old,
                                                       to_number(decode(o.other_fee, 0, 0, o.other_fee)) as other_fee_old,
                                                       to_number(decode(o.insurance, 0, 0, o.insurance)) as insurance_fee_old,
                                                       to_number(decode(o.tariff_fee, 0, 0, o.tariff_fee)) as tariff_fee_old,
                                                       to_number(decode(o.non_standard_fee, 0, 0, o.non_standard_fee)) as non_standard_fee_old,
                                                       to_number(decode(o.discount, 0, 0, o.discount)) as discount_old
                                                  from t_sendout_order o {0}", paramter);
                    // The unquoted aliases come back upper-case, which is why the other methods
                    // index rows as PICK_FEE, PICK_FEE_OLD and so on. Reset parses an IsSelected
                    // column in every row of this table, so the returned table must carry that
                    // column.
                    Data = DataAccess.DataRequest.Query(query, DataColumnUtils.IsSelectedDefaultFalse,true);
                }
                catch (Exception ex)
                {
                    // A failed query leaves Data as the cleared table (or null), and the
                    // completion handler still clears IsLoading.
                    MessageBox.Show(ex.Message);
                }
            };
            w.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false;
            };
            // Query returns as soon as the worker starts; Data is assigned later, from the worker
            // thread.
            w.RunWorkerAsync();
        }
        public void Save()
        {
            if (Data == null)
                return;
            var subList = new List<dynamic>();
            // The batch holds one entry per row, edited or not, so the whole table is posted each
            // time. Only the pick, ship, remote, other, insurance, non-standard and discount fees
            // are sent; fuel, pack, check, tariff and the total are not in the payload.
            foreach (DataRow row in Data.Rows)
            {
                // sendoutOid, waybillId, status and userId go out as fixed zeros. The value read
                // from the ID column is what identifies each order.
                var sub = new { 
                    id= Converter.Convert<int?>(row["ID"]),
                    pickupFee = Converter.Convert<decimal?>(row["PICK_FEE"]),
                    shipFee = Converter.Convert<decimal?>(row["SHIP_FEE"]),
                    remoteFee = Converter.Convert<decimal?>(row["REMOTE_FEE"]),
                    otherFee = Converter.Convert<decimal?>(row["OTHER_FEE"]),
                    insuranceFee = Converter.Convert<decimal?>(row["INSURANCE_FEE"]),
                    nonStandardFee = Converter.Convert<decimal?>(row["NON_STANDARD_FEE"]),
                    discount = Converter.Convert<decimal?>(row["DISCOUNT"]),
                    sendoutOid = 0,
                    waybillId = 0,
                    status = 0,
                    userId = 0
                };
                subList.Add(sub);
            }
            try
            {
                string json = JsonConvert.SerializeObject(subList);
                // The third argument, 300000, is passed to the request as it stands. The call
                // returns its result directly, so Save waits on it on the calling thread.
                var result = DataRequest.Post<int?>("/welrino/sendout/update/fee/batch", json, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Reloading after a successful save re-reads every fee, so the _OLD baseline
                    // now matches the saved values. The reload uses whatever Ids holds at this
                    // point.
                    Query();
                }
                else
                {
                    // On failure Data and its edits stay as they are, so the same batch can be
                    // saved again.
                    MessageBox.Show($"{Language.Get("Lang.SaveFailed")}{result.Message}");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void ReCalc()
        {
            if (Data == null)
                return;

            var w = new System.ComponentModel.BackgroundWorker();
            w.DoWork += (sender, e) =>
            {
                try
                {
                    IsLoading = true;
                    // Rows are priced one at a time, with a separate POST for each. A row whose
                    // request fails shows a message and the loop moves on, but an exception ends
                    // the loop and leaves the later rows untouched.
                    foreach (DataRow row in Data.Rows)
                    { 
                        var waybillNum = Converter.Convert<string>(row["WAYBILL_NUM"]);
                        var p = new { waybillNum };
                        var result = DataRequest.Post<Dictionary<string, object>>("/welrino/sendout/price", JsonConvert.SerializeObject(p), 300000);
                        if (result.Status == "success")
                        {
                            // Only the _OLD columns change here. The editable fees keep the user's
                            // values until Reset copies this baseline over them for selected rows.
                            var data = result.Data;
                            row["INSURANCE_FEE_OLD"] = Converter.Convert<decimal?>(data["insuranceFee"]) ?? 0;
                            row["PICK_FEE_OLD"] = Converter.Convert<decimal?>(data["pickFee"]) ?? 0;
                            row["SHIP_FEE_OLD"] = Converter.Convert<decimal?>(data["shipFee"]) ?? 0;
                            row["REMOTE_FEE_OLD"] = Converter.Convert<decimal?>(data["remoteFee"]) ?? 0;
                            row["OTHER_FEE_OLD"] = Converter.Convert<decimal?>(data["otherFee"]) ?? 0;
                            row["NON_STANDARD_FEE_OLD"] = Converter.Convert<decimal?>(data["nonStandardFee"]) ?? 0;
                            row["DISCOUNT_OLD"] = Converter.Convert<decimal?>(data["discount"]) ?? 0;
                            // The four fees that are not read from the price response are set to
                            // zero in the baseline.
                            row["PACK_FEE_OLD"] = 0;
                            row["CHECK_FEE_OLD"] = 0;
                            row["FUEL_FEE_OLD"] = 0;
                            row["TARIFF_FEE_OLD"] = 0;

                            // A null value in the response counts as 0 through ??. A key missing
                            // from the response throws, which ends the loop through the catch
                            // below.
                            var insuranceFee = Converter.Convert<decimal?>(data["insuranceFee"]) ?? 0;
                            var pickFee = Converter.Convert<decimal?>(data["pickFee"]) ?? 0;
                            var shipFee = Converter.Convert<decimal?>(data["shipFee"]) ?? 0 ;
                            var remoteFee = Converter.Convert<decimal?>(data["remoteFee"]) ?? 0;
                            var otherFee = Converter.Convert<decimal?>(data["otherFee"]) ?? 0;
                            var nonStandardFee = Converter.Convert<decimal?>(data["nonStandardFee"]) ?? 0;
                            var discount = 0;

                            decimal? fuelFee = 0;
                            decimal? packFee = 0;
                            decimal? checkFee = 0;
                            decimal? tariffFee = 0;

                            // Example: insurance 2, pick 5, ship 10 and all other terms 0 give a
                            // TOTAL_AMOUNT_OLD of 17. The discount term here is the local 0, so
                            // the discount stored in DISCOUNT_OLD does not enter this total.
                            var totalAmount = (decimal?)(insuranceFee +
                                       pickFee +
                                       shipFee +
                                       remoteFee +
                                       packFee +
                                       otherFee +
                                       nonStandardFee +
                                       fuelFee +
                                       tariffFee +
                                       checkFee + discount);
                            row["TOTAL_AMOUNT_OLD"] = totalAmount ?? 0;
                        }
                        else
                        {
                            MessageBox.Show($"{waybillNum}{Language.Get("Lang.RunFailed")}:{result.Message}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            w.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false;
            }; w.RunWorkerAsync();
        }
        private void KeyDownPaste(DataGrid dg)
        {
            // Paste acts only when the whole clipboard text parses as one decimal in the current
            // culture. "12.5" puts 12.5 into every selected cell, while text copied from several
            // cells, such as "1\t2", fails the parse and changes nothing.
            var paste = System.Windows.Clipboard.GetText();
            decimal number;
            if (decimal.TryParse(paste, out number))
            {
                foreach (DataGridCellInfo cellInfo in dg.SelectedCells)
                {
                    try
                    {
                        // The target column is the path of the grid column's clipboard binding. A
                        // column without a Binding, an item that is not a DataRowView, or a write
                        // the DataColumn rejects throws, and the empty catch skips that cell.
                        var column = (cellInfo.Column.ClipboardContentBinding as Binding).Path.Path;
                        (cellInfo.Item as DataRowView).Row[column] = number;
                    }
                    catch (Exception)
                    { }
                }
            }
        }
        private void KeyDownDelete(DataGrid dg)
        {
            // Each selected cell's column is set to DBNull, with the same path lookup and the same
            // silent skipping as KeyDownPaste.
            foreach (DataGridCellInfo cellInfo in dg.SelectedCells)
            {
                try
                {
                    var column = (cellInfo.Column.ClipboardContentBinding as Binding).Path.Path;
                    (cellInfo.Item as DataRowView).Row[column] = DBNull.Value;
                }
                catch (Exception)
                { }
            }
        }
        private void Reset()
        {
            try
            {
                var errorMsg = "";
                // The Where is lazy: Count() runs it once here, and the worker's loop runs it
                // again. A row whose IsSelected is DBNull becomes an empty string, which
                // bool.Parse rejects, so the outer catch shows the RunFailed message.
                var dataList = Data?.AsEnumerable().Where(i =>bool.Parse( i["IsSelected"].ToString()));
                if (dataList != null&& dataList.Count()>0)
                {
                    var w = new System.ComponentModel.BackgroundWorker();
                    w.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true; 
                            foreach (var row in dataList)
                            {
                                for (int i = 0; i < Data.Rows.Count; i++)
                                {
                                    if(Data.Rows[i]["WAYBILL_NUM"]==row["WAYBILL_NUM"])
                                    { 
                                        // Each matched row gets twelve columns, every editable fee
                                        // plus TOTAL_AMOUNT, from their _OLD values. After ReCalc
                                        // this applies the recomputed prices; otherwise it undoes
                                        // the edits made since the last Query.
                                        Data.Rows[i]["PICK_FEE"] = Data.Rows[i]["PICK_FEE_OLD"] ;
                                        Data.Rows[i]["SHIP_FEE"] = Data.Rows[i]["SHIP_FEE_OLD"];
                                        Data.Rows[i]["REMOTE_FEE"] = Data.Rows[i]["REMOTE_FEE_OLD"];
                                        Data.Rows[i]["OTHER_FEE"] = Data.Rows[i]["OTHER_FEE_OLD"];
                                        Data.Rows[i]["INSURANCE_FEE"] = Data.Rows[i]["INSURANCE_FEE_OLD"];
                                        Data.Rows[i]["NON_STANDARD_FEE"] = Data.Rows[i]["NON_STANDARD_FEE_OLD"];
                                        Data.Rows[i]["DISCOUNT"] = Data.Rows[i]["DISCOUNT_OLD"];
                                        Data.Rows[i]["FUEL_FEE"] = Data.Rows[i]["FUEL_FEE_OLD"];
                                        Data.Rows[i]["PACK_FEE"] = Data.Rows[i]["PACK_FEE_OLD"];
                                        Data.Rows[i]["CHECK_FEE"] = Data.Rows[i]["CHECK_FEE_OLD"];
                                        Data.Rows[i]["TARIFF_FEE"] = Data.Rows[i]["TARIFF_FEE_OLD"];
                                        Data.Rows[i]["TOTAL_AMOUNT"] = Data.Rows[i]["TOTAL_AMOUNT_OLD"];
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    w.RunWorkerCompleted += (sender, e) =>
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            MessageBox.Show(errorMsg);
                        }
                        IsLoading = false;
                    };
                    w.RunWorkerAsync();
                }
                else
                {
                    // Reached when Data is null or when no row is ticked.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                MessageBox.Show($"{Language.Get("Lang.RunFailed")}:{ex.Message}");
            }
        }
    }
}
