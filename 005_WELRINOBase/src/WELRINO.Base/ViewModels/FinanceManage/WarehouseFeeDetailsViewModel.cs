/*
 * Loads and edits the warehousing-fee line items of one client bill, chosen by ItemId. Query reads
 * the item rows into DataList and one summary row into DataOne, then copies its volume, billed
 * volume and amount into bindable properties. Menu acts on the rows the user has ticked. "Modify"
 * posts each ticked row to the update endpoint one at a time and re-queries after each success.
 * "Delete" sends all ticked ids in one request and then removes those rows from DataList locally.
 * ItemId must be set before QueryCommand runs, and Menu needs DataList loaded with an IsSelected
 * column.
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
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class WarehouseFeeDetailsViewModel : NotificationObject
    {
        private DataTable _dataList;
        private DataTable _dataOne;

        /// <summary>
        /// The same value filters the line items by item_id and picks the summary row by its id.
        /// </summary>
        private int? _itemId;
        private decimal? _volume;
        private decimal? _weightVolume;
        private decimal? _amount; 

        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// The parameter is matched against "Modify" and "Delete"; any other string does nothing.
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; private set; }


        public DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged(() => DataList); }
        }

        public DataTable DataOne
        {
            get { return _dataOne; }
            set { _dataOne = value; RaisePropertyChanged(() => DataOne); }
        }

        public int? ItemId
        {
            get { return _itemId; }
            set { _itemId = value; RaisePropertyChanged(() => ItemId); }
        }

        public decimal? Volume
        {
            get { return _volume; }
            set { _volume = value; RaisePropertyChanged(() => Volume); }
        }

        public decimal? WeightVolume
        {
            get { return _weightVolume; }
            set { _weightVolume = value; RaisePropertyChanged(() => WeightVolume); }
        }

        public decimal? Amount
        {
            get { return _amount; }
            set { _amount = value; RaisePropertyChanged(() => Amount); }
        }

        public WarehouseFeeDetailsViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.MenuCommand = new DelegateCommand<string>(this.Menu);
        }

        private void Query()
        {
            string sql = string.Format(@"       
                                            select 
                                                   a.id,
                                                   a.item_id,
                                                   a.status,
                                                   a.memo,
                                                   a.sku,
                                                   a.sku_age,
                                                   a.weight,
                                                   a.volume,
                                                   a.quantity from t_bill_warehousing_fee_item a where a.item_id={0}", ItemId);

            DataList = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

            // An empty result only shows a toast; the summary query below still runs.
            if (DataList == null || DataList.Rows.Count == 0)
            {
                Toast.Show(Language.Get("Lang.QueryEmpty"));
            }

            // The billed volume is ceil(volume * 10) / 10, so volume is rounded up to the next
            // tenth. For example, 1.1005 becomes ceil(11.005) / 10 = 12 / 10 = 1.2, and 0.34
            // becomes 0.4.
            string sql2 = string.Format(@"select p.volume,
                                                       decode(sign(p.volume - 1), sign(p.volume - 1), ceil(p.volume * 10) / 10) weight_volume, --计费体积 小于1：向上取整 大于1：如1.1005方 换算成 1.2方
                                                       p.amount from t_client_bill_warehousing_fee p where p.id={0}", ItemId);

            DataOne = DataRequest.Query(sql2, DataColumnUtils.IsSelectedDefaultFalse);

            // With no summary row, Volume, WeightVolume and Amount keep whatever values they held
            // before.
            if (DataOne.Rows.Count > 0)
            {
                // Columns are read by their upper-case names, as the query result returns them.
                Volume = Converter.Convert<decimal?>(DataOne.Rows[0]["VOLUME"]);
                WeightVolume = Converter.Convert<decimal?>(DataOne.Rows[0]["WEIGHT_VOLUME"]);
                Amount = Converter.Convert<decimal?>(DataOne.Rows[0]["AMOUNT"]);
            }
        }
        

        private void Menu(string type)
        {
            if (type == "Modify")
            {
                // A row counts as selected when the text of its IsSelected cell parses as true.
                List<DataRow> list = this.DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                if (list.Count > 0)
                {
                    foreach (System.Data.DataRow dr in list)
                    {
                        // The anonymous object's lower-case property names become the JSON keys
                        // sent to the server.
                        var param = new
                        {
                            id = dr["ID"],
                            sku_age = dr["SKU_AGE"],
                            weight = dr["WEIGHT"],
                            volume = dr["VOLUME"],
                            quantity = dr["QUANTITY"],
                            status = dr["STATUS"],
                            memo = dr["MEMO"],
                        };

                        try
                        {
                            //添加业务参数  
                            string json = JsonConvert.SerializeObject(param);

                            var r = DataRequest.Post<object>("/fm/clientBill/updateWarehousingFee", json, 300000);

                            // Success is recognised only by the exact status string "success";
                            // anything else is reported with the server message.
                            if (r.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                                // Query replaces DataList with fresh rows, but the loop carries on
                                // over the rows captured in list before the reload.
                                Query();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(r.Message));
                            }
                        }
                        catch (Exception e)
                        {

                            // An exception stops the loop, so the remaining ticked rows are not
                            // sent, while rows already updated stay updated.
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }

                }
                else
                {
                    // Nothing is ticked, so no request is made.
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata")); return;
                }
            }

            if (type == "Delete")
            {
                List<DataRow> list = this.DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (list.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> idlist = new List<object>();
                        List<DataRow> ls = new List<DataRow>();
                        foreach (DataRow dr in list)
                        {
                            // Each ID is parsed to a long through its text and wrapped in its own
                            // object. Ids 5 and 7 serialise as [{"id":5},{"id":7}].
                            Dictionary<string, long> dc = new Dictionary<string, long>() { { "id", long.Parse(dr["ID"].ToString()) }, };
                            idlist.Add(dc);
                            // The rows are kept so they can be removed from the grid only after
                            // the server confirms the delete.
                            ls.Add(dr);
                        }

                        try
                        {
                            //添加业务参数  
                            string json = JsonConvert.SerializeObject(idlist);

                            // All ticked ids go in a single request, unlike Modify, which posts
                            // one row at a time.
                            var r = DataRequest.Post<object>("/fm/clientBill/deleteWarehousingFee", json, 300000);

                            if (r.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                // The rows are removed locally without a re-query, so Volume,
                                // WeightVolume and Amount keep their earlier values.
                                foreach (DataRow row in ls)
                                {
                                    this.DataList.Rows.Remove(row);
                                }
                            }
                            else
                            {
                                // On failure no rows are removed from DataList.
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(r.Message));
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception leaves DataList unchanged, because removal only happens
                            // on a success status.
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }

                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata")); return;
                }
            }
        }


    }
}
