/*
 * Plain data holder for one order's batch-update values: a waybill number, five numbered memo
 * fields plus memo and operMemo, receiver contact and identity fields, and nullable updateType and
 * status. It has no logic, and every field is public and mutable.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Windows;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views;
using WELRINO.Base.Views.WIN;
using WELRINO.Base.Utils;
using Newtonsoft.Json;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    public class UpdateBatch
    {
        public string waybillNum;
        public string memo1;
        public string memo2;
        public string memo3;
        public string memo4;
        public string memo5;
        public string memo;
        public string operMemo;
        public string receiverName;
        public string receiverAddr;
        public string receiverCity;
        public string receiverPostcode;
        public string receiverProvince;
        public string receiverCountry;
        public string receiverPhone;
        public string receiverSms;
        public string receiverIdnumber;
        public string receiverTaxnumber;
        /// <summary>
        /// Nullable, so updateType and status can be left without a value, which a plain int would
        /// not allow.
        /// </summary>
        public int? updateType;
        public int? status;
    }
}
