/*
 * Drives a print options dialog: the label names for a given Type, plus paper size and order
 * source choices held as bool flags bound to the view. QueryCommand runs Query, which loads the
 * names from t_label into DataTable and exposes them as the DataView Data. OKCommand turns the
 * flags into two string codes, PaperSize and OrderSource, and closes the window with a true dialog
 * result. The four ...Visi properties hold Visibility names as strings, all starting as
 * "Collapsed", for the host to show or hide each section of the view.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Data;
using System.Windows;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels
{
    public class PrintViewModel : NotificationObject
    {
        /// <summary>
        /// 标签名称
        /// </summary>
        private string _lableName;

        /// <summary>
        /// 类型
        /// </summary>
        private string _type;

        /// <summary>
        /// 绑定数据
        /// </summary>
        private DataTable _dataTable;

        private DataView _data;

        /// <summary>
        /// 打印份数
        /// </summary>
        private int? _printNum;

        /// <summary>
        /// 小票
        /// </summary>
        private bool _thermalPaper = true;

        /// <summary>
        /// A4
        /// </summary>
        private bool _a4;

        /// <summary>
        /// 预订单
        /// </summary>
        private bool _orderPre = true;

        /// <summary>
        /// 正式单
        /// </summary>
        private bool _officialOrder;

        /// <summary>
        /// 预订单先进先出
        /// </summary>
        private bool _orderPreFirst;

        /// <summary>
        /// 正式单先进先出
        /// </summary>
        private bool _officialOrderFirst;
        #region Visible
        /// <summary>
        /// These are Visibility names as text; a binding to a Visibility property converts
        /// "Collapsed" or "Visible" to the enum value.
        /// </summary>
        private string _paperSizeVisi = "Collapsed";
        private string _orderVisi = "Collapsed";
        private string _printTempleteVisi = "Collapsed";
        private string _printNumVisi = "Collapsed";



        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }


        /// <summary>
        /// 纸张大小模块可见否
        /// </summary>
        public string PaperSizeVisi { get => _paperSizeVisi; set { _paperSizeVisi = value; RaisePropertyChanged("PaperSizeVisi"); } }

        /// <summary>
        /// 单据类型模块
        /// </summary>
        public string OrderVisi { get => _orderVisi; set { _orderVisi = value; RaisePropertyChanged("OrderVisi"); } }
        /// <summary>
        /// 打印模块
        /// </summary>
        public string PrintTempleteVisi { get => _printTempleteVisi; set { _printTempleteVisi = value; RaisePropertyChanged("PrintTempleteVisi"); } }
        /// <summary>
        /// 数量模块
        /// </summary>
        public string PrintNumVisi { get => _printNumVisi; set { _printNumVisi = value; RaisePropertyChanged("PrintNumVisi"); } }

        #endregion Visible
        /// <summary>
        /// 标签名称
        /// </summary>
        public string LableName
        {
            get => _lableName;
            set
            {
                _lableName = value;
                RaisePropertyChanged(nameof(LableName));
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        public DataTable DataTable { get => _dataTable; set { _dataTable = value; RaisePropertyChanged("MyProperty"); } }

        /// <summary>
        /// A view over DataTable, set after each query; bindings read rows through it.
        /// </summary>
        public DataView Data { get => _data; set { _data = value; RaisePropertyChanged("Data"); } }

        /// <summary>
        /// 小票
        /// </summary>
        public bool ThermalPaper { get => _thermalPaper; set { _thermalPaper = value; RaisePropertyChanged("ThermalPaper"); } }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int? PrintNum
        {
            get => _printNum;
            set
            {
                _printNum = value;
                RaisePropertyChanged(nameof(PrintNum));
            }
        }

        /// <summary>
        /// A4
        /// </summary>
        public bool A4 { get => _a4; set { _a4 = value; RaisePropertyChanged("A4"); } }

        /// <summary>
        /// 预订单
        /// </summary>
        public bool OrderPre { get => _orderPre; set { _orderPre = value; RaisePropertyChanged("OrderPre"); } }

        /// <summary>
        /// 正式单
        /// </summary>
        public bool OfficialOrder { get => _officialOrder; set { _officialOrder = value; RaisePropertyChanged("OfficialOrder"); } }

        /// <summary>
        /// 预订单先进先出
        /// </summary>
        public bool OrderPreFirst { get => _orderPreFirst; set { _orderPreFirst = value; RaisePropertyChanged("OrderPreFirst"); } }

        /// <summary>
        /// 正式单先进先出
        /// </summary>
        public bool OfficialOrderFirst { get => _officialOrderFirst; set { _officialOrderFirst = value; RaisePropertyChanged("OfficialOrderFirst"); } }

        public PrintViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            OKCommand = new DelegateCommand<Window>(OK);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// An empty or null Type skips the query and leaves DataTable and Data as they were.
        /// </summary>
        public void Query()
        {
            if (!string.IsNullOrEmpty(this.Type))
            {
                try
                {
                    // Type is spliced into the SQL with each single quote doubled, so O'Brien
                    // becomes 'O''Brien' and stays one string literal.
                    string baseSql = $@"select name from t_label where type='{this.Type.Replace("'", "''")}'";
                    DataTable = DataRequest.Query(baseSql, DataColumnUtils.IsSelectedDefaultFalse);
                    Data = DataTable.AsDataView();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }






        /// <summary>
        /// 返回选中结果
        /// </summary>
        public void OK(Window win)
        {
            try
            {
                //返回纸张大小
                if (ThermalPaper == true)
                {
                    PaperSize = @"THERMAL_PAPER";
                }
                if (A4 == true)
                {
                    PaperSize = @"A4_PAPER";
                }
                //返回环保单据类型
                if (OrderPre == true)
                {
                    OrderSource = @"ORDER_PER";
                }
                if (OfficialOrder == true)
                {
                    OrderSource = @"ORDER";
                }
                if (OrderPreFirst == true)
                {
                    OrderSource = @"ORDER_PER_FIRST";
                }
                if (OfficialOrderFirst == true)
                {
                    OrderSource = @"ORDER_FIRST";
                }

                // win must not be null here; a null window throws and the error is shown in a
                // message box.
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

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

        /// <summary>
        /// 纸张大小(小票、A4)
        /// </summary>
        public string PaperSize { get => _paperSize; set { _paperSize = value; RaisePropertyChanged("PaperSize"); } }
        private string _paperSize;

        /// <summary>
        /// 单据类型(预订单、正式单、预订单先进先出、正式单先进先出)
        /// </summary>
        public string OrderSource { get => _orderSource; set { _orderSource = value; RaisePropertyChanged("OrderSource"); } }
        private string _orderSource;
    }
}
