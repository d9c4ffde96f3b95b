/*
 * Lets a user edit the service areas of one price list, identified by Id. Query loads the same SQL
 * result twice: Data feeds the grid and takes the edits, while SaveData stays full so Search can
 * filter it. Row is the selected grid row, and the VolumetricMethod, Des and Status properties
 * write their values back into it. Save and Delete send the checked rows to the server one at a
 * time and collect the error texts. Import, Export and DownloadTemplate use the same ten localized
 * column headers, so an exported or template file can be read back by Import. Id must be set
 * before Query, Save or Delete run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using DataAccess;
using Newtonsoft.Json;
using WELRINO.Base.Models;
using Common.Price.Data;
using Common.Utils;
using Common.Export;
using Microsoft.Win32;

namespace Common.Price.ViewModels
{
    public class PriceListAreaSettingViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }  // 查询服务分区列表
        public DelegateCommand AddCommand { get; private set; }   // 添加分区属性描述
        public DelegateCommand SaveCommand { get; private set; }  // 保存分区
        public DelegateCommand DeleteCommand { get; private set; }   //删除分区
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand PriceSelectedCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand SelectStatusCommand { get; private set; }
        public Action<string> SearchAction { get; set; }
        /// <summary>
        /// Backing value for the volumetric method picker, kept in step with the selected row's
        /// VOLUMETRIC_METHOD column.
        /// </summary>
        private int? _volumetricMethod;
        public int? VolumetricMethod
        {
            get { return _volumetricMethod; }
            set
            {
                _volumetricMethod = value;
                // A DataRow cell cannot hold a C# null, so a null choice is stored as
                // DBNull.Value.
                if (_row != null) _row["VOLUMETRIC_METHOD"] = (object)value ?? DBNull.Value;
                this.RaisePropertyChanged("VolumetricMethod");
            }
        }
        /// <summary>
        /// Every query and post in this class uses this value as price_id. When it is 0, Delete
        /// does nothing.
        /// </summary>
        public int Id { get; set; } //价表id
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; this.RaisePropertyChanged("Name"); }
        }

        /// <summary>
        /// Bound to the grid. After a non-empty Search it is a filtered copy, so edits made then do
        /// not reach SaveData.
        /// </summary>
        private DataTable _data;

        public DataTable Data
        {
            get { return _data; }
            set { _data = value; this.RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// Second copy of the Query result, used by Search as its unfiltered source. An empty
        /// search makes Data point to this same table again.
        /// </summary>
        private DataTable _saveData;

        public DataTable SaveData
        {
            get { return _saveData; }
            set { _saveData = value; this.RaisePropertyChanged("SaveData"); }
        }


        private DataRowView _row = null;

        /// <summary>
        /// Setting a row pulls its VOLUMETRIC_METHOD into VolumetricMethod. That setter writes the
        /// same value back into the row, so the round trip leaves the row unchanged.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                if (_row != null)
                {
                    VolumetricMethod = Common.Utils.Converter.Convert<int?>(_row["VOLUMETRIC_METHOD"]);
                }
                this.RaisePropertyChanged("Row");
                this.RaisePropertyChanged("Editable");
            }
        }

        //是否可编辑
        public bool Editable
        {
            // Editing controls are enabled only while a grid row is selected.
            get { return Row != null ? true : false; }
        }
        /// <summary>
        /// Destination choices shown in the drop-down. SelectDes replaces it with filtered lists
        /// taken from SaveDataDes.
        /// </summary>
        private IList<DestinationModel> _dataDes;
        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set { _dataDes = value; this.RaisePropertyChanged("DataDes"); }
        }

        /// <summary>
        /// Full destination list. SelectDes falls back to it when the search text is blank.
        /// </summary>
        private IList<DestinationModel> _saveDataDes;
        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set { _saveDataDes = value; this.RaisePropertyChanged("SaveDataDes"); }
        }

        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { _isDropDownOpen = value; this.RaisePropertyChanged("IsDropDownOpen"); }

        }

        private bool _isEditable = true;
        /// <summary>
        /// 按钮状态(是否正常)
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                this.RaisePropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Starts at 1, the value Add and Import also give new rows. SelectStatus copies it into
        /// the selected row.
        /// </summary>
        private int? _status = 1;

        public int? Status
        {
            get { return _status; }
            set
            { _status = value; this.RaisePropertyChanged("Status"); }
        }
        private string _des;
        public string Des
        {
            // Each read of a non-empty value also writes it into the selected row's NAME. So when
            // the view reads Des after the user types or picks a destination, the row's name
            // follows.
            get
            {
                if (!string.IsNullOrEmpty(_des))
                {
                    if (Row != null)
                    {
                        Row["NAME"] = _des;
                    }
                }
                return _des;
            }
            set
            {
                _des = value;
                this.RaisePropertyChanged("Des");
            }
        }
        //-------------------------------------------------------
        public PriceListAreaSettingViewModel()
        {
            // The two lists are filled by separate ProvideValue calls. Narrowing DataDes therefore
            // leaves SaveDataDes as a full source for later searches.
            SaveDataDes = new WELRINO.Base.Data.Destination().ProvideValue();
            DataDes = new WELRINO.Base.Data.Destination().ProvideValue();
            QueryCommand = new DelegateCommand(this.Query);
            AddCommand = new DelegateCommand(this.Add);
            SaveCommand = new DelegateCommand(this.Save);
            DeleteCommand = new DelegateCommand(this.Delete);
            SelectDesCommand = new DelegateCommand(this.SelectDes);
            PriceSelectedCommand = new DelegateCommand(this.PriceSelect);
            ExportCommand = new DelegateCommand(this.Export);
            ImportCommand = new DelegateCommand(this.Import);
            DownloadTemplateCommand = new DelegateCommand(this.DownloadTemplate);
            SelectStatusCommand = new DelegateCommand(this.SelectStatus);
            // Search is exposed as a delegate so the view can call it with the current search
            // text.
            SearchAction = this.Search;
        }
        /// <summary>
        /// 服务分区查询
        /// </summary>
        public void Query()
        {
            // The left join on name sets is_valid to 1 when a t_des row has the same name and to 0
            // otherwise. A discount of null or 0 comes back as null, so a 0 discount shows as an
            // empty cell. The only parameter is price_id.
            string sql = @"
                select t.area_id,
                       t.status,
                       t.name,
                       t.charged_mark,
                       t.estimated_time,
                       t.weight_limit,
                       t.length_limit,
                       t.volume_limit,
                       t.description,
                       t.price_id,
                       t2.code,
                      t.VOLUMETRIC_METHOD,
                       (case when t2.id is null then 0 else 1 end) as is_valid,
                                   (case
                                     when t.discount is null or t.discount = 0 then
                                      null
                                     else
                                      t.discount
                                   end) as discount
                  from t_area t
                  left join t_des t2
                    on t.name = t2.name
                 where t.price_id = ?
                ";
            // Two separate queries give two separate tables. Edits and row changes in Data do not
            // change SaveData until an empty search makes them the same table. Save and Delete
            // read an IsSelected column from these rows.
            this.Data = DataAccess.DataRequest.Query(sql, new object[] { this.Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
            this.SaveData = DataAccess.DataRequest.Query(sql, new object[] { this.Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
        }
        /// <summary>
        /// 搜索
        /// </summary>
        public void Search(string str)
        {
            // NAME is matched as typed, which is case sensitive, and CODE is matched against the
            // upper-cased, trimmed text. For example, "ab " tests names for "ab " and codes for
            // "AB".
            if (!string.IsNullOrEmpty(str))
            {
                DataTable newdt = new DataTable();
                // Clone copies only the schema. Matching rows are then added by value through
                // ItemArray, so the filtered table shares no DataRow objects with SaveData.
                newdt = this.SaveData.Clone();
                var query = from a in this.SaveData.AsEnumerable()
                            where (a["NAME"].ToString().Contains(str) ||
                                (a["CODE"].ToString().Contains((str.ToUpper().Trim()))))
                            select a;
                foreach (var item in query)
                {
                    newdt.Rows.Add(item.ItemArray);

                }
                this.Data = newdt;
            }
            else
            {
                this.Data = SaveData;
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Only rows whose IsSelected text parses as true are saved. bool.Parse accepts only
            // "True" or "False", in any letter case.
            List<DataRow> rows = this.Data.AsEnumerable()
                .Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            string message = "";
            if (rows.Count > 0)
            {
                foreach (DataRow row in rows)
                {
                    IList<Object> param = new List<object>();
                    // Maps the row to the JSON field names. memo carries the row's STATUS value,
                    // and priceId comes from this view model rather than from the row.
                    var p = new
                    {
                        areaId = Converter.Convert<int?>(row["AREA_ID"]),
                        name = Converter.Convert<string>(row["NAME"]),
                        memo = Converter.Convert<string>(row["STATUS"]),
                        estimatedTime = Converter.Convert<string>(row["ESTIMATED_TIME"]),
                        weightLimit = Converter.Convert<decimal?>(row["WEIGHT_LIMIT"]),
                        lengthLimit = Converter.Convert<decimal?>(row["LENGTH_LIMIT"]),
                        volumeLimit = Converter.Convert<decimal?>(row["VOLUME_LIMIT"]),
                        priceId = Converter.Convert<int?>(this.Id),
                        description = Converter.Convert<string>(row["DESCRIPTION"]),
                        chargedMark = Converter.Convert<string>(row["CHARGED_MARK"]),
                        discount = Converter.Convert<decimal?>(row["DISCOUNT"]),
                        volumetricMethod = Converter.Convert<int?>(row["VOLUMETRIC_METHOD"])
                    };
                    // A blank name, or an area id that is 0 or missing, adds a "required" line to
                    // message. The combined text is raised only after every checked row has been
                    // handled.
                    if (string.IsNullOrWhiteSpace(p.name)) message = message + Common.Price.Data.Language.Get("Lang.Alert.Required", "Lang.Des") + "\r\n";
                    if (p.areaId == 0) message = message + Common.Price.Data.Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    if (!p.areaId.HasValue) message = message + Common.Price.Data.Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    // Wrapping the single object in a list makes the JSON an array of one element
                    // for both endpoints.
                    param.Add(p);
                    // Whether an area with this name already exists in this price list decides
                    // between the update endpoint and the add endpoint.
                    string count_sql = "select * from t_area a where a.name=? and a.price_id=?";
                    DataTable countNum = DataRequest.Query(count_sql, new object[] { p.name, this.Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                    if (countNum.Rows.Count > 0)
                    {
                        try
                        {
                            var json = JsonConvert.SerializeObject(param);
                            // The third argument is the request timeout passed to DataRequest. Any
                            // status other than "success" adds the area name and the server
                            // message to the error text.
                            Result<int?> result = DataRequest.Post<int?>("/area/update", json, 300000);
                            if (result.Status == "success")
                            {
                            }
                            else
                            {
                                message += p.name + result.Message + "\r\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            message += p.name + ex.Message + "\r\n";
                        }
                    }
                    else
                    {
                        try
                        {

                            var json = JsonConvert.SerializeObject(param);
                            Result<int?> result = DataRequest.Post<int?>("/area/addBatch", json, 300000);
                            if (result.Status == "success")
                            {
                            }
                            else
                            {
                                message += p.name + result.Message + "\r\n";
                            }
                        }
                        catch (Exception es)
                        {
                            message += p.name + es.Message + "\r\n";
                        }
                    }
                }
                // When any error text was collected, it is thrown as one exception and the grid is
                // not reloaded. Unsaved rows then stay visible for correction. On success, both
                // tables are reloaded from the database.
                if (!string.IsNullOrEmpty(message))
                {
                    throw new Exception(message);
                }
                else
                {
                    Toast.Show(Common.Price.Data.Language.Get("Lang.SaveSuccess"));
                    this.Query();
                }

            }
            else
            {
                // Shown when no row has IsSelected set to true.
                MessageBox.Show(Common.Price.Data.Language.Get("Lang.PleaseCheckTheData"));
            }

        }

        /// <summary>
        /// 选中价表项
        /// </summary>
        public void PriceSelect()
        {
            // Copies the selected row's name and status into the editor fields. Editing is allowed
            // only when PRICE_ID is null, as in rows created by Add, which never sets that column.
            // Rows loaded by Query carry this price list's id and are locked.
            if (this.Row != null)
            {
                this.Des = Converter.Convert<string>(this.Row["NAME"]);
                this.Status = Converter.Convert<int?>(this.Row["STATUS"]);
                int? id = Converter.Convert<int?>(this.Row["PRICE_ID"]);
                if (id == null) this.IsEditable = true;
                else this.IsEditable = false;
            }
        }
        /// <summary>
        /// 导入
        /// </summary>
        public void Import()
        {
            string message = string.Empty;
            // The user can pick only .xls or .xlsx files. Cancelling the dialog leaves Data
            // untouched.
            var dialog = new OpenFileDialog();
            dialog.Filter = "Excel文件|*.xls;*.xlsx";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                // Existing grid rows are cleared before the file is read.
                Data.Rows.Clear();
                // Keys are the header texts expected in the sheet and values are the DataTable
                // columns. Dictionary.Add throws if two localized labels turn out to be the same
                // text.
                Dictionary<string, string> columnMapping = new Dictionary<string, string>();
                columnMapping.Add(Language.Get("Lang.Des"), "NAME");
                columnMapping.Add(Language.Get("Lang.Partition"), "AREA_ID");
                columnMapping.Add(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME");
                columnMapping.Add(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT");
                columnMapping.Add(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT");
                columnMapping.Add(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT");
                columnMapping.Add(Language.Get("Lang.Instructions"), "DESCRIPTION");
                columnMapping.Add(Language.Get("Lang.Discount"), "DISCOUNT");
                columnMapping.Add(Language.Get("Lang.IsPowered"), "CHARGED_MARK");
                columnMapping.Add(Language.Get("Lang.BubbleCountingMethod"), "VOLUMETRIC_METHOD");
                columnMapping.Add("IsSelected", "IsSelected");
                columnMapping.Add("STATUS", "STATUS");
                columnMapping.Add("", "PRICE_ID");
                DataTable data = ExcelHelper.ExcelToTable(dialog.FileName, columnMapping);

                try
                {
                    // Data becomes an empty table with the imported schema. It then receives only
                    // rows whose destination exists.
                    this.Data = data.Clone();
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        // Every imported row is marked STATUS 1, whatever the sheet holds.
                        data.Rows[i]["STATUS"] = 1;
                        string des = string.Empty;
                        Dictionary<string, object> DictionaryResult = new Dictionary<string, object>();
                        if (!string.IsNullOrWhiteSpace(data.Rows[i]["NAME"].ToString()))
                        {
                            des = data.Rows[i]["NAME"].ToString().Trim();
                        }
                        string sql_select_partition_id = @"
                                                select 
                                                t.id,
                                                t.name
                                                from t_des t 
                                                where
                                                t.status = 1 and t.name=? order by t.name asc";
                        // The lookup uses the trimmed name, or an empty string when the cell is
                        // blank. A result whose NAME is null counts as an unknown destination.
                        DictionaryResult = DataRequest.QueryDictionary(sql_select_partition_id, new object[] { des }, true);
                        if (DictionaryResult["NAME"] == null)
                        {
                            message += string.Format(data.Rows[i]["NAME"].ToString() + ":"+ Language.Get("Lang.Alert.NotExist", "Lang.Des") +"\r\n");
                        }
                        else
                        {
                            // The row's original, untrimmed values are copied into Data.
                            Data.Rows.Add(data.Rows[i].ItemArray);
                        }
                    }
                    // The text for unknown destinations is thrown here and caught just below. It
                    // appears after the Excel error label, while the accepted rows stay in Data.
                    if (!string.IsNullOrEmpty(message))
                    {
                        throw new Exception(message);

                    }
                }
                catch (Exception es)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + es.Message);
                }
            }
        }
        /// <summary>
        /// 导出到excel
        /// </summary>
        public void Export()
        {
            // Only a null table is rejected. An empty table is still exported.
            if (this.Data == null)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // These columns, their order and their header texts match DownloadTemplate and the
            // Import mapping, so an exported sheet can be imported again.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Partition"), "AREA_ID"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Instructions"), "DESCRIPTION"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Discount"), "DISCOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsPowered"), "CHARGED_MARK"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BubbleCountingMethod"), "VOLUMETRIC_METHOD"));
            // The window's DataContext is cast with "as". If it were not an ExportViewModel, the
            // following assignments would throw NullReferenceException.
            ExportWindow export = new ExportWindow();
            (export.DataContext as ExportViewModel).DataSouce = Data;
            (export.DataContext as ExportViewModel).Columns = columns;
            (export.DataContext as ExportViewModel).Name = Language.Get("Lang.SetPartition");
            export.Show();
        }
        /// <summary>
        /// 下载
        /// </summary>
        public void DownloadTemplate()
        {
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Partition"), "AREA_ID"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Instructions"), "DESCRIPTION"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Discount"), "DISCOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsPowered"), "CHARGED_MARK"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BubbleCountingMethod"), "VOLUMETRIC_METHOD"));
            // Produces an empty sheet with the same headers, named by the Lang.AreaTemplate text.
            ExportUtils.DownloadTemplate(columns, Language.Get("Lang.AreaTemplate"));
        }

        /// <summary>
        /// 状态选择
        /// </summary>
        public void SelectStatus()
        {
            // Writes the chosen status into the selected row. It does nothing when no row is
            // selected.
            if (this.Row != null)
            {
                this.Row["STATUS"] = this.Status;
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
            // The new row gets STATUS 1, and its other columns stay DBNull until edited. Its
            // PRICE_ID is empty, so PriceSelect allows editing it.
            DataRow dr = Data.NewRow();
            dr["STATUS"] = 1;
            Data.Rows.Add(dr);
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            string message = "";
            // An Id of 0 means no price list is loaded, so nothing is deleted.
            if (this.Id == 0)
            {
            }
            else
            {
                List<DataRow> list = new List<DataRow>();
                // Checked rows are collected first, because removing rows from Data.Rows while
                // enumerating it would throw.
                foreach (DataRow row in Data.Rows)
                {
                    // The row counts as checked only when its stored IsSelected value equals the
                    // string "True".
                    if (row["IsSelected"].Equals("True"))
                    {
                        list.Add(row);
                    }
                }
                foreach (DataRow row in list)
                {
                    // The server identifies the area by its name plus the price list id, not by
                    // the area id.
                    var param = new { name = row["NAME"] == null ? "" : row["NAME"].ToString(), priceId = this.Id };
                    var json = JsonConvert.SerializeObject(param);
                    Result<int?> result = DataRequest.Post<int?>("/area/delete", json, 300000);
                    if (result.Status == "success")
                    {
                        // A row leaves the grid only after the server reports success. Failures
                        // are collected and shown in one message box.
                        Data.Rows.Remove(row);
                    }
                    else
                    {
                        message += row["NAME"] == null ? "" : row["NAME"].ToString() + result.Message + "\r\n";
                    }
                }
                if (message != "")
                {
                    MessageBox.Show(message);
                }
            }
        }

        /// <summary>
        /// A blank Des shows the full destination list. Otherwise each character is tested: one in
        /// the range 0x4E00 to 0x9FBB filters by Name containing Des, and any other character
        /// filters by Code containing the upper-cased, trimmed Des. Each pass replaces DataDes, so
        /// the last character decides. For "北京a", the final 'a' selects the Code filter.
        /// </summary>
        private void SelectDes()
        {
            if (string.IsNullOrWhiteSpace(this.Des))
            {
                DataDes = SaveDataDes;
            }
            else
            {
                Char[] desStr = Des.ToCharArray();
                for (int i = 0; i < desStr.Length; i++)
                {
                    if (desStr[i] >= 0x4e00 && desStr[i] <= 0x9fbb)   //字符是汉字
                    {
                        DataDes = SaveDataDes.Where(p => p.Name.Contains(Des)).ToList();
                    }
                    else   //全部字母
                    {
                        DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code)
                                && P.Code.Contains(Des.ToUpper().Trim())).ToList();
                    }
                }
            }
            // The drop-down is opened after every search so the filtered choices appear at once.
            IsDropDownOpen = true;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="window"></param>
        public void Cancel(Window window)
        {
            // Closes whichever window the view passes in.
            window.Close();
        }
    }
    /// <summary>
    /// Plain field holder for the area fields. Unlike the anonymous object built in Save, its
    /// limits and ids are non-nullable, so missing values would read as 0.
    /// </summary>
    public class AreaAddParam  //添加分区key
    {
        public int areaId;
        public string name;
        public string memo; //状态（正常：1，失效：-1）
        public string estimatedTime;//预计到达时间
        public decimal weightLimit;//偏重限制
        public decimal lengthLimit;//超长限制
        public decimal volumeLimit;//超材积限制
        public int priceId;
        public string description;  //说明（无）
    }

}
