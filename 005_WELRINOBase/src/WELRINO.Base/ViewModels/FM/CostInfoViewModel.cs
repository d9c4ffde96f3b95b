/*
 * Backs a dialog that edits the extra cost lines of one shipped order. The opener sets OrderId.
 * Query then loads the order's waybill number, transfer number and amount, plus the
 * service-provider bill amounts matched by waybill number. The user adds, deletes and fills lines
 * in Data, and ComputingCosts sums both tables into TotalCost after each change. Save posts the
 * lines as JSON and, on success, sets the window's DialogResult so the opener's ShowDialog returns
 * true.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using DataAccess = WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels.FM
{ 
    internal class CostInfoViewModel : NotificationObject
    {  
        public DelegateCommand AddLineCommand { get; private set; }//添加
        public DelegateCommand DeleteLineCommand { get; private set; }//删除
        public DelegateCommand QueryCommand { get; private set; }//明细
        public DelegateCommand<Window> SaveCommand { get; private set; }//保存
        public DelegateCommand<Window> CloseCommand { get; private set; }//关闭
        public DelegateCommand RowSelectedCommand { get; private set; }//选择
          
        /// <summary>
        /// Editable cost lines for the order; AddLine replaces the whole table, so bindings must
        /// follow the Data property rather than hold on to one table instance.
        /// </summary>
        private DataTable _data;
        public DataTable Data
        {

            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// Provider bill rows for this order's waybill; in this class only ComputingCosts reads it.
        /// </summary>
        private DataTable _serviceProviderData;
        public DataTable ServiceProviderData
        {

            get { return _serviceProviderData; }
            set { _serviceProviderData = value; RaisePropertyChanged("ServiceProviderData"); }
        }

        /// <summary>
        /// Column/value pairs of the order header (waybill number, transfer number, amount), filled
        /// by Query.
        /// </summary>
        private Dictionary<string, object> _dic;
        public Dictionary<string, object> Dic
        {
            get { return _dic; }
            set { _dic = value; RaisePropertyChanged("Dic"); }
        }

        private string _wayBillNumber;
        public string WayBillNumber
        {
            get { return _wayBillNumber; }
            set { _wayBillNumber = value; RaisePropertyChanged("WayBillNumber"); }
        }

        private string _costType;
        public string CostType
        {
            get { return _costType; }
            set { _costType = value; RaisePropertyChanged("CostType"); }
        }

        private string _apportionType;
        public string ApportionType
        {
            get { return _apportionType; }
            set { _apportionType = value; RaisePropertyChanged("ApportionType"); }
        }

        private decimal _amount;
        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; RaisePropertyChanged("Amount"); }
        }

        /// <summary>
        /// Sum of every line amount and every provider amount, as computed by ComputingCosts.
        /// </summary>
        private decimal? _totalCost;
        public decimal? TotalCost
        {
            get { return _totalCost; }
            set { _totalCost = value; RaisePropertyChanged("TotalCost"); }
        }

        /// <summary>
        /// Set by the opening view model before the dialog is shown; Query does nothing while it
        /// converts to an empty value.
        /// </summary>
        private int? _orderId;
        public int? OrderId
        {
            get { return _orderId; }
            set { _orderId = value; RaisePropertyChanged("OrderId"); }
        }

        public CostInfoViewModel()
        {

            string item = "select t.value from t_config t where t.key='cost.type'";
            // The config value is one comma-separated string; for "x,y" the loop below adds two
            // rows whose Name is "x" and "y".
            var key = DataAccess.DataRequest.QueryOne<string>(item, null).Split(',');
            Data = new DataTable();
            Data.Columns.Add("Name", typeof(string));

            foreach (var i in key)
            {
                DataRow line = Data.NewRow();
                line["Name"] = Converter.Convert<string>(i);
                Data.Rows.Add(line);
            }

            // Data becomes the cost-line table the dialog edits: CostType, Amount and the
            // IsSelected flag that DeleteLine checks.
            Data = new DataTable();
            Data.Columns.Add("CostType", typeof(string));
            Data.Columns.Add("Amount", typeof(decimal));
            Data.Columns.Add("IsSelected", typeof(bool));

            // Starts empty so that ComputingCosts has a table to loop over before Query replaces
            // it with database rows.
            ServiceProviderData = new DataTable();
            ServiceProviderData.Columns.Add("ServiceProviderName", typeof(string));
            ServiceProviderData.Columns.Add("ServiceProviderAmount", typeof(decimal));
            ServiceProviderData.Columns.Add("IsSelected", typeof(bool));

            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save); 
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            RowSelectedCommand = new DelegateCommand(ComputingCosts);
        }

        public void Query()
        {
            if (string.IsNullOrEmpty(Converter.Convert<string>(OrderId)))
            {
                return;
            }
            
            string sku = string.Format("select o.waybill_num,o.transfer_num,o.amount from t_sendout_order o where o.id='{0}'", OrderId);
         
            Dic = DataAccess.DataRequest.QueryDictionary(sku, null, true);

             
            // Bill items are tied to the order through the waybill number. The inner query
            // attaches the provider name to each bill, and the outer filter keeps rows for this
            // order id. A waybill on several bill items yields several rows, and all of them are
            // summed.
            var sql = string.Format("SELECT * FROM (select o.id ,tp.name                     service_provider_name,\r\n                                                                   pbi.service_provider_amount service_provider_amount\r\n                                                              from t_service_provider_bill_item pbi,\r\n                                                                   t_sendout_order o,\r\n                                                                   (select pb.id, sp.name\r\n                                                                      from t_service_provider_bill pb\r\n                                                                      left join t_service_provider sp\r\n                                                                        on pb.service_provider_id = sp.id) tp\r\n                                                             where pbi.bill_id = tp.id\r\n                                                               and pbi.waybill_num = o.waybill_num)pp where pp.id={0}", OrderId);

            ServiceProviderData = DataAccess.DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);

            // Totals are recomputed because the provider table was just replaced.
            ComputingCosts();
        }
         
        public void AddLine()
        {

            DataRow line = Data.NewRow();

            Data.Rows.Add(line);

            // Copying through the default view gives Data a new instance; assigning it through the
            // setter raises the change notification, so the grid shows the new blank row.
            Data = Data.DefaultView.ToTable();

            ComputingCosts();
        }

        public void DeleteLine()
        {
            // Selected rows are gathered first because removing from Data.Rows while enumerating
            // it throws.
            List<DataRow> Lines = new List<DataRow>();

            foreach (DataRow line in Data.Rows)
            {
                // A new row's IsSelected is DBNull, which does not equal true, so only rows the
                // user ticked are removed.
                if (line["IsSelected"].Equals(true))
                {
                    Lines.Add(line);
                }
            }
            foreach (DataRow line in Lines)
            {
                Data.Rows.Remove(line);
            }

            ComputingCosts();
        }

        public void Save(Window win)
        {
            var updateItems = new List<Dictionary<string, object>>();

            // With no lines at all, one item with a null type and amount is still sent, so the
            // request still carries the order id.
            if (Data.Rows.Count == 0)
            {
                updateItems.Add(new Dictionary<string, object>
                {
                    { "orderId",OrderId},
                    { "costType",null},
                    { "amount",null},
                });
            }
            else
            {
                foreach (DataRow line in Data.Rows)
                {
                    // Lines without a cost type are skipped; if every line is blank, the posted
                    // list is empty.
                    if (string.IsNullOrWhiteSpace(Converter.Convert<string>(line["CostType"])))
                    {
                        continue;
                    }
                    updateItems.Add(new Dictionary<string, object>
                    {
                        { "orderId",OrderId},
                        { "costType",line["CostType"]},
                        { "amount",line["Amount"]},
                    });
                }
            }
             

            try
            {
                var data = JsonConvert.SerializeObject(updateItems);

                var result = DataAccess.DataRequest.Post<int?>("/fm/cost/update", data, 300000);

                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));

                    // Setting DialogResult closes the modal window and makes ShowDialog return
                    // true, which CostInquiryViewModel.CostInfo uses to rerun its search.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
         
        }
        /// <summary>
        /// Adds every provider amount and every line amount, counting values that convert to null
        /// as 0. Example: provider amounts 10 and 5.5 with lines of 3 and blank give a TotalCost of
        /// 18.5.
        /// </summary>
        public void ComputingCosts()
        {
            decimal? totalServiceProviderAmount = 0;
            decimal? totalAmount = 0;
            foreach (DataRow line in ServiceProviderData.Rows)
            {    
                totalServiceProviderAmount += Converter.Convert<decimal?>(line["service_provider_amount"]) ?? 0;     
            }
            foreach (DataRow line in Data.Rows)
            {  
                // "AMOUNT" reaches the Amount column, and "service_provider_amount" reaches the
                // loaded column, because DataTable column lookup falls back to a case-insensitive
                // match when no exact-case name exists.
                totalAmount += Converter.Convert<decimal?>(line["AMOUNT"]) ?? 0;
            }
            TotalCost = totalAmount + totalServiceProviderAmount;
        }
        public void CloseWindown(Window win)
        {
            win.Close();
        }       
    }
}
