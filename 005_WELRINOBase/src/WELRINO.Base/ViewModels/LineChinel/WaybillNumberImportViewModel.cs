/*
 * A view model for entering waybill numbers, either typed as CRLF-separated text or imported from
 * an Excel sheet, and posting them in batches to the server under a chosen express model code.
 * BatchImport fills OrederNumbers from the sheet. Save splits that text, posts it in chunks of up
 * to 1000, and records every number the server reports as failed into DataTable, which the view
 * shows with the Reason column. Init must run first, because it creates the DataTable that both
 * BatchImport and Save write to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Common.Utils;
using Common.Export;
using Newtonsoft.Json;

namespace WELRINO.Base.ViewModels.LineChinel
{
    /// <summary>
    /// Exposes its actions as Prism DelegateCommands, and each property raises change notification
    /// so the bound view refreshes.
    /// </summary>
    class WaybillNumberImportViewModel : NotificationObject
    {
        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand BatchImportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }

        DataTable _dataTable;
        public DataTable DataTable { get { return _dataTable; } set { _dataTable = value; this.RaisePropertyChanged("DataTable"); } }
        private string _expressModelCode;
        public string ExpressModelCode { get => _expressModelCode; set { _expressModelCode = value; this.RaisePropertyChanged("ExpressModelCode"); } }
        private string _orederNumbers;
        /// <summary>
        /// Holds one waybill number per line. Save splits on "\r\n" only, so lines separated by a
        /// bare "\n" stay joined as one number.
        /// </summary>
        public string OrederNumbers { get => _orederNumbers; set { _orederNumbers = value; this.RaisePropertyChanged("OrederNumbers"); } }
        private int _totalNumber;
        public int TotalNumber { get => _totalNumber; set { _totalNumber = value; this.RaisePropertyChanged("TotalNumber"); } }
        private int _saveSuccessNumber;
        public int SaveSuccessNumber { get => _saveSuccessNumber; set { _saveSuccessNumber = value; this.RaisePropertyChanged("SaveSuccessNumber"); } }
        private string _excuteType;
        public string ExcuteType { get => _excuteType; set { _excuteType = value; this.RaisePropertyChanged("ExcuteType"); } }
        private int _saveFailedNumber;
        public int SaveFailedNumber { get => _saveFailedNumber; set { _saveFailedNumber = value; this.RaisePropertyChanged("SaveFailedNumber"); } }

        public WaybillNumberImportViewModel()
        {
            InitCommand = new DelegateCommand(Init);
            BatchImportCommand = new DelegateCommand(BatchImport);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            SaveCommand = new DelegateCommand(Save);
            
        }

        public void Init()
        {
           
            DataTable = new DataTable();
            DataTable.Columns.Add("OrderNumber");
            DataTable.Columns.Add("Reason");
            // Adds the selection column from DataColumnUtils, which lets rows in the bound grid be
            // selected.
            DataTable.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
        }
        /// <summary>
        /// Resets the counters and failure rows before any check, so a run that stops early for a
        /// missing model code still shows zeros.
        /// </summary>
        private void Save()
        {
            DataTable?.Clear();
            this.SaveFailedNumber = 0;
            this.SaveSuccessNumber = 0;
            this.TotalNumber = 0;
            if (string.IsNullOrEmpty(this.ExpressModelCode))
            {

                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.ExpressModel"));
                return;
            }
            
            int n = 1;
            int nEach = 1000;
            ExcuteType = Language.Get("Lang.Excuting");
            // Empty lines are dropped, so blank lines between numbers are not counted in
            // TotalNumber.
            var orederNumberList = (this.OrederNumbers ?? "").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            this.TotalNumber = orederNumberList.Length;
            // Rounds up to the number of batches. For example, 2500 numbers with nEach 1000 give
            // 2.5, which rounds to 3 batches.
            n = (int)Math.Ceiling((double)TotalNumber / nEach);

            for (int i = 1; i < n + 1; i++)
            {
                string orders = "";
                // Batch i covers indexes from 1000·(i−1) up to, but not including, 1000·i. In the
                // example, batch 3 starts at 2000 and breaks at 2500.
                for (int j = nEach * (i - 1); j < nEach * i; j++)
                {
                    if (j >= TotalNumber)
                    {
                        break;
                    }
                    orders += orederNumberList[j] + "\r\n";
                }

                // Trims the trailing "\r\n" left by the loop, so the request body has no empty
                // final line.
                orders = orders.Substring(0, orders.LastIndexOf("\r\n"));

                var param = new { modelCode = this.ExpressModelCode, waybillNum = orders };
                if (string.IsNullOrEmpty(param.waybillNum))
                {
                    return;
                }
                string waybillnummodel = JsonConvert.SerializeObject(param);
                // The reply lists each rejected number as a ReturnData, with the number in Value
                // and the reason in Message.
                var result = DataRequest.Post<List<ReturnData>>("/waybillnumber/addBatch", waybillnummodel,300000);
                //新增成功
                if (result.Status == "success" )
                {                   
                    SaveSuccessNumber += nEach;
                }
                //部分新增成功或者失败
                
                else
                {
                    // With no per-number data, the whole batch is shown as a single row labelled
                    // "All" that carries the server message.
                    if (result.Data == null)
                    {
                        DataRow row = DataTable.NewRow();
                        row["OrderNumber"] = "All";
                        row["Reason"] = Converter.Convert<string>(result.Message);
                        DataTable.Rows.Add(row);
                        this.SaveFailedNumber = TotalNumber;
                        continue;
                    }
                    // Each rejected number becomes its own row and adds one to the failure count.
                    foreach (var errorWaybillnum in result.Data)
                    {
                        DataRow row = DataTable.NewRow();
                        row["OrderNumber"] = Converter.Convert<string>(errorWaybillnum.Value);
                        row["Reason"] = Converter.Convert<string>(errorWaybillnum.Message);
                        DataTable.Rows.Add(row);
                        SaveFailedNumber += 1;
                    }

                }                
                
            }
            // The success count is recomputed here from the total and the failures, replacing the
            // value built up inside the loop.
            this.SaveSuccessNumber = TotalNumber - SaveFailedNumber;
            ExcuteType = Language.Get("Lang.RunCompelete");

        }

        private void DownloadTemplate()
        {
            List<ExcelGridTextColumn> c1 = new List<ExcelGridTextColumn>()
            {
                new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"),"WAYBILL_NUM"),


            };
            ExportUtils.DownloadTemplate(c1, Language.Get("Lang.NumberTemplate"));

        }

        /// <summary>
        /// Clears the previous results and rebuilds OrederNumbers from the sheet. Save still has to
        /// be run to submit the numbers.
        /// </summary>
        private void BatchImport()
        {
            TotalNumber = 0;
            ExcuteType = "";
            SaveFailedNumber = 0;
            SaveSuccessNumber = 0;
            DataTable.Clear();
            string errorReason = string.Empty;

            Dictionary<string, string> b = new Dictionary<string, string>();
            // Maps the localized header of the template column to the key WAYBILL_NUM. This
            // matches the column that DownloadTemplate writes.
            b.Add(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM");
           
            try
            {
                DataTable dt = ExportUtils.ImportExcel(b);

                OrederNumbers = "";
                foreach (DataRow row in dt.Rows)
                {

                    if (string.IsNullOrWhiteSpace(row["WAYBILL_NUM"].ToString()))
                    {
                        // Each blank cell adds one message to the list, shown together after the
                        // loop, and the row is left out of the total.
                        errorReason += (Language.Get("Lang.Alert.NotExist", "Lang.WaybillNumber") + "\r");
                        continue;
                    }
                    // Uses the same "\r\n" separator that Save splits on.
                    OrederNumbers += row["WAYBILL_NUM"].ToString() + "\r\n";

                    TotalNumber += 1;
                }
                if (!string.IsNullOrEmpty(errorReason))
                {
                    MessageBox.Show(errorReason);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
    }

    /// <summary>
    /// The per-number result item that Save reads from the addBatch reply.
    /// </summary>
    public class ReturnData
    {        
        public string Code { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
    }
}
