/*
 * Backs a WPF screen for supplier price lists. It loads price lists from t_price, the areas of the
 * chosen list from t_area, and the price items of the chosen list, area and cargo type from
 * t_price_item, then sends changes to the /price server endpoints as JSON. Selection flows one
 * way: Query fills Price, PriceSelected fills Area for PriceId, and LoadPriceItem fills PriceItem
 * for PriceId, AreaId and CargoType, so each step needs the ids set by the step before it.
 * PriceItemSelectionChanged copies the selected Row into the edit fields, and Save reads those
 * fields back. After a successful write, the affected table is reloaded by calling its load method
 * again.
 */
using Common;
using Common.Export;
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
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// 运价管理
    /// </summary>
    public class SupplierCostManagementViewModel : NotificationObject

    {
        #region Commands
        /// <summary>
        /// 下载模版命令
        /// </summary>
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        /// <summary>
        /// 价单选中命令
        /// </summary>
        public DelegateCommand PriceSelectedCommand { get; private set; }
        /// <summary>
        /// 分区选中命令
        /// </summary>
        public DelegateCommand AreaSelectedCommand { get; private set; }
        /// <summary>
        /// 货物类型选中命令
        /// </summary>
        public DelegateCommand CargoTypeSelectedCommand { get; private set; }
        /// <summary>
        /// 新增命令
        /// </summary>
        public DelegateCommand CreateCommand { get; private set; }
        /// <summary>
        /// 修改命令
        /// </summary>
        public DelegateCommand ModifyCommand { get; private set; }
        /// <summary>
        /// 复制命令
        /// </summary>
        public DelegateCommand CopyCommand { get; private set; }
        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand SaveCommand { get; private set; }
        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// 删价单命令
        /// </summary>
        public DelegateCommand PriceDeleteCommand { get; private set; }
        /// <summary>
        /// 删除价目命令
        /// </summary>
        public DelegateCommand PriceItemsDeleteCommand { get; private set; }
        /// <summary>
        /// 分区设置命令
        /// </summary>
        public DelegateCommand AreaSettingCommand { get; private set; }
        ///<summary>
        ///清除命令
        ///</summary>
        public DelegateCommand ClearCommand { get; private set; }
        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }
        /// <summary>
        /// 价目表修改命令
        /// </summary>
        public DelegateCommand PriceItemSelectionChangedCommand { get; private set; }
        /// <summary>
        /// 导出命令
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }
        /// <summary>
        /// 导入命令
        /// </summary>
        public DelegateCommand ImportCommand { get; private set; }

        //刷新命令
        public DelegateCommand RefreshCommand { get; private set; }
        /// <summary>
        /// 焦点命令
        /// </summary>
        public DelegateCommand<string> FocusCommand { get; private set; }
        /// <summary>
        /// Set to Query in the constructor, so any caller holding this delegate runs the same
        /// filtered t_price search as QueryCommand.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        #endregion

        #region getter&setter
        /// <summary>
        /// 价单ID
        /// </summary>
        public int? PriceItemId
        {
            // Null means no item is being edited, and Save then posts to /price/addItem instead of
            // /price/updateItem; PriceItemSelectionChanged sets it from the ID column of Row.
            get { return _priceItemId; }
            set
            {
                _priceItemId = value;
                RaisePropertyChanged("PriceItemId");
            }
        }
        /// <summary>
        /// 首价显示
        /// </summary>
        public string FirstPriceVisible
        {
            get
            {
                // PriceType picks which input columns the view shows: 2 shows the first-price
                // field, 0 shows only the total price, and 1, 2 and 3 show the unit-price field. A
                // null PriceType matches none of the codes, so every field using these getters is
                // collapsed.
                return PriceType == 2 ? "visible" : "Collapsed";
            }
        }
        /// <summary>
        /// 总价显示
        /// </summary>
        public string TotalPriceVisible
        {
            get
            {
                // Only type 0 shows the total price, which matches the row-by-row lookup type that
                // Import maps from the first spreadsheet label.
                return PriceType == 0 ? "visible" : "Collapsed";
            }
        }
        /// <summary>
        /// 单价显示
        /// </summary>
        public string UnitPriceVisible
        {
            get
            {
                // Example: PriceType 3 shows unit price and additional price but hides unit weight
                // and first price.
                return PriceType == 1 || PriceType == 2 || PriceType == 3 ? "visible" : "Collapsed";

            }
        }
        /// <summary>
        ///单位重量显示 
        /// </summary>
        public string UnitWeightVisible
        {
            get
            {
                // Unit weight is shown for types 1 and 2 only, since both of those use a weight
                // step.
                return PriceType == 1 || PriceType == 2 ? "visible" : "Collapsed";
            }
        }
        /// <summary>
        /// 附加费显示
        /// </summary>
        public string AdditionalPriceVisible
        {
            get
            {
                // Types 1 and 3 show the additional-price field, while type 2 shows the
                // first-price field in its place.
                return PriceType == 1 || PriceType == 3 ? "visible" : "Collapsed";

            }
        }
        /// <summary>
        /// 计价类型
        /// </summary>
        public int? PriceType
        {
            get { return _priceType; }
            set
            {
                // The five visibility getters are computed from PriceType and have no setters, so
                // this setter must raise their change notices, or the view keeps the old layout
                // after the type changes.
                _priceType = value;
                RaisePropertyChanged("PriceType");
                RaisePropertyChanged("FirstPriceVisible");
                RaisePropertyChanged("TotalPriceVisible");
                RaisePropertyChanged("UnitPriceVisible");
                RaisePropertyChanged("UnitWeightVisible");
                RaisePropertyChanged("AdditionalPriceVisible");
            }
        }
        /// <summary>
        /// 开始重量
        /// </summary>
        public decimal? BeginWeight
        {
            // The start of the item's weight range. A new item cannot be saved while this is null,
            // because Save checks it before posting.
            get { return _beginWeight; }
            set
            {
                _beginWeight = value;
                RaisePropertyChanged("BeginWeight");
            }
        }
        /// <summary>
        /// 结束重量
        /// </summary>
        public decimal? EndWeight
        {
            // The end of the weight range. Like BeginWeight, it is required only when a new item
            // is added; an update posts it even when it is null.
            get { return _endWeight; }
            set
            {
                _endWeight = value;
                RaisePropertyChanged("EndWeight");
            }
        }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal? PriceValue
        {
            // Named PriceValue rather than Price because Price already holds the price-list table.
            // For a new item a null value is sent as 0.
            get { return _priceValue; }
            set
            {
                _priceValue = value;
                RaisePropertyChanged("PriceValue");
            }
        }
        /// <summary>
        /// 单位重量
        /// </summary>
        public decimal? UnitWeight
        {
            // For a new item Save sends null as 0; an update sends it unchanged, null included.
            get { return _unitWeight; }
            set
            {
                _unitWeight = value;
                RaisePropertyChanged("UnitWeight");
            }
        }
        /// <summary>
        /// 单位价格
        /// </summary>
        public decimal? UnitPrice
        {
            // Handled the same way as UnitWeight by Save: 0 when a new item is added, unchanged
            // when an item is updated.
            get { return _unitPrice; }
            set
            {
                _unitPrice = value;
                RaisePropertyChanged("UnitPrice");
            }
        }
        /// <summary>
        /// Basesql
        /// </summary>
        public string BaseSql
        {
            // A SQL template holding a {0} slot that Query fills with an optional name filter. It
            // only selects t_price rows whose type is 2, ordered by name.
            get; set;
        }
        /// <summary>
        /// 是否显示M单
        /// </summary>
        public bool IsDisplayM
        {
            // Set once in the constructor from the W_SupplierCost permission, and it drives
            // PriceAuth.
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }

        /// <summary>
        /// 价格权限可见性
        /// </summary>
        public string PriceAuth
        {
            // A visibility string ("Visible" or "Collapsed") for price fields, taken from the
            // permission check in the constructor.
            get { return _priceAuth; }
            set
            {
                _priceAuth = value;
                RaisePropertyChanged("PriceAuth");
            }
        }
        /// <summary>
        /// 价单表
        /// </summary>
        public DataTable Price
        {
            // The price-list table filled by Query. Its IsSelected column defaults to false
            // through DataColumnUtils.IsSelectedDefaultFalse.
            get { return _price; }
            set
            {
                _price = value;
                RaisePropertyChanged("Price");
            }
        }
        /// <summary>
        /// 分区表
        /// </summary>
        public DataTable Area
        {
            // The area table for the current PriceId, one row per area_id, filled by
            // PriceSelected.
            get { return _area; }
            set
            {
                _area = value;
                RaisePropertyChanged("Area");
            }
        }
        /// <summary>
        /// 价单明细表
        /// </summary>
        public DataTable PriceItem
        {
            // The price items for the current list, area and cargo type, ordered by begin_weight,
            // filled by LoadPriceItem.
            get { return _priceItem; }
            set
            {
                _priceItem = value;
                RaisePropertyChanged("PriceItem");
            }
        }
        /// <summary>
        /// 选中行
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            // Raises no change notice, so setting it does not refresh the view by itself.
            // PriceItemSelectionChanged, PriceItemsDelete and Delete read it to decide what is
            // selected.
            set { _row = value; }
        }
        /// <summary>
        /// 价目表索引号
        /// </summary>
        public int PriceItemSelectedIndex
        {
            get { return _priceItemSelectedIndex; }
            set
            {
                // IsModify and IsAdd are computed from this index, so their notices are raised
                // here for the view to switch between add and edit mode.
                _priceItemSelectedIndex = value;
                RaisePropertyChanged("PriceItemSelectedIndex");
                RaisePropertyChanged("IsModify");
                RaisePropertyChanged("IsAdd");
            }
        }
        /// <summary>
        /// 是否修改状态
        /// </summary>
        public string IsModify
        {
            // Index -1 means no item is selected (add mode), and the edit-mode controls are
            // collapsed.
            get { if (PriceItemSelectedIndex == -1) { return "Collapsed"; } else { return "Visible"; } }
        }
        /// <summary>
        /// 是否新增状态
        /// </summary>
        public string IsAdd
        {
            // The mirror of IsModify: visible only at index -1, which is the start value and what
            // Clear sets.
            get { if (PriceItemSelectedIndex != -1) { return "Collapsed"; } else { return "Visible"; } }
        }
        /// <summary>
        /// 价单ID
        /// </summary>
        public int? PriceId
        {
            get { return _priceId; }
            set
            {
                _priceId = value;
                RaisePropertyChanged("PriceId");
            }
        }
        /// <summary>
        ///分区Id 
        /// </summary>
        public int? AreaId
        {
            get { return _areaId; }
            set
            {
                _areaId = value;
                RaisePropertyChanged("AreaId");
            }
        }
        /// <summary>
        /// 货物类型
        /// </summary>
        public int? CargoType
        {
            get { return _cargoType; }
            set
            {
                // The three radio-style flags all read _cargoType, so all three are notified. No
                // notice is raised for CargoType itself.
                _cargoType = value;
                RaisePropertyChanged("TypeFile");
                RaisePropertyChanged("TypePackage");
                RaisePropertyChanged("TypeBag");
            }

        }
        /// <summary>
        /// True when the cargo code is 0. Its setter only writes the code when it gets true, so
        /// unchecking one option leaves the code alone until another option is checked.
        /// </summary>
        public bool? TypeFile
        {
            get { return _cargoType == 0; }
            set
            {
                // Only true is acted on, because radio groups also send false to the button being
                // unchecked; writing on false would overwrite the new choice.
                if (value == true) _cargoType = 0;
                RaisePropertyChanged("TypeFile");
                RaisePropertyChanged("TypePackage");
                RaisePropertyChanged("TypeBag");
            }

        }
        public bool? TypePackage
        {
            // Cargo code 1. Because _cargoType starts at 1, this option is checked when the screen
            // opens.
            get { return _cargoType == 1; }
            set
            {
                if (value == true) _cargoType = 1;
                RaisePropertyChanged("TypeFile");
                RaisePropertyChanged("TypePackage");
                RaisePropertyChanged("TypeBag");
            }

        }
        public bool? TypeBag
        {
            // Cargo code 2, written the same way: it is set only when this option is checked.
            get { return _cargoType == 2; }
            set
            {
                if (value == true) _cargoType = 2;
                RaisePropertyChanged("TypeFile");
                RaisePropertyChanged("TypePackage");
                RaisePropertyChanged("TypeBag");
            }

        }

        /// <summary>
        /// 分区选中行号
        /// </summary>
        public int? AreaSelectedIndex
        {
            // PriceSelected sets this to 0 after reloading areas, so the first area row becomes
            // the selected one.
            get { return _areaSelectedIndex; }
            set
            {
                _areaSelectedIndex = value;
                RaisePropertyChanged("AreaSelectedIndex");
            }
        }

        /// <summary>
        /// 焦点所在
        /// </summary>
        public string FocusedElement
        {
            // Holds the element name passed to Focus. It raises no notice, so it is only read when
            // something asks for it.
            get;
            set;
        }
        #endregion

        #region private fields
        /// <summary>
        /// 价目表索引号
        /// </summary>
        private int _priceItemSelectedIndex = -1;
        /// <summary>
        /// Starts at -1 (through _priceItemSelectedIndex above), so the screen opens in add mode
        /// with no item selected.
        /// </summary>
        private int? _priceItemId;
        private int? _priceType;
        private decimal? _beginWeight;
        private decimal? _endWeight;
        private decimal? _priceValue;
        private decimal? _unitWeight;
        private decimal? _unitPrice;
        private bool _isDisplayM;
        private string _priceAuth;
        private DataTable _price;
        private DataTable _area;
        private DataTable _priceItem;
        private DataRowView _row;
        /// <summary>
        /// Starts as 1, so before the user picks a cargo type, LoadPriceItem and Import use cargo
        /// code 1.
        /// </summary>
        private int? _cargoType = 1;
        private int? _priceId;
        private int? _areaId;
        private int? _areaSelectedIndex;
        #endregion

        public SupplierCostManagementViewModel()
        {
            // The permission is checked once, here, so a change in rights shows only when the view
            // model is created again.
            IsDisplayM = UserPermition.HasPermition("W_SupplierCost");
            if (IsDisplayM)
                PriceAuth = "Visible";
            else
                PriceAuth = "Collapsed";
            // QueryCommand and SearchAction both run Query, so a typed search and a direct call
            // give the same result.
            QueryCommand = new DelegateCommand<string>(Query);
            PriceSelectedCommand = new DelegateCommand(PriceSelected);
            AreaSelectedCommand = new DelegateCommand(AreaSelected);
            AreaSettingCommand = new DelegateCommand(AreaSetting);
            // Choosing a cargo type reloads the items at once with the current PriceId and AreaId,
            // with no step in between.
            CargoTypeSelectedCommand = new DelegateCommand(LoadPriceItem);
            SaveCommand = new DelegateCommand(Save);
            ModifyCommand = new DelegateCommand(Modify);
            CopyCommand = new DelegateCommand(Copy);
            DeleteCommand = new DelegateCommand(Delete);
            PriceDeleteCommand = new DelegateCommand(PriceDelete);
            PriceItemsDeleteCommand = new DelegateCommand(PriceItemsDelete);
            ClearCommand = new DelegateCommand(Clear);
            CreateCommand = new DelegateCommand(Create);
            FocusCommand = new DelegateCommand<string>(Focus);
            PriceItemSelectionChangedCommand = new DelegateCommand(PriceItemSelectionChanged);
            ImportCommand = new DelegateCommand(Import);
            RefreshCommand = new DelegateCommand(Refresh);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            // SearchAction can be replaced by the view because its setter is public; this is only
            // its default.
            SearchAction = new Action<string>(Query);
            // The {0} slot is filled by Query with either nothing or a LIKE filter, and a SQL
            // parameter carries the search text.
            BaseSql = @"select t.id,
                                   t.name
                              from t_price t where t.type=2 {0}
                             order by name ";
        }

        /// <summary>
        /// 获得焦点
        /// </summary>
        /// <param name="element"></param>
        public void Focus(string element)
        {
            // Only records the name; nothing here moves keyboard focus.
            FocusedElement = element;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="str"></param>
        public void Query(string str)
        {
            // args stays null when no search text is given, and the overload without parameters is
            // used then.
            object[] args = null;
            if (!string.IsNullOrEmpty(str))
            {
                // Example: "abc" becomes the parameter "%abc%", and {0} becomes "and t.name like
                // ?", so names containing abc match.
                args = new object[] { "%" + str + "%" };
                str = "and t.name like ?";
            }
            // With empty or null text, the slot is filled with nothing and all type-2 lists are
            // returned.
            string sql = string.Format(BaseSql, str);
            var data = args == null
                ? DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse)
                : DataRequest.Query(sql, args, DataColumnUtils.IsSelectedDefaultFalse);
            Price = data;
        }

        /// <summary>
        /// 价单选择
        /// </summary>
        public void PriceSelected()
        {
            // Groups t_area rows by area_id and joins their names with wm_concat, so an area made
            // of several named rows shows up as one row in Area.
            var sql = @"select t.area_id,wm_concat(t.name) as area_name
                                    from t_area t where t.price_id = ? group by t.area_id";
            // PriceId may be null here. In that case the query just matches no area.
            Area = DataRequest.Query(sql, new object[] { PriceId }, DataColumnUtils.IsSelectedDefaultFalse);
            // Selects the first area so the item grid can load without the user picking one.
            AreaSelectedIndex = 0;
        }

        /// <summary>
        /// 分区选择
        /// </summary>
        public void AreaSelected()
        {
            // Selecting an area only reloads the items, so it depends on AreaId already being set
            // by binding when the command runs.
            LoadPriceItem();
        }

        /// <summary>
        /// 加载价目表
        /// </summary>
        public void LoadPriceItem()
        {
            // The items are filtered by all three keys and ordered by begin_weight, so the weight
            // bands are listed from lowest to highest.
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
            // The parameter order must follow the three ? marks: price_id, area_id, cargo_type.
            PriceItem = DataRequest.Query(sql, new object[] { PriceId, AreaId, CargoType }, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 价目表选择修改
        /// </summary>
        public void PriceItemSelectionChanged()
        {
            // With no row, the edit fields go back to an empty new item. PriceItemId becomes null
            // so that Save adds instead of updating, and PriceType becomes 0 so that only the
            // total-price field is shown.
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
                // The column names are upper case, as returned by the database query, and
                // Converter turns DBNull or text into the nullable types.
                PriceItemId = Converter.Convert<int?>(Row["ID"]);
                PriceType = Converter.Convert<int?>(Row["PRICE_TYPE"]);
                BeginWeight = Converter.Convert<decimal?>(Row["BEGIN_WEIGHT"]);
                EndWeight = Converter.Convert<decimal?>(Row["END_WEIGHT"]);
                PriceValue = Converter.Convert<decimal?>(Row["PRICE"]);
                UnitWeight = Converter.Convert<decimal?>(Row["UNIT_WEIGHT"]);
                UnitPrice = Converter.Convert<decimal?>(Row["UNIT_PRICE"]);
            }
        }

        public void Import()
        {
            // Imported rows take their list, area and cargo type from the current selection, so
            // all three must be set before a file is opened.
            if (!this.PriceId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));
                return;
            }

            if (!this.AreaId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Partition"));
                return;
            }

            if (!this.CargoType.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.CargoType"));
                return;
            }
            // Cancelling the file dialog ends the import with no message and no request.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (dialog.ShowDialog() == true)
            {
                // Maps a spreadsheet header text to a table column name. The headers come from the
                // same language keys as DownloadTemplate, so a template filled in and read back
                // lines up.
                var cols = new Dictionary<string, string>();
                cols.Add("IsSelected", "IsSelected");
                cols.Add(Language.Get("Lang.WeightBegin"), "BEGIN_WEIGHT");
                cols.Add(Language.Get("Lang.WeightEnd"), "END_WEIGHT");
                cols.Add(Language.Get("Lang.Price"), "PRICE");
                cols.Add(Language.Get("Lang.Types"), "PRICE_TYPE");
                cols.Add(Language.Get("Lang.UnitWeight"), "UNIT_WEIGHT");
                cols.Add(Language.Get("Lang.UnitPrice"), "UNIT_PRICE");
                DataTable data = ExcelHelper.ExcelToTable(dialog.FileName, cols);
                var list = new List<object>();
                foreach (DataRow row in data.Rows)
                {
                    // The type column holds text labels, not codes. The four known labels map to
                    // codes 0–3, and any other text leaves priceType null.
                    var priceType = row["PRICE_TYPE"] as string;
                    int? rowPriceType = null;
                    switch (priceType)
                    {
                        case "速查":
                            rowPriceType = 0;
                            break;
                        case "总乘":
                            rowPriceType = 1;
                            break;
                        case "递增":
                            rowPriceType = 2;
                            break;
                        case "直乘":
                            rowPriceType = 3;
                            break;
                    }
                    // Each row is given the current PriceId, AreaId and CargoType. Unlike Save,
                    // empty prices stay null here rather than being sent as 0.
                    var item = new
                    {
                        priceId = PriceId,
                        areaId = AreaId,
                        cargoType = CargoType,
                        beginWeight = Converter.Convert<decimal?>(row["BEGIN_WEIGHT"]),
                        endWeight = Converter.Convert<decimal?>(row["END_WEIGHT"]),
                        price = Converter.Convert<decimal?>(row["PRICE"]),
                        priceType = rowPriceType,
                        unitWeight = Converter.Convert<decimal?>(row["UNIT_WEIGHT"]),
                        unitPrice = Converter.Convert<decimal?>(row["UNIT_PRICE"]),
                        json = ""
                    };
                    list.Add(item);
                }
                var json = JsonConvert.SerializeObject(list);
                // The whole file goes in one request, so the result is one success or one failure
                // for the batch.
                var result = DataRequest.Post<int?>("/price/addBatchItem", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // The grid is reloaded and the edit fields are synced again to Row, or reset
                    // when Row is null.
                    LoadPriceItem();
                    PriceItemSelectionChanged();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }

            }

        }


        /// <summary>
        /// 下载模版
        /// </summary>
        public void DownloadTemplate()
        {
            // The template carries a waybill-number column in addition to the weight and price
            // columns that Import maps.
            ExportUtils.DownloadTemplate(
                new List<ExcelGridTextColumn>() {
                    new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"),
                    new ExcelGridTextColumn(Language.Get("Lang.WeightBegin"), "BEGIN_WEIGHT"),
                    new ExcelGridTextColumn(Language.Get("Lang.WeightEnd"), "END_WEIGHT"),
                    new ExcelGridTextColumn(Language.Get("Lang.Price"), "PRICE"),
                    new ExcelGridTextColumn(Language.Get("Lang.Types"), "PRICE_TYPE"),
                    new ExcelGridTextColumn(Language.Get("Lang.UnitWeight"), "UNIT_WEIGHT"),
                    new ExcelGridTextColumn(Language.Get("Lang.UnitPrice"), "UNIT_PRICE")},
                Language.Get("Lang.PartitionBillTemplate"));
        }
        /// <summary>
        /// 刷新操作
        /// </summary>
        public void Refresh()
        {
            // Reloads the full price-list table with no name filter.
            this.Query("");
        }

        /// <summary>
        /// 保存操作
        /// </summary>
        public void Save()
        {
            // Save checks the same three keys as Import, because both new items and updates are
            // tied to one list, area and cargo type.
            if (!this.PriceId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));
                return;
            }

            if (!this.AreaId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Partition"));
                return;
            }

            if (!this.CargoType.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.CargoType"));
                return;
            }

            // A null PriceItemId means add mode. Clear and PriceItemSelectionChanged with no row
            // both lead here.
            if (!PriceItemId.HasValue)//添加新纪录
            {
                // Null price, unit weight and unit price are sent as 0 for a new item, while the
                // begin weight, end weight and price type are checked below instead.
                var data = new
                {
                    priceId = PriceId,
                    areaId = AreaId,
                    cargoType = CargoType,
                    beginWeight = BeginWeight,
                    endWeight = EndWeight,
                    price = PriceValue ?? default(decimal),
                    priceType = PriceType,
                    unitWeight = UnitWeight ?? default(decimal),
                    unitPrice = UnitPrice ?? default(decimal),
                    json = ""
                };

                // The checks read the anonymous object, and they run after it has been built.
                if (!data.beginWeight.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WeightBegin"));
                    return;
                }
                if (!data.endWeight.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WeightEnd"));
                    return;
                }
                if (!data.priceType.HasValue)
                {
                    // This message is plain text; it is not taken from Language like the others.
                    MessageBox.Show("Invalid price type");
                    return;
                }

                var json = JsonConvert.SerializeObject(data);
                var result = DataRequest.Post<int?>("/price/addItem", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    LoadPriceItem();  //刷新价目表
                    PriceItemSelectionChanged();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
            else  //修改价目内容
            {
                // The update posts with Pascal-case property names and leaves nulls in place,
                // unlike the camel-case, zero-filled object used for a new item.
                var data = new
                {
                    id = PriceItemId,
                    PriceId = PriceId,
                    AreaId = AreaId,
                    CargoType = CargoType,
                    BeginWeight = BeginWeight,
                    EndWeight = EndWeight,
                    Price = PriceValue,
                    PriceType = PriceType,
                    UnitWeight = UnitWeight,
                    UnitPrice = UnitPrice,
                    Json = ""
                };
                var json = JsonConvert.SerializeObject(data);
                var result = DataRequest.Post<int?>("/price/updateItem", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // The grid is reloaded after the update so the changed values show up.
                    LoadPriceItem();  //刷新价目表
                    PriceItemSelectionChanged();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
        }

        /// <summary>
        /// 清除操作
        /// </summary>
        public void Clear()
        {
            // Only the index is reset. The edit fields keep their values until
            // PriceItemSelectionChanged runs.
            PriceItemSelectedIndex = -1;
        }

        /// <summary>
        /// 新增操作
        /// </summary>
        public void Create()
        {
            // The edit window gets Id null, which sets it up for a new list. The list is only
            // re-queried when the dialog returns true.
            var window = new SupplierCostEditWindow();
            var vm = window.DataContext as SupplierCostEditViewModel;
            vm.Id = null;
            var r = window.ShowDialog();
            if (r == true)
            {
                this.Query("");
            }
        }

        /// <summary>
        /// 修改操作
        /// </summary>
        public void Modify()
        {
            // PriceId must be set, since the edit window loads the list by that id.
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            var window = new SupplierCostEditWindow();
            var vm = window.DataContext as SupplierCostEditViewModel;
            vm.Id = PriceId;
            // The dialog result is not checked, so the list is re-queried even when the window is
            // cancelled.
            window.ShowDialog();
            this.Query("");
        }
        /// <summary>
        /// 复制价目单
        /// </summary>
        public void Copy()
        {
            if (PriceId == null)
            {
                MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                return;
            }
            // Only the id of the source list is sent; the server builds the copy.
            var data = new
            {
                id = PriceId
            };
            var json = JsonConvert.SerializeObject(data);
            var result = DataRequest.Post<int?>("/price/copy", json);
            if (result.Status == "success")
            {
                Toast.Show(Language.Get("Lang.DoSuccess"));
                // Both the items and the price list are reloaded so the new copy shows up in the
                // list table.
                LoadPriceItem();
                Query("");
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
            }
        }

        /// <summary>
        /// 分区设置操作
        /// </summary>
        public void AreaSetting()
        {
            if (!PriceId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.PriceList"));
                return;
            }
            var window = new SupplierCostAreaSettingWindow();
            var vm = window.DataContext as SupplierCostAreaSettingViewModel;
            // PriceId.Value is safe to read here because the check above returns when it has no
            // value.
            vm.Id = PriceId.Value;
            window.ShowDialog();
            // Areas may have changed in the window, so they are reloaded and the first one is
            // selected again.
            PriceSelected();
        }

        /// <summary>
        /// 删除价目表内项目
        /// </summary>
        public void PriceItemsDelete()
        {
            try
            {
                // Only the current Row is deleted, even though the grid has an IsSelected column.
                if (Row == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var checkedList = new List<object>();
                var primeKey = new Dictionary<string, long>();
                // The endpoint takes a list of {"id": n} objects, so one id is wrapped in a list
                // of one.
                primeKey.Add("id", Converter.Convert<long>(Row["ID"]));
                checkedList.Add(primeKey);
                var json = JsonConvert.SerializeObject(checkedList);
                var result = DataRequest.Post<int?>("/price/deleteItem", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.DeleteSuccess"));
                    // The keys are taken back from the deleted row's columns so that LoadPriceItem
                    // reloads the same list, area and cargo type.
                    PriceId = Converter.Convert<int?>(Row["PRICE_ID"]);
                    AreaId = Converter.Convert<int?>(Row["AREA_ID"]);
                    CargoType = Converter.Convert<int?>(Row["CARGO_TYPE"]);
                    LoadPriceItem();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 删除价单
        /// </summary>
        public void PriceDelete()
        {
            try
            {
                // Unlike the other actions, there is no selection check. If PriceId is null,
                // long.Parse throws, and the catch shows the exception message.
                var checkedList = new List<object>();
                var primeKey = new Dictionary<string, long>();
                // The id is turned into text and parsed back to fit the long-valued key map.
                primeKey.Add("id", long.Parse(PriceId.ToString()));
                checkedList.Add(primeKey);
                var json = JsonConvert.SerializeObject(checkedList);
                var result = DataRequest.Post<int?>("/price/delete", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.DeleteSuccess"));
                    // Only the price-list table is reloaded here. Area and PriceItem still show
                    // what they held before the delete.
                    Query("");
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        public void Delete()
        {
            try
            {
                //判断行是否选中来确定是删除价单还是价目表
                if (Row == null)
                {
                    // With no item row, the whole price list for PriceId is deleted, in the same
                    // way as PriceDelete.
                    var checkedList = new List<object>();
                    var primeKey = new Dictionary<string, long>();
                    primeKey.Add("id", long.Parse(PriceId.ToString()));
                    checkedList.Add(primeKey);
                    var jsonPrice = JsonConvert.SerializeObject(checkedList);
                    var resultPrice = DataRequest.Post<int?>("/price/delete", jsonPrice);
                    if (resultPrice.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DeleteSuccess"));
                        Query("");
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + resultPrice.Message);
                    }
                }
                else
                {
                    // With an item row present, only that item is deleted, in the same way as
                    // PriceItemsDelete.
                    var checkedList = new List<object>();
                    var primeKey = new Dictionary<string, long>();
                    primeKey.Add("id", Converter.Convert<long>(Row["ID"]));
                    checkedList.Add(primeKey);
                    var json = JsonConvert.SerializeObject(checkedList);
                    var result = DataRequest.Post<int?>("/price/deleteItem", json);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DeleteSuccess"));
                        // After an item is deleted, this reloads the price-list table rather than
                        // PriceItem, so the item grid is refreshed only when something reloads it
                        // later.
                        Query("");
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, conversion or the request is shown as its message,
                // and no tables are reloaded.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
