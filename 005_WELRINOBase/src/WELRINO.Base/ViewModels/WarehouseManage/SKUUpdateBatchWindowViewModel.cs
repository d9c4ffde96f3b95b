/*
 * Drives a batch SKU edit grid: rows are typed in or imported from an Excel template, then Save
 * sends each row as a separate update to "/sku" and writes a result code and message back onto
 * that row. Save reads from a copy of the table on a BackgroundWorker but keeps references to the
 * original rows, so results land on the rows the user sees. SelectIdByName resolves each SKU to
 * its goods ID and client ID before the row is sent. The _saving flag stops a second Save from
 * starting until the first one completes.
 */
using Common;
using Common.Export;
using Common.Model;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    class SKUUpdateBatchWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteRowCommand { get; set; }
        /// <summary>
        /// loaded具体化datagird
        /// </summary>
        public DelegateCommand<DataGrid> LoadedCommand { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// 菜单项===============================================================
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// When true, Save sends blank name, English name and value cells as null instead of empty
        /// strings.
        /// </summary>
        private System.Nullable<bool> _IsChecked = true;
        public System.Nullable<bool> IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; RaisePropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// Captured by the Loaded command; DeleteRow reads this grid's selected cells and returns
        /// without doing anything until it is set.
        /// </summary>
        private DataGrid _dataGrid;
        private bool _saving;
        public DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public SKUUpdateBatchWindowViewModel()
        {
            MenuCommand = new DelegateCommand<string>(Meun);
            SaveCommand = new DelegateCommand(Save);
            DeleteRowCommand = new DelegateCommand(DeleteRow);
            LoadedCommand = new DelegateCommand<DataGrid>(Loaded);
            // These column names must match the keys used by the template, Import, Save and
            // SetResult.
            DataTable tmpData = new DataTable();
            tmpData.Columns.Add(DataColumnUtils.IsSelected);
            tmpData.Columns.Add("SKU", typeof(String));
            tmpData.Columns.Add("GoodscName", typeof(String));
            tmpData.Columns.Add("GoodsEnName", typeof(String));
            tmpData.Columns.Add("GoodsValue", typeof(String));

            tmpData.Columns.Add("RunResult", typeof(String));
            tmpData.Columns.Add("RunResultMsg", typeof(String));
            Data = tmpData;

        }
        private void Loaded(DataGrid dg)
        {
            _dataGrid = dg;
        }
        public void Meun(string parameter)
        {
            // The new row is added, then Data is replaced by a copy from DefaultView.ToTable, so
            // the setter raises a change notification for a new table instance.
            if (parameter == "AddLine")
            {
                DataRow item = Data.NewRow();
                item["IsSelected"] = false;
                Data.Rows.Add(item);
                Data = Data.DefaultView.ToTable();
            }
            if (parameter == "DownloadTemplate")
            {

                // Template headers are the localized labels, and Import maps the same labels back
                // to column names, so a downloaded template imports without edits.
                ExportUtils.DownloadTemplate(new List<ExcelGridTextColumn>
                    {
                        new ExcelGridTextColumn(Language.Get("Lang.SKU"),"SKU"),
                        new ExcelGridTextColumn(Language.Get("Lang.GOODS_CN_NAME"),"GoodscName"),
                        new ExcelGridTextColumn(Language.Get("Lang.GoodsEnName"),"GoodsEnName"),
                        new ExcelGridTextColumn(Language.Get("Lang.GoodsValue"),"GoodsValue"),
                    }, Language.Get("Lang.MixedChangeTemplate"));
            }
            if (parameter == "Import")
            {
                OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
                if (openFileDialog.ShowDialog() == true)
                {
                    Dictionary<string, string> columnMapping = new Dictionary<string, string>();
                    columnMapping.Add(Language.Get("Lang.SKU"), "SKU");
                    columnMapping.Add(Language.Get("Lang.GOODS_CN_NAME"), "GoodscName");
                    columnMapping.Add(Language.Get("Lang.GoodsEnName"), "GoodsEnName");
                    columnMapping.Add(Language.Get("Lang.GoodsValue"), "GoodsValue");
                    DataTable tmp = ExcelHelper.ExcelToTable(openFileDialog.FileName, columnMapping);
                    try
                    {
                        // Import replaces all existing rows. Each cell is copied as text, and
                        // imported rows start unselected with empty result columns.
                        Data?.Clear();
                        for (int i = 0; i < tmp.Rows.Count; i++)
                        {
                            DataRow row = Data.NewRow();
                            row["SKU"] = tmp.Rows[i]["SKU"] == null ? "" : tmp.Rows[i]["SKU"].ToString();
                            row["GoodscName"] = tmp.Rows[i]["GoodscName"] == null ? "" : tmp.Rows[i]["GoodscName"].ToString();
                            row["GoodsEnName"] = tmp.Rows[i]["GoodsEnName"] == null ? "" : tmp.Rows[i]["GoodsEnName"].ToString();
                            row["GoodsValue"] = tmp.Rows[i]["GoodsValue"] == null ? "" : tmp.Rows[i]["GoodsValue"].ToString();
                            row["IsSelected"] = false;
                            Data.Rows.Add(row);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(Language.Get("Lang.ExcelError") + e.Message);
                        return;
                    }
                }
            }
            if (parameter == "Clear")
            {
                this.Data.Clear();
            }
        }





        public void Save()
        {
            // Ignores the call while an earlier save is still running; the flag is cleared only in
            // RunWorkerCompleted.
            if (_saving)
            {
                return;
            }
            _saving = true;
            // The worker thread reads the copy, while targets keeps the original rows for results.
            // Both come from the same row order, so index i refers to the same row in each. Rows
            // added after this point are not processed.
            DataTable snapshot = this.Data.Copy();
            DataRow[] targets = new DataRow[this.Data.Rows.Count];
            this.Data.Rows.CopyTo(targets, 0);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    for (int i = 0; i < targets.Length; i++)
                    {
                        DataRow dr = snapshot.Rows[i];
                        string skuName = Common.Utils.Converter.Convert<string>(dr["SKU"]);
                        //验证必输项

                        if (skuName == null)
                        {
                            // Result "2" marks a failed row and "1" a successful one.
                            SetResult(targets[i], "2", Language.Get("Lang.Sku") + Language.Get("Lang.IsRequired"));
                        }
                        else
                        {
                            List<object> objects = SelectIdByName(skuName);
                            // SelectIdByName returns ID and client ID pairs, so fewer than two
                            // entries means no goods row has this SKU. When several rows match,
                            // only the first pair is used.
                            if (objects == null || objects.Count < 2)
                            {
                                SetResult(targets[i], "2", Language.Get("Lang.Alert.NotExist", "Lang.Sku"));
                            }
                            else
                            {
                                var data = new
                                {
                                    id = objects[0],
                                    clientId = objects[1],
                                    sku = Common.Utils.Converter.Convert<string>(dr["SKU"]),
                                    goodscName = Common.Utils.Converter.Convert<string>(dr["GoodscName"]),
                                    goodsEnName = Common.Utils.Converter.Convert<string>(dr["GoodsEnName"]),
                                    goodsValue = Common.Utils.Converter.Convert<string>(dr["GoodsValue"])
                                };
                                // Reassigning data is allowed because this anonymous object has
                                // the same property names, order and types as the first one.
                                if (IsChecked == true)
                                {
                                    data = new
                                    {
                                        id = objects[0],
                                        clientId = objects[1],
                                        sku = Common.Utils.Converter.Convert<string>(dr["SKU"]),
                                        goodscName = dr["GoodscName"].ToString() == "" ? null : Common.Utils.Converter.Convert<string>(dr["GoodscName"]),
                                        goodsEnName = dr["GoodsEnName"].ToString() == "" ? null : Common.Utils.Converter.Convert<string>(dr["GoodsEnName"]),
                                        goodsValue = dr["GoodsValue"].ToString() == "" ? null : Common.Utils.Converter.Convert<string>(dr["GoodsValue"]),
                                    };
                                }

                                // An empty SKU shows a message and returns from the worker, so the
                                // rows after it are not sent and get no result.
                                if (string.IsNullOrEmpty(data.sku))
                                {
                                    MessageBox.Show(Language.Get("Lang.Sku") + Language.Get("Lang.IsRequired"));
                                    return;
                                }
                                var list = new List<object>()
                            {
                                data
                            };
                                // Each row is posted on its own, as a one-element JSON array.
                                string item = JsonConvert.SerializeObject(list);
                                var result = DataRequest.Post<BatchResult>("/sku", item, 300000);
                                if (result.Status == "success")
                                {
                                    SetResult(targets[i], "1", Language.Get("Lang.RunSuccess"));
                                }
                                else
                                {
                                    // On failure the server's message is written onto the row
                                    // instead of a localized text.
                                    SetResult(targets[i], "2", result.Message);
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, so later rows are left without a result.
                    MessageBox.Show(ex.ToString());
                }
            };
            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                // Cleared when the worker finishes, whatever the outcome, so Save can run again.
                _saving = false;
            };
            worker.RunWorkerAsync();

        }


        private void SetResult(DataRow row, string result, string msg)
        {
            // Dispatcher.Invoke runs the write on the UI thread and blocks the worker until it is
            // done. Rows that were deleted or detached after Save started are skipped.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
                {
                    return;
                }
                row["RunResult"] = result;
                row["RunResultMsg"] = msg;
            }));
        }

        public List<object> SelectIdByName(String sku)
        {
            int? skuid = null; int? cilentid = null;
            List<object> list = new List<object>();
            // Each matching goods row adds its ID and then its CLIENT_ID, so the list is flat,
            // with two entries per match, and empty when nothing matches.
            string sql = @"SELECT t.id,t.client_id FROM t_goods t where t.sku=?";

            foreach (DataRow item in DataRequest.Query(sql, new object[] { sku }, DataColumnUtils.IsSelectedDefaultFalse, true).Rows)
            {
                skuid = Converter.Convert<int>(item["ID"].ToString());
                cilentid = Converter.Convert<int>(item["CLIENT_ID"].ToString());
                list.Add(skuid);
                list.Add(cilentid);
            }
            return list;
        }

        public void DeleteRow()
        {
            // A row with several selected cells goes into the set only once, so each row is
            // removed a single time.
            var set = new HashSet<DataRow>();
            var cells = _dataGrid?.SelectedCells;
            if (cells == null)
            {
                return;
            }
            foreach (DataGridCellInfo info in cells)
            {
                var row = (info.Item as DataRowView).Row;
                if (!set.Contains(row))
                {
                    set.Add(row);
                }
            }
            foreach (DataRow row in set)
            {
                this.Data.Rows.Remove(row);
            }
        }
    }
}
