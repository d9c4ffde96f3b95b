/*
 * Backs a WPF screen for managing service types. It loads the `t_service_type` rows into `Data`
 * with SQL through `DataRequest.Query`. It copies the selected `Row` into editable fields in
 * `SelectionChange` and writes them back with JSON posts in `Save` and `Delete`. For the selected
 * type it also handles a cost-configuration grid (`SelectCost`, `AddCost`, `UpdateCost`,
 * `DeleteCost`), upload and download of a cost price spreadsheet, and a cost calculation from the
 * inputs in `PriceList`. `Row` is the shared anchor: most actions read `ID`, `NAME` or
 * `COST_PRICE_PATH` from whatever it holds when they run. `Query` and `Search` both end by setting
 * `SelectedIndex` to 0 and calling `SelectionChange`.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    public class ServiceTypeManagementViewModel : NotificationObject
    {
        /// <summary>
        /// Cost-configuration rows for the selected service type, filled by `SelectCost`.
        /// `UpdateCost` and `DeleteCost` read each row's `IsSelected` value and parse it as a bool
        /// to find the checked rows.
        /// </summary>
        private System.Data.DataTable _costData;

        public System.Data.DataTable CostData
        {
            get { return _costData; }
            set { _costData = value; RaisePropertyChanged("CostData"); }
        }
        private DataRowView _costRow;

        public DataRowView CostRow
        {
            get { return _costRow; }
            set { _costRow = value; RaisePropertyChanged("CostRow"); }
        }
        /// <summary>
        /// Mirrors the `PRICE_CHECK` column. `SelectionChange` sets it to false only when the value
        /// is 0, and `Save` sends it back as 1 or 0.
        /// </summary>
        private bool _isCheck;

        public bool IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; RaisePropertyChanged("IsCheck"); }
        }

        public DelegateCommand UpdatCosteCommand { get; private set; }

        public DelegateCommand DeleteCostCommand { get; private set; }

        /// <summary>
        /// Set once in the constructor from the `W_ServiceType` permission; `ServiceTypeAuth`
        /// carries the matching "Visible" or "Collapsed" text for binding.
        /// </summary>
        private bool _isDisplayM;
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { _isDisplayM = value; this.RaisePropertyChanged("IsDisplayM"); }
        }

        private string _serviceTypeAuth;

        public string ServiceTypeAuth
        {
            get { return _serviceTypeAuth; }
            set
            {
                _serviceTypeAuth = value;
                this.RaisePropertyChanged("ServiceTypeAuth");
            }
        }

        public DelegateCommand AddCostCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand SelectionChangeCommand { get; private set; }
        /// <summary>
        /// Assigned to `Search` in the constructor, so invoking it with text reloads `Data`
        /// filtered by name.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        public DelegateCommand UploadCommand { get; private set; }
        public DelegateCommand DownloadCommand { get; private set; }
        public DelegateCommand RunCommand { get; private set; }

        public DelegateCommand SelectPriceCommand { get; private set; }

        /// <summary>
        /// Service-type grid, replaced by `Query` and `Search`. `Add` inserts unsaved rows at index
        /// 0 of this table.
        /// </summary>
        private System.Data.DataTable _data;
        public System.Data.DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// Currently selected service-type row. `AddCost`, `UpdateCost`, `Run`, `Down`, `Upload`
        /// and `SelectionChange` all read their columns from it at the moment they run.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; this.RaisePropertyChanged("SelectedIndex"); }
        }

        /// <summary>
        /// Id of the row being edited; null marks a row not yet saved. `Save` uses it to choose
        /// `/serviceProvider/addType` over `updateType`, and `Delete` uses it to choose a local
        /// removal over a server delete.
        /// </summary>
        private int? _id;
        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Full price list loaded once in the constructor. `SelectPrice` filters it into
        /// `PriceData` without changing it.
        /// </summary>
        private IList<PriceModel> _savePrice;
        public IList<PriceModel> SavePrice
        {
            get { return _savePrice; }
            set { _savePrice = value; RaisePropertyChanged("SavePrice"); }
        }


        private IList<PriceModel> _priceData;
        public IList<PriceModel> PriceData
        {
            get { return _priceData; }
            set { _priceData = value; RaisePropertyChanged("PriceData"); }
        }

        private string _priceName;

        public string PriceName
        {
            get { return _priceName; }
            set { _priceName = value; this.RaisePropertyChanged("PriceName"); }
        }

        /// <summary>
        /// Price link sent by `Save`. `Save` clears it to null when `PriceName` is empty.
        /// </summary>
        private int? _priceId;
        public int? PriceId
        {
            get { return _priceId; }
            set { _priceId = value; this.RaisePropertyChanged("PriceId"); }
        }

        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        private string _code;
        public string Code
        {
            get { return _code; }
            set { _code = value; RaisePropertyChanged("Code"); }
        }

        private string _mm;
        public string Mm
        {
            get { return _mm; }
            set { _mm = value; RaisePropertyChanged("Mm"); }
        }

        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); }
        }

        /// <summary>
        /// Its `PropertyList` name/value pairs are serialized into `api_config` by `getConfig` and
        /// filled back from that JSON by `SelectionChange`.
        /// </summary>
        private ServiceProviderConnectionMessage _serviceProviderConnectionMessage;
        public ServiceProviderConnectionMessage ServiceProviderConnectionMessage
        {
            get
            {
                return _serviceProviderConnectionMessage;
            }
            set
            {
                _serviceProviderConnectionMessage = value;
                RaisePropertyChanged("ServiceProviderConnectionMessage");
            }
        }

        /// <summary>
        /// Holds the shipment inputs read by `Run` and receives the computed `Price`. Its `Path`
        /// follows the selected row's cost price path.
        /// </summary>
        private PriceList _priceList;

        public PriceList PriceList
        {
            get { return _priceList; }
            set { _priceList = value; this.RaisePropertyChanged("PriceList"); }
        }

        /// <summary>
        /// Wires every command to its handler and loads the price list. It does not load `Data`;
        /// that happens only when `Query` or `Search` runs.
        /// </summary>
        public ServiceTypeManagementViewModel()
        {
            IsDisplayM = UserPermition.HasPermition("W_ServiceType");
            if (IsDisplayM)
            {
                ServiceTypeAuth = "Visible";
            }
            else
            {
                ServiceTypeAuth = "Collapsed";
            }
            this.UpdatCosteCommand = new DelegateCommand(UpdateCost);
            this.DeleteCostCommand = new DelegateCommand(DeleteCost);
            this.AddCostCommand = new DelegateCommand(AddCost);
            this.AddCommand = new DelegateCommand(Add);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.QueryCommand = new DelegateCommand(Query);
            this.SaveCommand = new DelegateCommand(Save);
            this.SelectionChangeCommand = new DelegateCommand(SelectionChange);
            SearchAction = Search;
            this.UploadCommand = new DelegateCommand(Upload);
            this.DownloadCommand = new DelegateCommand(Down);
            this.RunCommand = new DelegateCommand(Run);
            this.SelectPriceCommand = new DelegateCommand(SelectPrice);

            PriceList = new PriceList();
            // Both properties start as the same list instance, so the unfiltered state of
            // `PriceData` is `SavePrice` itself.
            PriceData = SavePrice = new SupplierCost().ProvideValue();
        }

        /// <summary>
        /// Opens the cost editor in "Add" mode for the selected service type. A row with no `ID`
        /// (an unsaved `Add` row) is refused with an alert first.
        /// </summary>
        public void AddCost()
        {
            var window = new AddCostWindow();
            if (Row == null || Converter.Convert<int?>(Row["ID"]) == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.FirstAdd", "Lang.Enum.OrderEditField.2"));
                return;
            }
            (window.DataContext as AddCostViewModel).ServeTypeId = Converter.Convert<int?>(Row["ID"]);

            (window.DataContext as AddCostViewModel).OperType = "Add";
            window.ShowDialog();
            // The cost grid is reloaded only when the dialog closes with `DialogResult` false; any
            // other result leaves `CostData` as it was.
            if (window.DialogResult == false)
            {
                SelectCost(Converter.Convert<int>(Row["ID"]));
            }
        }

        /// <summary>
        /// Loads cost configs for one service type. `decode` turns `type` 1 and 2 into two fixed
        /// labels, which `UpdateCost` compares against the localized `Lang.CostTable` text. The
        /// left join keeps configs that have no linked price, with a null `p_Name`. The result is
        /// both stored in `CostData` and returned.
        /// </summary>
        public DataTable SelectCost(int? sid)
        {
            string Sql = string.Format(@"Select c.ID,c.Service_Type_Id,c.name,decode(c.type,1,'成本表',2,'公式') TYPE,
                p.name p_Name,c.COST_FORMULA from t_cost_config c left join t_price p on c.price_id=p.id
                where c.SERVICE_TYPE_ID={0} ", sid);
            CostData = DataRequest.Query(Sql, DataColumnUtils.IsSelectedDefaultFalse);
            return CostData;
        }

        /// <summary>
        /// Edits one checked cost config. If any checked row is of the cost-table type, nothing
        /// opens. Otherwise the editor opens in "Mod" mode for the first checked row only, so with
        /// rows 3 and 7 checked, only 3 is edited.
        /// </summary>
        public void UpdateCost()
        {
            if (CostData == null)
            {
                return;
            }
            if (CostData.Rows == null)
            {
                return;
            }
            // `bool.Parse` accepts only "True" or "False" text, so every row needs an `IsSelected`
            // value in that form.
            List<DataRow> sListID = CostData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            if (sListID.Count > 0)
            {
                foreach (var t in sListID)
                {
                    if (t["TYPE"].ToString().Equals(Language.Get("Lang.CostTable")))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.CannotUpdate", "Lang.Permission.R_Price"));
                        return;
                    }
                }
                var window = new AddCostWindow();
                (window.DataContext as AddCostViewModel).ServeTypeId = Converter.Convert<int?>(Row["ID"]);
                (window.DataContext as AddCostViewModel).CostId = Converter.Convert<int?>(sListID[0]["ID"]);
                (window.DataContext as AddCostViewModel).OperType = "Mod";
                window.ShowDialog();
                if (window.DialogResult == false)
                {
                    SelectCost(Converter.Convert<int>(Row["ID"]));
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// Deletes every checked cost config after confirmation. Checked IDs 5 and 9 become the
        /// JSON `[{"id":5},{"id":9}]` posted to `/cost/deleteConfig`, and on success the grid is
        /// reloaded for the current `Row`. The outer catch also covers a null `CostData` or an
        /// unparsable `IsSelected`.
        /// </summary>
        public void DeleteCost()
        {
            try
            {
                List<string> sListID = CostData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (sListID.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.AllocationCost"),
                            Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel,
                            MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> idList = new List<object>();
                        foreach (string row in sListID)
                        {
                            Dictionary<string, long> dict = new Dictionary<string, long>();
                            dict.Add("id", Int64.Parse(row.ToString()));
                            idList.Add(dict);
                        }

                        try
                        {
                            string jsonData = JsonConvert.SerializeObject(idList);
                            Result<int?> result = DataRequest.Post<int?>("/cost/deleteConfig", jsonData, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                SelectCost(Converter.Convert<int?>(Row["ID"]));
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
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Filters the price drop-down by a case-sensitive substring of `Name`: "Ex" keeps
        /// "Express" but not "express". An empty `PriceName` restores the full list and does not
        /// open the drop-down.
        /// </summary>
        private void SelectPrice()
        {
            try
            {
                if (string.IsNullOrEmpty(PriceName))
                {
                    PriceData = SavePrice;
                    return;
                }

                PriceData = SavePrice.Where(p => p.Name.Contains(PriceName)).ToList();
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Posts the selected type's cost price path with the `PriceList` shipment values to
        /// `/serviceProvider/calculateCost`, then converts the returned text to a decimal stored in
        /// `PriceList.Price`. The JSON keys `city`, `area` and `partition` take `Des`, `City` and
        /// `PostCode` respectively, so the key names and property names differ on purpose of the
        /// mapping shown.
        /// </summary>
        private void Run()
        {
            int? id = Row == null ? null : Converter.Convert<int?>(Row["ID"]);
            if (id == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }

            string path = Converter.Convert<string>(Row["COST_PRICE_PATH"]);
            // Only an empty string is treated as "no cost price uploaded" here.
            if (path == "")
            {
                MessageBox.Show(Language.Get("Lang.NoCostPrice"));
                return;
            }

            var d = new
            {
                path = path,
                weight = PriceList.Weight,
                city = PriceList.Des,
                area = PriceList.City,
                partition = PriceList.PostCode,
                value = PriceList.TotalValue,
                length = PriceList.Length,
                width = PriceList.Width,
                height = PriceList.Height,
            };
            try
            {
                string jsonData = JsonConvert.SerializeObject(d);
                Result<string> result = DataRequest.Post<string>("/serviceProvider/calculateCost", jsonData, 300000);
                if (result.Status == "success")
                {
                    PriceList.Price = Converter.Convert<decimal?>(result.Data);
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.ExcuteFailed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Asks the server for the selected type's cost price file, returned as base64 in
        /// `result.Data`, and saves it where the user picks. The suggested file name is the row's
        /// `NAME` plus ".xlsx".
        /// </summary>
        private void Down()
        {
            int? id = Row == null ? null : Converter.Convert<int?>(Row["ID"]);
            if (id == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            try
            {
                var d = new
                {
                    id = id,
                };
                try
                {
                    string jsonData = JsonConvert.SerializeObject(d);
                    Result<string> result = DataRequest.Post<string>("/serviceProvider/downloadPrice", jsonData, 300000);
                    if (result.Status == "success")
                    {
                        try
                        {
                            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                            saveFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
                            saveFileDialog.RestoreDirectory = true;
                            saveFileDialog.FileName = Converter.Convert<string>(Row["NAME"]) + ".xlsx";
                            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                if (File.Exists(saveFileDialog.FileName))
                                {
                                    // The existing file is deleted first because
                                    // `FileMode.CreateNew` throws when the target already exists.
                                    File.Delete(saveFileDialog.FileName);
                                }

                                byte[] arr = Convert.FromBase64String(result.Data.ToString());
                                FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.CreateNew);
                                fs.Write(arr, 0, arr.Length);
                                fs.Close();
                                if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // Opens the saved file with the program Windows associates
                                    // with its extension.
                                    Process.Start(saveFileDialog.FileName);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(Language.Get("Lang.DownloadFailed") + e.Message);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DownloadFailed") + " " + result.Message);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Language.Get("Lang.DownLoadError") + e.Message);
            }
        }
        /// <summary>
        /// Uploads a user-chosen spreadsheet for the selected type. The file is read fully into
        /// base64 on the calling thread; the network work runs on a background thread so the
        /// dialog-driven UI is not held up.
        /// </summary>
        private void Upload()
        {
            int? id = Row == null ? null : Converter.Convert<int?>(Row["ID"]);
            if (id == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "Excel文件|*.xls;*.xlsx"
            };
            string filename = "";
            if (openFileDialog.ShowDialog() == true)
            {
                filename = openFileDialog.FileName;
            }
            if (filename == "")
            {
                return;
            }
            var data = new
            {
                name = Converter.Convert<string>(Row["NAME"]) + ".xlsx",
                value = Convert.ToBase64String(File.ReadAllBytes(filename)),
            };
            string json = JsonConvert.SerializeObject(data);

            new Thread(() =>
            {
                // A retry happens only when an exception is thrown: the exception is written to
                // the console, the thread waits 500 ms, and the loop runs once more, for at most 2
                // attempts. A non-success status shows a failure and leaves through a `break`. If
                // both attempts throw, no message is shown to the user.
                for (int i = 0; i < 2; i++)
                {
                    {
                        try
                        {
                            // Two-step save: `addCostPrice` stores the file and returns its path,
                            // then `updateType` records that path on the service type by `id`.
                            // `PriceList.Path` is updated only after both steps succeed.
                            var result = DataRequest.Post<string>("/serviceProvider/addCostPrice", json, 300000);
                            if (result.Status == "success")
                            {
                                var updataType = new
                                {
                                    id = id,
                                    cost_price_path = result.Data
                                };
                                string json1 = JsonConvert.SerializeObject(updataType);
                                var updataTypeReult = DataRequest.Post<string>("/serviceProvider/updateType", json1, 300000);
                                if (updataTypeReult.Status == "success")
                                {
                                    PriceList.Path = result.Data;
                                    Toast.Show(Language.Get("Lang.UploadSuccess"));
                                    break;
                                }
                                MessageBox.Show(Language.Get("Lang.UploadFailed"));
                                break;
                            }
                            MessageBox.Show(Language.Get("Lang.UploadFailed"));
                        }
                        catch (Exception e)
                        {
                            System.Console.WriteLine(e.Message);
                            Thread.Sleep(500);
                            continue;
                        }
                        break;
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Reloads all service types ordered by name, then selects the first row.
        /// </summary>
        public void Query()
        {
            try
            {
                string sql = $@"
                        select t.id,
                               t.name,
                               t.memo,
                               t.api_code,
                               t.api_config,
                               t.service_provider_id,
                               t.cost_price_path,
                               t.price_check,
                               t.price_id
                          from t_service_type t order by t.name
                        ";
                this.Data = DataRequest.Query(sql);
                // Each iteration overwrites `PriceId`, so it ends with the last row's `PRICE_ID`,
                // or keeps its old value when there are no rows. `SelectionChange` then replaces
                // it when `Row` is set.
                foreach (DataRow row in Data.Rows)
                {
                    PriceId = Converter.Convert<int?>(row["PRICE_ID"]);
                }
                // `SelectionChange` reads whatever `Row` holds at this point, so the edit fields
                // follow `Row` rather than index 0 directly.
                this.SelectedIndex = 0;
                this.SelectionChange();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same column list as `Query`, but unordered and optionally filtered by name. An empty
        /// search uses "where 1=1" to return all rows. Quotes are doubled, so "O'Neil" becomes
        /// `like '%O''Neil%'`.
        /// </summary>
        public void Search(string str)
        {
            string whr = "";
            if (string.IsNullOrEmpty(str))
            {
                whr = "where 1=1";
            }
            else
            {
                string safeStr = str.Replace("'", "''");
                whr = $"where t.name like '%{safeStr}%'";
            }
            try
            {
                string sql = $@"
                        select t.id,
                               t.name,
                               t.memo,
                               t.api_code,
                               t.api_config,
                               t.service_provider_id,
                               t.cost_price_path,
                               t.price_check,
                               t.price_id
                          from t_service_type t {whr}";
                this.Data = DataRequest.Query(sql);
                this.SelectedIndex = 0;
                this.SelectionChange();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Inserts a placeholder row at the top with only a name and a null `ID`. It does not call
        /// `SelectionChange`, so the edit fields change only when that method runs for the new
        /// `Row`.
        /// </summary>
        public void Add()
        {
            DataRow data = this.Data.NewRow();
            data["Name"] = Language.Get("Lang.NewItem");
            this.Data.Rows.InsertAt(data, 0);
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// Three cases. An unsaved row (`Id` null, `Row` set) is removed from `Data` with no server
        /// call. A saved `Id` is confirmed, posted as `[{"id":n}]` to `deleteType`, and followed by
        /// a reload. With both null, nothing happens.
        /// </summary>
        public void Delete()
        {
            if (Id == null && Row != null)
            {
                this.Data.Rows.Remove(Row.Row);
            }
            else if (Id != null)
            {
                if (MessageBox.Show(Language.Get("Lang.Tips.ConfirmDelete", "Lang.ServiceType"),
                        Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel,
                        MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    List<object> idList = new List<object>();
                    var id = new
                    {
                        id = Id
                    };
                    idList.Add(id);
                    string jsonData = JsonConvert.SerializeObject(idList);
                    Result<int?> result = DataRequest.Post<int?>("/serviceProvider/deleteType", jsonData, 300000);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DeleteSuccess"));
                        Query();
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the edit fields to the server. A null `Id` takes the add path, which requires a
        /// non-blank name; otherwise the update path sends the same fields plus `id` and `tag` 1.
        /// On success `Query` reloads the grid and selection returns to the first row, not the
        /// saved one.
        /// </summary>
        public void Save()
        {
            // The price name text box controls the link: clearing it also clears `PriceId`, so the
            // saved type ends up with no price.
            if (string.IsNullOrEmpty(PriceName))
            {
                PriceId = null;
            }

            if (Id == null)
            {
                var c = new
                {
                    name = Converter.Convert<string>(Name),
                    memo = Converter.Convert<string>(Mm),
                    api_code = Converter.Convert<string>(Code),
                    api_config = getConfig(),
                    service_provider_id = Converter.Convert<int?>(ServiceProviderId),
                    price_check = IsCheck ? 1 : 0,
                    price_id = PriceId
                };
                if (string.IsNullOrWhiteSpace(c.name))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ServiceType"));
                    return;
                }
                string jsonData = JsonConvert.SerializeObject(c);
                Result<int?> result = DataRequest.Post<int?>("/serviceProvider/addType", jsonData, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
            else
            {
                var c = new
                {
                    id = Converter.Convert<int?>(Id),
                    tag = 1,
                    name = Converter.Convert<string>(Name),
                    memo = Converter.Convert<string>(Mm),
                    api_code = Converter.Convert<string>(Code),
                    api_config = getConfig(),
                    service_provider_id = Converter.Convert<int?>(ServiceProviderId),
                    price_check = IsCheck ? 1 : 0,
                    price_id = PriceId
                };
                if (c.id == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.ServiceType"));
                    return;
                }
                string jsonData = JsonConvert.SerializeObject(c);
                Result<int?> result = DataRequest.Post<int?>("/serviceProvider/updateType", jsonData, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
        }

        /// <summary>
        /// Copies the selected row into the edit fields. A null `Row` clears the fields and drops
        /// `ServiceProviderConnectionMessage`, but leaves `PriceList.Path`, `PriceId` and `IsCheck`
        /// as they were.
        /// </summary>
        public void SelectionChange()
        {
            if (Row != null)
            {
                Id = Converter.Convert<int?>(Row["ID"]);
                Name = Converter.Convert<string>(Row["NAME"]);
                Code = Converter.Convert<string>(Row["API_CODE"]);
                Mm = Converter.Convert<string>(Row["MEMO"]);
                ServiceProviderId = Converter.Convert<int?>(Row["SERVICE_PROVIDER_ID"]);
                this.PriceList.Path = Converter.Convert<string>(Row["COST_PRICE_PATH"]);
                this.PriceId = Converter.Convert<int?>(Row["PRICE_ID"]);
                var check = Converter.Convert<int?>(Row["PRICE_CHECK"]);
                // Only 0 maps to false; a null `PRICE_CHECK` or any other number gives true.
                if (check == 0)
                {
                    IsCheck = false;
                }
                else
                {
                    IsCheck = true;
                }
                var configStr = Converter.Convert<string>(Row["API_CONFIG"]);
                if (!string.IsNullOrWhiteSpace(configStr))
                {
                    try
                    {
                        // The `api_config` JSON is read as a flat string map, and each property
                        // takes the value stored under its `Name`. A property missing from the
                        // JSON throws a `KeyNotFoundException` that the empty catch swallows.
                        // Properties before it keep their new values; that property and later ones
                        // keep their old values.
                        var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(configStr);
                        if (ServiceProviderConnectionMessage != null && ServiceProviderConnectionMessage.PropertyList != null && dic != null)
                        {
                            foreach (var item in ServiceProviderConnectionMessage.PropertyList)
                            {
                                item.Value = dic[item.Name];
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // A blank config clears every property value so the previous row's settings do
                    // not carry over.
                    if (ServiceProviderConnectionMessage != null && ServiceProviderConnectionMessage.PropertyList != null)
                    {
                        foreach (var item in ServiceProviderConnectionMessage.PropertyList)
                        {
                            item.Value = null;
                        }
                    }
                }
            }
            else
            {
                Id = null;
                Name = null;
                Code = null;
                Mm = null;
                ServiceProviderId = null;
                ServiceProviderConnectionMessage = null;
            }
        }

        /// <summary>
        /// Serializes the connection properties as a name-to-value JSON object; with no properties
        /// the result is "{}". A duplicate `Name` makes `Add` throw, and `Save` does not catch
        /// that.
        /// </summary>
        private string getConfig()
        {
            var configDic = new Dictionary<string, string>();
            if (ServiceProviderConnectionMessage != null && ServiceProviderConnectionMessage.PropertyList != null)
            {
                foreach (var item in ServiceProviderConnectionMessage.PropertyList)
                {
                    configDic.Add(item.Name, item.Value);
                }
            }
            return JsonConvert.SerializeObject(configDic);
        }
    }
}
