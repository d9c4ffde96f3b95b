/*
 * Backs a price-lookup screen: the user narrows a destination list by typing, can pick a client in
 * a modal picker, enters cargo type, weight, dimensions, city, postcode and declared value, and
 * runs a query. Query checks the required inputs, posts them as JSON to the pricing endpoint and
 * refills the shared DataTable in place, one row per returned service. Each row stores the sum of
 * that service's fees. SelectDes rebuilds DesList from the unfiltered SaveDes copy each time it
 * runs and opens the drop-down. The Compute* fee properties end up holding the breakdown of the
 * last returned row only.
 */
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using NPOI.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// 价格查询界面DataContext
    /// </summary>
    public class CheckPriceViewModel : NotificationObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckPriceViewModel()
        {
            // SaveDes is the unfiltered source that SelectDes always filters from, while DesList
            // is the list that gets replaced, so both start with the full list from two separate
            // ProvideValue calls.
            SaveDes = new Data.Destination().ProvideValue();
            DesList = new Data.Destination().ProvideValue();
            SelectDesCommand = new DelegateCommand(SelectDes);
            QueryCommand = new DelegateCommand(Query);
            ClientCommand = new DelegateCommand(Client);
            // Query writes exactly these 11 column names into every row it adds, so renaming a
            // column here without changing Query makes the DataRow indexer throw.
            DataTable = new DataTable();
            // Query sets this to false for every row it adds.
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("estimatedTime", typeof(string));
            DataTable.Columns.Add("expressModel", typeof(string));
            DataTable.Columns.Add("fuelFee", typeof(decimal));
            // Query stores the summed total of all fees in both announceFee and baseFee, not the
            // base fee alone.
            DataTable.Columns.Add("announceFee", typeof(decimal));
            DataTable.Columns.Add("baseFee", typeof(decimal));
            DataTable.Columns.Add("memo", typeof(string));
            DataTable.Columns.Add("description", typeof(string));
            DataTable.Columns.Add("weightLimit", typeof(string));
            DataTable.Columns.Add("volumeLimit", typeof(string));
            DataTable.Columns.Add("lengthLimit", typeof(string));

        }
        /// <summary>
        /// 选择目的地命令
        /// </summary>
        public DelegateCommand SelectDesCommand { get; private set; }
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 选择客户命令
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }

        /// <summary>
        /// 目的地全部数据
        /// </summary>
        private IList<Models.DestinationModel> _saveDes;
        /// <summary>
        /// 目的地全部数据
        /// </summary>
        public IList<Models.DestinationModel> SaveDes
        {
            get
            {
                return _saveDes;
            }
            set
            {
                _saveDes = value;
                RaisePropertyChanged("SaveDes");
            }
        }

        /// <summary>
        /// 目的地集合
        /// </summary>
        private IList<Models.DestinationModel> _desList;
        /// <summary>
        /// 目的地集合
        /// </summary>
        public IList<Models.DestinationModel> DesList
        {
            get
            {
                return _desList;
            }
            set
            {
                // SelectDes replaces this list on every call, so bindings see a new list rather
                // than changes to the old one.
                _desList = value;
                RaisePropertyChanged("DesList");
            }
        }

        /// <summary>
        /// 目的地下拉框是否打开
        /// </summary>
        private bool _isDropDownOpen;

        /// <summary>
        /// 目的地下拉框是否打开
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return _isDropDownOpen;
            }
            set
            {
                // SelectDes sets this to true, and nothing in this class sets it back to false.
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }
        /// <summary>
        /// 表格list数据
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// 表格list数据
        /// </summary>

        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                // Query clears and refills the existing table instead of assigning a new one, so a
                // query does not raise this notification; bindings must follow row changes.
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// 当前选中行
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// 当前选中行
        /// </summary>

        public DataRowView Row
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
        /// <summary>
        /// 长
        /// </summary>
        private decimal? _length;

        /// <summary>
        /// 长
        /// </summary>

        public decimal? Length
        {
            get
            {
                return _length;
            }
            set
            {
                // Length, Width, Height, City, ReciverPostcode and OrderValue are optional, and
                // when left empty they go to the server as JSON null.
                _length = value;
                RaisePropertyChanged("Length");
            }
        }
        /// <summary>
        /// 宽
        /// </summary>
        private decimal? _width;

        /// <summary>
        /// 宽
        /// </summary>

        public decimal? Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                RaisePropertyChanged("Width");
            }
        }
        /// <summary>
        /// 高
        /// </summary>
        private decimal? _height;

        /// <summary>
        /// 高
        /// </summary>

        public decimal? Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                RaisePropertyChanged("Height");
            }
        }
        /// <summary>
        /// 重量
        /// </summary>
        private decimal? _weight;

        /// <summary>
        /// 重量
        /// </summary>

        public decimal? Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                // Required by Query, which stops with an alert when this has no value.
                _weight = value;
                RaisePropertyChanged("Weight");
            }
        }
        /// <summary>
        /// 城市
        /// </summary>
        private string _city;

        /// <summary>
        /// 城市
        /// </summary>

        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
                RaisePropertyChanged("City");
            }
        }
        /// <summary>
        /// 邮编
        /// </summary>
        private string _reciverPostcode;

        /// <summary>
        /// 邮编
        /// </summary>

        public string ReciverPostcode
        {
            get
            {
                return _reciverPostcode;
            }
            set
            {
                _reciverPostcode = value;
                RaisePropertyChanged("ReciverPostcode");
            }
        }
        /// <summary>
        /// 报价金额
        /// </summary>
        private decimal? _orderValue;

        /// <summary>
        /// 报价金额
        /// </summary>

        public decimal? OrderValue
        {
            get
            {
                return _orderValue;
            }
            set
            {
                _orderValue = value;
                RaisePropertyChanged("OrderValue");
            }
        }
        /// <summary>
        /// 货物类型
        /// </summary>
        private int? _cargType;

        /// <summary>
        /// 货物类型
        /// </summary>

        public int? CargType
        {
            get
            {
                return _cargType;
            }
            set
            {
                // Required by Query after destination and weight; a missing value stops the query
                // with an alert.
                _cargType = value;
                RaisePropertyChanged("CargType");
            }
        }
        /// <summary>
        /// 产品类型
        /// </summary>
        public string _expressModelCode;

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ExpressModelCode
        {
            get
            {
                return _expressModelCode;
            }
            set
            {
                // The backing field is public, and writing it directly, here or for ClientName,
                // ClientId and Des, raises no change notification.
                _expressModelCode = value;
                RaisePropertyChanged("ExpressModelCode");
            }
        }
        /// <summary>
        /// 客户名
        /// </summary>
        public string _clientName;

        /// <summary>
        /// 客户名
        /// </summary>

        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        /// <summary>
        /// 客户id
        /// </summary>
        public int? _clientId;

        /// <summary>
        /// 客户id
        /// </summary>
        public int? ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                // Query sends this id only while ClientName is non-empty, so clearing the name
                // drops the client from the query even if an id remains.
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// 目的地
        /// </summary>
        public string _des = "";

        /// <summary>
        /// 目的地
        /// </summary>

        public string Des
        {
            get
            {
                return _des;
            }
            set
            {
                // The field starts as "" so SelectDes can call ToString on it before anything is
                // typed. Query rejects an empty value.
                _des = value;
                RaisePropertyChanged("Des");
            }
        }
        /// <summary>
        /// 基础费
        /// </summary>
        private decimal? _computeBaseFee;

        /// <summary>
        /// 基础费
        /// </summary>
        public decimal? ComputeBaseFee
        {
            get
            {
                return _computeBaseFee;
            }
            set
            {
                // Query overwrites every Compute* property once per returned row, so after a
                // multi-row result they hold the last row's fees.
                _computeBaseFee = value;
                RaisePropertyChanged("ComputeBaseFee");
            }
        }
        /// <summary>
        /// 查验费
        /// </summary>
        private decimal? _computeCheckFee;

        /// <summary>
        /// 查验费
        /// </summary>
        public decimal? ComputeCheckFee
        {
            get
            {
                return _computeCheckFee;
            }
            set
            {
                _computeCheckFee = value;
                RaisePropertyChanged("ComputeCheckFee");
            }
        }
        /// <summary>
        /// 折扣
        /// </summary>
        private decimal? _computeDiscount;

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? ComputeDiscount
        {
            get
            {
                return _computeDiscount;
            }
            set
            {
                _computeDiscount = value;
                RaisePropertyChanged("ComputeDiscount");
            }
        }
        /// <summary>
        /// 通关费
        /// </summary>
        private decimal? _computeCustomsFee;

        /// <summary>
        /// 通关费
        /// </summary>
        public decimal? ComputeCustomsFee
        {
            get
            {
                return _computeCustomsFee;
            }
            set
            {
                _computeCustomsFee = value;
                RaisePropertyChanged("ComputeCustomsFee");
            }
        }
        /// <summary>
        /// 燃油费
        /// </summary>
        private decimal? _computeFuelFee;

        /// <summary>
        /// 燃油费
        /// </summary>
        public decimal? ComputeFuelFee
        {
            get
            {
                return _computeFuelFee;
            }
            set
            {
                _computeFuelFee = value;
                RaisePropertyChanged("ComputeFuelFee");
            }
        }
        /// <summary>
        /// 保险费
        /// </summary>
        private decimal? _computeInsuranceFee;

        /// <summary>
        /// 保险费
        /// </summary>
        public decimal? ComputeInsuranceFee
        {
            get
            {
                return _computeInsuranceFee;
            }
            set
            {
                _computeInsuranceFee = value;
                RaisePropertyChanged("ComputeInsuranceFee");
            }
        }
        /// <summary>
        /// 其他费
        /// </summary>
        private decimal? _computeOtherFee;

        /// <summary>
        /// 其他费
        /// </summary>
        public decimal? ComputeOtherFee
        {
            get
            {
                return _computeOtherFee;
            }
            set
            {
                _computeOtherFee = value;
                RaisePropertyChanged("ComputeOtherFee");
            }
        }
        /// <summary>
        /// 打包费
        /// </summary>
        private decimal? _computePackFee;

        /// <summary>
        /// 打包费
        /// </summary>
        public decimal? ComputePackFee
        {
            get
            {
                return _computePackFee;
            }
            set
            {
                _computePackFee = value;
                RaisePropertyChanged("ComputePackFee");
            }
        }
        /// <summary>
        /// 提货费
        /// </summary>
        private decimal? _computePickFee;

        /// <summary>
        /// 提货费
        /// </summary>
        public decimal? ComputePickFee
        {
            get
            {
                return _computePickFee;
            }
            set
            {
                _computePickFee = value;
                RaisePropertyChanged("ComputePickFee");
            }
        }
        /// <summary>
        /// 偏远费
        /// </summary>
        private decimal? _computeRemoteFee;

        /// <summary>
        /// 偏远费
        /// </summary>
        public decimal? ComputeRemoteFee
        {
            get
            {
                return _computeRemoteFee;
            }
            set
            {
                _computeRemoteFee = value;
                RaisePropertyChanged("ComputeRemoteFee");
            }
        }
        /// <summary>
        /// 关税费
        /// </summary>
        private decimal? _computeTariffFee;

        /// <summary>
        /// 关税费
        /// </summary>
        public decimal? ComputeTariffFee
        {
            get
            {
                return _computeTariffFee;
            }
            set
            {
                _computeTariffFee = value;
                RaisePropertyChanged("ComputeTariffFee");
            }
        }
        /// <summary>
        /// 非标费
        /// </summary>
        private decimal? _computeNonStandardFee;

        /// <summary>
        /// 非标费
        /// </summary>
        public decimal? ComputeNonStandardFee
        {
            get
            {
                return _computeNonStandardFee;
            }
            set
            {
                _computeNonStandardFee = value;
                RaisePropertyChanged("ComputeNonStandardFee");
            }
        }
        /// <summary>
        /// 运费
        /// </summary>
        private decimal? _computeShipFee;

        /// <summary>
        /// 运费
        /// </summary>
        public decimal? ComputeShipFee
        {
            get
            {
                return _computeShipFee;
            }
            set
            {
                _computeShipFee = value;
                RaisePropertyChanged("ComputeShipFee");
            }
        }
        /// <summary>
        /// 合计费
        /// </summary>
        private decimal? _computeTotalFee;

        /// <summary>
        /// 合计费
        /// </summary>
        public decimal? ComputeTotalFee
        {
            get
            {
                return _computeTotalFee;
            }
            set
            {
                _computeTotalFee = value;
                RaisePropertyChanged("ComputeTotalFee");
            }
        }

        /// <summary>
        /// 选择器方法
        /// </summary>
        private void SelectDes()
        {
            try
            {
                // Empty text restores the full list, and since the loop below then runs zero times
                // the drop-down is not opened.
                if (string.IsNullOrEmpty(Des.ToString()))
                {
                    DesList = SaveDes;
                }
                // Each pass filters the whole SaveDes by the whole text, so the last character
                // decides which filter wins. For example, "北京a" ends in a Latin letter and is
                // matched against codes as "北京A". The drop-down is opened once per character.
                char[] chs = Des.ToCharArray();
                for (int i = 0; i < chs.Length; i++)
                {
                    // Characters in the CJK Unified Ideographs range select matching by name.
                    if (chs[i] >= '\u4e00' && chs[i] <= '\u9fbb')
                    {
                        // string.Contains is ordinal and case-sensitive, and the name match uses
                        // the text as typed, without trimming.
                        DesList = SaveDes.Where(p => p.Name.Contains(Des)).ToList();
                    }
                    else
                    {
                        // Entries with an empty Code are skipped, and the input is upper-cased and
                        // trimmed before an ordinal match. For example, " bj " is searched as
                        // "BJ".
                        DesList = SaveDes.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim())).ToList();
                    }
                    IsDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a null Des or a destination with a null Name, are shown and
                // leave DesList as it was.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public void Client()
        {
            ClientSelectWindow window = new ClientSelectWindow();
            // Only a true dialog result copies the choice, so cancelling keeps the previous
            // client.
            if (window.ShowDialog() == true)
            {

                ClientId = window.ClientId;
                ClientName = window.ClientName;
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            try
            {
                int? clientId = null;
                // The client filter is taken from ClientName's presence, not from ClientId alone.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    clientId = ClientId;
                }
                // Newtonsoft serializes the anonymous object's property names verbatim, so these
                // camelCase names are the JSON keys the endpoint receives, and unset nullables
                // become null.
                var checkPrice = new { clientId = clientId, expressModelCode = ExpressModelCode, cargoType = CargType, des = Des, weight = Weight, length = Length, width = Width, height = Height, city = City, reciverPostcode = ReciverPostcode, orderValue = OrderValue };
                // Checks run in the order destination, weight, cargo type, and the first missing
                // one shows its alert and stops without any request.
                if (string.IsNullOrEmpty(checkPrice.des))
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.Des"));
                    return;
                }
                if (!checkPrice.weight.HasValue)
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.Weight"));
                    return;
                }
                if (!checkPrice.cargoType.HasValue)
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.CargoType"));
                    return;
                }
                var js = JsonConvert.SerializeObject(checkPrice);
                var result = DataRequest.Post<DataTable>("/order/price/detail", js, 300000);
                // Only the exact status "success" fills the table; anything else takes the failure
                // branch.
                if (result.Status == "success")
                {
                    // The old rows are cleared first, so a successful reply with zero rows leaves
                    // an empty table.
                    DataTable.Clear();
                    // One scratch row is reused for all results. Rows.Add(row.ItemArray) adds a
                    // new row built from a copy of its values, and every column is overwritten on
                    // each pass, so no value carries over between services.
                    DataRow row = DataTable.NewRow();
                    if (result.Data.Rows.Count > 0)
                    {
                        foreach (DataRow t in result.Data.Rows)
                        {
                            row["IsSelected"] = "False";
                            row["estimatedTime"] = Converter.Convert<string>(t["estimatedTime"]);
                            row["expressModel"] = Converter.Convert<string>(t["expressModel"]);
                            // fuelFee keeps the raw fuel fee from the reply, while the total goes
                            // into baseFee and announceFee below.
                            row["fuelFee"] = Converter.Convert<decimal?>(t["fuelFee"]);
                            row["memo"] = Converter.Convert<string>(t["memo"]);
                            row["weightLimit"] = Converter.Convert<string>(t["weightLimit"]);
                            row["volumeLimit"] = Converter.Convert<string>(t["volumeLimit"]);
                            row["lengthLimit"] = Converter.Convert<string>(t["lengthLimit"]);
                            row["description"] = Converter.Convert<string>(t["description"]);
                            // A DBNull fee becomes 0, so a missing fee counts as zero in the total
                            // instead of making it null.
                            ComputeBaseFee = t["baseFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["baseFee"]) : 0m;
                            ComputeCustomsFee = t["customsFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["customsFee"]) : 0m;
                            ComputeFuelFee = t["fuelFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["fuelFee"]) : 0m;
                            ComputePickFee = t["pickFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["pickFee"]) : 0m;
                            ComputeShipFee = t["shipFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["shipFee"]) : 0m;
                            ComputePackFee = t["packFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["packFee"]) : 0m;
                            ComputeCheckFee = t["checkFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["checkFee"]) : 0m;
                            ComputeRemoteFee = t["remoteFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["remoteFee"]) : 0m;
                            ComputeInsuranceFee = t["insuranceFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["insuranceFee"]) : 0m;
                            ComputeOtherFee = t["otherFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["otherFee"]) : 0m;
                            ComputeTariffFee = t["tariffFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["tariffFee"]) : 0m;
                            ComputeNonStandardFee = t["nonStandardFee"] != System.DBNull.Value ? Converter.Convert<decimal?>(t["nonStandardFee"]) : 0m;
                            double total = 0;
                            // The twelve fees are summed as decimals and then passed through
                            // double. For example, base 10 + fuel 2.5 with the rest 0 gives 12.5.
                            total = Converter.Convert<double>(ComputeBaseFee + ComputeCheckFee + ComputeCustomsFee + ComputeTariffFee + ComputeNonStandardFee + ComputeFuelFee + ComputeInsuranceFee + ComputeOtherFee + ComputePackFee + ComputePickFee + ComputeRemoteFee + ComputeShipFee);
                            // Math.Round on a decimal with 3 places rounds half to even, so
                            // 12.3455 becomes 12.346 and 12.3445 becomes 12.344. Both columns get
                            // the same value.
                            row["baseFee"] = Math.Round(Converter.Convert<decimal>(total), 3);
                            row["announceFee"] = Math.Round(Converter.Convert<decimal>(total), 3);
                            DataTable.Rows.Add(row.ItemArray);
                        }
                    }
                }
                else
                {
                    // On failure the server message is shown and the table is emptied, so stale
                    // prices are not left on screen.
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.RunFailed") + ":" + result.Message);
                    DataTable.Clear();
                }
            }
            catch (Exception ex)
            {
                // A reply that lacks one of the fee or text columns read above throws here, and
                // any rows added before that stay in the table.
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.RunFailed") + ":" + ex.Message);
            }
        }
    }
}
