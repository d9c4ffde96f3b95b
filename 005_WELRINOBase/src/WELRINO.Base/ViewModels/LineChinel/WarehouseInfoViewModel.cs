/*
 * Lists warehouses in a grid and opens the add and edit dialogs. The constructor builds a
 * fixed-column DataTable and fills it through Query, which posts to /depot and copies each element
 * of the response's data array into a row. Add and update open their dialogs modally and call
 * Query again when the dialog closes, so the grid reflects any change. IsSelectAll copies one
 * checkbox value into the IsSelected column of every row.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using WELRINO.Base.Views.LineChinel;
using Common.Utils;
using System.Windows;
using WELRINO.Base.Include.DataAccess;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WELRINO.Base.Data;

namespace WELRINO.Base.ViewModels.LineChinel
{/// <summary>
 /// 仓库资料档案
 /// </summary>
    internal class WarehouseInfoViewModel : NotificationObject
    {
        /// <summary>
        /// 新增命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }


        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }


        /// <summary>
        /// 修改命令
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }


        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        private DataTable _dataTable;


        /// <summary>
        /// 选择的行数据
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        private DataRowView _row;


        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                // Writes the same value into every row's IsSelected column; DataTable must already
                // exist, which the constructor ensures.
                foreach (DataRow temp in DataTable.Rows)
                {
                    temp["IsSelected"] = value;
                }
            }
        }
        private bool _IsSelectAll;


        /// <summary>
        /// 构造函数
        /// </summary>
        public WarehouseInfoViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            UpdateCommand = new DelegateCommand(update);
            // Columns are added before Query because Query fills rows by these names; every column
            // except IsSelected is untyped and holds strings.
            DataTable = new DataTable();
            DataTable.Columns.Add("ID");
            DataTable.Columns.Add("CODE");
            DataTable.Columns.Add("NAME");
            DataTable.Columns.Add("STATUS");
            DataTable.Columns.Add("COUNTRY");
            DataTable.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            Query();
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // An empty body posted to /depot returns the list; the JSON must have a data array,
            // otherwise the casts below fail.
            var _data = DataRequest.Post("/depot", "", 300000);
            JObject json = (JObject)JsonConvert.DeserializeObject(_data);
            var data = (JArray)json["data"];
            // Old rows are cleared first so each call replaces the list instead of appending to
            // it.
            DataTable.Rows.Clear();
            foreach (var item in data)
            {
                DataRow row = null;
                row = DataTable.NewRow();
                // Only id may be absent, in which case it is stored as null; code, name, status
                // and country must be present in every element.
                row["ID"] = item["id"]?.ToString();
                row["CODE"] = item["code"].ToString();
                row["NAME"] = item["name"].ToString();
                row["STATUS"] = item["status"].ToString();
                row["COUNTRY"] = item["country"].ToString();
                DataTable.Rows.Add(row);
            }
        }


        /// <summary>
        /// 新增页面
        /// </summary>
        public void Add()
        {
            var wldocument = new WarehouseInfo_Add();
            (wldocument.DataContext as WarehouseInfo_AddViewModel).Id = 0;
            // The handler is attached before ShowDialog, which blocks until the dialog closes, so
            // the list is refreshed whether or not anything was saved.
            wldocument.Closed += (sender, e) => { Query(); };
            wldocument.ShowDialog();

        }


        /// <summary>
        /// 修改页面
        /// </summary>
        public void update()
        {
            int? Id = null;
            if (Row != null)
            {
                // The selected row's ID string is converted to a nullable int and handed to the
                // edit dialog's view model.
                Id = Converter.Convert<int?>(Row["ID"]);

                var wldocument = new WarehouseInfo_Mod();
                (wldocument.DataContext as WarehouseInfo_ModViewModel).Id = Id;
                wldocument.Closed += (sender, e) => { Query(); };
                wldocument.ShowDialog();
            }
            else
            {
                // With no row selected, only a prompt is shown and no dialog opens.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
          
        }
    }
}
