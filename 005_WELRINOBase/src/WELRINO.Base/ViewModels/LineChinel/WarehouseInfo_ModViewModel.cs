/*
 * Backs the edit-warehouse dialog. The constructor runs Quety to load the T_DEPOT row for Id into
 * Data, then wires UpdateCommand to update and CloseCommand to CloseWindown. update posts the
 * edited values, including ID, to /depot and shows the outcome without closing the window;
 * CloseWindown closes the window passed in. The query uses the Id that is set at the time it runs.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Data;
using WELRINO.Base.Utils;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;

namespace WELRINO.Base.ViewModels.LineChinel
{   /// <summary>
    /// 仓库资料档案修改Viewmodel
    /// </summary>
    public class WarehouseInfo_ModViewModel : NotificationObject
    {/// <summary>
     /// 修改命令
     /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// 数据Id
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
        /// Data字典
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
        private Dictionary<string, object> _data;


        /// <summary>
        /// 构造函数
        /// </summary>
        public WarehouseInfo_ModViewModel()
        {
            // Quety runs inside the constructor, before any Id assigned to the object afterwards.
            Quety();
            UpdateCommand = new DelegateCommand(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }


        /// <summary>
        /// 查询
        /// </summary>
        public void Quety()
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
                // Id fills the ? placeholder. The result replaces Data, and any exception is
                // shown, leaving Data unchanged.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public void update()
        {
            if (Data != null)
            {
                try
                {
                    // Same keys as the add payload plus id taken from the loaded row; create_user
                    // is always "sys_user", and a missing key throws into the catch below.
                    var data = new
                    {
                        id = Data["ID"],
                        code = Data["CODE"],
                        name = Data["NAME"],
                        create_user = "sys_user",
                        memo = Data["MEMO"],
                        country = Data["COUNTRY"]
                    };
                    var json = JsonConvert.SerializeObject(data);
                    // Posts to /depot like the add dialog; the id field in the JSON is what sets
                    // this request apart from an add.
                    var result = DataRequest.Post<int?>("/depot", json, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(result.Message));
                    }
                }
                catch (Exception e)
                {

                    MessageBox.Show(e.Message);
                }
            }
        }
        /// <summary>
        /// Closes the window given as the command parameter.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();

        }


    }
}
