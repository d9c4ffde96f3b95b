/*
 * Backs a multi-select dialog of service providers. The constructor calls
 * ServiceProviderData.ProvideValue twice, putting one result in SaveData as the full list and the
 * other in DataTable for display. FilterCommand runs Loaded on a background worker. Loaded narrows
 * DataTable to providers whose Name contains KeyWords, or restores SaveData when the keywords are
 * blank. OK joins the ids and names of the ticked entries in DataTable into comma-separated
 * ResultId and ResultName, then closes the window with DialogResult true.
 */
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels.WIN
{
    public class ServiceProviderSelectedViewModel : NotificationObject
    {
        #region 分页

        #region 属性
        private IList<ServiceProviderModel> _serviceProviderData;
        /// <summary> 数据集 </summary>
        public IList<ServiceProviderModel> ServiceProviderData
        {
            get { return this._serviceProviderData; }
            set
            {
                this._serviceProviderData = value;
                this.RaisePropertyChanged("ServiceProviderData");
            }
        }

        private string _KeyWords;

        public string KeyWords
        {
            get { return _KeyWords; }
            set { _KeyWords = value; RaisePropertyChanged("KeyWords"); }
        }

        #endregion

        #region 构造函数
        public ServiceProviderSelectedViewModel()
        {
            this.OKCommand = new DelegateCommand<Window>(OK);
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
            FilterCommand = new DelegateCommand(Loaded);

            //初始化数据
            ServiceProviderData serviceProviderData = new ServiceProviderData();
            // Optional is set before either ProvideValue call, so both lists are built with that
            // setting.
            serviceProviderData.Optional = true;
            this.DataTable = serviceProviderData.ProvideValue();
            this.SaveData = serviceProviderData.ProvideValue();
        }
        #endregion

        #region 方法
        public System.Windows.Window Win { get; set; }

  

        public void Loaded()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    // Null keywords become empty and spaces are trimmed, so input of only spaces
                    // restores the full list.
                    string keyWords = (KeyWords == null ? "" : KeyWords.Trim()).ToString();
                    if (string.IsNullOrEmpty(keyWords))
                    {
                        DataTable = SaveData;
                    }
                    else
                    {
                        // Contains(string) is ordinal and case-sensitive, so ab does not match AB.
                        // The result is a new list and SaveData is not modified, so clearing the
                        // keywords brings every provider back.
                        DataTable = SaveData.Where(p => p.Name.Contains(KeyWords)).ToList();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {

            };
            worker.RunWorkerAsync();
        }

        public void OK(Window window)
        {
            // Only entries in the current, possibly filtered, DataTable are read. A provider
            // ticked earlier but hidden by the filter is not part of the result.
            List<ServiceProviderModel> list = this.DataTable.Where(a => a.IsSelected == true).ToList();

            if (list != null)
            {
                List<string> ids = new List<string>();
                List<string> names = new List<string>();

                foreach(ServiceProviderModel model in list)
                {
                    // The entry whose Name equals the localized Lang.None text is skipped. Ticking
                    // only that entry therefore yields empty ResultId and ResultName.
                    if (model.Name != Language.Get("Lang.None"))
                    {
                        ids.Add(model.Id.ToString());
                        names.Add(model.Name);
                    }
                }

                // Ids and names are joined in list order, e.g. providers 3 "A" and 7 "B" give
                // ResultId "3,7" and ResultName "A,B".
                this.ResultId = string.Join(",", ids);
                this.ResultName = string.Join(",", names);

                // With a null window the results are still set, but nothing is closed.
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                    return;
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
        }

        public void Cancel(Window window)
        {
            if (window != null)
            {
                // DialogResult false ends a modal dialog. ResultId and ResultName keep any values
                // set by an earlier OK.
                window.DialogResult = false;
                window.Close();
            }

        }

        private IList<ServiceProviderModel> _dataTable;
        public IList<ServiceProviderModel> DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; RaisePropertyChanged("DataTable"); }
        }

        private IList<ServiceProviderModel> _saveData;

        public IList<ServiceProviderModel> SaveData
        {
            get { return _saveData; }
            set { _saveData = value; RaisePropertyChanged("SaveData"); }
        }
        #endregion
        #region 公开的成员
        #region 查询
        public DelegateCommand FilterCommand { get; private set; }
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }



        private string _resultId;

        public string ResultId
        {
            get { return _resultId; }
            set { _resultId = value; RaisePropertyChanged("ResultId"); }
        }

        private string _resultName;

        public string ResultName
        {
            get { return _resultName; }
            set { _resultName = value; RaisePropertyChanged("ResultName"); }
        }

        #endregion
    }
    #endregion
    #endregion
}
