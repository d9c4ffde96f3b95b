/*
 * Backs the edit dialog for one compensation record, identified by ClientId and GoodsId, which the
 * list view model sets before showing the window. Query loads the record's stored value and memo
 * into Data and puts the memo into the HTML editor passed to it. Save reads the editor's HTML,
 * takes the value from Data, checks that both are non-blank, and posts a one-element list to the
 * same "/goodsCompensation/update" endpoint the Excel import uses. Save returns early while Data
 * is null, so Query has to run first.
 */
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Models;
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Smith.WPF.HtmlEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerCompensationUpdateViewModel : NotificationObject
    {
        /// <summary>
        /// Bindable memo text; Save reads the memo from the editor passed to it, not from this
        /// property.
        /// </summary>
        private string _contentHtml;
        /// <summary>
        /// 评定依据（文本类型）
        /// </summary>
        public string ContentHtml
        {
            get { return _contentHtml; }
            set
            {
                this._contentHtml = value;
                this.RaisePropertyChanged("ContentHtml");
            }
        }
        private int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }

            set
            {
                this._clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        private string _htmlEditor;
        /// <summary>
        /// Memo copied from the selected list row. Query and Save take the memo from the database
        /// and the editor instead.
        /// </summary>
        public string HtmlEditor
        {
            get { return _htmlEditor; }

            set
            {
                this._htmlEditor = value;
                this.RaisePropertyChanged("HtmlEditor");
            }
        }
        private string _clientName;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }

            set
            {
                this._clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private string _skc;
        /// <summary>
        /// SKU
        /// </summary>
        public string SKU
        {
            get { return _skc; }

            set
            {
                this._skc = value;
                this.RaisePropertyChanged("SKU");
            }
        }
        private string _inventoryQuantity;
        /// <summary>
        /// 库存数量
        /// </summary>
        public string InventoryQuantity
        {
            get { return _inventoryQuantity; }

            set
            {
                this._inventoryQuantity = value;
                this.RaisePropertyChanged("InventoryQuantity");
            }
        }
        private string _totalDeclarePrice;
        /// <summary>
        /// 评定价值
        /// </summary>
        public string TotalDeclarePrice
        {
            get { return _totalDeclarePrice; }

            set
            {
                this._totalDeclarePrice = value;
                this.RaisePropertyChanged("TotalDeclarePrice");
            }
        }
        private string _goodsUrl;
        /// <summary>
        /// 商品链接
        /// </summary>
        public string GoodsUrl
        {
            get { return _goodsUrl; }

            set
            {
                this._goodsUrl = value;
                this.RaisePropertyChanged("GoodsUrl");
            }
        }
        private int? _goodsId;
        /// <summary>
        /// 商品id
        /// </summary>
        public int? GoodsId
        {
            get { return _goodsId; }

            set
            {
                this._goodsId = value;
                this.RaisePropertyChanged("GoodsId");
            }
        }
        private HtmlEditor _editor;
        public HtmlEditor Editor
        {
            get { return _editor; }

            set
            {
                this._editor = value;
                this.RaisePropertyChanged("Editor");
            }
        }
        private Dictionary<string, object> _data;
        /// <summary>
        /// Column-name-to-value map of the record loaded by Query. It stays null until then, and
        /// Save does nothing while it is null.
        /// </summary>
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                this._data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        public DelegateCommand<HtmlEditor> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand<HtmlEditor> QueryCommand { get; private set; }
        /// <summary>
        /// Query and Save take the HTML editor as their command parameter, and Close takes the
        /// window.
        /// </summary>
        public CustomerCompensationUpdateViewModel()
        {
            this.QueryCommand = new DelegateCommand<HtmlEditor>(this.Query);
            this.SaveCommand = new DelegateCommand<HtmlEditor>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }
        /// <summary>
        /// Loads the record for ClientId and GoodsId, with both ids formatted directly into the SQL
        /// text (a null id formats as empty text). A missing MEMO key or a null Data throws inside
        /// the try block and is shown in a message box.
        /// </summary>
        public void Query(HtmlEditor htmlEditor)

        {
            try
            {

                string sql = string.Format(@"select t.renvorio_declare_value, t.memo
                                from tt_goods_compensation t
                                where t.client_id ={0}
                                and t.goods_id = {1}", ClientId, GoodsId);
                Data= DataRequest.QueryDictionary(sql, true);

                // A null memo becomes an empty string, so the editor always gets text.
                htmlEditor.ContentHtml = Data["MEMO"] == null ? "" : Data["MEMO"].ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// Validates and posts the edited record. Success shows a toast and failure shows the
        /// server message, and in both cases the window stays open.
        /// </summary>
        public void Save(HtmlEditor win)
        {
            if (Data == null )
            {
                return;
            }
            try
            {
                
                int? clientId = ClientId.Convert<int?>();
                int? goodsId = GoodsId.Convert<int?>();
                // The memo comes from the editor's current HTML, so edits made in the editor are
                // what gets saved.
                string memo = win.ContentHtml.Convert<string>();
                var tuple = new
                {
                    clientId = clientId,
                    goodsId = goodsId,
                    renvorioDeclareValue = Data["RENVORIO_DECLARE_VALUE"].Convert<string>(),
                    memo = memo,
                };
                // The value is checked first, so a record missing both the value and the memo only
                // reports the value.
                if (string.IsNullOrWhiteSpace(tuple.renvorioDeclareValue))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.AssessedValue"));
                    return;
                }
                if (string.IsNullOrWhiteSpace(tuple.memo))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.EvaluationBasis"));
                    return;
                }
                // Wrapped in a list because the endpoint takes the same array shape that Import
                // posts in bulk.
                string json = JsonConvert.SerializeObject(new List<object> { tuple });
                var result = DataRequest.Post<int?>("/goodsCompensation/update", json, 300000);

                if (result.Status=="success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Closes the window passed as the command parameter without saving.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

    }
}
