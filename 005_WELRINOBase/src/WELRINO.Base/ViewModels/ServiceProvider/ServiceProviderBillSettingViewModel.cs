/*
 * Edits the WeightError and CostError values of the serialized OrderInputPreSettingModel in a
 * dialog window. LoadCommand copies both values from the stored model into bindable properties.
 * SaveCommand writes them back, persists through SerializeUtils and closes the dialog with a true
 * result, while CloseCommand only closes the window. If Load has not run, both properties are null
 * and saving stores nulls.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Windows;
using WELRINO.Base.Views.ServiceProvider;
using Language = WELRINO.Base.Data.Language;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    public class ServiceProviderBillSettingViewModel : NotificationObject
    {
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand LoadCommand { get; private set; }
        private decimal? _weightError;
        public decimal? WeightError
        {
            get { return _weightError; }
            set
            {
                _weightError = value;
                RaisePropertyChanged("WeightError");
            }
        }
        private decimal? _costError;
        public decimal? CostError
        {
            get { return _costError; }
            set
            {
                _costError = value;
                RaisePropertyChanged("CostError");
            }
        }
        public ServiceProviderBillSettingViewModel()
        {
            LoadCommand = new DelegateCommand(Load);
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand< Window>(CloseWindown);
        }
        /// <summary>
        /// Any failure while reading the settings is swallowed, so both properties keep their
        /// previous values, which are null on a new instance.
        /// </summary>
        public void Load()
        {
            try
            {
                OrderInputPreSettingModel model = SerializeUtils.Get<OrderInputPreSettingModel>();
                WeightError = model.WeightError;
                CostError = model.CostError;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        public void Add(Window win)
        {
            try
            {
                // The values are set on the object that Get returns, and Save is then called with
                // no argument. On any exception the message text is shown and the window stays
                // open.
                OrderInputPreSettingModel model = SerializeUtils.Get<OrderInputPreSettingModel>();
                model.WeightError = WeightError;
                model.CostError = CostError;
                SerializeUtils.Save<OrderInputPreSettingModel>();
                Toast.Show(Language.Get("Lang.SaveSuccess"));
                // Setting DialogResult on a window opened with ShowDialog closes it and returns
                // true to the opener.
                win.DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
