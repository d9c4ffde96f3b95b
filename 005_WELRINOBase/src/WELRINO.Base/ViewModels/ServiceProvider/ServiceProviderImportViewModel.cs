/*
 * Lets a user build a table of service providers, either by importing an Excel sheet whose
 * localized column headers are mapped to fixed column names or by adding rows by hand, and then
 * submit the checked rows. Init must run first, because it creates DataList and its columns. Save
 * works on a background thread. It checks each checked row's name against the database and posts
 * the rows that pass as JSON on thread-pool threads. Each result is written into that row's
 * RunStatus and RunResult cells while holding a lock on DataList. DownloadTemplate builds a blank
 * sheet from the same Language header keys that Import maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using System.Data;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    class ServiceProviderImportViewModel: NotificationObject
    {
        private DataTable _dataList;               //服务商 EXCEL 表格
        private DataRowView _row;                 //DataGrid选中的行
        private string _type;

        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        //删除 添加行
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }

        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }

        /// <summary>
        /// Two-way slot for the grid's selected row; setting it raises a change notification like
        /// the other properties.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                this.RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// Only wires the commands; DataList stays null until InitCommand runs Init.
        /// </summary>
        public ServiceProviderImportViewModel()
        {
            InitCommand = new DelegateCommand(Init);
            SaveCommand = new DelegateCommand(Save);
            ImportCommand = new DelegateCommand(Import);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
        }

        private void Init()
        {
            DataList = new DataTable();
            //添加列头
            DataList.Columns.Add("IsSelected", typeof(bool));
            DataList.Columns.Add("RunStatus", typeof(int));
            DataList.Columns.Add("RunResult", typeof(string));

            // These column names are the targets of the Import mapping and the sources of the
            // fields in Save's post body.
            DataList.Columns.Add("Name", typeof(string));
            DataList.Columns.Add("Account", typeof(string));
            DataList.Columns.Add("Password", typeof(string));
            DataList.Columns.Add("WebSite", typeof(string));
            DataList.Columns.Add("Address", typeof(string));
            DataList.Columns.Add("Cooperation_Status", typeof(string));
            DataList.Columns.Add("Contact", typeof(string));
            DataList.Columns.Add("Phone", typeof(string));
            DataList.Columns.Add("Memo", typeof(string));
        }

        public void Save()
        {
            // Calling Save before Init leaves DataList null, so nothing happens.
            if (DataList == null) { return; }
            if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.Save"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // bool.Parse reads the cell's text. Import and AddLine both start rows as false,
                // so the text is "False" until the user checks the row.
                var list = DataList.AsEnumerable().Where(i => { return bool.Parse(i["IsSelected"].ToString()); }).ToList();
                // With no checked rows, the user is prompted and nothing is submitted.
                if (list.Count == 0 || list == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                try
                {
                    // The whole submission runs off the UI thread, so Save returns as soon as the
                    // thread starts.
                    Thread thread = new Thread(() =>
                    {
                        // These limits apply to the process-wide thread pool, not only to this
                        // import.
                        ThreadPool.SetMinThreads(1, 1);
                        ThreadPool.SetMaxThreads(3, 3);
                        // Every selected row signals exactly once, either in the skip branch below
                        // or in the worker's finally. For example, with 5 rows selected and 2
                        // already in the database, 2 signals come from the loop and 3 from
                        // workers, and then Wait returns.
                        CountdownEvent handler = new CountdownEvent(list.Count);
                        //遍历每行DataRow
                        foreach (DataRow dataRow in list)
                        {
                            //校验 --服务商是否已存在
                            Dictionary<string, object> Result = Include.DataAccess.DataRequest.QueryDictionary(String.Format("select * from t_service_provider where name= '{0}'",
                                dataRow["Name"].ToString().Replace("'", "''")));
                            // A non-null lookup means a provider with this name is already stored,
                            // so the row is marked failed and not posted. Single quotes in the
                            // name are doubled before it goes into the SQL text, e.g. O'Neil
                            // becomes O''Neil.
                            if (Result != null)
                            {
                                // Locks on the same DataList object as the workers, so cell writes
                                // from different threads do not interleave.
                                lock (DataList) { dataRow["RunStatus"] = 0; dataRow["RunResult"] = "Failed. Client name is not exsist"; }
                                handler.Signal();
                                continue;
                            }
                            // Each remaining row is posted on a pool thread. The foreach variable
                            // is a fresh variable on each pass, so every closure keeps its own
                            // dataRow.
                            ThreadPool.QueueUserWorkItem(p =>
                            {
                                try
                                {
                                    //提交服务商
                                    var postData = new
                                    {
                                        name = Common.Utils.Converter.Convert<string>(dataRow["Name"]),
                                        account = Common.Utils.Converter.Convert<double?>(dataRow["Account"]),
                                        password = Common.Utils.Converter.Convert<string>(dataRow["Password"]),
                                        website = Common.Utils.Converter.Convert<string>(dataRow["WebSite"]),
                                        address = Common.Utils.Converter.Convert<string>(dataRow["Address"]),
                                        cooperation_Status = Common.Utils.Converter.Convert<string>(dataRow["Cooperation_Status"]),
                                        contact = Common.Utils.Converter.Convert<string>(dataRow["Contact"]),
                                        phone = Common.Utils.Converter.Convert<string>(dataRow["Phone"]),
                                        memo = Common.Utils.Converter.Convert<string>(dataRow["Memo"])
                                    };
                                    // A blank name shows a message and returns before posting,
                                    // without changing RunStatus or RunResult; the finally block
                                    // still signals the countdown.
                                    if (String.IsNullOrWhiteSpace(postData.name))
                                    {
                                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ServiceProvider"));
                                        return;
                                    }
                                    // Anonymous-type property names become the JSON field names,
                                    // e.g. name, account and cooperation_Status; account is sent
                                    // as a nullable number.
                                    String postBody = JsonConvert.SerializeObject(postData);
                                    var result = Include.DataAccess.DataRequest.Post<int?>("serviceProvider/add", postBody, 300000);
                                    lock (DataList)
                                    {
                                        // Only the exact status text "success" counts as a
                                        // success; otherwise the server's message follows
                                        // "Failed.".
                                        if (result.Status == "success")
                                        {
                                            dataRow["RunStatus"] = 1;
                                            dataRow["RunResult"] = "Success.";
                                        }
                                        else
                                        {
                                            dataRow["RunStatus"] = 0;
                                            dataRow["RunResult"] = "Failed." + result.Message;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from converting, serializing or posting marks
                                    // the row 0 and records the exception message.
                                    lock (DataList)
                                    {
                                        dataRow["RunStatus"] = 0;
                                        dataRow["RunResult"] = "Exception." + ex.Message;
                                    }
                                }
                                finally
                                {
                                    // Runs on every path, including the early return for a blank
                                    // name, so handler.Wait can finish.
                                    handler.Signal();
                                }
                            });
                        }
                        // Blocks only this background thread, which ends once every selected row
                        // has signalled.
                        handler.Wait();
                    });
                    thread.Start();
                }
                catch (Exception ex)
                {
                    // Only exceptions from creating or starting the thread reach this handler;
                    // errors inside the thread do not.
                    MessageBox.Show(ex.Message);
                }
            }
        }
        public void Import()
        {
            OpenFileDialog selFile = new OpenFileDialog();
            selFile.Filter = "Excel文件|*.xls;*.xlsx";//可选择的文件类型 
            if (selFile.ShowDialog() == true)
            {
                // Keys are the localized header texts expected in the sheet, and values are
                // DataList column names. The keys must be distinct, because Dictionary.Add throws
                // on a duplicate.
                Dictionary<string, string> mappingList = new Dictionary<string, string>();
                mappingList.Add(Language.Get("Lang.Name"), "Name");
                mappingList.Add(Language.Get("Lang.Account"), "Account");
                mappingList.Add(Language.Get("Lang.PassWord"), "Password");
                mappingList.Add(Language.Get("Lang.Enum.WebSite"), "WebSite");
                mappingList.Add(Language.Get("Lang.Addr"), "Address");
                mappingList.Add(Language.Get("Lang.CooperationStatus"), "Cooperation_Status");
                mappingList.Add(Language.Get("Lang.ContactsUser"), "Contact");
                mappingList.Add(Language.Get("Lang.ContactPhone"), "Phone");
                mappingList.Add(Language.Get("Lang.Memo"), "Memo");
                DataTable importData = ExcelHelper.ExcelToTable(selFile.FileName, mappingList, "");
                try
                {
                    // 清空行
                    DataList?.Clear();
                    // Copies every imported row into DataList, replacing the earlier rows. Each
                    // value is stored as text, IsSelected starts false, and RunStatus and
                    // RunResult stay empty.
                    for (int row = 0; row < importData.Rows.Count; row++)
                    {
                        DataRow NewRow = DataList.NewRow();
                        NewRow["Name"] = importData.Rows[row]["Name"].ToString();
                        NewRow["Account"] = importData.Rows[row]["Account"].ToString();
                        NewRow["Password"] = importData.Rows[row]["Password"].ToString();
                        NewRow["WebSite"] = importData.Rows[row]["WebSite"].ToString();
                        NewRow["Address"] = importData.Rows[row]["Address"].ToString();
                        NewRow["Cooperation_Status"] = importData.Rows[row]["Cooperation_Status"].ToString();
                        NewRow["Contact"] = importData.Rows[row]["Contact"].ToString();
                        NewRow["Phone"] = importData.Rows[row]["Phone"].ToString();
                        NewRow["Memo"] = importData.Rows[row]["Memo"].ToString();
                        NewRow["IsSelected"] = false;
                        // 添加行
                        this.DataList.Rows.Add(NewRow);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while copying, such as a null DataList or a mapped column missing
                    // from importData, are reported to the user instead of being thrown.
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }

            }
        }
        /// <summary>
        ///  DataList 添加一行
        /// </summary>
        public void AddLine()
        {
            // The string "False" is converted to the bool type of the IsSelected column when it is
            // assigned.
            DataRow NewRow = DataList.NewRow();
            NewRow["IsSelected"] = "False";
            DataList.Rows.Add(NewRow);
            // Replaces DataList with a copy made through DefaultView.ToTable, so the setter raises
            // a change notification and the grid rebinds to the new table.
            DataList = DataList.DefaultView.ToTable();
        }
        /// <summary>
        ///  从 DataList 中删除一行
        /// </summary>
        public void DeleteLine()
        {
            // Rows are collected first and removed afterwards, because removing rows while
            // enumerating DataList.Rows would throw.
            List<DataRow> delList = new List<DataRow>();
            foreach (DataRow item in DataList.Rows)
            {
                // A true bool cell prints as "True", so this matches the checked rows; unchecked
                // rows and empty cells are kept.
                if (item["IsSelected"].ToString().Equals("True")) { delList.Add(item); }
            }
            foreach (DataRow item in delList) { DataList.Rows.Remove(item); }
        }
        /// <summary>
        /// 导出模版
        /// </summary>
        public void DownloadTemplate()
        {
            // Each column pairs a localized header with a field name, and the file name also comes
            // from Language.
            ExportUtils.DownloadTemplate(new List<ExcelGridTextColumn>() {
                new ExcelGridTextColumn(Language.Get("Lang.Name"), "Name"),
                new ExcelGridTextColumn(Language.Get("Lang.Account"), "Account"),
                new ExcelGridTextColumn(Language.Get("Lang.PassWord"), "Password"),
                new ExcelGridTextColumn(Language.Get("Lang.Enum.WebSite"), "Website"),
                new ExcelGridTextColumn(Language.Get("Lang.Addr"), "Address"),
                new ExcelGridTextColumn(Language.Get("Lang.CooperationStatus"), "Cooperation_Status"),
                new ExcelGridTextColumn(Language.Get("Lang.ContactsUser"), "Contact"),
                new ExcelGridTextColumn(Language.Get("Lang.ContactPhone"), "Phone"),
                new ExcelGridTextColumn(Language.Get("Lang.Memo"), "Memo")
            }, Language.Get("Lang.ServiceProviderTemplate"));
        }
    }
}
