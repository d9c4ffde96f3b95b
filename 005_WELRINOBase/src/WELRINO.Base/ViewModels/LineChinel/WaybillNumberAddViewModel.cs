/*
 * Dialog view model that posts one waybill number with its express model code to the server. When
 * the server reports success, it closes the dialog with a positive result. The window is passed in
 * as the parameter of both commands, so the view model holds no reference to it between calls.
 */
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.LineChinel
{
   public class WaybillNumberAddViewModel: NotificationObject
    {
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        string _waybillNum;
        public string WaybillNum { get { return _waybillNum; } set { _waybillNum = value; this.RaisePropertyChanged("WaybillNum"); } }
        private string _expressModelCode;
        public string ExpressModelCode { get => _expressModelCode; set { _expressModelCode = value;
                this.RaisePropertyChanged("ExpressModelCode");
            } } 

        public WaybillNumberAddViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        public void Add(Window win) 
        {
            try
            {
                // Both values are required and checked in order, model code first; blank or
                // whitespace-only text is rejected before any request is made.
                var param = new {modelCode=Converter.Convert<string>(ExpressModelCode), waybillNum = Converter.Convert<string>(WaybillNum) };
                if (string.IsNullOrWhiteSpace(param.modelCode))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required","Lang.ExpressModel"));
                    return;
                }
                if (string.IsNullOrWhiteSpace(param.waybillNum))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WaybillNumber"));
                    return;
                }
                string waybillnummodel = JsonConvert.SerializeObject(param);
                // Posts the two fields as JSON under the keys modelCode and waybillNum.
                var result = DataRequest.Post<int?>("/waybillnumber/add", waybillnummodel,300000);
                if (result.Status== "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));                   
                    // Setting DialogResult closes a window shown with ShowDialog and returns true
                    // to the caller; on failure the dialog stays open so the input can be
                    // corrected.
                    win.DialogResult = true;
                }
                else
                {                    
                    MessageBox.Show(Language.Get("Lang.SaveFailed") +":"+ result.Message);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the request, is shown as a message and leaves
                // the dialog open.
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
