/*
 * Supports batch entry of client contracts: rows are typed in or imported from an Excel sheet into
 * DataTable, then each row is checked and posted on its own to /contract/client/add. QueryCommand
 * must run first, because initDataTable creates the table that the other commands fill. Add does
 * not stop at a bad row. It writes RunResult ("1" for success, "2" for failure) and a message into
 * each row, so the grid reports the outcome of every row. ClientNum and TotalRechargeAmount
 * summarise the rows for display, and DownloadTemplate produces a sheet whose headers match the
 * captions that Import maps back to column names.
 */
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    class ClinetContractBatchAddViewModel : NotificationObject
    {
        #region 对应字段
        string _clientNum;
        public string ClientNum
        {
            get => _clientNum;
            set
            {
                _clientNum = value; RaisePropertyChanged("ClientNum");
            }
        }
        string _totalRechargeAmount;
        public string TotalRechargeAmount
        {
            get => _totalRechargeAmount;
            set
            {
                _totalRechargeAmount = value; RaisePropertyChanged("TotalRechargeAmount");
            }
        }

        /// <summary>
        /// Holds a visibility name as text. It starts as "Collapsed", and the constructor sets it
        /// to "Collapsed" again.
        /// </summary>
        string _isShowC = "Collapsed";
        public string IsShowC
        {
            get => _isShowC;
            set
            {
                _isShowC = value; RaisePropertyChanged("IsShowC");
            }
        }
        int? _billingStatus;
        public int? BillingStatus
        {
            get => _billingStatus;
            set
            {
                _billingStatus = value; RaisePropertyChanged("BillingStatus");
            }
        }
        string _memo;
        public string Memo
        {
            get => _memo;
            set
            {
                _memo = value; RaisePropertyChanged("Memo");
            }
        }
        DataTable _dataTable;
        public DataTable DataTable
        {
            get => _dataTable;
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }


        DataRowView _row;
        /// <summary>
        /// 当前选定行
        /// </summary>
        public DataRowView Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 保存对话框
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        /// <summary>
        /// 关闭对话框
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// 新增行
        /// </summary>
        public DelegateCommand AddLineCommand { get; private set; }
        /// <summary>
        /// 删除行
        /// </summary>
        public DelegateCommand DeleteLineCommand { get; private set; }
        /// <summary>
        /// 导入
        /// </summary>
        public DelegateCommand ImportCommand { get; private set; }
        /// <summary>
        /// 模板下载
        /// </summary>
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        /// <summary>
        /// 币种申请
        /// </summary>
        public DelegateCommand CurrencyCommand { get; private set; }
        #endregion 命令结束

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        public ClinetContractBatchAddViewModel()
        {
            IsShowC = "Collapsed";
            //保存
            SaveCommand = new DelegateCommand<Window>(Add);
            //导入
            ImportCommand = new DelegateCommand(Import);
            //模板下载
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            //新增行
            AddLineCommand = new DelegateCommand(AddLine);
            //删除
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            //初始化数据
            QueryCommand = new DelegateCommand(initDataTable);
        }

        #endregion

        /// <summary>
        /// Replaces DataTable with an empty table of fixed columns, dropping any rows. The column
        /// name CliendId is spelled this way in every method and in the template, so all of them
        /// must change together. RunResult and RunResultMsg are written only by Add.
        /// </summary>
        private void initDataTable()
        {
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("CliendId", typeof(string));
            DataTable.Columns.Add("EntryIntoForceTime", typeof(DateTime));
            DataTable.Columns.Add("RechargeAmount", typeof(string));
            DataTable.Columns.Add("ContractName", typeof(string));
            DataTable.Columns.Add("StandardAmount", typeof(string));
            DataTable.Columns.Add("RunResult", typeof(string));
            DataTable.Columns.Add("RunResultMsg", typeof(string));
        }

        /// <summary>
        /// 保存对话框
        /// </summary>
        /// <param name="win">绑定的窗口</param>
        public void Add(Window win)
        {
            string resultStr = "";
            // Each row is handled on its own, and every row is posted again on each save,
            // including rows already marked "1". A failed check marks the row "2" and moves on to
            // the next row.
            foreach (DataRow row in DataTable.Rows)
            {
                
                // The date is checked before the object is built, because
                // Converter.Convert<DateTime> and the year-month formatting below run during
                // construction and need a value.
                if (string.IsNullOrEmpty(row["EntryIntoForceTime"].ToString())) {
                    row["RunResult"] = "2";
                    row["RunResultMsg"] = Language.Get("Lang.Alert.Required", "Lang.EntryIntoForceTime");
                    continue;
                }

                var recharge = new
                {
                    clientId = row["CliendId"],
                    amount = row["RechargeAmount"],
                    contractName = row["ContractName"],
                    beginTime = Converter.Convert<DateTime>(row["EntryIntoForceTime"]).ToString("yyyy-MM"),
                    status = 1,
                    standardAmount = (row["StandardAmount"].ToString() == "") ? null : row["StandardAmount"].ToString()
                };
                // The body is serialized before the remaining checks, but it is posted only when
                // all of them pass.
                string param = JsonConvert.SerializeObject(recharge);

                // An empty cell holds DBNull, whose ToString is empty, so these checks catch
                // missing client ids, amounts and contract names.
                if (string.IsNullOrEmpty(recharge.clientId.ToString()))
                {
                    row["RunResult"] = "2";
                    row["RunResultMsg"] = Language.Get("Lang.Alert.Required", "Lang.CliendId");
                    continue;
                }
                if (string.IsNullOrEmpty(recharge.amount.ToString()))
                {
                    row["RunResult"] = "2";
                    row["RunResultMsg"] = Language.Get("Lang.Alert.Required", "Lang.RechargeAmount");
                    continue;
                }                
                if (string.IsNullOrEmpty(recharge.beginTime.ToString()))
                {
                    row["RunResult"] = "2";
                    row["RunResultMsg"] = Language.Get("Lang.Alert.Required", "Lang.EntryIntoForceTime");
                    continue;
                }
                if (string.IsNullOrEmpty(recharge.contractName.ToString()))
                {
                    row["RunResult"] = "2";
                    row["RunResultMsg"] = Language.Get("Lang.Alert.Required", "Lang.ContractName");
                    continue;
                }

                Result<int?> result = DataRequest.Post<int?>("/contract/client/add", param, 300 * 1000);
                if (result.Status == "success")
                {
                    row["RunResult"] = "1";
                    row["RunResultMsg"] = "执行成功";
                }
                else
                {
                    row["RunResult"] = "2";
                    // Two known English server messages are replaced by fixed Chinese texts, and
                    // any other message is stored as received.
                    if(result.Message == "The current input contract name does not match the corresponding name of recharge amount!")
                    {
                        row["RunResultMsg"] = "金额不在该合约范围内";
                    }else if(result.Message == "The client has signed the contract")
                    {
                        row["RunResultMsg"] = "该客户已签订合约";
                    }
                    else
                    {
                        row["RunResultMsg"] = result.Message;
                    }
                    resultStr += Language.Get("Lang.SaveFailed") + " " + result.Message + "\n";
                }
            }
            // Reassigning a copy from DefaultView.ToTable raises the DataTable change
            // notification, so the grid shows the new RunResult values.
            DataTable = DataTable.DefaultView.ToTable();
        }
        /// <summary>
        /// 导入
        /// </summary>
        public void Import()
        {
          
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == true)
            {
                // Keys are the localized header captions expected in the sheet, and values are the
                // internal column names. DownloadTemplate uses the same caption keys, so a
                // template saved in the same language imports back. Two captions with equal text
                // would make Dictionary.Add throw.
                Dictionary<string, string> parm = new Dictionary<string, string>();
                parm.Add(Language.Get("Lang.CliendId"), "CliendId");
                parm.Add(Language.Get("Lang.EntryIntoForceTime"), "EntryIntoForceTime");
                parm.Add(Language.Get("Lang.RechargeAmount"), "RechargeAmount");
                parm.Add(Language.Get("Lang.ContractName"), "ContractName");
                parm.Add(Language.Get("Lang.StandardAmount"), "StandardAmount");

                // This read is outside the try, so exceptions from it do not reach the ExcelError
                // message below.
                DataTable data = ExcelHelper.ExcelToTable(openFileDialog.FileName, parm);
                try
                {
                    string exMsg = "";
                    // Imported rows are appended to the existing DataTable rather than replacing
                    // it, so repeated imports accumulate.
                    for (int i = 0; i < data.Rows.Count; i++)//循环判断数据是否正确
                    {
                        DataRow row = data.Rows[i];
                        DataRow newRow = DataTable.NewRow();
                        newRow["IsSelected"] = false;
                        newRow["CliendId"] = Converter.Convert<string>(row["CliendId"]);
                        if (data.Rows[i]["EntryIntoForceTime"] == DBNull.Value)
                        {
                            newRow["EntryIntoForceTime"] = DBNull.Value;
                        }
                        else
                        {
                            decimal dtDecimal;
                            // A cell whose text parses as a decimal is converted with ToDate. Any
                            // other value is converted to a date, formatted as yyyy-MM-dd and
                            // converted again, which drops the time of day.
                            if (decimal.TryParse(data.Rows[i]["EntryIntoForceTime"].ToString(), out dtDecimal))
                            {
                                newRow["EntryIntoForceTime"] = dtDecimal.ToDate();
                            }
                            else
                            {
                                newRow["EntryIntoForceTime"] = Converter.Convert<DateTime>(Converter.Convert<DateTime>(data.Rows[i]["EntryIntoForceTime"]).ToString(@"yyyy-MM-dd"));
                            }
                        }
                        // A row missing a client id or a date is skipped, not added. A line is
                        // appended to exMsg, prefixed with that row's converted value for the
                        // field.
                        if (row["CliendId"] == DBNull.Value)
                        {
                            exMsg += newRow["CliendId"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.CliendId") + "\r\n";
                            continue;
                        }
                        if (row["EntryIntoForceTime"] == DBNull.Value)
                        {
                            exMsg += newRow["EntryIntoForceTime"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.EntryIntoForceTime") + "\r\n";
                            continue;
                        }
                        // The amount is converted to decimal? and then stored in RechargeAmount,
                        // which is a string column.
                        newRow["RechargeAmount"] = Converter.Convert<decimal?>(row["RechargeAmount"]);
                        newRow["ContractName"] = Converter.Convert<string>(row["ContractName"]);
                        newRow["StandardAmount"] = Converter.Convert<string>(row["StandardAmount"]);
                        DataTable.Rows.Add(newRow);
                    }
                    if (!string.IsNullOrEmpty(exMsg))
                    {
                        // Messages for all skipped rows are shown together, once, after the loop
                        // ends.
                        MessageUtils.ShowText("", exMsg);
                    }
                    // ClientNum counts every row in the table, including rows from earlier imports
                    // or AddLine, not just this import.
                    ClientNum = DataTable.Rows.Count.ToString();
                    // Amounts that do not parse as decimal, including empty cells, are left out of
                    // the sum. For example, 100, an empty cell and 50.5 give 150.5.
                    decimal totalAmount = 0;
                    foreach (DataRow totalRow in DataTable.Rows)
                    {
                        decimal amountValue;
                        if (decimal.TryParse(totalRow["RechargeAmount"].ToString(), out amountValue))
                        {
                            totalAmount += amountValue;
                        }
                    }
                    TotalRechargeAmount = totalAmount.ToString();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }
        /// <summary>
        /// 模板下载
        /// </summary>
        public void DownloadTemplate()
        {
            // Column captions come from the same Language keys that Import maps, so the headers
            // line up. The template lists StandardAmount before ContractName.
            ExportUtils.DownloadTemplate(new List<ExcelGridTextColumn>
                {
                    new ExcelGridTextColumn(Language.Get("Lang.CliendId"),"CliendId"),
                    new ExcelGridTextColumn(Language.Get("Lang.EntryIntoForceTime"),"EntryIntoForceTime"),
                    new ExcelGridTextColumn(Language.Get("Lang.RechargeAmount"),"RechargeAmount"),
                    new ExcelGridTextColumn(Language.Get("Lang.StandardAmount"),"StandardAmount"),
                    new ExcelGridTextColumn(Language.Get("Lang.ContractName"),"ContractName")
                }, Language.Get("Lang.ContractPlanTemplate"));
        }
        /// <summary>
        /// 增加行
        /// </summary>
        public void AddLine()
        {
            DataRow newRow = DataTable.NewRow();
            // The string "False" is converted to the bool column's type when assigned, so
            // DeleteLine reads the new row as unselected.
            newRow["IsSelected"] = "False";
            DataTable.Rows.Add(newRow);
            // ClientNum is updated here but TotalRechargeAmount is not, because the new row has no
            // amount yet.
            ClientNum = DataTable.Rows.Count.ToString();
            DataTable = DataTable.DefaultView.ToTable();
        }
        /// <summary>
        /// 删除行
        /// </summary>
        public void DeleteLine()
        {
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow showRow in DataTable.Rows)
            {
                // Comparing the text with "True" treats DBNull and false cells alike as
                // unselected, so rows that were never ticked are kept.
                if (showRow["IsSelected"].ToString().Equals("True"))
                {
                    rows.Add(showRow);
                }
            }
            // Rows are removed only after the scan, because removing from Rows while enumerating
            // it throws InvalidOperationException.
            foreach (DataRow row in rows)
            {
                DataTable.Rows.Remove(row);
            }
            DataTable = DataTable.DefaultView.ToTable();
        }
    }
}
