/*
 * Backs a dialog that adds or edits a charge record (a replenishment). When the dialog loads,
 * DataInit fills RepayType from the distinct t_charge types and, if Row is set, copies its columns
 * into the edit properties. The client is taken from the waybill number when that field loses
 * focus, or picked in ClientSelectWindow; the picker is disabled when OperType is "Mod". Save
 * checks the fields, then posts to /charge/add or /charge/update depending on OperType and sets
 * the window's DialogResult. Client and Save call Equals on OperType, so the caller must set it
 * before either command runs.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class ReplenishmentAddWindowViewModel : NotificationObject
    {
        public DelegateCommand<string> WaybillNumLostFocusCommand { get; set; }
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// "Add" and "Mod" choose the endpoint in Save; any other value makes Save validate and
        /// serialize the fields but post nothing.
        /// </summary>
        public string OperType { get; set; }
        private List<string> _repayType;
        private DataTable _clientData;
        private int? _Id;
        private int? _ClientId;
        private string _ClientName;
        private string _WaybillNum;
        private double? _Amount;
        private string _Description;
        private string _Type;
        private string _ManagerName;

        public ReplenishmentAddWindowViewModel()
        {
            WaybillNumLostFocusCommand = new DelegateCommand<string>(WaybillNumLostFocus);
            LoadedCommand = new DelegateCommand(DataInit);
            ClientCommand = new DelegateCommand(Client);
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }
        /// <summary>
        /// Looks up the client of the order with this waybill number, reading the WaybillNum
        /// property. Null is treated as empty, and single quotes are doubled so the value stays one
        /// SQL string literal; for example AB'1 becomes AB''1.
        /// </summary>
        private void WaybillNumLostFocus(string waybillNum)
        {
            string sql = string.Format(@"SELECT id,name,MANAGER_NAME FROM t_client 
                           where id = (select client_id from t_sendout_order 
                           where waybill_num = '{0}')", (WaybillNum ?? string.Empty).Replace("'", "''"));
            ClientData = DataRequest.Query(sql);
            if (ClientData == null)
            {
                return;
            }

            // With several rows the last one wins; with no rows the client fields keep their
            // earlier values.
            foreach (DataRow dr in ClientData.Rows)
            {
                ClientName = dr["NAME"].ToString();
                ClientId = Converter.Convert<int?>(dr["ID"]);
                ManagerName = dr["MANAGER_NAME"].ToString();
            }
        }
        /// <summary>
        /// Blank types are left out of RepayType. When Row is set (editing an existing record), its
        /// columns are copied into the properties, and this is the only place Id is set, so new
        /// records are posted with a null Id.
        /// </summary>
        private void DataInit()
        {
            DataTable mMasterData = DataRequest.Query("SELECT distinct(type) TYPE FROM t_charge");
            if (mMasterData != null)
            {
                RepayType = new List<string>();
                foreach (DataRow dr in mMasterData.Rows)
                {
                    if (Converter.Convert<string>(dr["TYPE"]) != "")
                    {
                        RepayType.Add(Converter.Convert<string>(dr["TYPE"]));
                    }
                }
            }
            if (Row != null)
            {
                ClientId = Converter.Convert<int?>(Row["CLIENT_ID"]);
                ClientName = Converter.Convert<string>(Row["CLIENT_NAME"]);
                WaybillNum = Converter.Convert<string>(Row["WAYBILL_NUM"]);
                Amount = Converter.Convert<double?>(Row["AMOUNT"]);
                Description = Converter.Convert<string>(Row["DESCRIPTION"]);
                Type = Converter.Convert<string>(Row["TYPE"]);
                ManagerName = Converter.Convert<string>(Row["MANAGER_NAME"]);
                Id = Converter.Convert<int?>(Row["ID"]);
            }
        }
        /// <summary>
        /// Skipped in "Mod" mode, so an existing record's client cannot be changed here. Any
        /// exception from the picker is written to the console and otherwise ignored.
        /// </summary>
        private void Client()
        {
            if (OperType.Equals("Mod"))
                return;
            try
            {
                ClientSelectWindow clientWindow = new ClientSelectWindow();
                if (clientWindow.ShowDialog() == true)
                {
                    ClientName = clientWindow.ClientName;
                    ClientId = clientWindow.ClientId;
                    ManagerName = clientWindow.ReturnRow["MANAGER_NAME"].ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Serializes the fields as, for example,
        /// {"Id":null,"clientId":7,"waybillNum":"W1","amount":50.0,"type":"X","managerName":"M","description":null,"source":1}.
        /// Id keeps its capital letter because the anonymous member takes the property name, and
        /// source is always 1.
        /// </summary>
        private void Save(Window win)
        {
            var arg = new { Id, clientId = ClientId, waybillNum = WaybillNum, amount = Amount, type = Type, managerName = ManagerName, description = Description, source = 1 };
            // Needs a client or a waybill number: a waybill number without a client passes, and so
            // does a client without one.
            if (!arg.clientId.HasValue && string.IsNullOrEmpty(arg.waybillNum))
            {
                MessageBox.Show(Language.Get("Lang.NeedClientorWaybillNum"));
                return;
            }
            // Only null is rejected here; an empty string passes this check.
            if (arg.type == null)
            {
                MessageBox.Show(Language.Get("Lang.ReplenishmentType") + Language.Get("Lang.IsRequired"));
                return;
            }
            if (!arg.amount.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.ReplenishmentAmount") + Language.Get("Lang.IsRequired"));
                return;
            }
            string jsonStr = JsonConvert.SerializeObject(arg);
            try
            {
                if (OperType.Equals("Add"))
                {
                    var result = DataRequest.Post<string>("/charge/add", jsonStr,300000);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.AddSuccess"));
                        // In WPF, setting DialogResult on a window opened with ShowDialog closes
                        // it and returns that value to the caller.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed")+":"+EH.Parse(result.Message));
                        win.DialogResult = false;
                    }
                }
                else if (OperType.Equals("Mod"))
                {
                    var result = DataRequest.Post<string>("/charge/update", jsonStr, 300000);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed")+ ":"+ result.Message);
                        win.DialogResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog caller receives false.
        /// </summary>
        private void Cancel(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Visibility flags for the OK and Cancel buttons, exposed for binding through Permition.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _okVisibility;
            private Visibility _cancelVisibility;

            public Visibility OkVisibility
            {
                get { return _okVisibility; }
                set
                {
                    _okVisibility = value;
                    RaisePropertyChanged("OkVisibility");
                }
            }

            public Visibility CancelVisibility
            {
                get { return _cancelVisibility; }
                set
                {
                    _cancelVisibility = value;
                    RaisePropertyChanged("CancelVisibility");
                }
            }
        }

        public List<string> RepayType
        {
            get { return _repayType; }
            set
            {
                _repayType = value;
                RaisePropertyChanged("RepayType");
            }
        }

        public DataTable ClientData
        {
            get { return _clientData; }
            set
            {
                _clientData = value;
                RaisePropertyChanged("ClientData");
            }
        }

        /// <summary>
        /// Starts with a default instance, so bindings always have a target; both flags start as
        /// Visible, the default value of Visibility.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get { return _permition; }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }
        public int? Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }
        public int? ClientId
        {
            get { return _ClientId; }
            set
            {
                _ClientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get { return _ClientName; }
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public string WaybillNum
        {
            get { return _WaybillNum; }
            set
            {
                _WaybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }
        public double? Amount
        {
            get { return _Amount; }
            set
            {
                _Amount = value;
                RaisePropertyChanged("Amount");
            }
        }
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                RaisePropertyChanged("Description");
            }
        }
        public string Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                RaisePropertyChanged("Type");
            }
        }
        public string ManagerName
        {
            get { return _ManagerName; }
            set
            {
                _ManagerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }

        /// <summary>
        /// The record being edited; the opener sets it before the Loaded command runs, and it stays
        /// null when adding.
        /// </summary>
        private DataRow _row;
        public DataRow Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
    }
}
