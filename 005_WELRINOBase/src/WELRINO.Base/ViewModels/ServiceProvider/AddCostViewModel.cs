/*
 * Backs a dialog that defines a cost configuration for a service type, either as a set of picked
 * supplier costs (Type 1) or as a text formula (Type 2). Load fills PriceData and SavePriceData
 * with the supplier costs, all unticked, and when OperType is "Mod" it first calls InitData to
 * read the stored record for CostId into the form. QueryPrice filters the list by name, and
 * RadioChecked switches between the two modes and their panels. Save posts the result to the
 * server: one add request per ticked cost, one add request for a formula, or a single update
 * request when editing. InitData and RadioChecked both keep Type, Text and the two panel
 * visibilities in step.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using WELRINO.Base.Data;
using ICSharpCode.AvalonEdit.Document;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using System.Windows;
using Common.Utils;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    public class AddCostViewModel : NotificationObject
    {
        public DelegateCommand<string> QueryPriceCommand { get; set; }
        public DelegateCommand LoadCommand { get; set; }
        public DelegateCommand QueryCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CancleCommand { get; set; }
        public DelegateCommand<string> RadioCheckedCommand { get; set; }

        /// <summary>
        /// Set opposite to IsChecked by InitData, true only for a Type 2 record.
        /// </summary>
        private bool _checked;
        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                RaisePropertyChanged("Checked");
           }
        }
        /// <summary>
        /// Starts true to match the default Type of 1.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// Either "Add", set by the constructor, or "Mod". Load and Save branch on exactly these
        /// strings, and any other value makes Save do nothing.
        /// </summary>
        private string _operType;
        public string OperType
        {
            get
            {
                return _operType;
            }
            set
            {
                _operType = value;
                RaisePropertyChanged("OperType");
            }
        }

        private DataRowView _row;
        public DataRowView Row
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
        /// <summary>
        /// Formula text for Type 2. InitData sets Text on this document instead of replacing it, so
        /// no CostFormula change notification is raised for a loaded formula.
        /// </summary>
        private TextDocument _costFormula = new TextDocument();
        public TextDocument CostFormula
        {
            get { return _costFormula; }
            set
            {
                _costFormula = value;
                RaisePropertyChanged("CostFormula");
            }
        }
        private string _costName;
        public string CostName
        {
            get { return _costName; }
            set
            {
                _costName = value;
                RaisePropertyChanged("CostName");
            }
        }

        private int? _serveTypeId;
        public int? ServeTypeId
        {
            get { return _serveTypeId; }
            set
            {
                _serveTypeId = value;
                RaisePropertyChanged("Id");
            }
        }

        private int? _costeId;
        public int? CostId
        {
            get { return _costeId; }
            set
            {
                _costeId = value;
                RaisePropertyChanged("CosteId");
            }
        }
        /// <summary>
        /// Table the user sees and ticks. It is the same instance as SavePriceData after Load or an
        /// empty filter, and a filtered copy otherwise. Save reads ticks from this table only.
        /// </summary>
        private DataTable _priceData;
        public DataTable PriceData
        {
            get { return _priceData; }
            set
            {
                _priceData = value;
                RaisePropertyChanged("PriceData");
            }
        }
        /// <summary>
        /// Full unfiltered list kept by Load so QueryPrice can rebuild PriceData. It must be set
        /// before QueryPrice receives non-empty text.
        /// </summary>
        private DataTable _savePriceData;
        public DataTable SavePriceData
        {
            get { return _savePriceData; }
            set
            {
                _savePriceData = value;
                RaisePropertyChanged("SavePriceData");
            }
        }

        /// <summary>
        /// 1 means picking from the cost table and 2 means a formula. It starts at 1, matching the
        /// default panel visibilities below.
        /// </summary>
        private int _type = 1;
        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        private Visibility _isVisi;
        public Visibility IsVisi
        {
            get { return _isVisi; }
            set
            {
                _isVisi = value;
                RaisePropertyChanged("IsVisi");
            }
        }

        /// <summary>
        /// Label of the active mode, one of the two localized strings that RadioChecked compares
        /// against.
        /// </summary>
        private string _text = Language.Get("Lang.CostTable");
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged("Text");
            }
        }

        private Visibility _isCostPriceVisibility = Visibility.Visible;
        public Visibility IsCostPriceVisibility
        {
            get { return _isCostPriceVisibility; }
            set
            {
                _isCostPriceVisibility = value;
                RaisePropertyChanged("IsCostPriceVisibility");
            }
        }

        private Visibility _isCostFormulaVisibility = Visibility.Collapsed;
        public Visibility IsCostFormulaVisibility
        {
            get { return _isCostFormulaVisibility; }
            set
            {
                _isCostFormulaVisibility = value;
                RaisePropertyChanged("IsCostFormulaVisibility");
            }
        }

        public AddCostViewModel()
        {
            QueryPriceCommand = new DelegateCommand<string>(QueryPrice);
            LoadCommand = new DelegateCommand(Load);
            CancleCommand = new DelegateCommand<Window>(Cancle);
            RadioCheckedCommand = new DelegateCommand<string>(RadioChecked);
            SaveCommand = new DelegateCommand<Window>(Save);
            OperType = "Add";
        }

        /// <summary>
        /// Filters by case-sensitive substring on Name. Clone copies only the columns and ImportRow
        /// copies each match in, so ticks made while filtered land on the copies, not on
        /// SavePriceData. Example: with names "Fuel" and "Port fee", text "Fu" leaves only "Fuel",
        /// and clearing the text restores the full table.
        /// </summary>
        public void QueryPrice(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                PriceData = SavePriceData;
            }
            else
            {
                PriceData = SavePriceData.Clone();
                foreach (var row in SavePriceData.AsEnumerable().Where(i => i["Name"].ToString().Contains(text)).ToList())
                {
                    PriceData.ImportRow(row);
                }
            }
        }

        /// <summary>
        /// Builds a three-column table (IsSelected, Id, Name) and adds one unticked row for each
        /// entry from SupplierCost().ProvideValue().
        /// </summary>
        public void Load()
        {
            DataTable priceData = new DataTable();
            priceData.Columns.Add("IsSelected", typeof(bool));
            priceData.Columns.Add("Id", typeof(int));
            priceData.Columns.Add("Name", typeof(string));
            var datas = new SupplierCost().ProvideValue();
            // When editing, InitData loads the stored name, type and formula into the form before
            // the list is built.
            if (OperType == "Mod")
            {
                datas = new SupplierCost().ProvideValue().Where(i => i.Id.Equals(CostId)).ToList();
                InitData();
            }
            // A null cost list leaves PriceData and SavePriceData as they were.
            if (datas == null)
            {
                return;
            }
            else
            {
                foreach (var row in new SupplierCost().ProvideValue())
                {
                    DataRow value = priceData.NewRow();
                    value["Id"] = row.Id.ToString();
                    value["Name"] = row.Name.ToString();
                    value["IsSelected"] = false;
                    priceData.Rows.Add(value);
                }
                // Both properties get the same table instance, so ticks made before any filter are
                // seen through either one.
                PriceData = priceData;
                SavePriceData = priceData;
            }
        }

        /// <summary>
        /// Reads the t_cost_config row for CostId and copies NAME, TYPE and COST_FORMULA into the
        /// form, switching the radio flags, panels and label to match the type. Without a CostId it
        /// does nothing. If several rows come back, the last one wins.
        /// </summary>
        public void InitData()
        {
            if (CostId.HasValue)
            {
                var sql = string.Format("select * from t_cost_config where id='{0}'", CostId);
                var sdsds = DataRequest.Query(sql);
                foreach (DataRow row in sdsds.Rows)
                {
                    CostName = row["NAME"].ToString();
                    Type = Common.Utils.Converter.Convert<int>(row["TYPE"].ToString());
                    // TYPE 1 shows the cost-table panel and TYPE 2 the formula panel. Any other
                    // value still sets Type, name and formula but leaves the flags and panels as
                    // they were.
                    if (Type.Equals(1))
                    {
                        IsChecked = true;
                        Checked = false;
                        IsCostPriceVisibility = Visibility.Visible;
                        IsCostFormulaVisibility = Visibility.Collapsed;
                        Text = Language.Get("Lang.CostTable");
                    }
                    if (Type.Equals(2))
                    {
                        IsChecked = false;
                        Checked = true;
                        IsCostPriceVisibility = Visibility.Collapsed;
                        IsCostFormulaVisibility = Visibility.Visible;
                        Text = Language.Get("Lang.Express");
                    }
                    CostFormula.Text = row["COST_FORMULA"].ToString();
                }
            }

        }

        /// <summary>
        /// win must not be null. The window closes without saving.
        /// </summary>
        public void Cancle(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Behaviour depends on OperType, then on Type. The member names of each anonymous object
        /// become the JSON field names the server receives, so renaming them changes the request.
        /// </summary>
        public void Save(Window win)
        {
            if (OperType.Equals("Add"))
            {
                if (Type.Equals(1))
                {
                    string errorMessage = null;
                    // Ids of ticked rows in the visible table. A null PriceData or no ticks skips
                    // saving with no message and leaves the window open.
                    var result = PriceData?.AsEnumerable().Where(i => i["IsSelected"].ToString() == "True").Select(i => i["Id"].ToString());
                    if (result != null && result.Count() > 0)
                    {
                        if (string.IsNullOrEmpty(CostName))
                        {
                            MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                            return;
                        }
                        // Sends one add request per ticked cost, all with the same name and
                        // service type. A failed request does not stop the loop; its message is
                        // appended to errorMessage, which stays null only if every request
                        // succeeded. Example: ticks on ids 3 and 5, with 5 failing, give one
                        // Lang.SaveFailed box carrying only the message for 5.
                        foreach (var item in result)
                        {
                            var sss = new { serveTypeId = ServeTypeId, name = CostName, type = Type, costId = item };
                            string data = Newtonsoft.Json.JsonConvert.SerializeObject(sss);
                            var result2 = Include.DataAccess.DataRequest.Post<int?>("/cost/addConfig", data, timeout: 300000);
                            if (result2.Status != "success")
                            {
                                errorMessage += result2.Message.ToString();
                            }
                        }
                        if (errorMessage == null)
                        {
                            MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                            win.Close();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.SaveFailed") + errorMessage);
                        }
                    }
                }
                else if (Type.Equals(2))
                {
                    // An empty formula also skips saving without any message.
                    if (!string.IsNullOrEmpty(CostFormula.Text))
                    {
                        var result = new { serveTypeId = ServeTypeId, name = CostName, type = Type, costFormula = CostFormula.Text };
                        if (string.IsNullOrEmpty(result.name))
                        {
                            MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                            return;
                        }
                        var data = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                        var resulr2 = DataRequest.Post<int?>(url: "/cost/addConfig", data: data, timeout: 300000);
                        if (resulr2.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                            win.Close();
                        }
                        else
                        {
                            MessageBox.Show(resulr2.Message.ToString());
                        }
                    }
                }
                else
                {
                    // Reached only when Type is neither 1 nor 2.
                    MessageBox.Show(Language.Get("Lang.AddFailed"));
                }
            }

            if(OperType.Equals("Mod"))
            {
                // Editing sends a single update carrying both the formula and CostId, whatever the
                // Type.
                var updata = new { serveTypeId = ServeTypeId, name = CostName, type = Type, costFormula = CostFormula.Text,costId=CostId };
                if (updata.type == 1)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.CannotUpdate", "Lang.Permission.R_Price"));
                }
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(updata);
                var notice=DataRequest.Post<int?>("/cost/updateConfig", data, timeout: 300000);
                // On failure the server message is shown and the window stays open for another
                // try.
                if(notice.Status != "success")
                {
                    MessageBox.Show(notice.Message.ToString());
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    win.Close();
                }
            }

        }

        /// <summary>
        /// content is the chosen label and is compared with the current localized strings, so the
        /// labels must come from the same Language keys. Unlike InitData, this method does not
        /// touch Checked or IsChecked. Null, empty or unmatched content changes nothing.
        /// </summary>
        public void RadioChecked(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            if (content.Equals( Language.Get("Lang.CostTable")))
            {
                this.Type = 1;
                Text = Language.Get("Lang.CostTable");
                IsCostFormulaVisibility = Visibility.Collapsed;
                IsCostPriceVisibility = Visibility.Visible;
            }
            if (content.Equals(Language.Get("Lang.Express")))
            {
                this.Type = 2;
                Text = Language.Get("Lang.Express");
                IsCostFormulaVisibility = Visibility.Visible;
                IsCostPriceVisibility = Visibility.Collapsed;
            }
        }

    }
}
