/*
 * Edits a list of special discount rules that is held as a JSON array string in Special. Query
 * builds a fresh grid table and fills it from Special, with each array element becoming one row
 * and each discount multiplied by 100 so it shows as a percentage. AddLine and DeleteLine change
 * rows in memory. Save checks every row, divides the discounts back by 100, serializes the rows
 * into Special and sets the window's DialogResult to true. Query must run before AddLine or
 * DeleteLine, because both use DataTable without a null check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WELRINO.Base.Data;
using WELRINO.Base.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Include.DataAccess;
using static Common.UserPermition;
using System.Windows;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Common;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerDiscountSpecialViewModel : NotificationObject
    {

        public CustomerDiscountSpecialViewModel()
        {
            // DataDes is filled once here, and nothing else in this class assigns it.
            DataDes = new Destination().ProvideValue();

            // Query 按钮
            QueryCommand = new DelegateCommand(Query);
            // Save and Close take the hosting Window as the command parameter so they can close it
            // or set its DialogResult.
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
           
        }
        //查询
        public DelegateCommand QueryCommand { get; private set; }
        //打开明细
        public DelegateCommand DetailCommand { get; private set; }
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
                // IsReadOnly is computed from Row, so a change of Row also raises IsReadOnly's
                // notification and bindings read it again.
                RaisePropertyChanged("IsReadOnly");
            }
        }
        //默认界面
        private DataTable _dataList;
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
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

        private int? _id;
        public int? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private IList<DestinationModel> _dataDes;
        public IList<DestinationModel> DataDes
        {
            get
            {
                return _dataDes;
            }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }

        /// <summary>
        /// True while no row is selected (Row is null), and false once one is.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (Row != null)
                {
                    return false;
                }

                return true;
            }
        }


        private string _special;
        public string Special
        {
            get
            {
                return _special;
            }
            set
            {
                _special = value;
                RaisePropertyChanged("Special");
            }
        }

        /// <summary>
        /// Each call replaces DataTable, so grid edits not yet saved into Special are lost. Columns
        /// added by name only default to the string type.
        /// </summary>
        public void Query()
        {

            DataTable = new DataTable();
            this.DataTable.Columns.Add("DES", typeof(string));
            this.DataTable.Columns.Add("WEIGHTBEGIN");
            this.DataTable.Columns.Add("WEIGHTEND");
            this.DataTable.Columns.Add("FILEDISCOUNT");
            this.DataTable.Columns.Add("PAKAGEDISCOUNT");
            this.DataTable.Columns.Add("WATERBAGDISCOUNT");
            // Adds the selection column whose IsSelected values DeleteLine reads.
            this.DataTable.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);

            this.DataGridInit();

        }

        private void DataGridInit()
        {
            var special = Special;
          
            // A null or empty Special leaves the table with its columns but no rows.
            if (String.IsNullOrEmpty(special)) return;

            //反序列化从特殊价格解析
            DataRow row = null;

            // The cast assumes the JSON top level is an array, and a JSON object would throw
            // InvalidCastException. The null check covers text that deserializes to null.
            JArray array = (JArray)JsonConvert.DeserializeObject(special);

           
            if (array != null)
            {
                foreach (JToken jToken in array)
                {

                    row = this.DataTable.NewRow();
                    row["DES"] = Converter.Convert<string>(jToken["des"]);
                    // A missing or null property converts to a null double, and a non-numeric
                    // value throws.
                    row["WEIGHTBEGIN"] = (double?)jToken["weightBegin"];
                    row["WEIGHTEND"] = (double?)jToken["weightEnd"];
                    var filediscount = (double?)jToken["fileDiscount"];
                    var pakagediscount = (double?)jToken["pakageDiscount"];
                    var waterbagddiscount = (double?)jToken["waterbagDiscount"];
                    // Stored fractions become percentages: a fileDiscount of 0.85 shows as 85.
                    row["FILEDISCOUNT"] = filediscount * 100;
                    row["PAKAGEDISCOUNT"] = pakagediscount * 100;
                    row["WATERBAGDISCOUNT"] = waterbagddiscount * 100;
                    this.DataTable.Rows.Add(row);
                }
            }

        }

        /// <summary>
        /// Closes without setting DialogResult, so the caller does not get true and Special keeps
        /// its earlier value.
        /// </summary>
        public void Close(Window win)
        {
            win.Close();

        }

        public void AddLine()
        {

            var row = this.DataTable.NewRow();
            this.DataTable.Rows.Add(row);

        }

        public void DeleteLine()
        {

            // Rows are collected first and removed after the loop, because removing during foreach
            // would change the collection being enumerated and throw.
            var deletelist = new List<DataRow>();
            foreach (DataRow row in this.DataTable.Rows)
            {
                // A row whose selection cell is DBNull gives "" here and is kept.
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

            // Only a null table is refused. An empty table passes and ends up as an empty Special.
            if (this.DataTable == null)
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }
            var specialPriceList = new List<object>();
            foreach (DataRow row in this.DataTable.Rows)
            {
                var des = Converter.Convert<string>(row["DES"]);
                var weightBegin = Converter.Convert<double?>(row["WEIGHTBEGIN"]);
                var weightEnd = Converter.Convert<double?>(row["WEIGHTEND"]);
                var fileDiscount = Converter.Convert<double?>(row["FILEDISCOUNT"]);
                var pakageDiscount = Converter.Convert<double?>(row["PAKAGEDISCOUNT"]);
                var waterbagDiscount = Converter.Convert<double?>(row["WATERBAGDISCOUNT"]);
                // The first invalid row stops the whole save with a message, leaving Special and
                // DialogResult unchanged.
                if (string.IsNullOrEmpty(des))
                {

                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Des"));
                    return;
                }
                // One weight bound is enough, and a row is refused only when both are missing.
                if (!weightBegin.HasValue && !weightEnd.HasValue)
                {

                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Weight"));
                    return;
                }
                // At least one of the three discounts is needed. A value of 85 entered in the grid
                // is saved as 0.85.
                if (!fileDiscount.HasValue && !pakageDiscount.HasValue && !waterbagDiscount.HasValue)
                {

                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Discount"));
                    return;
                }
                //折扣 百分比除以100操作
                if (fileDiscount != null) fileDiscount /= 100;
                if (pakageDiscount != null) pakageDiscount /= 100;
                if (waterbagDiscount != null) waterbagDiscount /= 100;

                // The member names become the JSON keys des, weightBegin, weightEnd, fileDiscount,
                // pakageDiscount and waterbagDiscount, the same keys DataGridInit reads, so a
                // saved list loads back.
                var result = new { des, weightBegin, weightEnd, fileDiscount, pakageDiscount, waterbagDiscount };
                specialPriceList.Add(result);

            }

            var data = JsonConvert.SerializeObject(specialPriceList);            
            // An empty list serializes to "[]" and is stored as "", which DataGridInit skips.
            Special = data == "[]" ? "" : data; //绑定

            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller, which can then read Special.
            win.DialogResult = true;
        }
    }
}
