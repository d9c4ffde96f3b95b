/*
 * Backs a WPF screen that lists and handles waybill problem records. Query turns the bound filter
 * properties into a parameterized Oracle WHERE fragment for BaseSql and loads rows on a
 * BackgroundWorker into DataTable. Each load either replaces the table or appends a further page,
 * moving the paging bounds by 5000. Most row actions read the "IsSelected" column of DataTable, so
 * they depend on a table loaded by Query. Delete and Notice post the ticked rows to server
 * endpoints; Update, Add, Client and Express open dialogs and feed their results back into the
 * filters or the grid. SaveSelected, Return, KeepSelectedItem and RemoveSelectedItem reshape the
 * loaded table in memory only.
 */
using Common.Export;
using Common.Model;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views;
using WELRINO.Base.Views.WIN;
using WELRINO.Views;

namespace WELRINO.Base.ViewModels
{
    /// <summary>
    /// Every filter and display value is a property that raises change notification under its own
    /// name, so the string passed to RaisePropertyChanged must match the property name exactly or
    /// bindings will not refresh.
    /// </summary>
    public class OrderProblemOfWelrinoViewModel : NotificationObject
    {
        //SQL
        private string BaseSql;                 //基础SQL

        //界面显示
        public DelegateCommand DeleteCommand { get; private set; }          //删除
        /// <summary>
        /// The string argument selects the paging mode in Query: "1" reloads from the first page
        /// and "2" appends the next page. Any other value keeps the current bounds, and if a table
        /// is already loaded its result is not added to the grid.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }   //查询
        public DelegateCommand UpdateCommand { get; private set; }          //编辑
        public DelegateCommand AddCommand { get; private set; }          //添加
        public DelegateCommand NoticeCommand { get; private set; }          //通知
        public DelegateCommand UpdateBatchMultipleCommand { get; private set; }          //批量编辑
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand ExpressCommand { get; private set; }
        public DelegateCommand ExportsCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }      //删除
        public DelegateCommand KeepSelectedItemCommand { get; private set; }        //保留
        public DelegateCommand SaveSelectedCommand { get; private set; }            //保存
        public DelegateCommand ReturnCommand { get; private set; }                  //返回
        public DelegateCommand ChangeTextCommand { get; private set; }              //更换标题
        /// <summary>
        /// ExpressCode and ExpressName are always set together by Express. Query tests ExpressName
        /// for emptiness but filters on the comma-separated codes in ExpressCode.
        /// </summary>
        public string ExpressCode { get => _expressCode; set { _expressCode = value; RaisePropertyChanged("ExpressCode"); }}
        public string ExpressName { get => _expressName; set { _expressName = value; RaisePropertyChanged("ExpressName"); }}
        public List<ExpressModel> DataExpressModel { get => _dataExpressModel; set { _dataExpressModel = value; RaisePropertyChanged("DataExpressModel"); } }
        /// <summary>
        /// Recomputed from DataTable.Rows.Count after each reload or in-memory change, so it counts
        /// loaded rows rather than all matching rows in the database.
        /// </summary>
        public int TotalCount { get { return _totalCount; } set { _totalCount = value; RaisePropertyChanged("TotalCount"); } }
        public string TotalFee { get { return _totalFee; } set { _totalFee = value; RaisePropertyChanged("TotalFee"); } }
        public string TotalWeight { get { return _totalWeight; } set { _totalWeight = value; RaisePropertyChanged("TotalWeight"); } }
        public bool IsDisplayM { get { return _isDisplayM; } set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); } }
        public string OrderAuth { get { return _orderAuth; } set { _orderAuth = value; RaisePropertyChanged("OrderAuth"); } }
        public string OrderDelete { get { return _orderDelete; } set { _orderDelete = value; RaisePropertyChanged("OrderDelete"); } }
        /// <summary>
        /// Set true inside the worker before the database call and false in the completion handler,
        /// which also runs when the query failed.
        /// </summary>
        public bool IsLoading { get { return _isLoading; } set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }
        public bool IsDropDownOpen { get { return _isDropDownOpen; } set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); } }
        /// <summary>
        /// Switches between the localized "Lang.Created" and "Lang.Responsible" labels. Query
        /// compares it with the first label to decide whether Person filters create_user or
        /// principal.
        /// </summary>
        public string TextChange { get { return _textChange; } set { _textChange = value; RaisePropertyChanged("TextChange"); } }

        /// <summary>
        /// Holds the grid rows, including the "IsSelected" column that every selection-based
        /// command parses as a boolean.
        /// </summary>
        public DataTable DataTable { get { return _dataTable; } set { _dataTable = value; RaisePropertyChanged("DataTable"); } }
        /// <summary>
        /// A non-empty table also switches Visible to "Visible" through the backing field and
        /// raises its notification. A null or empty table leaves Visible as it was, and only Return
        /// collapses it again.
        /// </summary>
        public DataTable SaveData { get { return _saveData; } set { _saveData = value; if (_saveData != null && _saveData.Rows.Count > 0) { _visible = "Visible"; RaisePropertyChanged("Visible"); } RaisePropertyChanged("SaveData"); } }
        public string Visible { get { return _visible; } set { _visible = value; RaisePropertyChanged("Visible"); } }
        /// <summary>
        /// The current grid row used by Update. It is separate from the IsSelected checkboxes that
        /// the other row commands read.
        /// </summary>
        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        public int SelectedRows { get { return _selectedRows; } set { _selectedRows = value; RaisePropertyChanged("SelectedRows"); } }
        //问题件参数
        public int? ProblemNotice { get { return _problemNotice; } set { _problemNotice = value; RaisePropertyChanged("ProblemNotice"); } }
        public int? ProblemType { get { return _problemType; } set { _problemType = value; RaisePropertyChanged("ProblemType"); } }
        public int? ProblemStatus { get { return _problemStatus; } set { _problemStatus = value; RaisePropertyChanged("ProblemStatus"); } }
        public int? ProblemUrgency { get { return _problemUrgency; } set { _problemUrgency = value; RaisePropertyChanged("ProblemUrgency"); } }
        public string ExpressModelCode { get { return _expressModelCode; } set { _expressModelCode = value; RaisePropertyChanged("ExpressModelCode"); } }
        public string ClientName { get { return _clientName; } set { _clientName = value; RaisePropertyChanged("ClientName"); } }
        public string Person { get { return _person; } set { _person = value; RaisePropertyChanged("Person"); } }
        /// <summary>
        /// Filled by the client dialog, but Query filters on the ClientName text, not on this id.
        /// </summary>
        public int? ClientId { get { return _clientId; } set { _clientId = value; RaisePropertyChanged("ClientId"); } }
        public decimal? WeightStart { get { return _weightStart; } set { _weightStart = value; RaisePropertyChanged("WeightStart"); } }
        public decimal? WeightEnd { get { return _weightEnd; } set { _weightEnd = value; RaisePropertyChanged("WeightEnd"); } }
        public string Managerment { get { return _managerment; } set { _managerment = value; RaisePropertyChanged("Managerment"); } }
        public int NumberType { get { return _numberType; } set { _numberType = value; RaisePropertyChanged("NumberType"); } }
        /// <summary>
        /// Waybill numbers typed one per line, turned into an IN-style condition by Query.
        /// </summary>
        public string Number { get { return _number; } set { _number = value; RaisePropertyChanged("Number"); } }
        public string DateType { get { return _dateType; } set { _dateType = value; RaisePropertyChanged("DateType"); } }
        public DateTime? StartTime { get { return _startTime; } set { _startTime = value; RaisePropertyChanged("StartTime"); } }
        public DateTime? EndTime { get { return _endTime; } set { _endTime = value; RaisePropertyChanged("EndTime"); } }
        public int? Status { get { return _status; } set { _status = value; RaisePropertyChanged("Status"); } }
        public Visibility IsReadOnly { get { return _isReadOnly; } set { _isReadOnly = value; RaisePropertyChanged("IsReadOnly"); } }
        /// <summary>
        /// Becomes PageArgument.RowsStart on a first-page query, so it is the base that later "2"
        /// queries add 5000 to.
        /// </summary>
        public int PageCount { get { return _pageCount; } set { _pageCount = value; RaisePropertyChanged("PageCount"); } }



        #region 字段
        private string _expressCode;
        private string _expressName;
        private List<ExpressModel> _dataExpressModel;
        private int _totalCount;
        private bool _isDisplayM;
        private string _orderAuth;
        private string _orderDelete;
        private bool _isLoading;
        private bool _isDropDownOpen;
        private DataTable _dataTable;
        private DataTable _saveData;
        private DataRowView _row;
        private int _selectedRows;
        private Visibility _isReadOnly;
        private int _pageCount;
        private string _totalFee = "0";
        private string _totalWeight = "0";
        private string _textChange = Language.Get("Lang.Created");
        private string _visible = "Collapsed";
        //问题件参数
        public int? _problemNotice, _problemType, _problemStatus, _problemUrgency;
        public string _expressModelCode, _clientName,_person;
        public int? _clientId;
        private decimal? _weightStart, _weightEnd;
        private string _managerment;
        /// <summary>
        /// This initial label matches neither case in the Query switch, so no date range applies
        /// until DateType is set to one of the two handled labels.
        /// </summary>
        public string _dateType = "业务日期";
        private int _numberType;
        public string _number;
        public DateTime? _startTime, _endTime;
        public int? _status;
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public OrderProblemOfWelrinoViewModel()
        {
            // None of the commands supplies a CanExecute, so every button stays enabled and each
            // handler checks its own preconditions.
            QueryCommand = new DelegateCommand<string>(Query);
            UpdateCommand = new DelegateCommand(Update);
            AddCommand = new DelegateCommand(Add);
            NoticeCommand = new DelegateCommand(Notice);
            UpdateBatchMultipleCommand = new DelegateCommand(UpdateBatchMultiple); 
            DeleteCommand = new DelegateCommand(Delete);
            ClientCommand = new DelegateCommand(Client);
            ExpressCommand = new DelegateCommand(Express);
            ExportsCommand = new DelegateCommand(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            ChangeTextCommand = new DelegateCommand(ChangeText);
            #region 默认SQL

            // The SQL ends in "where 1 = 1 {0}" so Query and UpdateRow can pass a run of "and ..."
            // fragments, or an empty string, through string.Format without treating the first
            // condition specially. Because {0} is a format placeholder, any literal brace added to
            // this text would need doubling. The decode call maps source codes PRE, NOR and OTH to
            // display labels, and any other value, including null, to the last label.
            BaseSql = @"select o.id,
                       o.waybill_num,
                       o.type,
                       o.description,
                       o.deadline,
                       o.principal,
                       o.manager,
                       o.solution,
                       o.fee,
                       o.client_id,
                       o.feedback,
                       o.urgency,
                       o.status,
                       o.create_user,
                       o.create_date,
                       o.modify_user,
                       o.modify_date,
                       o.memo,
                       decode(o.source,
                              'PRE',
                              '预录',
                              'NOR',
                              '正式',
                              'OTH',
                              '其他',
                              '无')  source,
                       o.express_model_code,
                       c.name client_name,
                       e.name express_name
                  from t_order_problem o
                  left join t_client c
                    on o.client_id = c.id
                  left join t_express_model e
                    on o.express_model_code = e.code
                 where 1 = 1 {0}";
            #endregion
        }

        #region 弹窗
        /// <summary>
        /// 打开客户信息
        /// </summary>

        public void Client()
        {
            // Only clients with status 2 and a non-null name are offered. nlssort with the
            // SCHINESE_PINYIN_M sort orders them by Chinese pinyin rather than by raw character
            // codes.
            string baseSql = @"  select u.id, u.name, u.manager_name, u.create_date
                                   from t_client u
                                  where u.status = 2
                                    and u.name is not null
                                  order by nlssort(u.name, 'NLS_SORT=SCHINESE_PINYIN_M')";
            ClientSelectWindow cSelectWindow = new ClientSelectWindow();
            (cSelectWindow.DataContext as ClientSelectWindowViewModel).BaseSql = baseSql;
            // ShowDialog blocks until the dialog closes. Only an explicit true result copies the
            // chosen id and name, so cancelling keeps the previous client filter.
            var result = cSelectWindow.ShowDialog();
            if (result == true)
            {
                ClientId = cSelectWindow.ClientId;
                ClientName = cSelectWindow.ClientName;
            };
        }
        public void Express()
        {
            // Only express models with type 2 are listed for selection.
            string baseSql = @"SELECT t.id,
                                t.code,
                                t.name,
                                t.depot_code,
                                t.service_type_id,
                                t.tracking_network,
                                t.price_list_id,
                                t.published,
                                t.position,
                                t.status,
                                t.memo,
                                t.create_user,
                                t.create_date,
                                t.modify_user,
                                t.modify_date FROM t_express_model t where type = 2";

            ExpressModelSelectedWindow expressSelect = new ExpressModelSelectedWindow();
            (expressSelect.DataContext as ExpressModelSelectedViewModel).BaseSql = baseSql;

            var result = expressSelect.ShowDialog();
            if (result == true)
            {
                // If the dialog's DataContext is not an ExpressModelSelectedViewModel, the as-cast
                // yields null and the resulting exception is shown in a message box instead of
                // escaping the command.
                try
                {
                    ExpressCode = (expressSelect.DataContext as ExpressModelSelectedViewModel).ResultCode;
                    ExpressName = (expressSelect.DataContext as ExpressModelSelectedViewModel).ResultName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// 导出功能
        /// </summary>
        public void Export()
        {
            // Export only opens when a table has been loaded and holds at least one row.
            if (DataTable == null || DataTable.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Each column pairs a localized header with an upper-case DataTable column name. The
            // three delegates turn the stored type, status and urgency codes into display text
            // through ResourceUtils under the "Problem" category.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TypeOfProblem"), "TYPE", delegate (object value)
            {
                return ResourceUtils.Type("Problem", value);
            }));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpressModelName"), "EXPRESS_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ProblemStatus"), "STATUS", delegate (object value)
            {
                return ResourceUtils.Status("Problem", value);
            }));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.EmergencyLevel"), "URGENCY", delegate (object value)
            {
                return ResourceUtils.Urgency("Problem", value);
            }));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiptDate"), "DEADLINE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Created"), "CREATE_USER"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Responsible"), "PRINCIPAL"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReplenishmentFee"), "FEE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            // The window is shown modelessly, so this method returns as soon as it opens.
            ExportWindow exportFile = new ExportWindow();
            (exportFile.DataContext as ExportViewModel).DataSouce = DataTable;
            (exportFile.DataContext as ExportViewModel).Columns = columns;
            (exportFile.DataContext as ExportViewModel).Name = Language.Get("Lang.QuestionPieces");
            exportFile.Show();
        }

        /// <summary>
        /// 删除选中行
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                // The selection-based commands each need a loaded table first. Below,
                // Boolean.Parse throws FormatException for any IsSelected text other than true or
                // false in any letter case, and the catch reports it.
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                List<DataRow> selectedRows = new List<DataRow>();//初始化所有选中行
                // The ticked rows are collected into a list before any removal, because removing
                // rows while enumerating the table's own row collection would break the
                // enumeration.
                selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow row in selectedRows.ToList())
                {
                    // Rows.Remove drops the row from the in-memory table only; nothing is deleted
                    // in the database.
                    DataTable.Rows.Remove(row);
                }
                TotalCount = DataTable.Rows.Count;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保留选中行 
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                List<DataRow> selectedRows = new List<DataRow>();//初始化所有选中行
                selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                // Clone copies only the column schema. Values are copied through ItemArray because
                // a DataRow belongs to one table and cannot be added to another. For example, ten
                // loaded rows with three ticked give a new table of three rows and TotalCount 3.
                DataTable dataTable = new DataTable();
                dataTable = DataTable.Clone();
                foreach (DataRow row in selectedRows)
                    dataTable.Rows.Add(row.ItemArray);
                // Assigning a new table object raises the DataTable notification, so the grid
                // rebinds to the kept rows.
                DataTable = dataTable;
                TotalCount = DataTable.Rows.Count;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保存选中行
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                List<DataRow> selectedRows = new List<DataRow>();//初始化所有选中行
                selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                // Builds the same copy of the ticked rows but stores it in SaveData and leaves
                // DataTable untouched. With nothing ticked, SaveData becomes an empty table and
                // Visible is not changed.
                DataTable dataTable = new DataTable();
                dataTable = DataTable.Clone();
                foreach (DataRow row in selectedRows)
                    dataTable.Rows.Add(row.ItemArray);
                SaveData = dataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 返回
        /// </summary>
        public void Return()
        {
            try
            {
                // Puts the saved subset back as the grid table and collapses Visible. If SaveData
                // is null, reading Rows throws after both assignments have already happened, and
                // the catch shows the message.
                DataTable = SaveData;
                Visible = "Collapsed";
                TotalCount = DataTable.Rows.Count;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 更换标题
        /// </summary>
        public void ChangeText()
        {
            // Each call flips the label. Starting from "Lang.Created" it becomes
            // "Lang.Responsible", and a second call turns it back.
            TextChange = TextChange == Language.Get("Lang.Created") ? Language.Get("Lang.Responsible") : Language.Get("Lang.Created");
        }
        #region 查询
        /// <summary>
        /// 查询方法
        /// </summary>
        /// <param name="type">1：查询第一页，2：查询下一页</param>
        public void Query(string type)
        {
            try
            {
                // whereSql and parameterlist grow in step. Each "?" is positional, so values must
                // be added in the same order as their fragments. The date filters are written as
                // literals and add no parameters.
                string whereSql = "";
                List<object> parameterlist = new List<object>();
                #region 参数
                if (ProblemType != null)
                {
                    whereSql += "and o.type=? ";
                    parameterlist.Add(ProblemType);
                }
                if (ProblemStatus != null)
                {
                    whereSql += "and o.status=? ";
                    parameterlist.Add(ProblemStatus);
                }
                if (ProblemUrgency != null)
                {
                    whereSql += "and o.urgency=? ";
                    parameterlist.Add(ProblemUrgency);
                }
                // For ExpressCode "A,B" the loop adds both codes as parameters and builds ",?,?".
                // Substring(1) strips the leading comma, giving "in (?,?)".
                if (!string.IsNullOrEmpty(ExpressName))
                {
                    var arrwarehouse = ExpressCode.Split(',');
                    string arrList = "";
                    foreach (var item in arrwarehouse)
                    {
                        parameterlist.Add(item);
                        arrList += ",?";
                    }
                    whereSql += string.Format("and o.express_model_code in ({0}) ", arrList.Substring(1));
                }
                // The match is case-insensitive: the text is uppercased here and the column by
                // upper() in SQL. So "abc" matches a client named "xAbCy".
                if (!string.IsNullOrEmpty(ClientName))
                {
                    whereSql += string.Format("and upper(c. name) like '%'||?||'%'");
                    parameterlist.Add(ClientName.ToUpper());
                }
                //单号List
                List<string> orderNumList = new List<string>();
                // The text is split on line feeds and each piece is trimmed, which also removes a
                // trailing carriage return. Blank lines are dropped, so "A1\r\n\r\n B2 " yields A1
                // and B2. The condition from SqlUtils.getOracleSQLIn is wrapped in parentheses so
                // it combines with the other AND fragments.
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    string[] orderNumArray = Regex.Split(Number, "\n", RegexOptions.IgnoreCase);
                    foreach (var item in orderNumArray)
                    {
                        if (!item.ToString().Trim().Equals(string.Empty))
                        {
                            string s = item.ToString().Trim();
                            orderNumList.Add(s);
                        }
                    }
                    whereSql += string.Format("and ({0})", SqlUtils.getOracleSQLIn(orderNumList, "o .waybill_num"));
                }
                // The two handled labels constrain create_date or deadline. trunc drops the time
                // of day from the column, so both bounds include whole days. Dates are formatted
                // with the invariant culture as yyyy-MM-dd to match the TO_DATE mask. Either bound
                // may be null, which leaves that side of the range open.
                switch (DateType)
                {
                    case "创建日期":
                        if (StartTime != null)
                        {
                            string startDate = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            string startDateResult = string.Format($"{"TO_DATE('"}{startDate}{"','yyyy-MM-dd')"}");
                            whereSql += string.Format($" AND trunc(o.create_date)>={startDateResult}");
                        };
                        if (EndTime != null)
                        {
                            string endDate = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            string endDateResult = string.Format($"{"TO_DATE('"}{endDate}{"','yyyy-MM-dd')"}");
                            whereSql += string.Format($" AND trunc(o.create_date)<={endDateResult}");
                        };
                        break;
                    case "截止日期":
                        if (StartTime != null)
                        {
                            string startDate = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            string startDateResult = string.Format($"{"TO_DATE('"}{startDate}{"','yyyy-MM-dd')"}");
                            whereSql += string.Format($" AND trunc(o.deadline)>={startDateResult}");
                        };
                        if (EndTime != null)
                        {
                            string endDate = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            string endDateResult = string.Format($"{"TO_DATE('"}{endDate}{"','yyyy-MM-dd')"}");
                            whereSql += string.Format($" AND trunc(o.deadline)<={endDateResult}");
                        };
                        break;
                    default:
                        break;
                }
                // Person is matched exactly, not by pattern. Its value is added last because its
                // placeholder is the last fragment appended.
                if (!string.IsNullOrEmpty(Person))
                {
                    if (TextChange == Language.Get("Lang.Created"))
                    {
                        whereSql += "and o.create_user=?";
                    }
                    else
                    {
                        whereSql += "and o.principal=?";
                    }

                    parameterlist.Add(Person);
                }
                // With PageCount 5000, a "1" query passes RowsStart 5000 and RowsEnd 0. A
                // following "2" query passes RowsEnd 5000 and RowsStart 10000, and another passes
                // 10000 and 15000.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }
                #endregion
                // The finished SQL and the two bounds go through SqlUtils.ConvertSql. An empty
                // result skips the load entirely, leaving IsLoading untouched.
                string sql = SqlUtils.ConvertSql(string.Format(BaseSql, whereSql), PageArgument.RowsStart, PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            if (type == "1")
                            {
                                // The clear is marshalled to the UI thread with Dispatcher.Invoke
                                // because the table is bound to the grid owned by that thread.
                                Application.Current.Dispatcher.Invoke(() => DataTable?.Clear());
                            }
                            IsLoading = true;
                            // If this call throws, e.Result stays null, so the completion handler
                            // leaves the table alone and only resets IsLoading. A first-page query
                            // will have already cleared the grid by then.
                            DataTable datas = DataRequest.Query(sql, parameterlist.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = datas;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    // A first-page load, or any load when no table exists yet, replaces DataTable.
                    // A "2" load appends copies of the new rows' values, which relies on the same
                    // BaseSql column layout.
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable datas = (DataTable)e.Result;
                        if (datas != null)
                        {
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = datas;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow row in datas.Rows)
                                {
                                    DataTable.Rows.Add(row.ItemArray);
                                }
                            }
                            TotalCount = DataTable.Rows.Count;
                        }
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                };
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                List<DataRow> selectedRows = new List<DataRow>();//初始化所有选中行
                selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                // For ticked rows with ids 7 and 9 the request body is [{"id":7},{"id":9}]. Rows
                // leave the grid only when the response status is "success"; otherwise the grid is
                // unchanged. An ID that Int64.Parse rejects throws, and the inner catch reports
                // it.
                if (selectedRows.Count > 0)
                {
                    List<object> requst = new List<object>();
                    List<DataRow> dataRows = new List<DataRow>();
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        try
                        {
                            foreach (DataRow row in selectedRows)
                            {
                                Dictionary<string, long> param = new Dictionary<string, long>();
                                param.Add("id", Int64.Parse(row["ID"].ToString()));
                                requst.Add(param);
                                dataRows.Add(row);
                            }
                            string json = JsonConvert.SerializeObject(requst);
                            var data = DataRequest.Post<int?>("/problem/delete", json, 300000);
                            if (data.Status == "success")
                            {
                                Common.Utils.Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                foreach (DataRow row in dataRows)
                                {
                                    DataTable.Rows.Remove(row);
                                }
                                // DefaultView.ToTable builds a new table from the remaining rows,
                                // so the DataTable setter sees a new object and notifies the grid.
                                DataTable = DataTable.DefaultView.ToTable();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + data.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 编辑

        public void Update()
        {

            // Needs a current Row. ID, CLIENT_ID and STATUS are converted to nullable ints for the
            // detail dialog, which is modal.
            int? id = null;
            int? clientId = null;
            int? status = null;
            if (Row != null)
            {
                id = Converter.Convert<int?>(Row["ID"]);
                clientId = Converter.Convert<int?>(Row["CLIENT_ID"]);
                status = Converter.Convert<int?>(Row["STATUS"]);
                OrderProblemDetailOfWelrinoWindows detailWindow = new OrderProblemDetailOfWelrinoWindows();
                (detailWindow.DataContext as OrderProblemDetailOfWelrinoViewModel).ProblemId = id;
                (detailWindow.DataContext as OrderProblemDetailOfWelrinoViewModel).Id = id;
                (detailWindow.DataContext as OrderProblemDetailOfWelrinoViewModel).Num = Converter.Convert<string>(Row["WAYBILL_NUM"]);
                (detailWindow.DataContext as OrderProblemDetailOfWelrinoViewModel).ClientId = clientId;
                (detailWindow.DataContext as OrderProblemDetailOfWelrinoViewModel).ProblemStatus = status;
                bool? isUpdated = detailWindow.ShowDialog();
                if (isUpdated == true)
                {
                    // Only the edited row is reloaded, and only when the dialog returns true.
                    UpdateRow(id); //刷新行
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
            }
        }
        #endregion
        #region 通知
        /// <summary>
        /// 通知功能
        /// </summary>
        public void Notice()
        {
            try
            {
                // Notice needs a loaded table, a chosen ProblemNotice and at least one ticked row.
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                if (ProblemNotice == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.NoticeOfProblem"));
                    return;
                }
                List<DataRow> selectedRows = new List<DataRow>();//初始化所有选中行
                selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                if (selectedRows.Count > 0)
                {
                    // clientList holds the clients whose request has already succeeded, so at most
                    // one post is made per client while it succeeds. For ticked rows with clients
                    // 5, 5 and 8, two posts are made if both succeed. A failed client is not
                    // recorded and is tried again on its next row.
                    List<string> clientList = new List<string>();
                    try
                    {
                        bool msg = true;
                        foreach (DataRow row in selectedRows)
                        {
                            msg = true;
                            if (clientList.Count > 0)
                            {
                                foreach (string item in clientList)
                                {
                                    if (item.ToString() == Converter.Convert<string>(row["CLIENT_ID"]))
                                    {
                                        msg = false;
                                        break;
                                    }
                                }
                            }
                            if (msg)
                            {
                                OrderProblemPARAMOfWelrino paramOfWlm = new OrderProblemPARAMOfWelrino(Int64.Parse(row["CLIENT_ID"].ToString()), ProblemNotice);
                                string json = JsonConvert.SerializeObject(paramOfWlm);
                                var data = DataRequest.Post<int?>("/problem/send/dingTalk", json, 300000);
                                if (data.Status == "success")
                                {
                                    clientList.Add(paramOfWlm.clientId.ToString());
                                    Common.Utils.Toast.Show(Language.Get("Lang.RunSuccess"));
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.RunFailed") + " " + data.Message);
                                }
                            }
                        }
                        // After the loop each client has already reported its result through a
                        // toast or a message box, so nothing is summarised here.
                        return;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region 添加
        /// <summary>
        /// 添加新行
        /// </summary>
        public void Add()
        {

            // The add dialog is modal. A true result re-runs Query("1"), which clears and reloads
            // from the first page and discards in-memory changes such as KeepSelectedItem.
            OrderProblemAddWindow addProblem = new OrderProblemAddWindow();
            bool? isAdd = addProblem.ShowDialog();
            //刷新栅格，通过重新查询实现
            if (isAdd == true)
            {
                Query("1");
            }


        }
        #endregion


        /// <summary>
        /// 刷新某一行的数据
        /// </summary>
        private void UpdateRow(int? id)
        {
            // A null id is a no-op. The id is an int, so it is written into the SQL text directly
            // and needs no parameter.
            if (id == null)
            {
                return;
            }
            string whereSql = string.Format("and o.id={0}", id);
            string sql = SqlUtils.ConvertSql(string.Format(BaseSql, whereSql), 10, 0);

            DataTable dataTable = DataTable.Clone();

            // The single-row result replaces the clone. Its first row's values are copied into
            // every DataTable row whose ID equals id, so the rows keep their place in the grid.
            // This copy relies on the shared BaseSql column layout.
            dataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dRow = dataTable?.Rows[0];
            DataTable.Select(string.Format("[ID] = {0}", id)).ToList().ForEach(r => r.ItemArray = dRow.ItemArray);
        }

        /// <summary>
        /// 批量编辑
        /// </summary>
        public void UpdateBatchMultiple()
        {
            // The batch edit window is shown modelessly, and the grid is not refreshed when it
            // closes.
            OrderProblemUpdateWindow product = new OrderProblemUpdateWindow();

            product.Show();
        }
    }


}
