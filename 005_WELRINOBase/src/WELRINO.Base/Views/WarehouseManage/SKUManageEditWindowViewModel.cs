/*
 * Backs an SKU edit dialog that runs in one of three modes chosen through MenuType: Add, Mod or
 * View. When LoadedCommand fires, Mod and View read the goods row and its client name from the
 * database into bindable properties, and View also hides the OK button. ClientCommand lets the
 * user pick a client in a modal selector, except in Mod. SaveCommand checks the required fields,
 * posts the values as a one-item JSON array to /sku, and sets the window's DialogResult from the
 * response status.
 */
using Common;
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
using WELRINO.Base.Models;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.Views.WarehouseManage
{
    /// <summary>
    /// Every property raises a change notification through NotificationObject, so dialog bindings
    /// refresh when DataInit or the client selector assigns values.
    /// </summary>
    internal class SKUManageEditWindowViewModel : NotificationObject
    {

        /// <summary>
        /// Grid row the dialog was opened for; its G_ID column is the goods id used both to load
        /// the record and as the id sent on save. When null, DataInit does nothing and Save sends a
        /// null id.
        /// </summary>
        private DataRow _row;
        public DataRow Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Compared against "Add", "Mod" and "View"; Load, Client and Save call Equals on it, so it
        /// must be set before any of them runs or they throw NullReferenceException.
        /// </summary>
        private string _menutype;
        public string MenuType
        {
            get { return _menutype; }
            set
            {
                _menutype = value;
                this.RaisePropertyChanged("MenuType");
            }
        }
      

        private string _clientName;
        public string ClientName
        {
            get { return this._clientName; }
            set
            {
                this._clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }

        private int? _clientId;
        public int? ClientId
        {
            get { return this._clientId; }
            set
            {
                this._clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        private bool _readonly;
        public bool ReadOnly
        {
            get { return this._readonly; }
            set
            {
                this._readonly = true;
                this.RaisePropertyChanged("ReadOnly");
            }
        }

        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }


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


        /// <summary>
        /// Starts at 1 so a record created in Add mode carries status 1 unless changed; DataInit
        /// overwrites it from the STATUS column in Mod and View.
        /// </summary>
        private int? _status = 1;




        public SKUManageEditWindowViewModel()
        {
            LoadedCommand = new DelegateCommand(Load);
            ClientCommand = new DelegateCommand(Client);
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// Add mode loads nothing, leaving every field empty except Status; only Mod and View read
        /// existing data.
        /// </summary>
        private void Load()
        {
            if (MenuType.Equals("Mod"))
            {
                //begin to modify
                DataInit();
            }
            if (MenuType.Equals("View"))
            {
                // View hides the OK button but still fills its fields through DataInit.
                Permition.OkVisibility = Visibility.Collapsed;
                //readonly
                DataInit();
            }
        }

        /// <summary>
        /// Reads one T_GOODS row joined to t_client on client_id and filtered by G_ID; for G_ID 42
        /// the query ends with g.id = 42. Columns are read by upper-case names such as CLIENT_ID
        /// and CNAME, the alias for the client name.
        /// </summary>
        private void DataInit()
        {
            if (Row != null)
            {
                this.ReadOnly = true;
                // Any failure, such as no matching row or a missing column, is swallowed, so
                // properties assigned before the failing line keep their new values and the rest
                // keep their old ones.
                try
                {

                    string Sql = string.Format($"select g.*,c.name cname from T_GOODS g,t_client c  where g.client_id = c.id and  g.id = {Row["G_ID"].Convert<int>()}");
                    Dictionary<string, object> temp = DataRequest.QueryDictionary(Sql);
                    ClientId = temp["CLIENT_ID"].Convert<int?>();
                    ClientName = temp["CNAME"].Convert<string>();
                    Charged = temp["CHARGED"].Convert<int?>();
                    DeclareValue = temp["DECLARE_VALUE"].Convert<double?>();
                    GoodsCnName = temp["GOODS_CN_NAME"].Convert<string>();
                    GoodsEnName = temp["GOODS_EN_NAME"].Convert<string>();
                    HsCode = temp["HS_CODE"].Convert<string>();
                    Weight = temp["WEIGHT"].Convert<double?>();
                    Mark = temp["MARK"].Convert<string>();
                    Sku = temp["SKU"].Convert<string>();
                    Status = temp["STATUS"].Convert<int?>();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Opens the client selector modally; only a true DialogResult copies the chosen id and
        /// name, so closing it any other way keeps the current client.
        /// </summary>
        private void Client()
        {
            // The client of an existing SKU cannot be changed in Mod mode.
            if (MenuType.Equals("Mod"))
            {
                return;
            }
            try
            {
                var win = new ClientSelectWindow()
                {

                };
                var bResult = win.ShowDialog();
                if(bResult.GetValueOrDefault() == true)
                {
                    ClientId = win.ClientId;
                    ClientName = win.ClientName;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
        private string _sku;
        public string Sku
        {
            get { return _sku; }
            set
            {
                _sku = value;
                RaisePropertyChanged("Sku");
            }
        }
        private string _goodsCnName;
        public string GoodsCnName
        {
            get { return _goodsCnName; }
            set
            {
                _goodsCnName = value;
                RaisePropertyChanged("GoodsCnName");
            }
        }
        private string _goodsEnName;
        public string GoodsEnName
        {
            get { return _goodsEnName; }
            set
            {
                _goodsEnName = value;
                RaisePropertyChanged("GoodsEnName");
            }
        }
        private double? _declareValue;
        public double? DeclareValue
        {
            get { return _declareValue; }
            set
            {
                _declareValue = value;
                RaisePropertyChanged("DeclareValue");
            }
        }
        private double? _weight;
        public double? Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                RaisePropertyChanged("Weight");
            }
        }
        private string _mark;
        public string Mark
        {
            get { return _mark; }
            set
            {
                _mark = value;
                RaisePropertyChanged("Mark");
            }
        }
        private string _hsCode;
        public string HsCode
        {
            get { return _hsCode; }
            set
            {
                _hsCode = value;
                RaisePropertyChanged("HsCode");
            }
        }
        private int? _charged;
        public int? Charged
        {
            get { return _charged; }
            set
            {
                _charged = value;
                RaisePropertyChanged("Charged");
            }
        }

        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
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


        /// <summary>
        /// Collects bound values into an anonymous object whose camelCase property names become the
        /// JSON field names. Validation checks sku, clientId, goodsCnName, goodsEnName,
        /// declareValue and weight in that order; the first missing one shows a message and returns
        /// with the dialog still open. Mark, hsCode, charged, status and memo may be empty.
        /// </summary>
        private void Save(Window win)
        {
            // id is null when Row is null, because the null-conditional stops before Convert runs.
            var main = new
            {
                id = Row?["G_ID"].Convert<int?>(),
                clientId = ClientId,
                sku = this.Sku,
                goodsCnName = GoodsCnName,
                goodsEnName = GoodsEnName,
                declareValue = this.DeclareValue,
                weight = this.Weight,
                mark = this.Mark,
                hsCode = this.HsCode,
                charged = this.Charged,
                status = this.Status,
                memo = this.Memo
            };

            #region 验证

            // A SKU of only spaces passes this check, since IsNullOrEmpty fails only null and
            // empty strings.
            if (string.IsNullOrEmpty(main.sku))
            {
                MessageBox.Show(Language.Get("Lang.Sku") + Language.Get("Lang.IsRequired"));
                return;
            }
            if (!main.clientId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.ClientName") + Language.Get("Lang.IsRequired"));
                return;
            }
            if (string.IsNullOrEmpty(main.goodsCnName))
            {
                MessageBox.Show(Language.Get("Lang.GOODS_CN_NAME") + Language.Get("Lang.IsRequired"));
                return;
            }
            if (string.IsNullOrEmpty(main.goodsEnName))
            {
                MessageBox.Show(Language.Get("Lang.GoodsEnName") + Language.Get("Lang.IsRequired"));
                return;
            }
            if (!main.declareValue.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.DeclaredValue") + Language.Get("Lang.IsRequired"));
                return;
            }
            if (!main.weight.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Weight") + Language.Get("Lang.IsRequired"));
                return;
            }
            #endregion

            // MenuType "View" or any other value matches neither branch, so nothing is posted and
            // the dialog stays open.
            try
            {
                //begin to add new one
                if (MenuType.Equals("Add"))
                {
                    // Add posts only when no id is present; if a Row was supplied in Add mode,
                    // nothing is sent.
                    if (!main.id.HasValue)
                    {
                        // Wraps the single object in a list, so the body is a JSON array such as
                        // [{"id":null,"clientId":7,...}], with null fields written out.
                        string json = JsonConvert.SerializeObject(
                            new List<object>()
                            {
                                main
                            });
                        
                        // Success is judged only by Status equal to "success"; setting
                        // DialogResult true closes a dialog opened with ShowDialog and makes
                        // ShowDialog return true.
                        Result<BatchResult> result = DataRequest.Post<BatchResult>($"/sku", json, 300000);
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.AddSuccess"));
                            win.DialogResult = true;
                        }
                        else
                        {
                            string Text = "";
                            foreach (var item in result.Data.errorList)
                            {
                            }
                            MessageBox.Show(Language.Get("Lang.AddFailed") + "\r\n" + Text);
                            // Setting DialogResult false also closes a modal dialog, so a failed
                            // post ends the edit instead of leaving it open for another try.
                            win.DialogResult = false;
                        }
                    }
                }
                //begin to modify current one
                else if (MenuType.Equals("Mod"))
                {
                    // Mod posts to the same path as Add; the payload differs only in carrying the
                    // existing id.
                    if (main.id.HasValue)
                    {
                        string json = JsonConvert.SerializeObject(
                            new List<object>()
                            {
                                main
                            });
                        Result<BatchResult> result = DataRequest.Post<BatchResult>($"/sku", json, 300000);
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                            win.DialogResult = true;
                        }
                        else
                        {
                            string Text = "";
                            foreach (var item in result.Data.errorList)
                            {
                            }
                            MessageBox.Show(Language.Get("Lang.UpdateFailed") + "\r\n" + Text);
                            win.DialogResult = false;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions from serialization or the request are logged and rethrown to the
                // command's caller.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog caller receives false.
        /// </summary>
        private void Cancel(Window win)
        {
            win.Close();
        }

    }


    /// <summary>
    /// Visibility defaults to Visible, the enum's zero value, so both buttons show until a mode
    /// changes them.
    /// </summary>
    public class MenuPermition : NotificationObject
    {
        private Visibility _okVisibility;
        public Visibility OkVisibility
        {
            get { return _okVisibility; }
            set
            {
                _okVisibility = value;
                RaisePropertyChanged("OkVisibility");
            }
        }

        private Visibility _cancelVisibility;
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

    /// <summary>
    /// Flat record using the same camelCase field names plus further columns; unlike the view
    /// model, declareValue is decimal? and weight, charged and status are non-nullable.
    /// </summary>
    class Target
    {
        public int id { set; get; }
        public int clientId { get; set; }
        public string groupId { set; get; }
        public string goodsCnName { set; get; }
        public string goodsEnName { set; get; }
        public string goodsImg { set; get; }
        public string goodsUrl { set; get; }
        public string goodsDir { set; get; }
        public string hsCode { set; get; }
        public string sku { set; get; }
        public decimal? declareValue { set; get; }
        public double weight { set; get; }
        public int charged { set; get; }
        public int status { set; get; }
        public string memo { set; get; }
        public string mark { set; get; }
        public string param { set; get; }
        public string createUser { set; get; }
        public string createDate { set; get; }
        public string modifyUser { set; get; }
        public string modifyDate { set; get; }
        public string inventoryQty { set; get; }
        public string length { set; get; }
        public string width { set; get; }
        public string height { set; get; }
    }
}
