/*
 * Backs a client picker: it loads clients with status 2 and a name, sorted by pinyin, keeps those
 * whose name or manager name contains the keywords, and hands the ticked rows back to the
 * ClientSelectWindow. Both LoadedCommand and FilterCommand run Loaded, so every filter re-queries
 * the database instead of filtering a cached copy. Loaded copies matching rows into a clone of the
 * fixed _template layout on a background worker, with IsLoading set around the work. OK then
 * writes the selected ids, names and rows onto the window's properties and sets its dialog result.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels
{
    public class ClientSelectWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 基楚SQL
        /// </summary>
        private string _baseSql;

        /// <summary>
        /// 数据
        /// </summary>
        private DataTable _data;

        /// <summary>
        /// 查询关键词
        /// </summary>
        private string _keyWords;

        /// <summary>
        /// 是否正在加载
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// 定义Grid的结构
        /// </summary>
        private DataTable _template;

        public DelegateCommand LoadedCommand { get; private set; }

        public DelegateCommand FilterCommand { get; private set; }

        public DelegateCommand<ClientSelectWindow> OKCommand { get; private set; }

        public DelegateCommand<ClientSelectWindow> CancelCommand { get; private set; }

        /// <summary>
        /// 基楚SQL
        /// </summary>
        public string BaseSql
        {
            get => _baseSql;
            set
            {
                _baseSql = value;
                RaisePropertyChanged(nameof(BaseSql));
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public DataTable Data
        {
            get => _data;
            set
            {
                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// 查询关键词
        /// </summary>
        public string KeyWords
        {
            get => _keyWords;
            set
            {
                _keyWords = value;
                RaisePropertyChanged(nameof(KeyWords));
            }
        }

        /// <summary>
        /// 是否正在加载
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public ClientSelectWindowViewModel()
        {
            // BaseSql is always empty at this point, so the default statement is always installed;
            // the nlssort call orders names by Chinese pinyin.
            if (string.IsNullOrEmpty(BaseSql))
            {
                BaseSql = @"  select u.id, u.name, u.manager_name, u.create_date
                                   from t_client u
                                  where u.status = 2
                                    and u.name is not null
                                  order by nlssort(u.name, 'NLS_SORT=SCHINESE_PINYIN_M')";
            }
            LoadedCommand = new DelegateCommand(Loaded);
            FilterCommand = new DelegateCommand(Loaded);
            OKCommand = new DelegateCommand<ClientSelectWindow>(OK);
            CancelCommand = new DelegateCommand<ClientSelectWindow>(Cancel);

            _template = new DataTable();
            _template.Columns.Add("ID", typeof(int));
            _template.Columns.Add("NAME", typeof(string));

            // EMAIL and MOBLIE_PHONE are part of the layout, but Loaded never fills them, so they
            // stay empty in every row.
            _template.Columns.Add("EMAIL", typeof(string));
            _template.Columns.Add("MOBLIE_PHONE", typeof(string));

            _template.Columns.Add("MANAGER_NAME", typeof(string));
            _template.Columns.Add("CREATE_DATE", typeof(string));
            _template.Columns.Add("IsSelected", typeof(bool));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Loaded()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    IsLoading = true;
                    // Clone copies columns only, giving an empty table with the template layout.
                    DataTable data = _template.Clone();
                    DataTable table = DataRequest.Query(BaseSql, true);
                    // A null keyword becomes "", which passes every row through the filter below.
                    string keyWords = KeyWords == null ? "" : KeyWords.Trim();
                    foreach (DataRow row in table.Rows)
                    {
                        string name = row["NAME"]?.ToString() ?? "";
                        string managerName = row["MANAGER_NAME"]?.ToString() ?? "";

                        // The match is a case-insensitive substring test; for example "li"
                        // uppercases to "LI" and matches a name "Li Ming" or a manager "Oli".
                        if (string.IsNullOrWhiteSpace(keyWords) ||
                            name.ToUpper().IndexOf(keyWords.ToUpper()) >= 0 ||
                            managerName.ToUpper().IndexOf(keyWords.ToUpper()) >= 0
                        )
                        {
                            DataRow _row = data.NewRow();
                            _row["ID"] = row["ID"];
                            _row["NAME"] = row["NAME"];
                            _row["MANAGER_NAME"] = row["MANAGER_NAME"];
                            // Dates are stored as text in yyyy-MM-dd form, since the template
                            // column is a string; a null or DBNull date becomes "".
                            _row["CREATE_DATE"] = row["CREATE_DATE"] == null || row["CREATE_DATE"] == DBNull.Value ? "" : ((DateTime)row["CREATE_DATE"]).ToString("yyyy-MM-dd");
                            // Every loaded row starts unticked, so ticks from an earlier load do
                            // not survive a new filter.
                            _row["IsSelected"] = false;
                            data.Rows.Add(_row);
                        }
                    }
                    // Data is replaced only after the whole table is built; on an exception the
                    // message box shows and the old Data stays.
                    Data = data;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                IsLoading = false;
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// 设置返回值
        /// </summary>
        public void OK(ClientSelectWindow win)
        {
            // With nothing loaded, OK does nothing and the dialog stays open.
            if (Data == null) return;

            win.MultipleClientId = new List<int?>();
            win.MultipleClientName = new List<string>();
            win.MultipleReturnRow = new List<DataRow>();

            foreach (DataRow row in Data.Rows)
            {
                int? id = Converter.Convert<int?>(row["ID"]);
                string name = Converter.Convert<string>(row["NAME"]) ?? "";
                bool? isSelected = Converter.Convert<bool?>(row["IsSelected"]);
                // Rows whose IsSelected does not convert to a bool are skipped along with unticked
                // ones.
                if (isSelected != null)
                {
                    if (isSelected == true)
                    {
                        win.MultipleClientId.Add(id);
                        win.MultipleClientName.Add(name);
                        win.MultipleReturnRow.Add(row);
                    }
                }
            }

            // The first selected row in grid order becomes the single-selection result; with none
            // selected ClientId and ClientName are cleared.
            if (win.MultipleClientId.Count > 0)
            {
                win.ClientId = win.MultipleClientId[0];
                win.ClientName = win.MultipleClientName[0];
                win.ReturnRow = win.MultipleReturnRow[0];
            }
            else
            {

                win.ClientId = null;
                win.ClientName = null;
            }

            // Setting DialogResult on a window shown with ShowDialog closes it, so no separate
            // Close call is made.
            win.DialogResult = true;
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel(Window win)
        {
            try
            {
                win?.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
