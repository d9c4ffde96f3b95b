/*
 * Backs a customer edit window: it loads one customer record and that customer's contract list,
 * lets the user add, modify, delete, upload and download contract files, and saves the customer
 * record back through the server's client endpoints. Id is the shared key throughout. Query reads
 * the customer row into Data and derives Status, IsCheck and AutoPay, then calls QueryContract to
 * fill ContractData. The view sets Row to the chosen contract, and SelectionChanged copies its
 * columns into the edit fields that Modify and AddContact post as JSON before reloading the list.
 * Save posts either an add (Id 0) or an update and closes the dialog through DialogResult on
 * success.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Client.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows;
using Client.Views;
using Newtonsoft.Json;
using Common;
using Microsoft.Win32;
using System.ComponentModel;
using System.IO;

namespace Client.ViewModel
{
    /// <summary>
    /// Each editable value is a property that raises change notification on every assignment, so
    /// the bound view refreshes whenever a method below writes it.
    /// </summary>
    public class CustomerDataManagementInputViewModel : NotificationObject
    {
        /// <summary>
        /// Raw bytes of a contract file chosen through Upload; null means no new file was picked.
        /// Modify then keeps the row's existing FILE_ID, AddContact refuses to continue, and both
        /// otherwise send the bytes Base64-encoded as file_id. Clear and SelectionChanged reset it
        /// to null.
        /// </summary>
        private System.Byte[] _localTemplateFile;
        public System.Byte[] LocalTemplateFile
        {
            get { return _localTemplateFile; }
            set { _localTemplateFile = value; RaisePropertyChanged("LocalTemplateFile"); }
        }

        /// <summary>
        /// Optional end of the contract period, sent unvalidated by Modify and AddContact; null
        /// when the row's END_DATE converts to null.
        /// </summary>
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged("EndTime"); }
        }

        /// <summary>
        /// Optional start of the contract period, handled the same way as EndTime.
        /// </summary>
        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged("StartTime"); }
        }

        /// <summary>
        /// Required by both Modify and AddContact, which stop with a required-field message while
        /// it is null.
        /// </summary>
        private DateTime? _signTime;
        public DateTime? SignTime
        {
            get { return _signTime; }
            set { _signTime = value; RaisePropertyChanged("SignTime"); }
        }

        /// <summary>
        /// Not validated anywhere here, so a null or empty title is posted as is.
        /// </summary>
        private string _contractTitle;
        public string ContractTitle
        {
            get { return _contractTitle; }
            set { _contractTitle = value; RaisePropertyChanged("ContractTitle"); }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        /// <summary>
        /// Checked only against null, so an empty string passes the Modify and AddContact checks.
        /// </summary>
        private string _signAddr;
        public string SignAddr
        {
            get { return _signAddr; }
            set { _signAddr = value; RaisePropertyChanged("SignAddr"); }
        }

        /// <summary>
        /// Contract grid for the current Id, replaced as a whole by QueryContract. DeleteContract
        /// reads its IsSelected column with Boolean.Parse, so each row's value there must convert
        /// to the text True or False.
        /// </summary>
        private DataTable _contractData;
        public DataTable ContractData
        {
            get { return _contractData; }
            set { _contractData = value; RaisePropertyChanged("ContractData"); }
        }

        /// <summary>
        /// Selected contract row, read by SelectionChanged, Modify and Download through the
        /// upper-case keys ID, TITLE, FILE_ID, SIGN_DATE, SIGN_ADDRESS, START_DATE, END_DATE and
        /// MEMO; null means no contract is selected.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        /// <summary>
        /// Set once in the constructor from the W_ClientManage permission; no method here changes
        /// it afterwards.
        /// </summary>
        private bool _isDisplayM;
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); }
        }

        /// <summary>
        /// Loaded by Query from AUTO_PAY, where 0 gives false and 1 gives true; any other value
        /// leaves it unchanged. Save turns it back into 1 or 0.
        /// </summary>
        private bool _autoPay;
        public bool AutoPay
        {
            get { return _autoPay; }
            set { _autoPay = value; RaisePropertyChanged("AutoPay"); }
        }

        /// <summary>
        /// Text flags "true"/"false" for the view; the constructor always sets IsRead and IsEnable
        /// to opposite values.
        /// </summary>
        private string _isRead;
        public string IsRead
        {
            get { return _isRead; }
            set { _isRead = value; RaisePropertyChanged("IsRead"); }
        }

        private string _isEnable;
        public string IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; RaisePropertyChanged("IsEnable"); }
        }

        private string _clientManageAuth;
        public string ClientManageAuth
        {
            get { return _clientManageAuth; }
            set { _clientManageAuth = value; RaisePropertyChanged("ClientManageAuth"); }
        }

        private string _payaccount;
        public string Payaccount
        {
            get { return _payaccount; }
            set { _payaccount = value; RaisePropertyChanged("Payaccount"); }
        }

        /// <summary>
        /// Mirrors the customer's INVOICE_PRINT column the same way AutoPay mirrors AUTO_PAY: Query
        /// sets it for 0 or 1, Save writes 1 for true and 0 otherwise.
        /// </summary>
        private Boolean _isCheck;
        public Boolean IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; RaisePropertyChanged("IsCheck"); }
        }

        /// <summary>
        /// Each command is bound to one method of this class in the constructor, and none has a
        /// can-execute condition, so the checks live inside the methods.
        /// </summary>
        public DelegateCommand DownloadCommand { get; private set; }
        public DelegateCommand ClearCommand { get; private set; }
        public DelegateCommand DeleteContractCommand { get; private set; }
        public DelegateCommand SelectionChangeCommand { get; private set; }
        public DelegateCommand ModifyCommand { get; private set; }
        public DelegateCommand UploadCommand { get; private set; }
        public DelegateCommand PictureToPDFCommand { get; private set; }
        public DelegateCommand AddContactCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// These two take the hosting Window as their parameter so Save can set its DialogResult
        /// and Cancel can close it.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        /// <summary>
        /// Notifying pair of image URL and image id strings.
        /// </summary>
        public class ImageParamter : NotificationObject
        {
            private string _imageUrl;
            public string ImageUrl
            {
                get { return _imageUrl; }
                set { _imageUrl = value; this.RaisePropertyChanged("ImageUrl"); }
            }

            private string _imageId;
            public string ImageId
            {
                get { return _imageId; }
                set { _imageId = value; this.RaisePropertyChanged("ImageId"); }
            }
        }

        /// <summary>
        /// Customer key. While it is null, Query, Modify, AddContact and Download return without
        /// doing anything; the value 0 makes Save post an add instead of an update.
        /// </summary>
        private int? _id;
        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Customer status read from Data, defaulting to 2 when the STATUS entry is null, and sent
        /// back unchanged by Save.
        /// </summary>
        private int _status;
        public int Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        /// <summary>
        /// Starts at -1, the value WPF selectors use for no selection.
        /// </summary>
        private int? _selectedIndex = -1;

        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; this.RaisePropertyChanged("SelectedIndex"); }
        }
        /// <summary>
        /// Customer row keyed by upper-case column name, replaced by Query. Save reads every field
        /// by key through the indexer, so those entries must be present when it runs.
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();

        public Dictionary<string, object> Data
        {
            get { return _data; }
            set { _data = value; this.RaisePropertyChanged("Data"); }
        }


        /// <summary>
        /// Order matters: permissions are read first, then every command is created, and finally
        /// the edit fields are reset.
        /// </summary>
        public CustomerDataManagementInputViewModel()
        {
            this.IsDisplayM = UserPermition.HasPermition("W_ClientManage");
            // With the special-data permission the view gets IsRead "false" and IsEnable "true";
            // without it both flags are inverted.
            if (UserPermition.HasPermition("W_ClientDataSpecial"))
            {
                IsRead = "false";
                IsEnable = "true";
            }
            else
            {
                IsRead = "true";
                IsEnable = "false";
            }
            this.QueryCommand = new DelegateCommand(Query);
            this.SaveCommand = new DelegateCommand<Window>(Save);
            this.ModifyCommand = new DelegateCommand(Modify);
            this.AddContactCommand = new DelegateCommand(AddContact);
            this.DeleteContractCommand = new DelegateCommand(DeleteContract);
            this.DownloadCommand = new DelegateCommand(Download);
            this.UploadCommand = new DelegateCommand(Upload);
            this.PictureToPDFCommand = new DelegateCommand(PictureToPDF);
            this.SelectionChangeCommand = new DelegateCommand(SelectionChanged);
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
            this.ClearCommand = new DelegateCommand(Clear);

            // Row is still null at this point, so this call only blanks the seven contract edit
            // fields.
            SelectionChanged();
        }

        #region 下载合同
        /// <summary>
        /// Needs both a customer Id and a selected Row. Queries the file paths stored for that
        /// contract, asks for a target path with a save dialog defaulting to the row's TITLE plus
        /// .pdf, then downloads on a BackgroundWorker so the window is not blocked during the
        /// transfer.
        /// </summary>
        public void Download()
        {
            if (Id != null)
            {
                if (Row != null)
                {
                    ObservableCollection<ImageParamter> fwqImageList = new ObservableCollection<ImageParamter>();
                    string FileServerURL = Client.Data.Language.Get("server.file.url");
                    string dir = AppDomain.CurrentDomain.BaseDirectory + @"cache\";
                    // Both placeholders are bound positionally: the contract's ID from Row first,
                    // then the customer Id.
                    string sql = "SELECT distinct t.file_id,t.title FROM t_client_contract t where t.id=? and t.client_id=?";
                    // Each returned string is later appended after a slash to the configured file
                    // server URL to form the download address.
                    List<string> files = DataAccess.DataRequest.QueryList<string>(sql, new object[] { Row["ID"], Id });
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.DefaultExt = "pdf";
                    sfd.Filter = "pdf files|*.pdf";
                    sfd.FileName = Row["TITLE"].ToString();
                    sfd.AddExtension = true;
                    sfd.RestoreDirectory = true;
                    // ShowDialog returns a nullable bool, so only an explicit true starts the
                    // download; cancelling the dialog does nothing.
                    if (sfd.ShowDialog() == true)
                    {
                        BackgroundWorker worker = new BackgroundWorker();
                        // Runs on a background thread; an exception thrown here ends the loop and
                        // is handed to RunWorkerCompleted through its Error property instead of
                        // being thrown to the caller.
                        worker.DoWork += (e, s) =>
                        {

                            // Every entry is written to the same path chosen in the dialog, with
                            // one open prompt per entry; for a single file that is one download
                            // and one prompt.
                            foreach (var url in files)
                            {
                                string image = dir + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                if (!Directory.Exists(dir))
                                {
                                    Directory.CreateDirectory(dir);
                                }
                                System.Net.WebClient webclient = new System.Net.WebClient();
                                // DownloadFile blocks until the whole file is written and throws a
                                // WebException when the request fails.
                                webclient.DownloadFile(FileServerURL + "/" + url, sfd.FileName);
                                if (MessageBox.Show(Client.Data.Language.Get("Lang.DownloadCompletedOpenNow"), Client.Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // Opens the saved file with whatever application the system
                                    // associates with its extension.
                                    Process.Start(sfd.FileName);
                                }
                            }
                        };
                        // Runs after DoWork ends, successfully or not; only a failure is reported,
                        // using the exception's message.
                        worker.RunWorkerCompleted += (e, s) =>
                        {
                            if (s.Error != null)
                            {
                                MessageBox.Show(s.Error.Message, Client.Data.Language.Get("Lang.Title.Alert"));
                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
            }
        }

        #endregion

        #region 清空表格
        /// <summary>
        /// Blanks the same seven fields that SelectionChanged blanks when Row is null; Row and
        /// ContractData are left untouched.
        /// </summary>
        public void Clear()
        {
            ContractTitle = null;
            SignTime = null;
            SignAddr = null;
            StartTime = null;
            EndTime = null;
            LocalTemplateFile = null;
            Memo = null;
        }
        #endregion

        #region 删除合同
        /// <summary>
        /// Collects the ID of each row whose IsSelected value parses as true, confirms with the
        /// user, then posts all ids in one request.
        /// </summary>
        public void DeleteContract()
        {
            // Boolean.Parse throws for any text other than true or false, ignoring case and
            // surrounding whitespace, so a missing or null IsSelected value stops the method here.
            List<string> ids = ContractData.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
            if (ids.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(Client.Data.Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Data"), Client.Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    // Builds a JSON array of single-key objects; for example, selected IDs 5 and 9
                    // serialize as [{"id":5},{"id":9}].
                    List<object> parms = new List<object>();
                    foreach (var id in ids)
                    {
                        Dictionary<string, long> parm = new Dictionary<string, long>();
                        parm.Add("id", long.Parse(id.ToString()));
                        parms.Add(parm);
                    }
                    string content = JsonConvert.SerializeObject(parms);
                    var results = DataAccess.DataRequest.Post<int?>("/client/contract/delete", content);
                    if (results.Status == "success")
                    {
                        Toast.Show(Client.Data.Language.Get("Lang.DeleteSuccess"));
                        // Query reloads the customer record as well as ContractData, so deleted
                        // rows disappear from the grid.
                        this.Query();
                        return;
                    }
                    else
                    {
                        MessageBox.Show(Client.Data.Language.Get("Lang.DeleteFailed")+" "+results.Message);
                        return;
                    }
                }
            }
            else
            {
                // Reached only when no row is selected; the confirmation dialog is never shown in
                // that case.
                MessageBox.Show(Client.Data.Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
        }
        #endregion

        #region 选择合同
        /// <summary>
        /// Copies the selected contract's columns into the edit fields, converting each with
        /// Common.Utils.Converter, or blanks them all when nothing is selected.
        /// </summary>
        public void SelectionChanged()
        {
            if (Row == null)
            {
                ContractTitle = null;
                SignTime = null;
                SignAddr = null;
                StartTime = null;
                EndTime = null;
                LocalTemplateFile = null;
                Memo = null;
            }
            else
            {
                ContractTitle = Common.Utils.Converter.Convert<string>(Row["TITLE"]);
                SignTime = Common.Utils.Converter.Convert<DateTime?>(Row["SIGN_DATE"]);
                SignAddr = Common.Utils.Converter.Convert<string>(Row["SIGN_ADDRESS"]);
                StartTime = Common.Utils.Converter.Convert<DateTime?>(Row["START_DATE"]);
                EndTime = Common.Utils.Converter.Convert<DateTime?>(Row["END_DATE"]);
                Memo = Common.Utils.Converter.Convert<string>(Row["MEMO"]);
                // Reset on every selection so a file uploaded while another contract was selected
                // is not sent along with this one.
                LocalTemplateFile = null;
            }
        }
        #endregion

        #region 修改合同
        /// <summary>
        /// Updates the selected contract. Requires Row, Id, SignTime and SignAddr; ContractTitle,
        /// dates and Memo are sent without checks. Asks for confirmation before posting.
        /// </summary>
        public void Modify()
        {
            if (Row == null)
            {
                return;
            }
            if (Id == null)
            {
                return;
            }

            if (SignTime == null)
            {
                MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.SignIime"));
                return;
            }

            if (SignAddr == null)
            {
                MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.SignAddr"));
                return;
            }

            // file_id holds either the row's stored FILE_ID, when no new file was chosen, or the
            // new file's bytes as Base64; for example, the bytes 1, 2, 3 encode as "AQID".
            object id = null;
            if (LocalTemplateFile == null)
            {
                id = Row["FILE_ID"];
            }
            else
            {
                id = Convert.ToBase64String(LocalTemplateFile);
            }
            MessageBoxResult result = MessageBox.Show(Client.Data.Language.Get("Lang.CheckDocumentsWithInformation"), Client.Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                // The contract key comes from Row["ID"] while the customer key comes from Id, so
                // the update targets the selected row of the current customer.
                var data = new
                {
                    id = Row["ID"],//合同id
                    client_id = Id,//客户id
                    title = ContractTitle,//合同标题
                    sign_date = SignTime,//签约时间
                    sign_address = SignAddr,//签约地址
                    start_date = StartTime,//开始时间
                    end_date = EndTime,//截至时间
                    file_id = id,
                    memo = Memo,//合同备注
                };
                string content = JsonConvert.SerializeObject(data);
                var results = DataAccess.DataRequest.Post<int?>("/client/contract/update", content);
                if (results.Status == "success")
                {
                    Toast.Show(Client.Data.Language.Get("Lang.UpdateSuccess"));
                }
                else
                {
                    MessageBox.Show(Client.Data.Language.Get("Lang.UpdateFailed")+":"+results.Message);
                }
                // Reloads the grid after every confirmed attempt, failed or not, so it reflects
                // what the server holds.
                this.QueryContract();
            }
            else
            {
                return;
            }
        }
        #endregion

        #region 上传合同
        /// <summary>
        /// Opens the UploadContact dialog and takes its bytes only when it returns true; cancelling
        /// keeps any file chosen earlier.
        /// </summary>
        public void Upload()
        {
            UploadContact uploadContact = new UploadContact();
            if (uploadContact.ShowDialog() == true)
            {
                this.LocalTemplateFile = uploadContact.LocalTemplateFile;
            }
        }
        #endregion

        #region 图片转PDF
        /// <summary>
        /// Launches an executable expected in the application's base directory; Process.Start
        /// throws if that file does not exist, and nothing here catches it.
        /// </summary>
        public void PictureToPDF()
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();//创建进程对象   
            string path = AppDomain.CurrentDomain.BaseDirectory;
            process.StartInfo.FileName = path + "图片转PDF.exe";
            process.Start();
        }
        #endregion

        #region 添加合同
        /// <summary>
        /// Creates a contract for the current customer. Unlike Modify it needs no selected Row,
        /// sends no contract id and asks for no confirmation, but it does require a chosen file.
        /// </summary>
        public void AddContact()
        {
            if (Id == null)
            {
                return;
            }

            if (SignTime == null)
            {
                MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.SignIime"));
                return;
            }

            if (SignAddr == null)
            {
                MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.SignAddr"));
                return;
            }

            // A new contract must carry a file, because file_id is always built from these bytes
            // and no stored file id exists to fall back on.
            if (LocalTemplateFile == null)
            {
                MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.ContractFile"));
                return;
            }

          

            var data = new
            {
                client_id = Id,//客户id
                title = ContractTitle,//合同标题
                sign_date = SignTime,//签约时间
                sign_address = SignAddr,//签约地址
                start_date = StartTime,//开始时间
                end_date = EndTime,//截至时间
                file_id = Convert.ToBase64String(LocalTemplateFile),//合同文件
                memo = Memo,//合同备注
            };
            string content = JsonConvert.SerializeObject(data);
            var results = DataAccess.DataRequest.Post<int?>("/client/contract", content);
            if (results.Status == "success")
            {
                Toast.Show(Client.Data.Language.Get("Lang.AddSuccess"));
            }
            else
            {
                MessageBox.Show(Client.Data.Language.Get("Lang.AddFailed")+":"+results.Message);
            }
            // Reloads the grid whether or not the post succeeded; the edit fields keep their
            // values, so a second click posts the same contract again.
            this.QueryContract();
        }
        #endregion



        #region 查询
        /// <summary>
        /// Loads the customer record for Id into Data, derives Status, IsCheck and AutoPay from it,
        /// then refreshes the contract list.
        /// </summary>
        public void Query()
        {
            if (Id == null)
            {
                return;
            }
            // The inner join only matches a customer that also has a t_client_payment row.
            string sql = @"
                            select o.*
                                        from t_client o
                                        inner join t_client_payment p
                                        on o.id = p.client_id
                                        where o.id = ?";

            // isFirstRow asks for a single row as a dictionary rather than a table; Id is bound to
            // the one placeholder.
            this.Data = DataAccess.DataRequest.QueryDictionary(sql, new object[] { Id }, isFirstRow: true);

            // A null STATUS falls back to 2, so Save always has a status to send.
            if (this.Data["STATUS"] != null)
            {
                this.Status = Converter.Convert<int>(this.Data["STATUS"]);
            }
            else
            {
                this.Status = 2;
            }
            int? INVOICE_PRINT = Converter.Convert<int?>(this.Data["INVOICE_PRINT"]);
            // Only 0 and 1 are mapped; null or any other value leaves IsCheck at whatever it held
            // before.
            switch (INVOICE_PRINT)
            {
                case (0):
                    this.IsCheck = false;
                    break;
                case (1):
                    this.IsCheck = true;
                    break;
                default:
                    break;
            }
            
            

            int? AUTO_PAY = Converter.Convert<int?>(this.Data["AUTO_PAY"]);
            switch (AUTO_PAY)
            {
                case (0):
                    this.AutoPay = false;
                    break;
                case (1):
                    this.AutoPay = true;
                    break;
                    default:
                        break;
            }
            // Chained here so one Query call refreshes both the customer record and its contract
            // grid.
            this.QueryContract();
        }

        #endregion

        #region 查询合同
        /// <summary>
        /// Fills ContractData with all contracts of the current customer, adding the IsSelected
        /// column through DataColumnUtils.IsSelectedDefaultFalse.
        /// </summary>
        public void QueryContract()
        {
            // Id is formatted straight into the SQL text; for Id 12 the filter reads where
            // t.client_id=12.
            string sql = string.Format(@"select t.id,
                                       t.file_id,
                                       t.title,
                                       t.sign_date,
                                       t.sign_address,
                                       t.start_date,
                                       t.end_date,
                                       t.memo
                                  from t_client_contract t
                                 where t.client_id={0}", Id);
            this.ContractData = DataAccess.DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }
        #endregion

        #region 保存
        /// <summary>
        /// Posts the whole customer record from Data, with the two checkbox flags turned into 0/1,
        /// as an add when Id is 0 and as an update otherwise.
        /// </summary>
        public void Save(Window win)
        {
            int INVOICE_PRINT = 0;
            // IsCheck true gives 1; false gives 0 and is reassigned false, which only raises
            // another change notification.
            if (IsCheck == true)
            {
                INVOICE_PRINT = 1;
            }
            else
            {
                this.IsCheck = false;
                INVOICE_PRINT = 0;
            }

            int AUTO_PAY = 0;
            if (AutoPay == true)
            {
                AUTO_PAY = 1;
            }
            else
            {
                this.AutoPay = false;
                AUTO_PAY = 0;
            }
            // Lifted comparison: a null Id is not equal to 0, so it takes the update branch with
            // id sent as null.
            if (Id == 0)
            {
                // Builds the add payload from Data keys plus the derived flags and Status; every
                // key listed must exist in Data.
                var data = new
                {
                    name = Converter.Convert<string>(this.Data["NAME"]),
                    mobile_phone = Converter.Convert<string>(this.Data["MOBILE_PHONE"]),
                    email = Converter.Convert<string>(this.Data["EMAIL"]),
                    manager_name = Converter.Convert<string>(this.Data["MANAGER_NAME"]),
                    service_user_name = Converter.Convert<string>(this.Data["SERVICE_USER_NAME"]),
                    pickup_user_name = Converter.Convert<string>(this.Data["PICKUP_USER_NAME"]),
                    source = Converter.Convert<string>(this.Data["SOURCE"]),
                    type = Converter.Convert<string>(this.Data["TYPE"]),
                    settlement_mode = Converter.Convert<string>(this.Data["SETTLEMENT_MODE"]),
                    settler_name = Converter.Convert<string>(this.Data["SETTLER_NAME"]),
                    country = Converter.Convert<string>(this.Data["COUNTRY"]),
                    province = Converter.Convert<string>(this.Data["PROVINCE"]),
                    city = Converter.Convert<string>(this.Data["CITY"]),
                    address = Converter.Convert<string>(this.Data["ADDRESS"]),
                    postcode = Converter.Convert<string>(this.Data["POSTCODE"]),

                    qq = Converter.Convert<string>(this.Data["QQ"]),
                    wechat = Converter.Convert<string>(this.Data["WECHAT"]),
                    msn = Converter.Convert<string>(this.Data["MSN"]),
                    skype = Converter.Convert<string>(this.Data["SKYPE"]),
                    telephone = Converter.Convert<string>(this.Data["TELEPHONE"]),
                    fax = Converter.Convert<string>(this.Data["FAX"]),

                    sender_name = Converter.Convert<string>(this.Data["SENDER_NAME"]),
                    sender_country = Converter.Convert<string>(this.Data["SENDER_COUNTRY"]),
                    sender_province = Converter.Convert<string>(this.Data["SENDER_PROVINCE"]),
                    sender_city = Converter.Convert<string>(this.Data["SENDER_CITY"]),
                    sender_address = Converter.Convert<string>(this.Data["SENDER_ADDRESS"]),
                    sender_postcode = Converter.Convert<string>(this.Data["SENDER_POSTCODE"]),
                    sender_sms = Converter.Convert<string>(this.Data["SENDER_SMS"]),
                    sender_phone = Converter.Convert<string>(this.Data["SENDER_PHONE"]),
                    feature = Converter.Convert<string>(this.Data["FEATURE"]),
                    credit_status = Converter.Convert<int?>(this.Data["CREDIT_STATUS"]),
                    credit_limit = Converter.Convert<decimal?>(this.Data["CREDIT_LIMIT"]),
                    paydays = Converter.Convert<int?>(this.Data["PAYDAYS"]),
                    invoice_print = INVOICE_PRINT,
                    auto_pay = AUTO_PAY,
                    invoice_type = Converter.Convert<int?>(this.Data["INVOICE_TYPE"]),
                    invoice_title = Converter.Convert<int?>(this.Data["INVOICE_TITLE"]),
                    taxpayer_num = Converter.Convert<string>(this.Data["TAXPAYER_NUM"]),
                    taxpayer_name = Converter.Convert<string>(this.Data["TAXPAYER_NAME"]),
                    taxpayer_phone = Converter.Convert<string>(this.Data["TAXPAYER_PHONE"]),
                    business_license = Converter.Convert<string>(this.Data["BUSINESS_LICENSE"]),
                    legal_person = Converter.Convert<string>(this.Data["LEGAL_PERSON"]),
                    legao_person_id = Converter.Convert<string>(this.Data["LEGAO_PERSON_ID"]),
                    ceo_name = Converter.Convert<string>(this.Data["CEO_NAME"]),
                    bank_name = Converter.Convert<string>(this.Data["BANK_NAME"]),
                    bank_account = Converter.Convert<string>(this.Data["BANK_ACCOUNT"]),
                    memo = Converter.Convert<string>(this.Data["MEMO"]),
                    status = Converter.Convert<int?>(this.Status),
                };

                // The name check runs after the payload is built but before any request, so a
                // blank or whitespace-only name is never posted.
                if (string.IsNullOrWhiteSpace(data.name))
                {
                    MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.ClientName"));
                    return;
                }
                string content = JsonConvert.SerializeObject(data);
                var results = DataAccess.DataRequest.Post<int?>("/client/add", content);
                if (results.Status == "success")
                {
                    Toast.Show(Client.Data.Language.Get("Lang.AddSuccess"));
                    // Setting DialogResult closes a window opened with ShowDialog and makes that
                    // call return true to the opener.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Client.Data.Language.Get("Lang.AddFailed")+":"+results.Message);
                }
            }
            else
            {
                // Same fields as the add payload, with the customer id placed first so the server
                // knows which record to update.
                var data = new
                {
                    id = Converter.Convert<int?>(Id),
                    name = Converter.Convert<string>(this.Data["NAME"]),
                    mobile_phone = Converter.Convert<string>(this.Data["MOBILE_PHONE"]),
                    email = Converter.Convert<string>(this.Data["EMAIL"]),
                    manager_name = Converter.Convert<string>(this.Data["MANAGER_NAME"]),
                    service_user_name = Converter.Convert<string>(this.Data["SERVICE_USER_NAME"]),
                    pickup_user_name = Converter.Convert<string>(this.Data["PICKUP_USER_NAME"]),
                    source = Converter.Convert<string>(this.Data["SOURCE"]),
                    type = Converter.Convert<string>(this.Data["TYPE"]),
                    settlement_mode = Converter.Convert<string>(this.Data["SETTLEMENT_MODE"]),
                    settler_name = Converter.Convert<string>(this.Data["SETTLER_NAME"]),
                    country = Converter.Convert<string>(this.Data["COUNTRY"]),
                    province = Converter.Convert<string>(this.Data["PROVINCE"]),
                    city = Converter.Convert<string>(this.Data["CITY"]),
                    address = Converter.Convert<string>(this.Data["ADDRESS"]),
                    postcode = Converter.Convert<string>(this.Data["POSTCODE"]),

                    qq = Converter.Convert<string>(this.Data["QQ"]),
                    wechat = Converter.Convert<string>(this.Data["WECHAT"]),
                    msn = Converter.Convert<string>(this.Data["MSN"]),
                    skype = Converter.Convert<string>(this.Data["SKYPE"]),
                    telephone = Converter.Convert<string>(this.Data["TELEPHONE"]),
                    fax = Converter.Convert<string>(this.Data["FAX"]),

                    sender_name = Converter.Convert<string>(this.Data["SENDER_NAME"]),
                    sender_country = Converter.Convert<string>(this.Data["SENDER_COUNTRY"]),
                    sender_province = Converter.Convert<string>(this.Data["SENDER_PROVINCE"]),
                    sender_city = Converter.Convert<string>(this.Data["SENDER_CITY"]),
                    sender_address = Converter.Convert<string>(this.Data["SENDER_ADDRESS"]),
                    sender_postcode = Converter.Convert<string>(this.Data["SENDER_POSTCODE"]),
                    sender_sms = Converter.Convert<string>(this.Data["SENDER_SMS"]),
                    sender_phone = Converter.Convert<string>(this.Data["SENDER_PHONE"]),
                    feature = Converter.Convert<string>(this.Data["FEATURE"]),
                    credit_status = Converter.Convert<int?>(this.Data["CREDIT_STATUS"]),
                    credit_limit = Converter.Convert<decimal?>(this.Data["CREDIT_LIMIT"]),
                    paydays = Converter.Convert<int?>(this.Data["PAYDAYS"]),
                    invoice_print = INVOICE_PRINT,
                    auto_pay = AUTO_PAY,
                    invoice_type = Converter.Convert<int?>(this.Data["INVOICE_TYPE"]),
                    invoice_title = Converter.Convert<int?>(this.Data["INVOICE_TITLE"]),
                    taxpayer_num = Converter.Convert<string>(this.Data["TAXPAYER_NUM"]),
                    taxpayer_name = Converter.Convert<string>(this.Data["TAXPAYER_NAME"]),
                    taxpayer_phone = Converter.Convert<string>(this.Data["TAXPAYER_PHONE"]),
                    business_license = Converter.Convert<string>(this.Data["BUSINESS_LICENSE"]),
                    legal_person = Converter.Convert<string>(this.Data["LEGAL_PERSON"]),
                    legao_person_id = Converter.Convert<string>(this.Data["LEGAO_PERSON_ID"]),
                    ceo_name = Converter.Convert<string>(this.Data["CEO_NAME"]),
                    bank_name = Converter.Convert<string>(this.Data["BANK_NAME"]),
                    bank_account = Converter.Convert<string>(this.Data["BANK_ACCOUNT"]),
                    memo = Converter.Convert<string>(this.Data["MEMO"]),
                    status = Converter.Convert<int?>(this.Status),
                };

                if (string.IsNullOrWhiteSpace(data.name))
                {
                    MessageBox.Show(Client.Data.Language.Get("Lang.Alert.Required", "Lang.ClientName"));
                    return;
                }
                // Posted to the update endpoint; on failure the window stays open so the user can
                // correct the data and retry.
                string content = JsonConvert.SerializeObject(data);
                var results = DataAccess.DataRequest.Post<int?>("/client/update", content);
                if (results.Status == "success")
                {
                    Toast.Show(Client.Data.Language.Get("Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Client.Data.Language.Get("Lang.UpdateFailed"));
                }
            }
        }
        #endregion

        #region 取消保存
        /// <summary>
        /// Closes without saving; because DialogResult is never set here, a ShowDialog caller
        /// receives false.
        /// </summary>
        public void Cancel(Window win)
        {
            win.Close();
        }
        #endregion
    }
}
