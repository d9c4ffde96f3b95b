/*
 * Edits the express-model and price-list assignments of one client. ClientId and ClientName come
 * either from the client picker, through Client, or are set by the opener before showing the
 * window. Query then loads that client's rows from T_CLIENT_PRICE. AddLine and DeleteLine change
 * the rows in memory only. Save checks every row, sends the client id with all rows as one JSON
 * body to "/client/price", and closes the window with DialogResult true only when the response
 * status is "success".
 */
using System.Windows;
using WELRINO.Base.Include.DataAccess;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using WELRINO.Base.Data;
using Common;
using WELRINO.Base.Views.WIN;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerPriceDetailWindowViewModel : NotificationObject
    {

        public CustomerPriceDetailWindowViewModel()
        {// Query 按钮
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            // ClientCommand opens the client picker and reloads, while QueryCommand reloads for
            // the current ClientId.
            ClientCommand = new DelegateCommand(Client);
        }
        //查询
        public DelegateCommand QueryCommand { get; private set; }
        //保存
        public DelegateCommand<Window> SaveCommand { get; private set; }
        //关闭
        public DelegateCommand<Window> CloseCommand { get; private set; }
        //Add Line Command
        public DelegateCommand AddLineCommand { get; private set; }
        //Delete Line Command      
        public DelegateCommand DeleteLineCommand { get; private set; }
        //打开客户选择界面
        public DelegateCommand ClientCommand { get; private set; }

        private int? _PriceId;

        public int? PriceId
        {
            get
            {
                return _PriceId;
            }
            set
            {
                _PriceId = value;
                RaisePropertyChanged("PriceId");
            }
        }

        /// <summary>
        /// IsDisplayM and ClientDiscountAuth are only stored and notified, and nothing in this
        /// class reads them.
        /// </summary>
        private bool _isDisplayM;
        public bool IsDisplayM
        {
            set
            {
                this._isDisplayM = value;
                this.RaisePropertyChanged(nameof(IsDisplayM));
            }
            get => this._isDisplayM;
        }

        private string _clientDiscountAuth;
        public string ClientDiscountAuth
        {
            set
            {
                this._clientDiscountAuth = value;
                this.RaisePropertyChanged(nameof(ClientDiscountAuth));
            }
            get => this._clientDiscountAuth;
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

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable"); //当属性声明为读写时，不仅要为属性声明访问器（accessor），还要触发值修改通知
            }
        }
        public string _clientName;
        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public int? _clientId;
        public int? ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        public void Client()
        {
            var clientWin = new ClientSelectWindow();
            // Only a confirmed pick (true) updates the client and reloads. Cancelling leaves the
            // client and rows unchanged.
            if (clientWin.ShowDialog() == true)
            {
                ClientId = clientWin.ClientId;
                ClientName = clientWin.ClientName;

                Query();
            }
        }

        public void Query()
        {
            // The single ? is bound positionally to ClientId, so only that client's rows come
            // back. Save later reads EXPRESS_MODEL_ID and PRICE_ID from these rows.
            var sql = @"
                SELECT t.id,
       t.client_id,
       t.express_model_id, 
       t.price_id,
       t.create_user,
       t.create_date,
       t.modify_user,
       t.modify_date,
       t.status,
       t.memo
  FROM T_CLIENT_PRICE t  where 1=1  and t.client_id = ? 
                ";

            
            try
            {
                // Clearing first empties the grid even when the query then throws, in which case
                // the cleared table stays assigned.
                this.DataTable?.Clear();
                // The addCheckBox argument adds the selection column that DeleteLine reads.
                this.DataTable = DataRequest.Query(sql, parameters: new object[] { ClientId }, addCheckBox: DataColumnUtils.IsSelectedDefaultFalse,loading:false);

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Close(Window win)
        {
            win.Close();

        }

        public void AddLine()
        {

            // AddLine does nothing until a query has produced a table.
            if (this.DataTable == null)
            {
                return;
            }
            var row = this.DataTable.NewRow();
            this.DataTable.Rows.Add(row);
            // Copying through DefaultView.ToTable and assigning the copy raises the DataTable
            // notification, so a bound grid rebinds and shows the new row.
            this.DataTable = this.DataTable.DefaultView.ToTable(); //重新加载数据表

        }

        /// <summary>
        /// Needs a loaded table. It removes rows whose IsSelected cell reads "True", collecting
        /// them first so the collection is not changed while it is enumerated.
        /// </summary>
        public void DeleteLine()
        {

            var deletelist = new List<DataRow>();
            foreach (DataRow row in this.DataTable.Rows)
            {
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    deletelist.Add(row);
                }

            }
            foreach (var item in deletelist)
            {
                this.DataTable.Rows.Remove(item);
            }

        }

        public void Save(Window win)
        {

            // Unlike the special-discount editor, an empty table is refused here.
            if (this.DataTable == null || this.DataTable.Rows.Count.Equals(0))
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }
            var newRows = new List<object>();
            var rows = this.DataTable.Rows;

            // A client is required because the request is keyed by customerId.
            if (!ClientId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Client"));
                return;
            }
            // The first row missing either id aborts the whole save, and nothing is sent.
            foreach (DataRow row in rows)
            {
                var emId = Converter.Convert<int?>(row["EXPRESS_MODEL_ID"]);
                var priceListId = Converter.Convert<int?>(row["PRICE_ID"]);

                if (!emId.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ExpressModel"));
                    return;
                }
                if (!priceListId.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.PriceList"));
                    return;
                }

                var newRow = new
                {
                    expressModelId = emId,
                    priceListId
                };

                newRows.Add(newRow);
            }



            // The body looks like
            // {"customerId":12,"perches":[{"expressModelId":3,"priceListId":7}]}, with one element
            // for each grid row.
            var data = JsonConvert.SerializeObject(new { customerId = ClientId, perches = newRows });

            // The whole current list goes in one request rather than one request per changed row.
            var result = DataRequest.Post<int?>("/client/price", data);

            // On any other status the message is shown and the window stays open with the edits
            // intact.
            if (result.Status == "success")
            {
                Toast.Show(Language.Get("Lang.SaveSuccess"));
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
            }
        }
    }
}
