/*
 * Edits one client's compensation agreement: its amounts, deduction period, status flags and a
 * table of discounts per express model. Query either starts a blank discount table when Id is null
 * (a new agreement) or loads the stored agreement and its discounts, using Id as the client id.
 * AddLine and DeleteLine edit that table in place. Save rejects repeated model codes, then posts a
 * create or an update request and closes the dialog on success. ChangeDamages recomputes Damages
 * from the other three amounts, and Client fills ClientId and ClientName from a picker dialog.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.CustomerManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    class CustomerClaimsAddViewModel : NotificationObject
    {
        private DataTable _saveData;
        private DataTable _discountData;
        private int? _isCanShip;
        private int? _status;
        /// <summary>
        /// Null means a new agreement. Otherwise this is matched against client_id in Query and
        /// sent as clientid by Save, so it holds a client id rather than a row id.
        /// </summary>
        private int? _id;
        private int? _clientId;
        /// <summary>
        /// Cache of all clients for SelectIdByName, filled on its first call and then reused.
        /// </summary>
        IList<ClientModel> ClientData;
        private string _memo;
        private string _agreement;
        private string _clientName;
        private string _costNo;
        private DateTime? _endTime;
        private DateTime? _startTime;
        private decimal? _arrearsAmount;
        private decimal? _deductibleAmount;
        private decimal? _totalMoney;
        private decimal? _compensation;
        private decimal? _damages;
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ChangeDamagesCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand<CustomerClaimsAddWindow> SaveCommand { get; private set; }
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                this.RaisePropertyChanged(() => SaveData);
            }
        }
        public DataTable DiscountData
        {
            get { return _discountData; }
            set
            {
                _discountData = value;
                this.RaisePropertyChanged(() => DiscountData);
            }
        }
        public int? IsCanShip
        {
            get { return _isCanShip; }
            set
            {
                _isCanShip = value;
                this.RaisePropertyChanged(() => IsCanShip);
            }
        }
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged(() => Status);
            }
        }
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged(() => Id);
            }
        }
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged(() => ClientId);
            }
        }

        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged(() => Memo);
            }
        }
        public string Agreement
        {
            get { return _agreement; }
            set
            {
                _agreement = value;
                this.RaisePropertyChanged(() => Agreement);
            }
        }

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged(() => ClientName);
            }
        }

        public string CostNo
        {
            get { return _costNo; }
            set
            {
                _costNo = value;
                this.RaisePropertyChanged(() => CostNo);
            }
        }
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                this.RaisePropertyChanged(() => StartTime);
            }
        }
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.RaisePropertyChanged(() => EndTime);
            }
        }

        public decimal? ArrearsAmount
        {
            get { return _arrearsAmount; }
            set
            {
                _arrearsAmount = value;
                this.RaisePropertyChanged(() => ArrearsAmount);
            }
        }
        public decimal? DeductibleAmount
        {
            get { return _deductibleAmount; }
            set
            {
                _deductibleAmount = value;
                this.RaisePropertyChanged(() => DeductibleAmount);
            }
        }
        public decimal? TotalMoney
        {
            get { return _totalMoney; }
            set
            {
                _totalMoney = value;
                this.RaisePropertyChanged(() => TotalMoney);
            }
        }
        public decimal? Compensation
        {
            get { return _compensation; }
            set
            {
                _compensation = value;
                this.RaisePropertyChanged(() => Compensation);
            }
        }
        public decimal? Damages
        {
            get { return _damages; }
            set
            {
                _damages = value;
                this.RaisePropertyChanged(() => Damages);
            }
        }

        /// <summary>
        /// The three amounts in the formula start at 0, so ChangeDamages yields a number before
        /// anything is loaded. ArrearsAmount is left null.
        /// </summary>
        public CustomerClaimsAddViewModel()
        {

            _deductibleAmount = 0;
            _totalMoney = 0;
            _compensation = 0;
            _damages = 0;
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            AddLineCommand = new DelegateCommand(AddLine);
            QueryCommand = new DelegateCommand(Query);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SaveCommand = new DelegateCommand<CustomerClaimsAddWindow>(Save);
            ClientCommand = new DelegateCommand(Client);
            ChangeDamagesCommand = new DelegateCommand(ChangeDamages);

        }
        public void ChangeDamages()
        {
            // Example: TotalMoney 100, Compensation 20 and DeductibleAmount 30 give Damages 90.
            // With nullable arithmetic, a null in any operand makes Damages null.
            Damages = TotalMoney + Compensation - DeductibleAmount;
        }
        public void Client()
        {
            var win = new ClientSelectWindow();
            // The id and name are copied only when the dialog returns true; cancelling keeps the
            // previous client.
            if (win.ShowDialog() == true)
            {
                this.ClientId = win.ClientId;
                this.ClientName = win.ClientName;
            }
        }

        /// <summary>
        /// 按钮 - 明细 - 添加
        /// </summary>
        public void AddLine()
        {

            // DiscountData must already exist, which Query ensures, so Query has to run before
            // AddLine. IsSelected is set to false so that DeleteLine can parse every row,
            // including new ones.
            DataRow dr = DiscountData.NewRow();
            dr["IsSelected"] = false;
            DiscountData.Rows.Add(dr);
        }

        /// <summary>
        /// 按钮 - 明细 - 删除
        /// </summary> 
        public void DeleteLine()
        {

            // The selected rows are gathered first and removed afterwards, because removing rows
            // from the collection being enumerated by foreach would break that enumeration.
            List<DataRow> list = new List<DataRow>();
            foreach (DataRow i in DiscountData.Rows)
            {
                // The cell is read through ToString and bool.Parse, so a row whose IsSelected is
                // not "True" or "False" throws here.
                if (bool.Parse(i["IsSelected"].ToString()) == true)
                {
                    list.Add(i);
                }
            }

            foreach (var i in list)
            {
                DiscountData.Rows.Remove(i);
            }
        }

        public void Query()
        {
            // This is a new agreement: an empty table is created with the columns that Save reads
            // plus IsSelected, and the method returns before any database access.
            if (Id == null)
            {
                DiscountData = new DataTable();
                DiscountData.Columns.Add("IsSelected", typeof(bool));
                DiscountData.Columns.Add("EXPRESS_MODEL_CODE", typeof(string));
                DiscountData.Columns.Add("DISCOUNT", typeof(string));
                return;
            }
            string sql = String.Format(@"SELECT * FROM tt_compensation_agreement t where t.Client_id={0}", Id);
            DataTable datatable0 = DataRequest.Query(sql, true);
            // Each returned row overwrites the same properties, so when there are several rows the
            // last row's values stay. When there are no rows, the current values are kept.
            foreach (DataRow row in datatable0.Rows)
            {
                TotalMoney = Converter.Convert<decimal?>(row["TOTAL_AMOUNT"].ToString());
                Damages = Converter.Convert<decimal?>(row["PC_AMOUNT"].ToString());
                Compensation = Converter.Convert<decimal?>(row["BC_AMOUNT"].ToString());
                DeductibleAmount = Converter.Convert<decimal?>(row["DEDUCTION_AMOUNT"].ToString());
                ArrearsAmount = Converter.Convert<decimal?>(row["ARREARS_AMOUNT"].ToString());
                // The two date cells are passed to Converter as raw objects, while the other
                // fields are converted from their string text.
                StartTime = Converter.Convert<DateTime?>(row["DEDUCTION_BEGIN_DATE"]);
                EndTime = Converter.Convert<DateTime?>(row["DEDUCTION_END_DATE"]);
                Memo = row["MEMO"].ToString();
                Status = Converter.Convert<int?>(row["STATUS"].ToString());
                IsCanShip = Converter.Convert<int?>(row["IS_CAN_SHIP"].ToString());
            }

            string sql0 = String.Format("select t.express_model_code,t.discount from tt_compensation_discount t where t.client_id={0}", Id);
            // This replaces the blank or earlier table. The selection option lets DeleteLine parse
            // IsSelected on the loaded rows.
            DiscountData = DataRequest.Query(sql0, DataColumnUtils.IsSelectedDefaultFalse, true);
        }
        public void Save(CustomerClaimsAddWindow win)
        {
            List<object> list = new List<object>();
            // When DiscountData is null, no check runs and the request carries an empty
            // discountList.
            if (DiscountData != null)
            {
                // SaveData gets the same DataTable reference, so the inner loop scans the same
                // rows as the outer loop.
                SaveData = DiscountData;
                for (int i = 0; i < DiscountData.Rows.Count; i++)
                {
                    var v = new { expressModelCode = DiscountData.Rows[i]["EXPRESS_MODEL_CODE"].ToString(), discount = DiscountData.Rows[i]["DISCOUNT"].ToString() };
                    // Each row is compared only with the rows after it, so every pair is checked
                    // once. For example, with codes A, B, A, the check at i = 0 finds a match at m
                    // = 2, shows the no-repeat alert and returns before anything is posted.
                    for (int m = i + 1; m < SaveData.Rows.Count; m++)
                    {
                        if (SaveData.Rows[m]["EXPRESS_MODEL_CODE"].ToString() == v.expressModelCode)
                        {
                            MessageBox.Show(Language.Get("Lang.Alert.NoRepeat"));
                            return;
                        }
                    }
                    // Each entry is serialized as {"expressModelCode": ..., "discount": ...}, with
                    // both values as strings.
                    list.Add(v);
                }
            }
            if (Id == null)
            {
                // For a new agreement, cl is fixed at 1 and the dates pass through Converter. The
                // required check below runs only after the discount validation above.
                var add = new { clientid = ClientId, totalAmount = TotalMoney, pcAmount = Damages, bcAmount = Compensation, deductionAmount = DeductibleAmount, deductionBeginDate = Converter.Convert<DateTime?>(StartTime), deductionEndDate = Converter.Convert<DateTime?>(EndTime), memo = Memo, cl = 1, arrearsAmount = ArrearsAmount, isCanShip = IsCanShip, discountList = list };
                // The client id must convert to a non-blank string. Otherwise the
                // client-name-required alert appears and nothing is posted.
                if (string.IsNullOrWhiteSpace(Converter.Convert<string>(ClientId)))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ClientName"));
                    return;
                }
                // The addBatch endpoint is sent a JSON array, so the single agreement is wrapped
                // in a one-element list.
                List<object> l = new List<object>() { add };
                string Aj = JsonConvert.SerializeObject(l);
                Common.Result<int?> rs = DataRequest.Post<int?>("/compensationAgreement/addBatch", Aj, 300000);
                if (rs.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window opened with ShowDialog closes it and
                    // returns true to its caller. On failure the window stays open, so the user
                    // can correct the values and save again.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + rs.Message);
                }
            }
            else
            {
                // An update sends Id as clientid and the loaded Status as cl. The object itself is
                // serialized, not a list, because the update endpoint takes one agreement.
                var update = new { clientid = Id, totalAmount = TotalMoney, pcAmount = Damages, bcAmount = Compensation, deductionAmount = DeductibleAmount, deductionBeginDate = StartTime, deductionEndDate = EndTime, memo = Memo, cl = Status, arrearsAmount = ArrearsAmount, isCanShip = IsCanShip, discountList = list };
                if (string.IsNullOrWhiteSpace(Converter.Convert<string>(Id)))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ClientName"));
                    return;
                }
                List<object> l = new List<object>() { update };
                string Aj = JsonConvert.SerializeObject(update);
                Common.Result<int?> rs = DataRequest.Post<int?>("/compensationAgreement/update", Aj, 300000);
                if (rs.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + rs.Message);
                }
            }

        }
        /// <summary>
        /// Returns the Id of the first cached client whose Name equals name, converted to int?, or
        /// null when no client has that name.
        /// </summary>
        public int? SelectIdByName(string name)
        {
            if (ClientData == null)
            {
                ClientData = new WELRINO.Base.Data.Client().ProvideValue() as IList<ClientModel>;
            }
            if (ClientData?.Where(i => i.Name == (name ?? "")).ToArray().Length < 0)
            {
                return null;
            }
            else
            {
                var list = ClientData.Where(i => i.Name == name).ToArray();
                if (list.Count() > 0)
                {
                    return Converter.Convert<int?>(list[0].Id);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Closes the window without setting DialogResult, so the caller's ShowDialog does not
        /// return true and no save takes place.
        /// </summary>
        public void CloseWindown(Window win)
        {

            win.Close();
        }
    }
}
