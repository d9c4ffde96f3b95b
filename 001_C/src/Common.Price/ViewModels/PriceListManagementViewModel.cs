/*
 * Drives a WPF price list screen through Prism commands: searching price lists, loading the areas
 * of a chosen list, and showing and editing the price rows of one list, area and cargo type.
 * Selection flows downward. PriceSelected fills Area from PriceId, and LoadPriceItem fills
 * PriceItem from PriceId, AreaId and CargoType, so the view must set those ids before rows can
 * load. PriceItemSelectionChanged copies the selected grid Row into the edit fields. Save posts
 * those fields to the add or update endpoint depending on whether PriceItemId is null. All writes
 * go out as JSON posts, and each success refreshes the affected table.
 */
using Common.Price.Data;
using Common.Price.Views;
using Common.Utils;
using DataAccess;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.ViewModels.LineChinel;

namespace Common.Price.ViewModels
{
    /// <summary>
    /// Holds the screen state as bindable properties that raise change notices by name. The
    /// Visible/Collapsed string properties are derived from PriceType, PriceItemSelectedIndex and
    /// the permission check. They are recomputed only when the setters of their sources raise their
    /// names.
    /// </summary>
    public class PriceListManagementViewModel : NotificationObject
    {
        /// <summary>
        /// 下载模板
        /// </summary>
        public DelegateCommand DownloadTemplateCommand { get; private set; }

        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }

        /// <summary>
        /// 价格表选中
        /// </summary>
        public DelegateCommand PriceSelectedCommand { get; private set; }

        /// <summary>
        /// 分区选中
        /// </summary>
        public DelegateCommand AreaSelectedCommand { get; private set; }

        /// <summary>
        /// 品类选中
        /// </summary>
        public DelegateCommand CargoTypeSelectedCommand { get; private set; }

        /// <summary>
        /// 创建价格表
        /// </summary>
        public DelegateCommand CreateCommand { get; private set; }

        /// <summary>
        /// 修改价格表
        /// </summary>
        public DelegateCommand ModifyCommand { get; private set; }

        /// <summary>
        /// 复制价格表
        /// </summary>
        public DelegateCommand CopyCommand { get; private set; }

        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// 删除价格表
        /// </summary>
        public DelegateCommand PriceDeleteCommand { get; private set; }

        /// <summary>
        /// 删除价格
        /// </summary>
        public DelegateCommand PriceItemsDeleteCommand { get; private set; }

        /// <summary>
        /// 分区设置
        /// </summary>
        public DelegateCommand AreaSettingCommand { get; private set; }

        /// <summary>
        /// 清除
        /// </summary>
        public DelegateCommand ClearCommand { get; private set; }

        /// <summary>
        /// 本价格选中
        /// </summary>
        public DelegateCommand PriceItemSelectionChangedCommand { get; private set; }

        /// <summary>
        /// 导入
        /// </summary>
        public DelegateCommand<string> ImportCommand { get; private set; }

        /// <summary>
        /// Re-runs the list query with no name filter; see Refresh.
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }

        /// <summary>
        /// 查询按钮点击
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// 本价格ID
        /// </summary>
        private int? _priceItemId;

        /// <summary>
        /// Null means the edit fields describe a new row, so Save adds one; a value makes Save
        /// update the row with that id.
        /// </summary>
        public int? PriceItemId
        {
            get { return _priceItemId; }
            set { this._priceItemId = value; this.RaisePropertyChanged("PriceItemId"); }
        }

        public string FirstPriceVisible
        {
            // Shown only for type 2. A null PriceType matches none of the checks below, so it
            // collapses this and every other type-dependent field.
            get { return PriceType == 2 ? "visible" : "Collapsed"; }
        }

        public string TotalPriceVisible
        {
            // Type 0 shows only the total price field, and 0 is also the type set when no row is
            // selected.
            get { return PriceType == 0 ? "visible" : "Collapsed"; }
        }

        public string UnitPriceVisible
        {
            // Types 1, 2 and 3 share the unit price and unit weight fields; type 0 and null hide
            // them.
            get { return PriceType == 1 || PriceType == 2 || PriceType == 3 ? "visible" : "Collapsed"; }
        }

        public string UnitWeightVisible
        {
            get { return PriceType == 1 || PriceType == 2 || PriceType == 3 ? "visible" : "Collapsed"; }
        }

        public string AdditionalPriceVisible
        {
            // Type 3 alone shows the additional price field. For example, type 2 shows first
            // price, unit price and unit weight, while type 3 shows unit price, unit weight and
            // additional price.
            get { return PriceType == 3 ? "visible" : "Collapsed"; }
        }

        /// <summary>
        /// 计价方式
        /// </summary>
        private int? _priceType;

        public int? PriceType
        {
            get { return _priceType; }
            set
            {
                this._priceType = value;
                this.RaisePropertyChanged("PriceType");
                // The five derived visibility properties are raised here because their getters
                // read PriceType; without these notices the form would keep the old field layout.
                this.RaisePropertyChanged("FirstPriceVisible");
                this.RaisePropertyChanged("TotalPriceVisible");
                this.RaisePropertyChanged("UnitPriceVisible");
                this.RaisePropertyChanged("UnitWeightVisible");
                this.RaisePropertyChanged("AdditionalPriceVisible");
            }
        }

        /// <summary>
        /// 重量开始
        /// </summary>
        private decimal? _beginWeight;

        public decimal? BeginWeight
        {
            get { return _beginWeight; }
            set { this._beginWeight = value; this.RaisePropertyChanged("BeginWeight"); }
        }

        /// <summary>
        /// 重量结束
        /// </summary>
        private decimal? _endWeight;

        public decimal? EndWeight
        {
            get { return _endWeight; }
            set { this._endWeight = value; this.RaisePropertyChanged("EndWeight"); }
        }

        /// <summary>
        /// 价格
        /// </summary>
        private decimal? _priceValue;

        public decimal? PriceValue
        {
            get { return _priceValue; }
            set { this._priceValue = value; this.RaisePropertyChanged("PriceValue"); }
        }

        /// <summary>
        /// 单位重量
        /// </summary>
        private decimal? _unitWeight;

        public decimal? UnitWeight
        {
            get { return _unitWeight; }
            set { this._unitWeight = value; this.RaisePropertyChanged("UnitWeight"); }
        }

        /// <summary>
        /// 单位价格
        /// </summary>
        private decimal? _unitPrice;

        public decimal? UnitPrice
        {
            get { return _unitPrice; }
            set { this._unitPrice = value; this.RaisePropertyChanged("UnitPrice"); }
        }

        /// <summary>
        /// Query template with a single {0} slot before the ORDER BY, filled by Query with an extra
        /// AND clause or with nothing.
        /// </summary>
        public string BaseSql { get; set; }

        /// <summary>
        /// 判断价格表按钮的权限
        /// </summary>
        private bool _isDisplayM;

        /// <summary>
        /// Set once in the constructor from the W_Price permission; PriceAuth mirrors it as a
        /// visibility string.
        /// </summary>
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { this._isDisplayM = value; this.RaisePropertyChanged("IsDisplayM"); }
        }

        /// <summary>
        /// 判断分区按钮的权限
        /// </summary>
        private string _priceAuth;

        /// <summary>
        /// "Visible" when IsDisplayM is true, otherwise "Collapsed".
        /// </summary>
        public string PriceAuth
        {
            get { return _priceAuth; }
            set { this._priceAuth = value; this.RaisePropertyChanged("PriceAuth"); }
        }

        /// <summary>
        /// 价格表
        /// </summary>
        private DataTable _price;

        /// <summary>
        /// The list grid's table; Query fills its ATTR_FEES column before assigning it, and
        /// PriceDelete removes rows from it in place.
        /// </summary>
        public DataTable Price
        {
            get { return _price; }
            set { this._price = value; this.RaisePropertyChanged("Price"); }
        }

        /// <summary>
        /// 分区
        /// </summary>
        private DataTable _area;

        public DataTable Area
        {
            get { return _area; }
            set { this._area = value; this.RaisePropertyChanged("Area"); }
        }

        /// <summary>
        /// 本价格
        /// </summary>
        private DataTable _priceItem;

        public DataTable PriceItem
        {
            get { return _priceItem; }
            set { this._priceItem = value; this.RaisePropertyChanged("PriceItem"); }
        }

        /// <summary>
        /// 本价格DataGrid的row（选中状态）
        /// </summary>
        private DataRowView _row;

        /// <summary>
        /// Set by the grid binding without a change notice, so PriceItemSelectionChanged must be
        /// invoked to copy its values into the edit fields.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; }
        }

        /// <summary>
        /// -1 means no row is selected in the price row grid; any other value is the selected
        /// index.
        /// </summary>
        int _priceItemSelectedIndex = -1;

        /// <summary>
        /// SearchBar选中状态,选中为修改,未选中为新增
        /// </summary>
        public int PriceItemSelectedIndex
        {
            get { return _priceItemSelectedIndex; }
            set
            {
                _priceItemSelectedIndex = value;
                this.RaisePropertyChanged("PriceItemSelectedIndex");
                // IsModify and IsAdd are derived from this index, so both are raised here; exactly
                // one of them is Visible at any time.
                this.RaisePropertyChanged("IsModify");
                this.RaisePropertyChanged("IsAdd");
            }
        }

        public string IsModify
        {
            get { return PriceItemSelectedIndex != -1 ? "Visible" : "Collapsed"; }
        }

        public string IsAdd
        {
            get { return PriceItemSelectedIndex == -1 ? "Visible" : "Collapsed"; }
        }




        /// <summary>
        /// 价格表选中状态
        /// </summary>
        private int? _priceId;

        /// <summary>
        /// Input to PriceSelected, LoadPriceItem, Save, Copy, Import and both delete paths; most of
        /// them stop with a message when it is null.
        /// </summary>
        public int? PriceId
        {
            get { return _priceId; }
            set { this._priceId = value; this.RaisePropertyChanged("PriceId"); }
        }

        /// <summary>
        /// 分区选中状态
        /// </summary>
        private int? _areaId;

        public int? AreaId
        {
            get { return _areaId; }
            set { this._areaId = value; this.RaisePropertyChanged("AreaId"); }
        }

        /// <summary>
        /// 品类选中状态
        /// </summary>
        private int? _cargoType = 1;

        /// <summary>
        /// Starts at 1, so the package option is checked before any choice; 0, 1 and 2 correspond
        /// to TypeFile, TypePackage and TypeBag.
        /// </summary>
        public int? CargoType
        {
            get { return _cargoType; }
            set
            {
                // The three option flags are raised so they follow a value set in code, as
                // PriceItemsDelete does.
                this._cargoType = value;
                this.RaisePropertyChanged("TypeFile");
                this.RaisePropertyChanged("TypePackage");
                this.RaisePropertyChanged("TypeBag");
            }
        }

        public bool? TypeFile
        {
            get { return (_cargoType == 0); }
            set
            {
                // Only true changes the cargo type. A false from the unchecked sibling option
                // leaves the field alone, so the result is the same whichever of the two notices
                // arrives first.
                if (value == true)
                {
                    this._cargoType = 0;
                }
                this.RaisePropertyChanged("TypeFile");
                this.RaisePropertyChanged("TypePackage");
                this.RaisePropertyChanged("TypeBag");
            }
        }

        public bool? TypePackage
        {
            get { return (_cargoType == 1); }
            set
            {
                if (value == true)
                {
                    this._cargoType = 1;
                }
                this.RaisePropertyChanged("TypeFile");
                this.RaisePropertyChanged("TypePackage");
                this.RaisePropertyChanged("TypeBag");
            }
        }

        public bool? TypeBag
        {
            get { return (_cargoType == 2); }
            set
            {
                if (value == true)
                {
                    this._cargoType = 2;
                }
                this.RaisePropertyChanged("TypeFile");
                this.RaisePropertyChanged("TypePackage");
                this.RaisePropertyChanged("TypeBag");
            }
        }

        /// <summary>
        /// 分区设置选中
        /// </summary>
        private int? _areaSelectedIndex;

        /// <summary>
        /// Reset to 0 by PriceSelected each time a new area table is loaded.
        /// </summary>
        public int? AreaSelectedIndex
        {
            get { return _areaSelectedIndex; }
            set { _areaSelectedIndex = value; this.RaisePropertyChanged("AreaSelectedIndex"); }
        }

        public PriceListManagementViewModel()
        {
            // The permission result drives both the bool and the string form used by the view.
            IsDisplayM = UserPermition.HasPermition("W_Price");
            if (IsDisplayM == true)
            {
                PriceAuth = "Visible";
            }
            else
            {
                PriceAuth = "Collapsed";
            }

            this.QueryCommand = new DelegateCommand<string>(this.Query);
            this.CreateCommand = new DelegateCommand(this.Create);
            this.ModifyCommand = new DelegateCommand(this.Modify);
            this.SaveCommand = new DelegateCommand(this.Save);
            this.CopyCommand = new DelegateCommand(this.Copy);
            this.PriceSelectedCommand = new DelegateCommand(this.PriceSelected);
            this.AreaSelectedCommand = new DelegateCommand(this.AreaSelected);
            this.AreaSettingCommand = new DelegateCommand(this.AreaSetting);
            this.PriceDeleteCommand = new DelegateCommand(this.PriceDelete);
            this.PriceItemSelectionChangedCommand = new DelegateCommand(this.PriceItemSelectionChanged);
            this.PriceItemsDeleteCommand = new DelegateCommand(this.PriceItemsDelete);

            this.DownloadTemplateCommand = new DelegateCommand(this.DownloadTemplate);
            this.ImportCommand = new DelegateCommand<string>(this.Import);
            this.RefreshCommand = new DelegateCommand(this.Refresh);
            this.ClearCommand = new DelegateCommand(this.Clear);
            this.CargoTypeSelectedCommand = new DelegateCommand(this.LoadPriceItem);
            // Lets a search bar call Query directly with its text, the same path QueryCommand
            // takes.
            this.SearchAction = this.Query;
            // Lists type 1 price lists with the user and date of each list's latest item change.
            // The inner query numbers T_PRICE_ITEM rows per price_id, newest first, and keeps rn =
            // 1. The Oracle (+) outer join keeps lists with no items, giving them a null user and
            // date. fuel_fee becomes percent text, e.g. 0.05 gives 5%, and zero or null becomes
            // null. attr_fees is an empty slot that Query fills. Names sort in pinyin order.
            this.BaseSql = @"select t.id,
                                       t.name,
                                       t.customs_fee,
                                       (case
                                         when t.fuel_fee is null or t.fuel_fee = 0 then
                                          null
                                         else
                                          (t.fuel_fee * 100) || '%'
                                       end) as fuel_fee,
                                       t.pick_fee,
                                       t.ship_fee,
                                       t.pack_fee,
                                       t.check_fee,
                                       t.other_fee,
                                       null as attr_fees,
                                       pi.modify_user,
                                       pi.modify_date
                                  from t_price t,
                                       (select *
                                                  from ( select pi.price_id,
                                                pi.modify_user,
                                                pi.modify_date,
                                                row_number() over(partition by pi.price_id order by pi.modify_date desc) rn
                                           from T_PRICE_ITEM pi)
                                                 where rn = 1) pi
                                 where t.id = pi.price_id(+)
                                   and t.type = 1 {0} order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
        }

        /// <summary>
        /// 价格表查询
        /// </summary>
        /// <param name="str"></param>
        public void Query(string str)
        {
            // Stays null when there is no filter, which selects the overload without parameters
            // below.
            object[] parameters = null;
            if (!string.IsNullOrEmpty(str))
            {
                // The search text is bound as a parameter wrapped in % for a contains match, e.g.
                // "air" becomes "%air%". str is reused to carry the clause placed into {0}. A null
                // or empty input formats into {0} as nothing.
                parameters = new object[] { "%" + str + "%" };
                str = "and t.name like ?";
            }
            var sql = string.Format(BaseSql, str);
            var v = parameters == null
                ? DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse)
                : DataRequest.Query(sql, parameters, DataColumnUtils.IsSelectedDefaultFalse);
            // Builds ATTR_FEES with one line per fee present, using localized labels and adding
            // CRLF only after something is already written. For example, customs 10 and fuel "5%"
            // with all other fees 0 or null give "<customs label>:10\r\n<fuel label>:5%". A list
            // with no fees gets an empty string.
            foreach (DataRow dataRow in v.Rows)
            {
                var s = "";
                var customsFee = Converter.Convert<decimal?>(dataRow["CUSTOMS_FEE"]);
                var fuelFee = Converter.Convert<string>(dataRow["FUEL_FEE"]);
                var pickFee = Converter.Convert<decimal?>(dataRow["PICK_FEE"]);
                var shipFee = Converter.Convert<decimal?>(dataRow["SHIP_FEE"]);
                var packFee = Converter.Convert<decimal?>(dataRow["PACK_FEE"]);
                var checkFee = Converter.Convert<decimal?>(dataRow["CHECK_FEE"]);
                var otherFee = Converter.Convert<decimal?>(dataRow["OTHER_FEE"]);
                if (customsFee != null && customsFee != 0)
                {
                    s += Language.Get("Lang.CustomsFee") + ":" + customsFee;
                }
                // The fuel fee arrives as the percent text built by the SQL, so it is tested for
                // emptiness rather than zero; the SQL has already turned zero into null.
                if (!string.IsNullOrEmpty(fuelFee))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "\r\n";
                    }
                    s += Language.Get("Lang.FuelFee") + ":" + fuelFee;
                }
                if (pickFee != null && pickFee != 0)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "\r\n";
                    }
                    s += Language.Get("Lang.PickFee") + ":" + pickFee;
                }
                if (shipFee != null && shipFee != 0)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "\r\n";
                    }

                    s += Language.Get("Lang.ShipFee") + ":" + shipFee;
                }
                if (packFee != null && packFee != 0)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "\r\n";
                    }
                    s += Language.Get("Lang.PackFee") + ":" + packFee;
                }
                if (checkFee != null && checkFee != 0)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "\r\n";
                    }
                    s += Language.Get("Lang.CheckFee") + ":" + checkFee;
                }
                if (otherFee != null && otherFee != 0)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "\r\n";
                    }
                    s += Language.Get("Lang.OtherFee") + ":" + otherFee;
                }
                // The column exists in the returned table because the SQL selects null as
                // attr_fees.
                dataRow["ATTR_FEES"] = s;
            }
            // Assigned after every row is filled, so the view gets the finished table in one
            // change notice.
            this.Price = v;
        }

        /// <summary>
        /// 选中价格表执行分区查询
        /// </summary>
        public void PriceSelected()
        {
            // Collapses t_area rows sharing area_id, discount and volumetric method into one row
            // and joins their names with wm_concat. The discount is shown as percent text the same
            // way as the fuel fee in BaseSql, e.g. 0.9 gives 90%.
            var sql = @"select t.area_id,wm_concat(t.name) as area_name,
                                   (case
                                     when t.discount is null or t.discount = 0 then
                                      null
                                     else
                                      (t.discount * 100) || '%'
                                   end) as discount,
                                     t.VOLUMETRIC_METHOD from t_area t where t.price_id = ? group by t.area_id,t.discount,t.VOLUMETRIC_METHOD";
            // After the area table is replaced, the selection moves to its first row.
            Area = DataRequest.Query(sql, new object[] { PriceId }, DataColumnUtils.IsSelectedDefaultFalse);
            AreaSelectedIndex = 0;
        }

        /// <summary>
        /// 选中分区执行查询
        /// </summary>
        public void AreaSelected()
        {
            LoadPriceItem();
        }

        /// <summary>
        /// 查询本价格
        /// </summary>
        public void LoadPriceItem()
        {
            // Rows come back ordered by begin_weight. Each of the three ids is compared with =, so
            // if any is null the query matches no rows under SQL null rules and PriceItem becomes
            // an empty table.
            var sql = @"
                        select t.price_id,
                               t.area_id,
                               t.cargo_type,
                               t.id,
                               t.begin_weight,
                               t.end_weight,
                               t.price,
                               t.price_type,
                               t.unit_weight,
                               t.unit_price
                          from t_price_item t
                         where t.price_id = ?
                           and t.area_id = ?
                           and t.cargo_type = ?
                      order by t.begin_weight
                        ";
            PriceItem = DataRequest.Query(sql, new object[] { this.PriceId, this.AreaId, this.CargoType }, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// SearchBar选中执行事件
        /// </summary>
        public void PriceItemSelectionChanged()
        {
            // With no row selected, the fields reset for entering a new row: the id is cleared so
            // Save adds, and PriceType 0 shows only the total price field.
            if (Row == null)
            {
                PriceItemId = null;
                PriceType = 0;
                BeginWeight = null;
                EndWeight = null;
                PriceValue = null;
                UnitWeight = null;
                UnitPrice = null;
            }
            else
            {
                // The column names match the LoadPriceItem query, so Row is expected to come from
                // the PriceItem table.
                PriceItemId = Converter.Convert<int?>(_row["ID"]);
                PriceType = Converter.Convert<int?>(_row["PRICE_TYPE"]);
                BeginWeight = Converter.Convert<decimal?>(_row["BEGIN_WEIGHT"]);
                EndWeight = Converter.Convert<decimal?>(_row["END_WEIGHT"]);
                PriceValue = Converter.Convert<decimal?>(_row["PRICE"]);
                UnitWeight = Converter.Convert<decimal?>(_row["UNIT_WEIGHT"]);
                UnitPrice = Converter.Convert<decimal?>(_row["UNIT_PRICE"]);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // The three selectors are checked in the order list, area, cargo type; the first
            // missing one stops the save with its own message.
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));

                return;
            }

            if (AreaId == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Partition"));

                return;
            }

            if (CargoType == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.CargoType"));

                return;
            }

            // A null PriceItemId means no grid row is loaded into the fields, so this branch adds
            // a new row.
            if (PriceItemId == null)
            {
                // Price, unit weight and unit price default to 0 when empty. The weights and the
                // type are required, so they are checked on the built object before anything is
                // posted.
                var data = new
                {
                    priceId = PriceId,
                    areaId = AreaId,
                    cargoType = CargoType,
                    beginWeight = BeginWeight,
                    endWeight = EndWeight,
                    price = PriceValue ?? 0,
                    priceType = PriceType,
                    unitWeight = UnitWeight ?? 0,
                    unitPrice = UnitPrice ?? 0,
                    errorMessage = "",
                };
                if (data.beginWeight == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WeightBegin"));

                    return;
                }
                if (data.endWeight == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WeightEnd"));

                    return;
                }
                if (data.priceType == null)
                {
                    MessageBox.Show("Invalid price type");
                    return;
                }
                var json = JsonConvert.SerializeObject(data);

                // On success the row grid reloads, then the edit fields are refilled from whatever
                // Row holds after the reload.
                var r = DataRequest.Post<int?>("/price/addItem", json, 300000);
                if (r.Status == "success")
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));

                    LoadPriceItem();
                    PriceItemSelectionChanged();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + r.Message);
                }
            }
            else
            {
                // The update body carries the row id and sends empty fields as null; this branch
                // checks no fields.
                var data = new
                {
                    id = PriceItemId,
                    priceId = PriceId,
                    areaId = AreaId,
                    cargoType = CargoType,
                    beginWeight = BeginWeight,
                    endWeight = EndWeight,
                    price = PriceValue,
                    priceType = PriceType,
                    unitWeight = UnitWeight,
                    unitPrice = UnitPrice,
                    errorMessage = "",
                };
                var json = JsonConvert.SerializeObject(data);

                var r = DataRequest.Post<int?>("/price/updateItem", json, 300000);
                if (r.Status == "success")
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));

                    LoadPriceItem();
                    PriceItemSelectionChanged();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + r.Message);
                }
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            // Setting -1 switches the view to add mode through IsAdd and IsModify; PriceItemId and
            // the edit fields are not touched here.
            PriceItemSelectedIndex = -1;
        }

        /// <summary>
        /// 创建价格表
        /// </summary>
        public void Create()
        {
            // A null Id opens the dialog for a new list; the list is re-queried only when the
            // dialog returns true.
            var win = new PriceListEditWindow();
            (win.DataContext as PriceListEditViewModel).Id = null;
            var r = win.ShowDialog();
            if (r == true)
            {
                this.Query("");
            }
        }

        /// <summary>
        /// 修改价格表
        /// </summary>
        public void Modify()
        {
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }

            // The list is re-queried whatever the dialog returns, and any search filter is
            // dropped.
            var win = new PriceListEditWindow();
            (win.DataContext as PriceListEditViewModel).Id = PriceId;
            win.ShowDialog();

            this.Query("");
        }

        /// <summary>
        /// 复制价格表
        /// </summary>
        public void Copy()
        {
            if (this.PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                return;
            }
            // type 1 is the same value BaseSql filters t.type on.
            var data = new
            {
                priceId = PriceId,
                type = 1,  //非发件人价格表
            };
            var json = JsonConvert.SerializeObject(data);

            var r = DataRequest.Post<int?>("/price/copy", json, 300000);
            if (r.Status == "success")
            {
                Common.Utils.Toast.Show(Language.Get("Lang.DoSuccess"));
                this.Query("");
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.DoFailed") + " " + r.Message);
            }
        }

        /// <summary>
        /// 分区设置
        /// </summary>
        public void AreaSetting()
        {
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));

                return;
            }

            // PriceId.Value cannot throw here because of the null check above. After the dialog
            // closes, PriceSelected reloads the areas of the same list.
            var win = new PriceListAreaSettingWindow();
            (win.DataContext as PriceListAreaSettingViewModel).Id = PriceId.Value;
            win.ShowDialog();

            PriceSelected();
        }

        /// <summary>
        /// 删除价格表
        /// </summary>
        public void PriceDelete()
        {
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }

            // Posts a one-element JSON array, e.g. PriceId 42 gives [{"id":42}]. ToString followed
            // by long.Parse turns the int into the long the dictionary holds.
            var selectedRow = new List<object>();

            var temp = new Dictionary<string, long>();
            temp.Add("id", long.Parse(PriceId.ToString()));
            selectedRow.Add(temp);

            var json = JsonConvert.SerializeObject(selectedRow);
            // The body is built before asking, and a cancel returns without posting.
            var result = MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Permission.R_Price"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                var r = DataRequest.Post<int?>("/price/delete", json, 300000);
                if (r.Status == "success")
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.DeleteSuccess"));
                    // On success the matching rows are removed from the loaded table rather than
                    // re-queried, so the current filter and order stay. ToList collects them first
                    // because rows cannot be removed from the table while it is being enumerated.
                    var removedRows = Price.AsEnumerable().Where(i => Converter.Convert<int?>(i["ID"]) == this.PriceId).ToList();
                    foreach (var row in removedRows)
                    {
                        this.Price.Rows.Remove(row);
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + r.Message);
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 删除行
        /// </summary>
        public void PriceItemsDelete()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));

                return;
            }

            // Same single-element id array as PriceDelete, built from the selected row's id
            // converted to long; no confirmation is asked.
            var selectedRow = new List<object>();

            var temp = new Dictionary<string, long>();
            temp.Add("id", Converter.Convert<long>(Row["ID"]));
            selectedRow.Add(temp);

            var json = JsonConvert.SerializeObject(selectedRow);

            var r = DataRequest.Post<int?>("/price/deleteItem", json, 300000);
            if (r.Status == "success")
            {
                Common.Utils.Toast.Show(Language.Get("Lang.DeleteSuccess"));

                // The three selectors are restored from the deleted row before reloading, so the
                // reload shows the same list, area and cargo type group. Row can still be read
                // here because the table has not been reloaded yet.
                PriceId = Converter.Convert<int?>(Row["PRICE_ID"]);
                AreaId = Converter.Convert<int?>(Row["AREA_ID"]);
                CargoType = Converter.Convert<int?>(Row["CARGO_TYPE"]);

                LoadPriceItem();
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + r.Message);
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="type"></param>
        public void Import(string type)
        {
            // Only the list and cargo type are required up front; the area comes from each
            // spreadsheet row.
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));
                return;
            }
            if (CargoType == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.CargoType"));
                return;
            }

            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Excel文件|*.xls;*.xlsx";
            if (ofd.ShowDialog() == true)
            {
                // Maps each spreadsheet header, in the current language's localized text, to the
                // column name read below; IsSelected maps to itself.
                var colMap = new Dictionary<string, string>();
                colMap.Add("IsSelected", "IsSelected");
                colMap.Add(Language.Get("Lang.WeightBegin"), "BEGIN_WEIGHT");
                colMap.Add(Language.Get("Lang.WeightEnd"), "END_WEIGHT");
                colMap.Add(Language.Get("Lang.Price"), "PRICE");
                colMap.Add(Language.Get("Lang.Types"), "PRICE_TYPE");
                colMap.Add(Language.Get("Lang.UnitWeight"), "UNIT_WEIGHT");
                colMap.Add(Language.Get("Lang.UnitPrice"), "UNIT_PRICE");
                colMap.Add(Language.Get("Lang.Partition"), "AREA_ID");

                DataTable dt = new DataTable();
                // ImportMore passes "Area" to ExcelHelper; any other value passes an empty string.
                if (type == "ImportMore")
                {
                    dt = ExcelHelper.ExcelToTable(ofd.FileName, colMap, "Area");
                }
                else
                {
                    dt = ExcelHelper.ExcelToTable(ofd.FileName, colMap, "");
                }

                var list = new List<object>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row's type label must be one of four fixed texts, which map to 0 to 3
                    // in order. Any other value, including a non-string cell that the cast turns
                    // into null, shows a message and returns, so nothing from the file is posted.
                    // PriceType is set through its property, so the form's field visibility ends
                    // on the last row read.
                    switch (row["PRICE_TYPE"] as string)
                    {
                        case "速查":
                            PriceType = 0; break;
                        case "总乘":
                            PriceType = 1; break;
                        case "递增":
                            PriceType = 2; break;
                        case "直乘":
                            PriceType = 3; break;
                        default:
                            MessageBox.Show("Invalid price type");
                            return;
                    }
                    // Cells go through Converter into nullable decimals; unlike Save, there is no
                    // required-field check and no 0 default here.
                    var data = new
                    {
                        priceId = PriceId,
                        areaId = Converter.Convert<decimal?>(row["AREA_ID"]),
                        cargoType = CargoType,
                        beginWeight = Converter.Convert<decimal?>(row["BEGIN_WEIGHT"]),
                        endWeight = Converter.Convert<decimal?>(row["END_WEIGHT"]),
                        price = Converter.Convert<decimal?>(row["PRICE"]),
                        priceType = PriceType,
                        unitWeight = Converter.Convert<decimal?>(row["UNIT_WEIGHT"]),
                        unitPrice = Converter.Convert<decimal?>(row["UNIT_PRICE"]),
                        errorMessage = "",
                    };
                    list.Add(data);
                }

                // The confirmation comes after the whole file is parsed, and cancelling discards
                // the built list without a request. On OK, all rows go out in one batch post.
                var r = MessageBox.Show(Language.Get("Lang.ConfirmExportAll"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (r == MessageBoxResult.OK)
                {
                    var json = JsonConvert.SerializeObject(list);
                    var m = DataRequest.Post<int?>("/price/addBatchItem", json, 300000);
                    if (m.Status == "success")
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));

                        // Reloads the grid for the current selectors and refreshes the edit fields
                        // from Row, the same steps Save takes.
                        LoadPriceItem();
                        PriceItemSelectionChanged();
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + m.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadTemplate()
        {
            // Only a true dialog result downloads. The chosen template name is passed as the first
            // argument and also used as the file name under ExcelTemplate in the application base
            // directory; e.g. t.xlsx gives the base directory followed by ExcelTemplate\t.xlsx.
            var win = new PriceTemplateWindow();

            win.ShowDialog();

            if (win.DialogResult == true)
            {
                var priceTemplate = (win.DataContext as PriceTemplateViewModel).PriceTemplate;

                var temp = string.Format("{0}", priceTemplate);
                var path = System.AppDomain.CurrentDomain.BaseDirectory + string.Format(@"{0}{1}", @"ExcelTemplate\", priceTemplate);
                ExportUtils.DownloadTemplate(temp, path);
            }
        }

        public void Refresh()
        {
            // An empty string leaves {0} empty, so every type 1 list is shown.
            this.Query("");
        }
    }
}
