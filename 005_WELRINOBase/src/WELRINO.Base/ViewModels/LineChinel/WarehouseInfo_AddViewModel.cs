/*
 * Backs the add-warehouse dialog: Data is a column-name-keyed dictionary that the form binds to,
 * and Add posts its CODE, NAME, MEMO and COUNTRY values as a new depot. The constructor runs
 * Query, which loads the T_DEPOT row matching Id into Data, and then wires SaveCommand to Add.
 * Results of the post, whether success, failure or an exception, are reported by message box, and
 * the window stays open.
 */
using System;
using System.Collections.Generic;
using WELRINO.Base.Include.DataAccess;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.LineChinel
{   /// <summary>
    /// 仓库资料档案新增ViewModel
    /// </summary>
    internal class WarehouseInfo_AddViewModel : NotificationObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarehouseInfo_AddViewModel()
        {
            // Runs before SaveCommand is assigned, while Id still has its default value.
            Query();
            SaveCommand = new DelegateCommand(Add);
            
        }


        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand SaveCommand { get; private set; }


        /// <summary>
        /// ID
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        private int? _id;


        /// <summary>
        /// 数据字典
        /// </summary>
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        /// <summary>
        /// Starts as an empty dictionary, so Data is never null before the first query.
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();


        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            try
            {
                var sql = $@"
                                SELECT T.ID,
                                         T.CODE,
                                         T.NAME,
                                         T.CREATE_USER,
                                         T.CREATE_DATE,
                                         T.MODIFY_USER,
                                         T.MODIFY_DATE,
                                         T.STATUS,
                                         T.MEMO,
                                         T.COUNTRY FROM  T_DEPOT T where t.id=?";
                // Id fills the ? placeholder; any exception is shown, and Data keeps its previous
                // value.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        /// <summary>
        /// 新增
        /// </summary>
        public void Add()
        {
            // Nothing is sent when Data is null. A missing CODE, NAME, MEMO or COUNTRY key throws
            // and is reported by the catch below.
            if (Data != null)
            {
                try
                {
                    // create_user is always sent as the fixed string "sys_user"; no id is
                    // included, which distinguishes the add payload.
                    var data = new
                    {
                        code = Data["CODE"],
                        name = Data["NAME"],
                        create_user = "sys_user",
                        memo = Data["MEMO"],
                        country = Data["COUNTRY"]
                    };
                    var json = JsonConvert.SerializeObject(data);
                    // The same /depot path the list view posts to with an empty body; here the
                    // body carries the new warehouse.
                    var result = DataRequest.Post<int?>("/depot", json, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed") + " " + EH.Parse(result.Message));
                    }
                }
                catch (Exception e)
                {

                    MessageBox.Show(e.Message);
                }
            }
        }
    }
}
