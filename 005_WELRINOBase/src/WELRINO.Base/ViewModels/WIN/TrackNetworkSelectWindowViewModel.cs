/*
 * Backs a picker for connected track networks: the table loaded from DataProvider is shown,
 * narrowed by a name filter, and the names of ticked rows are returned as one comma-joined string
 * in Result. The constructor fills DataTable (shown) and SaveData (the unfiltered source) from two
 * separate loads. FilterCommand runs Loaded, which builds a new table from the SaveData rows whose
 * Name matches the keywords, on a background worker. OK reads the IsSelected column of the current
 * DataTable and closes the window with a true dialog result.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using WELRINO.Base.Data;

namespace WELRINO.Base.ViewModels
{
    public class TrackNetworkSelectWindowViewModel : NotificationObject
    {
        private string _keyWords;

        public DelegateCommand FilterCommand { get; private set; }
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        /// <summary>
        /// 查询条件
        /// </summary>
        public string KeyWords { get => _keyWords; set { _keyWords = value; RaisePropertyChanged("KeyWords"); } }

        public Dictionary<string, object> Data { get => _data; set { _data = value; RaisePropertyChanged("Data"); } }

        private Dictionary<string, object> _data = new Dictionary<string, object>();

        public TrackNetworkSelectWindowViewModel()
        {
            OKCommand = new DelegateCommand<Window>(OK);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            FilterCommand = new DelegateCommand(Loaded);

            DataProvider dataProvider = new DataProvider();
            // SaveData is filled by its own call rather than pointing at DataTable, so replacing
            // DataTable with a filtered table leaves the source for the next filter intact.
            DataTable = DataProvider.LoadConnectedTrackNetwrok();
            SaveData = DataProvider.LoadConnectedTrackNetwrok();
        }

        /// <summary>
        /// 界面
        /// </summary>
        public Window Win { get; set; }

        /// <summary>
        /// 筛选
        /// </summary>
        public void Loaded()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    // Clone copies the columns of the current DataTable with no rows; only Name
                    // and Website are copied into each new row, so every other column, IsSelected
                    // included, starts empty.
                    DataTable dt = DataTable.Clone();
                    // Builds a DataTable LIKE expression with single quotes doubled; "sf" gives
                    // "Name like '%sf%'", and a null KeyWords gives "%%", which matches every
                    // non-null name.
                    string expStr = $"Name like '%{KeyWords?.Replace("'", "''")}%'";
                    foreach (DataRow row in SaveData.Select(expStr))
                    {
                        DataRow row1 = dt.NewRow();
                        row1["Name"] = row["Name"];
                        row1["Website"] = row["Website"];
                        dt.Rows.Add(row1);
                    }
                    // DataTable is assigned from the worker thread; on an error the message box
                    // shows and the previous table stays.
                    DataTable = dt;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
            };
            bw.RunWorkerAsync();
        }

        public void OK(Window window)
        {
            // IsSelected is read as text and parsed, so it must hold "True" or "False" in every
            // row of the current table.
            List<DataRow> list = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            if (list != null)
            {
                List<string> codeList = new List<string>();
                foreach (DataRow model in list)
                {
                    // A row whose Name equals the localized "none" text is never returned.
                    if (model["Name"].ToString() != Language.Get("Lang.None"))
                    {
                        codeList.Add(model["Name"].ToString());
                    }
                }
                // Names join in row order; ticking "A" and "B" gives "A,B", and ticking nothing
                // gives an empty string.
                Result = string.Join(",", codeList);
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }

            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
        }

        /// <summary>
        /// Closes with a false dialog result and leaves Result as it was.
        /// </summary>
        public void Cancel(Window window)
        {
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public DataTable DataTable { get => _dataTable; set { _dataTable = value; RaisePropertyChanged("DataTable"); } }

        /// <summary>
        /// 保存原始数据(因为当点击筛选查询的时候，能使所有数据还原成最开始的数据)
        /// </summary>
        public DataTable SaveData { get => _saveData; set { _saveData = value; RaisePropertyChanged("SaveData"); } }

        private DataTable _dataTable;
        private DataTable _saveData;

        public DataRow Row { get => _row; set { _row = value; RaisePropertyChanged("Row"); } }

        private DataRow _row;

        public string Result { get => _result; set { _result = value; RaisePropertyChanged("Result"); } }

        private string _result;
    }
}
