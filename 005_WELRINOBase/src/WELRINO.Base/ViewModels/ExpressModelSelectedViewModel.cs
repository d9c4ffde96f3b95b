/*
 * Backs a dialog for picking express models: it loads the rows returned by BaseSql (by default
 * every row of t_express_model), filters them in memory, and reports the codes and names of the
 * ticked rows. LoadedCommand runs Query, which puts the same list, headed by a localized "none"
 * entry, into both DataTable (bound for display) and SaveData (the source for filtering).
 * FilterCommand runs Loaded, which rebuilds DataTable from SaveData on a background worker. OK
 * reads the IsSelected flags of whatever DataTable holds and closes the window with a true dialog
 * result.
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
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels
{
    public class ExpressModelSelectedViewModel : NotificationObject
    {
        /// <summary>
        /// 基础查询
        /// </summary>
        private string _baseSql;

        /// <summary>
        /// 查询条件
        /// </summary>
        private string _keyWords;
        /// <summary>
        /// Rows currently shown; replaced wholesale by Query and by each filter run, never edited
        /// in place.
        /// </summary>
        private IList<ExpressModel> _dataTable;

        /// <summary>
        /// 保存原始数据(因为当点击筛选查询的时候，能使所有数据还原成最开始的数据)
        /// </summary>
        private IList<ExpressModel> _saveData;

        private string _resultCode;
        private string _resultName;

        /// <summary>
        /// 筛选查询命令
        /// </summary>
        public DelegateCommand FilterCommand { get; private set; }

        /// <summary>
        /// 命令
        /// </summary>
        public DelegateCommand<Window> OKCommand { get; private set; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; private set; }

        ///<summary>
        ///窗口加载命令
        ///</summary>
        public DelegateCommand LoadedCommand { get; private set; }

        public string BaseSql { get => _baseSql; set { _baseSql = value; RaisePropertyChanged("BaseSql"); } }

        public string KeyWords { get => _keyWords; set { _keyWords = value; RaisePropertyChanged("KeyWords"); } }

        /// <summary>
        /// BaseSql is always null here, so the default query is always installed; a caller can
        /// still assign BaseSql afterwards, before Query runs.
        /// </summary>
        public ExpressModelSelectedViewModel()
        {
            if (string.IsNullOrEmpty(BaseSql))
            {
                BaseSql = "select * from t_express_model";
            }

            // The command names and handlers cross over: LoadedCommand runs Query (database load)
            // and FilterCommand runs Loaded (in-memory filter).
            OKCommand = new DelegateCommand<Window>(OK);
            LoadedCommand = new DelegateCommand(Query);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            FilterCommand = new DelegateCommand(Loaded);
        }

        /// <summary>
        /// 界面
        /// </summary>
        public Window Win { get; set; }

        /// <summary>
        /// 查询渠道
        /// </summary>
        public void Query()
        {
            // No parameters are bound, so BaseSql must be a complete statement.
            IList<ExpressModel> aq = DataRequest.QueryList<ExpressModel>(BaseSql, null);
            // The placeholder has only a Name, so it has no Code and is dropped by the code
            // filter; OK recognizes it by this same localized name.
            aq.Insert(0, new ExpressModel() { Name = Language.Get("Lang.None") });
            DataTable = aq;
            // SaveData and DataTable refer to one list instance, so ticks made on the shown rows
            // are also present in SaveData when a filter later restores or narrows it.
            SaveData = aq;
        }

        /// <summary>
        /// 筛选
        /// </summary>
        public void Loaded()
        {
            // The filter runs on a worker thread and assigns DataTable from there; the completion
            // handler does nothing.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    // KeyWords must not be null here; Trim on null throws, and the empty catch
                    // below swallows the exception, leaving DataTable unchanged.
                    if (string.IsNullOrWhiteSpace(KeyWords.Trim()))
                    {
                        DataTable = SaveData;
                    }
                    char[] chars = KeyWords.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        // Characters in the range U+4E00 to U+9FBB (CJK ideographs) select a match
                        // on Name with the keywords exactly as typed.
                        if (chars[i] >= 0x4e00 && chars[i] <= 0x9fbb)
                        {
                            DataTable = SaveData.Where(p => p.Name.Contains(KeyWords)).ToList();
                        }
                        else
                        {
                            // Any other character selects a match on Code, with the keywords
                            // uppercased and trimmed; for example "sf" matches a Code containing
                            // "SF", and rows with an empty Code are skipped.
                            DataTable = SaveData.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(KeyWords.ToUpper().Trim())).ToList();
                        }
                    }
                }
                catch
                {
                }
            };
            bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            { };
            bw.RunWorkerAsync();
        }
        /// <summary>
        /// 获取值得时候
        /// </summary>
        /// <param name="window"></param>
        public void OK(Window window)
        {
            // Only rows in the current DataTable count, so a row ticked but hidden by a filter is
            // not returned.
            List<ExpressModel> list = DataTable.Where(a => a.IsSelected).ToList();
            if (list != null)
            {
                List<string> codeList = new List<string>();
                List<string> nameList = new List<string>();
                foreach (ExpressModel model in list)
                {
                    // The "none" placeholder is excluded by comparing names with the same
                    // localized text used when it was inserted.
                    if (model.Name != Language.Get("Lang.None"))
                    {
                        codeList.Add(model.Code);
                        nameList.Add(model.Name);
                    }
                }
                // Results are comma-joined in row order; ticking codes A and B gives ResultCode
                // "A,B", and ticking nothing gives empty strings.
                ResultCode = string.Join(",", codeList);
                ResultName = string.Join(",", nameList);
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
        /// Closes with a false dialog result and leaves ResultCode and ResultName untouched.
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
        public IList<ExpressModel> DataTable { get => _dataTable; set { _dataTable = value; RaisePropertyChanged("DataTable"); } }

        /// <summary>
        /// 保存原始数据(因为当点击筛选查询的时候，能使所有数据还原成最开始的数据)
        /// </summary>
        public IList<ExpressModel> SaveData { get => _saveData; set { _saveData = value; RaisePropertyChanged("SaveData"); } }

        public string ResultCode { get => _resultCode; set { _resultCode = value; RaisePropertyChanged("ResultCode"); } }

        public string ResultName { get => _resultName; set { _resultName = value; RaisePropertyChanged("ResultName"); } }
    }
}
