/*
 * Backs a dialog for entering the lines of a service provider bill, together with header fields
 * such as bill number, currency and exchange rate. Lines live in an in-memory DataTable and are
 * either typed in row by row or imported from Excel. QueryCommand builds the empty grid table, and
 * AddLine, DeleteLine and Import all work on that table, so it must run before them. Picking a
 * currency looks up its exchange rate in t_currency. SaveCommand only checks that a currency is
 * set before closing with a true dialog result.
 */
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// Plain holder whose property names match the grid columns built in initDataTable and the
    /// Excel column mappings used by Import and DownloadTemplate.
    /// </summary>
    public class SomeData
    {
        public string SERVICEPROVIDER_NUMBER { get; set; }
        public decimal? SERVICEPROVIDER_WEIGHT { get; set; }
        public decimal? SERVICEPROVIDER_COST { get; set; }
        public string SERVICEPROVIDER_MEMO { get; set; }
        public string MEMO { get; set; }
    }
    /// <summary>
    /// One bill line that carries the provider's weight, cost and memos next to order-side figures
    /// (WEIGHT, FEE) and fields for differences and the comparison result.
    /// </summary>
    public class BillData
    {
        public bool IsSelected { get; set; }
        public int? SERVICEPROVIDER_ID { get; set; }
        public decimal? SERVICEPROVIDER_WEIGHT { get; set; }
        public decimal? SERVICEPROVIDER_COST { get; set; }
        public decimal? ORIGINAL_AMOUNT { get; set; }
        /// <summary>
        /// 系统预估总金额
        /// </summary>
        public decimal? FORECAST_COST { get; set; }
        public decimal? SERVICEPROVIDER_FORECAST_COST { get; set; }
        public string SERVICEPROVIDER_MEMO { get; set; }
        public string MEMO { get; set; }
        public string HINT_INFORMATION { get; set; }
        public int? ORDER_ID { get; set; }
        public int? CLIENT_ID { get; set; }
        public string WAYBILL_NUM { get; set; }
        public string TRANSFER_NUM { get; set; }
        public string REFER_NUM { get; set; }
        public decimal? WEIGHT { get; set; }
        public decimal? FEE { get; set; }
        public decimal? DIFF_WEIGHT { get; set; }
        public decimal? DIFF_AMOUNT { get; set; }
        public int? COMPARISON_RESULT { get; set; }
    }
    internal class ServiceProviderBillingDetailsViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand CurrencyCommand { get; private set; }
        /// <summary>
        /// Holds a visibility name as text and starts as Collapsed; the constructor assigns the
        /// same value again through IsShowC.
        /// </summary>
        private string _isShowC = "Collapsed";
        private string _billNum;
        public string BillNum
        {
            get { return _billNum; }
            set
            {
                _billNum = value;
                RaisePropertyChanged("BillNum");
            }
        }
        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }
        private int? _matchingMethod;
        public int? MatchingMethod
        {
            get { return _matchingMethod; }
            set
            {
                _matchingMethod = value;
                RaisePropertyChanged("MatchingMethod");
            }
        }
        private string _currency;
        public string Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                RaisePropertyChanged("Currency");
            }
        }
        private decimal? _exchangeRate;
        public decimal? ExchangeRate
        {
            get { return _exchangeRate; }
            set
            {
                _exchangeRate = value;
                RaisePropertyChanged("ExchangeRate");
            }
        }
        private DateTime? _createDate;
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                RaisePropertyChanged("CreateDate");
            }
        }
        private int? _billingStatus;
        public int? BillingStatus
        {
            get { return _billingStatus; }
            set
            {
                _billingStatus = value;
                RaisePropertyChanged("BillingStatus");
            }
        }
        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }
        public string IsShowC
        {
            get { return _isShowC; }
            set
            {
                _isShowC = value;
                RaisePropertyChanged("IsShowC");
            }
        }
        /// <summary>
        /// AddLine and DeleteLine assign a fresh copy here so that this setter raises
        /// PropertyChanged. Changing rows alone never goes through this setter.
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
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
        /// QueryCommand is the only command that creates the grid table. The row and import
        /// commands use DataTable directly, so they need it to exist first.
        /// </summary>
        public ServiceProviderBillingDetailsViewModel()
        {
            IsShowC = "Collapsed";
            SaveCommand = new DelegateCommand<Window>(Add);
            ImportCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            CurrencyCommand = new DelegateCommand(SelectedCurrency);
            QueryCommand = new DelegateCommand(initDataTable);
        }
        /// <summary>
        /// Each call discards any existing rows and starts a new table with the six columns the
        /// other commands write to. IsSelected is the check column that DeleteLine reads.
        /// </summary>
        private void initDataTable()
        {
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("SERVICEPROVIDER_NUMBER", typeof(string));
            DataTable.Columns.Add("SERVICEPROVIDER_WEIGHT", typeof(decimal));
            DataTable.Columns.Add("SERVICEPROVIDER_COST", typeof(decimal));
            DataTable.Columns.Add("SERVICEPROVIDER_MEMO", typeof(string));
            DataTable.Columns.Add("MEMO", typeof(string));
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        public void Add(Window win)
        {
            // Only the currency is validated here. A null or empty Currency shows a prompt and
            // keeps the window open.
            if (String.IsNullOrEmpty(Currency))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Currency"));
                return;
            }
            // Setting DialogResult on a window shown with ShowDialog closes it and hands true back
            // to the opener.
            win.DialogResult = true;
        }

        /// <summary>
        /// Excel 导入
        /// </summary>
        public void Import()
        {
            var dlg = new OpenFileDialog
            {
                Filter = "Excel文件|*.xls;*.xlsx"
            };
            if (dlg.ShowDialog() == true)
            {
                // Maps each localized Excel header text to the column it fills, so the spreadsheet
                // headers must match the current language's labels, which are the same ones
                // DownloadTemplate writes.
                var cols = new Dictionary<string, string>();
                cols.Add(Language.Get("Lang.ServiceProviderNumber"), "SERVICEPROVIDER_NUMBER");
                cols.Add(Language.Get("Lang.ServiceProviderWeight"), "SERVICEPROVIDER_WEIGHT");
                cols.Add(Language.Get("Lang.ServiceProviderAmount"), "SERVICEPROVIDER_COST");
                cols.Add(Language.Get("Lang.ServiceProviderMemo"), "SERVICEPROVIDER_MEMO");
                cols.Add(Language.Get("Lang.Memo"), "MEMO");
                var table = Common.Utils.ExcelHelper.ExcelToTable(dlg.FileName, cols, "");
                try
                {
                    var message = "";
                    // Rows are appended to the existing DataTable, so importing the same file
                    // twice adds its lines twice.
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow row = table.Rows[i];
                        var model = DataTable.NewRow();
                        model["IsSelected"] = false;
                        model["SERVICEPROVIDER_NUMBER"] = Converter.Convert<String>(row["SERVICEPROVIDER_NUMBER"]);
                        // Weight is checked before cost, so a row missing both reports only the
                        // weight. For example, a row with number A1 and an empty weight adds
                        // "A1:", the required-weight text and a line break to message, and is then
                        // skipped.
                        if (row["SERVICEPROVIDER_WEIGHT"] == DBNull.Value)
                        {
                            message = message + model["SERVICEPROVIDER_NUMBER"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.ServiceProviderWeight") + "\r\n";
                            continue;
                        }
                        else if (row["SERVICEPROVIDER_COST"] == DBNull.Value)
                        {
                            message = message + model["SERVICEPROVIDER_NUMBER"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.ServiceProviderAmount") + "\r\n";
                            continue;
                        }

                        // Values go through Converter.Convert before being stored in the decimal
                        // and string columns. Imported rows start unselected.
                        decimal? cost = Converter.Convert<decimal?>(row["SERVICEPROVIDER_COST"]);
                        model["SERVICEPROVIDER_WEIGHT"] = Converter.Convert<decimal?>(row["SERVICEPROVIDER_WEIGHT"]);
                        model["SERVICEPROVIDER_COST"] = cost;
                        model["SERVICEPROVIDER_MEMO"] = Converter.Convert<String>(row["SERVICEPROVIDER_MEMO"]);
                        model["MEMO"] = Converter.Convert<String>(row["MEMO"]);
                        DataTable.Rows.Add(model);
                    }
                    // Skipped rows are reported together in one text message after the loop; by
                    // then the valid rows have already been added.
                    if (!String.IsNullOrEmpty(message))
                    {
                        MessageUtils.ShowText("", message);
                    }
                }
                catch (Exception ex)
                {
                    // A failure during the loop keeps the rows that were added before it.
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadTemplate()
        {
            // These header texts and field names are the same five pairs that Import maps, so a
            // downloaded template imports back without renaming any headers.
            var cols = new List<ExcelGridTextColumn>()
            {
                new ExcelGridTextColumn(Language.Get("Lang.ServiceProviderNumber"),"SERVICEPROVIDER_NUMBER"),
                new ExcelGridTextColumn(Language.Get("Lang.ServiceProviderWeight"),"SERVICEPROVIDER_WEIGHT"),
                new ExcelGridTextColumn(Language.Get("Lang.ServiceProviderAmount"),"SERVICEPROVIDER_COST"),
                new ExcelGridTextColumn(Language.Get("Lang.ServiceProviderMemo"),"SERVICEPROVIDER_MEMO"),
                new ExcelGridTextColumn(Language.Get("Lang.Memo"),"MEMO")
            };
            ExportUtils.DownloadTemplate(cols, Language.Get("Lang.ServiceProviderBillTemplate"));
        }

        /// <summary>
        /// 插入行
        /// </summary>
        public void AddLine()
        {
            // The new row has only IsSelected set; the bool column converts the text False to a
            // bool value.
            var row = DataTable.NewRow();
            row["IsSelected"] = "False";
            DataTable.Rows.Add(row);
            // DefaultView.ToTable copies the rows, in the view's order, into a new table.
            // Assigning that table raises PropertyChanged, so the bound grid picks up the added
            // row.
            DataTable = DataTable.DefaultView.ToTable();
        }

        /// <summary>
        /// 移出行
        /// </summary>
        public void DeleteLine()
        {
            // Selected rows are collected first and removed in a second loop, because removing
            // from Rows while enumerating it would throw.
            var delList = new List<DataRow>();
            foreach (DataRow dataRow in DataTable.Rows)
            {
                // A true bool renders as True, while an unset DBNull cell renders as an empty
                // string, so both unchecked rows and rows never touched are kept.
                if (dataRow["IsSelected"].ToString().Equals("True"))
                {
                    delList.Add(dataRow);
                }
            }
            foreach (var dataRow in delList)
            {
                DataTable.Rows.Remove(dataRow);
            }
            DataTable = DataTable.DefaultView.ToTable();
        }

        /// <summary>
        /// 选中币种
        /// </summary>
        private void SelectedCurrency()
        {
            // Does nothing when no currency is chosen, leaving ExchangeRate as it was.
            if (!String.IsNullOrEmpty(Currency))
            {
                // Each single quote in the name is doubled, so a name that contains an apostrophe
                // stays inside the SQL string literal.
                string strSql = string.Format(@"select c.exchange_rate from t_currency c where c.name='{0}'", _currency.Replace("'", "''"));
                var dict = DataRequest.QueryDictionary(strSql);
                // When no dictionary comes back, ExchangeRate keeps its previous value. Otherwise
                // it takes the EXCHANGE_RATE entry, converted to a nullable decimal.
                if (dict != null)
                {
                    ExchangeRate = Converter.Convert<decimal?>(dict["EXCHANGE_RATE"]);
                }
            }
        }
    }
}
