/*
 * Loads one client contract by Id for display and exports its plan as an Excel file through the
 * server. Query runs a header query and copies its row into the string, date and decimal
 * properties. It then fills Data_P and Data_G with the principal and bonus period items, ordered
 * by period. Export posts Id to /contract/download, decodes the base64 reply and writes it to a
 * path the user picks. Id must be set before either command runs. ClientName, which Query fills,
 * becomes the start of Export's default file name.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    class ClinetContractUpdateViewModel : NotificationObject
    {
        /// <summary>
        /// Bound commands created once in the constructor, each without a can-execute delegate. The
        /// view invokes them directly; CloseCommand receives the window to close as its parameter.
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        #region ---属性---

        private int? _isCanShip;
        public int? IsCanShip
        {
            get { return _isCanShip; }
            set
            {
            _isCanShip = value;
            RaisePropertyChanged("IsCanShip");
            }
        }
        /// <summary>
        /// Key of the t_client_contract row that Query and Export both work on. Neither command
        /// tests it for null, so set it before invoking them.
        /// </summary>
        private long? _id;
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");

            }
        }
        private int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// Principal period items (periods, amount, status text, memo, ref_num) from Query's second
        /// statement. Data_G holds the same columns from the bonus item table.
        /// </summary>
        private DataTable _data_P;
        public DataTable Data_P
        {
            get { return _data_P; }
            set
            {
                _data_P = value;
                RaisePropertyChanged("Data_P");
            }
        }
        private DataTable _data_G;
        public DataTable Data_G
        {
            get { return _data_G; }
            set
            {
                _data_G = value;
                RaisePropertyChanged("Data_G");
            }
        }
        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        private string _rechargeAmount;
        public string RechargeAmount
        {
            get { return _rechargeAmount; }
            set
            {
                _rechargeAmount = value;
                RaisePropertyChanged("RechargeAmount");
            }
        }
        private string _standardAmount;
        public string StandardAmount
        {
            get { return _standardAmount; }
            set
            {
                _standardAmount = value;
                RaisePropertyChanged("StandardAmount");
            }
        }
        private string _contractName;
        public string ContractName
        {
            get { return _contractName; }
            set
            {
                _contractName = value;
                RaisePropertyChanged("ContractName");
            }
        }
        /// <summary>
        /// Computed in SQL as the contract amount times the contract rate divided by 100. For
        /// example, amount 5000 with rate 3 gives 150.
        /// </summary>
        private decimal? _bonusMonney;
        public decimal? BonusMonney
        {
            get { return _bonusMonney; }
            set
            {
                _bonusMonney = value;
                RaisePropertyChanged("BonusMonney");
            }
        }
        private string _numberOfPrincipalPeriods;
        public string NumberOfPrincipalPeriods
        {
            get { return _numberOfPrincipalPeriods; }
            set
            {
                _numberOfPrincipalPeriods = value;
                RaisePropertyChanged("NumberOfPrincipalPeriods");
            }
        }
        private string _numbeOfBonusPeriods;
        public string NumbeOfBonusPeriods
        {
            get { return _numbeOfBonusPeriods; }
            set
            {
                _numbeOfBonusPeriods = value;
                RaisePropertyChanged("NumbeOfBonusPeriods");
            }
        }
        /// <summary>
        /// Text of the form "count + 1 / total periods". For example, two principal items with
        /// status 1 and 12 principal periods give "3/12". NowBonusPeriods is built the same way,
        /// but it counts bonus items with status 1 or 2.
        /// </summary>
        private string _nowPrincipalPeriods;
        public string NowPrincipalPeriods
        {
            get { return _nowPrincipalPeriods; }
            set
            {
                _nowPrincipalPeriods = value;
                RaisePropertyChanged("NowPrincipalPeriods");
            }
        }
        private string _nowBonusPeriods;
        public string NowBonusPeriods
        {
            get { return _nowBonusPeriods; }
            set
            {
                _nowBonusPeriods = value;
                RaisePropertyChanged("NowBonusPeriods");
            }
        }
        private DateTime? _endTime;
        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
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
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        #endregion

        #region ---构造---

        public ClinetContractUpdateViewModel()
        {
            this.ExportCommand = new DelegateCommand(Export);
            this.QueryCommand = new DelegateCommand(Query);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        #endregion

        #region ---命令---

        /// <summary>
        /// Sends {"Id": ...} as JSON with a timeout of 300000 and casts result.Data to string, so
        /// it expects the workbook as base64 text. A non-success status skips the dialog and shows
        /// the failure label followed by result.Message.
        /// </summary>
        public void Export()
        {
            var value = JsonConvert.SerializeObject(new
            {
                Id = this.Id
            });
            var result = DataRequest.Post<object>("/contract/download", value, 300000);
            if (result.Status == "success")
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.Filter = "Excel文件|*.xls;*.xlsx";
                fileDialog.RestoreDirectory = true;
                // The default name is ClientName, then the localized plan-details label, then
                // today's date as eight digits (yyyyMMdd), then .xlsx. If Query has not run,
                // ClientName is null and concatenates as empty, so the name starts with the label.
                fileDialog.FileName = this.ClientName+Language.Get("Lang.ContractPlanDetails") + DateTime.Now.ToString("yyyyMMdd")+ ".xlsx";
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Decoding happens only after the user confirms the dialog, so cancelling
                    // never touches the reply data. Data that is not valid base64 makes
                    // Convert.FromBase64String throw here.
                    byte[] bytes = Convert.FromBase64String((string)result.Data);
                    if (File.Exists(fileDialog.FileName))
                    {
                        File.Delete(fileDialog.FileName);
                    }
                    File.WriteAllBytes(fileDialog.FileName, bytes);
                    // A second prompt runs after the write. Only a Yes answer starts a process
                    // whose file name is the saved path, which opens the new workbook.
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = fileDialog.FileName;
                        process.Start();
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.DownloadFailed") + result.Message);
            }
        }
        /// <summary>
        /// Runs three statements in order: the header, then the principal items, then the bonus
        /// items. Id is formatted directly into each SQL string. Each result replaces the previous
        /// bound values.
        /// </summary>
        public void Query()
        {
            // The header joins client and contract by left join, so a missing client or contract
            // leaves CLIENTNAME, NAME, PERIODS_P, PERIODS_G and DONATION null. p_count and g_count
            // add 1 to the matching item count.
            var sql = string.Format(@"SELECT t.begin_time,
                               t.end_time,
                               t.qualified_amount,
                               t.amount,
                              (t.AMOUNT * tc.RATE / 100) donation,
                               tc.name,
                               tc.periods_p,
                               tc.periods_g,
                               c.name clientname,
                               c.auth_id,
                               (select count(1)+1 from T_CLIENT_CONTRACT_ITEM_P p where p.CLIENT_CONTRACT_ID=t.id and status = 1) p_count,
                               (select count(1)+1 from T_CLIENT_CONTRACT_ITEM_G p where p.CLIENT_CONTRACT_ID=t.id and (status = 1 or status = 2)) g_count
                          FROM t_client_contract t
                          left join t_client c
                            on t.client_id = c.id
                          left join t_contract tc
                            on t.contract_id = tc.id
                         where t.id ={0}", this.Id);
            DataTable dt = DataRequest.Query(sql, true);
            // Every row overwrites all header properties, so with several rows the last one wins.
            // With no rows, the properties keep whatever values they had before.
            foreach (DataRow dr in dt.Rows)
            {
                ClientName = Converter.Convert<String>(dr["CLIENTNAME"].ToString());
                StartTime = Converter.Convert<DateTime?>(dr["BEGIN_TIME"].ToString());
                EndTime = Converter.Convert<DateTime?>(dr["END_TIME"].ToString());
                RechargeAmount = Converter.Convert<String>(dr["AMOUNT"].ToString());
                ContractName = Converter.Convert<String>(dr["NAME"].ToString());
                NumberOfPrincipalPeriods = Converter.Convert<String>(dr["PERIODS_P"].ToString());
                BonusMonney = Converter.Convert<Decimal?>(dr["DONATION"].ToString());
                StandardAmount = Converter.Convert<String>(dr["QUALIFIED_AMOUNT"].ToString());
                NumbeOfBonusPeriods = Converter.Convert<String>(dr["PERIODS_G"].ToString());
                // These two lines must come after NumberOfPrincipalPeriods and NumbeOfBonusPeriods
                // are assigned in the same pass. They append those values as the "/total" part.
                NowPrincipalPeriods = Converter.Convert<String>(dr["P_COUNT"].ToString()) + "/" + NumberOfPrincipalPeriods;
                NowBonusPeriods = Converter.Convert<String>(dr["G_COUNT"].ToString()) + "/" + NumbeOfBonusPeriods;
            }

            // decode maps principal status 0 and 1 to display text, and any other status yields
            // null in that column. The bonus statement below also maps status 2.
            var sql_P = string.Format(@"SELECT p.periods,
                                           p.amount,
                                           decode(p.status, 0, '待发放', 1, '已发放') status,
                                           p.memo,
                                           p.ref_num
                                      FROM t_client_contract_item_p p
                                     where p.client_contract_id = {0} order by p.periods",this.Id);
            Data_P = DataRequest.Query(sql_P, DataColumnUtils.IsSelectedDefaultFalse);

            var sql_G = string.Format(@"SELECT g.periods,
                                           g.amount,
                                           decode(g.status, 0, '待发放', 1, '已发放', 2, '已失效') status,
                                           g.memo,
                                           g.ref_num
                                      FROM t_client_contract_item_g g
                                     where g.client_contract_id = {0} order by g.periods", this.Id);
            Data_G = DataRequest.Query(sql_G, DataColumnUtils.IsSelectedDefaultFalse);
        }
        /// <summary>
        /// The window arrives as the command parameter from the view. A null parameter would throw
        /// on Close.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        #endregion
    }
}
