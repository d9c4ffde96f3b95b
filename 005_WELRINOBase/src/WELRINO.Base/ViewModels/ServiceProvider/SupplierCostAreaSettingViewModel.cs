/*
 * Backs a grid of area rows that belong to one price list, whose id must be set in Id before Query
 * runs. Query loads the same rows twice: into Data, the table the grid edits, and into SaveData, a
 * second table that Search filters back into Data by name or code. Add, Import and in-grid edits
 * change Data. Save posts each checked row to the add or update endpoint, and Delete posts each
 * checked row's name to the delete endpoint; each successful save reloads both tables through
 * Query. A destination picker filters the preloaded destination list in SaveDataDes into DataDes,
 * and reading Des writes the chosen name into the selected row.
 */
using Common;
using Common.Export;
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// 供应商管理中编辑收费项目时的VIEWMODEL
    /// </summary>
    public class SupplierCostAreaSettingViewModel : NotificationObject
    {
        #region 指令

        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand PriceSelectedCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand SelectStatusCommand { get; private set; }
        /// <summary>
        /// A plain delegate to Search, assigned in the constructor, so the view can pass the typed
        /// text directly instead of going through a command.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        #endregion
        private string _selectionFormat;
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }
        /// <summary>
        /// The price-list id that Query filters on and that Save and Delete send as priceId; it
        /// must be set before Query, and Delete does nothing while it is 0.
        /// </summary>
        public int Id { get; set; }//AREA表id

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        #region 查询

        private DataTable _data;
        /// <summary>
        /// Base table for Search; it comes from its own query, so it is a separate table from Data
        /// until an empty search makes Data point at this same table.
        /// </summary>
        private DataTable _saveData;

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                RaisePropertyChanged("SaveData");
            }
        }
        #endregion

        #region 选中

        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
                // Editable is computed from Row, so its change is raised here too; otherwise bound
                // controls would not refresh when the selection changes.
                RaisePropertyChanged("Editable");
            }
        }

        /// <summary>
        /// True exactly when a grid row is selected.
        /// </summary>
        public bool Editable => Row != null ? true : false;
        #endregion

        #region 新建

        /// <summary>
        /// DataDes is the list shown in the destination drop-down; SaveDataDes keeps the full list
        /// that SelectDes filters from.
        /// </summary>
        private IList<DestinationModel> _dataDes;
        private IList<DestinationModel> _saveDataDes;
        private bool _isDropDownOpen;
        /// <summary>
        /// Starts true; PriceSelect sets it false for rows that already carry a price_id.
        /// </summary>
        private bool _isEditable = true;

        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }
        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }
        private string _des;


        public string Des
        {
            get
            {
                // Reading Des has a side effect: when it is non-empty and a row is selected, the
                // name is copied into that row's NAME column, so any binding that reads Des pushes
                // the picked destination into the grid.
                if (!string.IsNullOrEmpty(_des) && Row != null)
                {
                    //将所选择的目的地名称回显到编辑框中
                    Row["NAME"] = _des;
                }
                return _des;
            }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                RaisePropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Defaults to 1, the same status that Add and Import give to new rows.
        /// </summary>
        private int? _status = 1;

        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        #endregion

        public SupplierCostAreaSettingViewModel()
        {

            // The full and the displayed destination lists come from two separate ProvideValue
            // calls; SelectDes later replaces DataDes with lists filtered out of SaveDataDes.
            SaveDataDes = new WELRINO.Base.Data.Destination().ProvideValue();//存储目的地数据
            DataDes = new WELRINO.Base.Data.Destination().ProvideValue();//存储目的地数据


            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            SaveCommand = new DelegateCommand(Save);
            DeleteCommand = new DelegateCommand(Delete);
            SelectDesCommand = new DelegateCommand(SelectDes);

            PriceSelectedCommand = new DelegateCommand(PriceSelect);
            ExportCommand = new DelegateCommand(Export);
            ImportCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);

            SelectStatusCommand = new DelegateCommand(SelectStatus);
            SearchAction = new Action<string>(Search);
        }
        /// <summary>
        /// 查询报价
        /// </summary>
        public void Query()
        {
            // The left join on name adds the destination code, so an area whose name matches no
            // t_des row still appears, with an empty code; the single parameter is Id.
            string sql0 = @"
                select t.area_id,
                       t.status,
                       t.name,
                       t.estimated_time,
                       t.weight_limit,
                       t.length_limit,
                       t.volume_limit,
                       t.description,
                       t.price_id,
                       t2.code
                  from t_area t
                  left join t_des t2
                    on t.name = t2.name
                 where t.price_id = ?
                ";
            Data = DataRequest.Query(sql0, new object[] { Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
            // Running the query a second time gives SaveData its own table, so narrowing Data in
            // Search does not drop rows from the base that later searches filter.
            SaveData = DataRequest.Query(sql0, new object[] { Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Search(string str)
        {
            // Null or empty text sets Data to SaveData itself, not a copy, so grid edits made
            // after that change SaveData directly.
            if (!string.IsNullOrEmpty(str))
            {
                // 创建新的存储筛选出的数据的表格
                   DataTable tmp = new DataTable();
                   // Clone copies only the schema; matching rows are then copied by value through
                   // ItemArray, so edits in a filtered view do not reach SaveData.
                   tmp = SaveData.Clone();
                // 循环遍历获取到的DATATABLE中所有行
                   foreach (DataRow row in SaveData.AsEnumerable().Where(a =>
                   a["NAME"].ToString().Contains(str) || a["CODE"].ToString().Contains(str.ToUpper().Trim())
                   )) //查询条件：名称或代码中存在查询字符
                   {
                       tmp.Rows.Add(row.ItemArray);
                   }
                   // 将tmp存储的数据赋予Data
                   Data = tmp;
            }
            else
            {
                Data = SaveData;
            }

        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // 判断绑定属性的CheckBox选项是否选中
            var rows = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
            // IsSelected is read by parsing the cell text as a boolean. ToList fixes the set of
            // rows before the loops, so Query replacing Data inside the second loop does not
            // change what is iterated.
            var list = rows.ToList();
            // Each row's PRICE_ID picks the endpoint, while the priceId sent in the payload is
            // always the view model's Id.
            int? priceId = 0;
            string info = "";
            if (list.Count > 0)
            {
                // Every checked row is validated before anything is posted, and all messages are
                // shown together, so no row is sent if any row lacks a name or has an area id of
                // null or 0.
                foreach (var row in list)
                {
                    if (string.IsNullOrWhiteSpace(Common.Utils.Converter.Convert<string>(row["NAME"])))
                    {
                        info += Language.Get("Lang.Alert.Required", "Lang.Des") + "\r\n";
                    }
                    var areaId = Common.Utils.Converter.Convert<int?>(row["AREA_ID"]);
                    if (areaId == 0 || areaId == null)
                    {
                        info += Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    }
                }
                if (!string.IsNullOrEmpty(info))
                {
                    System.Windows.MessageBox.Show(info);
                    return;
                }
                // Rows are posted one at a time; a rejected post shows its message and the loop
                // goes on to the next row, while an exception ends the method and skips the rows
                // that remain.
                foreach (var row in list)
                {
                    priceId = Common.Utils.Converter.Convert<int?>(row["PRICE_ID"]);
                    var param = new
                    {
                        areaId = Common.Utils.Converter.Convert<int?>(row["AREA_ID"]),//分区表Id
                        name = Common.Utils.Converter.Convert<string>(row["NAME"]),//目的地不为空
                        status = Common.Utils.Converter.Convert<string>(row["STATUS"]),//状态不能为空
                        estimatedTime = Common.Utils.Converter.Convert<string>(row["ESTIMATED_TIME"]),
                        weightLimit = Common.Utils.Converter.Convert<decimal?>(row["WEIGHT_LIMIT"]),
                        lengthLimit = Common.Utils.Converter.Convert<decimal?>(row["LENGTH_LIMIT"]),
                        volumeLimit = Common.Utils.Converter.Convert<decimal?>(row["VOLUME_LIMIT"]),
                        priceId = Common.Utils.Converter.Convert<int?>(Id),//报价修改Id
                        description = Common.Utils.Converter.Convert<string>(row["DESCRIPTION"])
                    };
                    // Repeats the checks of the first pass on the converted values.
                    if (string.IsNullOrWhiteSpace(param.name))
                    {
                        info += Language.Get("Lang.Alert.Required", "Lang.Des") + "\r\n";
                    }
                    if (param.areaId == 0 || param.areaId == null)
                    {
                        info += Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    }

                    if (!string.IsNullOrEmpty(info))
                    {
                        System.Windows.MessageBox.Show(info);
                        return;
                    }

                    // Example: PRICE_ID 5 goes to /area/update; a row created by Add has PRICE_ID
                    // null, and null > 0 is false, so it goes to /area/add, as does a row with 0.
                    if (priceId > 0)
                    {

                        try
                        {
                            var json = JsonConvert.SerializeObject(param);
                            var result = DataRequest.Post<int?>("/area/update", json);

                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.UpdateSuccess"));
                                // Each successful post reloads Data and SaveData from the
                                // database, replacing the table the grid shows.
                                Query();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            var json = JsonConvert.SerializeObject(param);

                            var result = DataRequest.Post<int?>("/area/add", json);

                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.SaveSuccess"));
                                Query();
                            }
                            else
                            {
                                TextWindow tw = new TextWindow { Text = Language.Get("Lang.SaveFailed") + result.Message };
                                tw.ShowDialog();

                            }
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Nothing checked: only a message is shown and nothing is posted.
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
        }

        /// <summary>
        /// 选择报价
        /// </summary>
        public void PriceSelect()
        {
            // With no selected row nothing changes.
            if (Row != null)
            {
                Des = Converter.Convert<string>(Row["name"]);
                Status = Converter.Convert<int?>(Row["status"]);

                // A row with a price_id makes IsEditable false; a new row whose price_id is null
                // keeps it true.
                if (!Converter.Convert<int?>(Row["price_id"]).HasValue)
                {
                    IsEditable = true;
                }
                else
                {
                    IsEditable = false;
                }
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        public void Import()
        {
            //添加的DataTable导入后清除数据
            Data.Rows.Clear();

            //用于导入提示
            string info = string.Empty;
            //openFileDialog控件
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            //选择的文件
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            // The grid rows were cleared before the dialog opened, so they are gone whether or not
            // a file is chosen.
            if (openFileDialog.ShowDialog() == true)
            {
                // Maps the sheet's header texts, in the current language, to column names; the
                // keys must all differ, since Dictionary.Add throws on a duplicate, including two
                // resource lookups that return the same text.
                var dicMapping = new Dictionary<string, string>();
                dicMapping.Add(Language.Get("Lang.Des"), "NAME");
                dicMapping.Add(Language.Get("Lang.Partition"), "AREA_ID");
                dicMapping.Add(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME");
                dicMapping.Add(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT");
                dicMapping.Add(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT");
                dicMapping.Add(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT");
                dicMapping.Add(Language.Get("Lang.Instructions"), "DESCRIPTION");
                dicMapping.Add("IsSelected", "IsSelected");
                dicMapping.Add("STATUS", "STATUS");
                dicMapping.Add("", "PRICE_ID");

                var filedtTemp = ExcelHelper.ExcelToTable(openFileDialog.FileName, dicMapping, "");
                try
                {
                    //把File得到的数据先赋给界面的DataTable Data
                    Data = (DataTable)filedtTemp.Clone();
                    // Data becomes an empty table with the file's schema. Each file row gets
                    // STATUS 1 and is checked against active t_des destinations by exact trimmed
                    // name, and only rows that match are copied into Data.
                    for (int i = 0; i < filedtTemp.Rows.Count; i++)
                    {
                        // 默认状态 = 1 启用
                        filedtTemp.Rows[i]["STATUS"] = 1;

                        string code = string.Empty; // 编码
                        // 如果“分区名”不为空，data添加                       
                        if (!string.IsNullOrWhiteSpace(filedtTemp.Rows[i]["NAME"].ToString()))
                        {
                            code = filedtTemp.Rows[i]["NAME"].ToString().Trim();//Code 分区名
                        }

                        var sql = @"
                                        select 
                                        t.id,
                                        t.name
                                        from t_des t 
                                        where
                                        t.status = 1 and t.name = ? order by t.name asc";

                        var dic = DataRequest.QueryDictionary(sql, new object[] { code });
                        // A row whose name has no active destination is not added; its name goes
                        // into one report shown in a TextWindow after the loop.
                        if (dic["NAME"] == null) //检查时。目的地名称不相同的话
                        {
                            info += string.Format(filedtTemp.Rows[i]["NAME"].ToString() + ":" + Language.Get("Lang.Alert.NotExist", "Lang.Des") + "\r\n");
                        }
                        else
                        {
                            Data.Rows.Add(filedtTemp.Rows[i].ItemArray);
                        }
                    }
                    //提示有目的地不存在的信息
                    if (!string.IsNullOrEmpty(info))
                    {
                        TextWindow textWindow = new TextWindow { Text = info };
                        textWindow.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        public void Export()
        {
            // Only a null Data is refused; an empty table is still handed to the export window.
            if (Data == null)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Uses the same seven header-to-column pairs as DownloadTemplate and the import
            // mapping, so the header texts line up between these three.
            var columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Partition"), "AREA_ID"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Instructions"), "DESCRIPTION"));

            // The export window is shown modelessly and receives the Data table reference along
            // with the column list and sheet name.
            var window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = Data;
            (window.DataContext as ExportViewModel).Columns = columns;
            (window.DataContext as ExportViewModel).Name = Language.Get("Lang.SetPartition");
            window.Show();
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadTemplate()
        {
            // Headers are taken from the current language, and Import matches headers with the
            // same lookups, so a template is read back only while the language is the same.
            var columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Partition"), "AREA_ID"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Instructions"), "DESCRIPTION"));
            ExportUtils.DownloadTemplate(columns, Language.Get("Lang.SetPartitionBillTemplate"));
        }
        public void SelectStatus()
        {
            // Copies the status chosen in the selector into the selected row's STATUS cell.
            Row["STATUS"] = Status;
        }

        /// <summary>
        /// 新建
        /// </summary>
        public void Add()
        {
            // NewRow takes Data's schema; only STATUS is set, so NAME, AREA_ID and PRICE_ID stay
            // null until edited, and the null PRICE_ID sends the row to /area/add on Save.
            var dr = Data.NewRow();
            dr["STATUS"] = 1;
            Data.Rows.Add(dr);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            // 报错信息变量
            var err = "";
            // 判断是否选择要删除的数据
            if (Id == 0)
            {
                // Id 0 means no price list is loaded, so nothing is deleted.
                return;
            }
            // Checked rows are gathered first because removing rows from Data.Rows while a foreach
            // runs over it throws.
            var rows = new List<DataRow>();
            foreach (DataRow row in Data.Rows)
            {
                // Equals(true) matches only a boxed boolean true, so rows whose IsSelected is
                // false or DBNull are skipped.
                if (row["IsSelected"].Equals(true))
                {
                    rows.Add(row);
                }
            }
            foreach (var row in rows)
            {
                // The server is given the area's name and the price-list id, not AREA_ID.
                var data = new
                {
                    name = row["NAME"] == null ? "" : row["NAME"].ToString(),
                    priceId = Id
                };
                var json = JsonConvert.SerializeObject(data);
                var result = DataRequest.Post<int?>("/area/delete", json);
                if (result.Status == "success")
                {
                    // Only rows the server confirmed are removed from the grid; failed rows stay,
                    // and their messages are collected into one box shown at the end.
                    Data.Rows.Remove(row);
                }
                else
                {
                    err += row["NAME"] == null ? "" : row["NAME"].ToString() + result.Message + "\r\n";
                }

            }

            if (err != "")
            {
                System.Windows.MessageBox.Show(err);
            }

        }

        private void SelectDes()
        {

            try
            {
                // Blank input restores the full destination list.
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    // Every character reassigns DataDes, so the last one decides: in the CJK
                    // ideograph range 0x4E00–0x9FBB it filters by Name containing Des as typed,
                    // otherwise by Code containing Des upper-cased and trimmed. Example: "北京"
                    // filters names, "bj" keeps codes containing "BJ".
                    char[] chars = Des.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (chars[i] >= 0x4E00 && chars[i] <= 0x9FBB)
                        {
                            DataDes = SaveDataDes.Where(p => p.Name.Contains(Des)).ToList();
                        }
                        else
                        {
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim())).ToList();
                        }
                    }
                }
                // The drop-down opens after any filter, even when no destination matched.
                IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
        }
        /// <summary>
        /// Closes the window the view passes in.
        /// </summary>
        public void Cancel(System.Windows.Window window)
        {
            window.Close();
        }
    }

    /// <summary>
    /// Json.NET serializes public fields under their declared names, so these camelCase field names
    /// would be the JSON keys if an instance were posted.
    /// </summary>
    public class AreaAddParam
    {
        public int areaId;
        public string name;
        public string memo;
        public string estimatedTime;
        public decimal weightLimit;
        public decimal lengthLimit;
        public decimal volumeLimit;
        public int priceId;
        public string description;
    }
}
