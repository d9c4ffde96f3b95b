/*
 * Manages the area rows of one price list. Query loads every t_area row whose price_id equals Id
 * into the Data table, and flags each row with is_valid when a t_des row has the same name. The
 * user picks a row (Row) and sets a destination (Des), either by typing, where SelectDes filters
 * the destination list, or by PriceSelect copying the row's name. Save then posts the row to
 * /area/add, or Update posts it to /area/update. Delete posts one /area/delete request per row
 * marked IsSelected. Id must be set first, and each successful save or update reloads Data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.LineChinel
{
    /// <summary>
    /// View model behind the price-list area grid; Id is the price list whose areas are shown and
    /// edited.
    /// </summary>
    public class PriceListAreaSettingViewModel : NotificationObject
    {

        /// <summary>
        ///     构造函数
        /// </summary>
        public PriceListAreaSettingViewModel()
        {
            // Both lists are loaded from separate ProvideValue calls: SaveDataDes stays the full
            // destination list, while DataDes is what the dropdown shows and is overwritten by
            // SelectDes with filtered copies of SaveDataDes.
            SaveDataDes = new WELRINO.Base.Data.Destination().ProvideValue();
            DataDes = new WELRINO.Base.Data.Destination().ProvideValue();
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            SaveCommand = new DelegateCommand(Save);
            DeleteCommand = new DelegateCommand(Delete);
            SelectDesCommand = new DelegateCommand(SelectDes);
            UpdateCommand = new DelegateCommand(Update);
            PriceSelectedCommand = new DelegateCommand(PriceSelect);
        }

        /// <summary>
        /// Starts at 1, so Status reads 1 until something assigns it.
        /// </summary>
        private int _status=1;


        public DelegateCommand QueryCommand { get; private set; }


        public DelegateCommand AddCommand { get; private set; }


        public DelegateCommand SaveCommand { get; private set; }


        public DelegateCommand DeleteCommand { get; private set; }


        public DelegateCommand SelectDesCommand { get; private set; }


        public DelegateCommand UpdateCommand { get; private set; }


        public DelegateCommand PriceSelectedCommand { get; private set; }

        /// <summary>
        ///     Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///     名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string _name;


        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        private DataTable _data;


        public DataRowView Row
        {
            get { return _row; }
            set
            {
                // Row changes also raise Editable, because Editable is computed from Row and has
                // no setter of its own to notify bindings.
                _row = value;
                RaisePropertyChanged("Row");
                RaisePropertyChanged("Editable");
            }
        }
        private DataRowView _row;


        /// <summary>
        /// True exactly when a grid row is selected; no other state is checked.
        /// </summary>
        public bool Editable
        {
            get
            {
                if (Row != null)
                    return true;
                return false;
            }
        }


        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }
        private IList<DestinationModel> _dataDes;


        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }
        private IList<DestinationModel> _saveDataDes;


        /// <summary>
        /// Set to true by SelectDes after each filter so the destination dropdown opens with the
        /// new list.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }
        private bool _isDropDownOpen;


        /// <summary>
        /// Destination text; Save and Update send it as the area's name, and SelectDes uses it as
        /// the filter term.
        /// </summary>
        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }
        private string _des;


        public int Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        ///     查询
        /// </summary>
        public void Query()
        {
            // The left join keeps every area of the price list even without a matching
            // destination; is_valid becomes 1 when a t_des row shares the area's name and 0
            // otherwise.
            var sql = $@"
                 SELECT t.area_id,
                        t.name,
                        t.status,
                        t.memo,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.estimated_time,
                        t.price_id,
                        t.WEIGHT_LIMIT,
                        t.LENGTH_LIMIT,
                        t.VOLUME_LIMIT,
                        t.DESCRIPTION,
                        (case when t2.id is null then 0 else 1 end) as is_valid
                        FROM       t_area t
                  left join t_des t2
                    on t.name = t2.name
                 where t.price_id =?
                ";
            // Id fills the single ? placeholder, so Id 0 or an unset Id queries price_id 0. The
            // result replaces Data with a new table, and DataColumnUtils.IsSelectedDefaultFalse is
            // passed alongside, while Delete later reads an IsSelected column from these rows.
            Data = DataRequest.Query(sql, new object[] {Id}, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }


        /// <summary>
        ///     保存
        /// </summary>
        public void Save()
        {
            // With no row selected, Save returns without any message; the checks after this need a
            // destination, a non-zero AREA_ID and a non-zero Id, in that order, and stop at the
            // first that fails.
            if (Row == null)
                return;
            if (string.IsNullOrEmpty(Des))
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Des"));
                return;
            }

            if (Converter.Convert<int>(Row["AREA_ID"].ToString()) == 0)
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Partition"));
                return;
            }

            if (Id == 0)
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.PriceList"));
                return;
            }



            // Des becomes name, and the row's own NAME is sent as memo. The area id and the three
            // limits go through nullable converters, so the payload can carry nulls for them.
            var param = new
            {
                areaId = Converter.Convert<int?>(Row["AREA_ID"]),
                name = Des,
                memo = Row["NAME"] == null ? "" : Row["NAME"].ToString(),
                estimatedTime = Row["ESTIMATED_TIME"] ?? "",
                weightLimit = Converter.Convert<decimal?>(Row["WEIGHT_LIMIT"]),
                lengthLimit = Converter.Convert<decimal?>(Row["LENGTH_LIMIT"]),
                volumeLimit = Converter.Convert<decimal?>(Row["VOLUME_LIMIT"]),
                priceId = Id,
                description = Row["DESCRIPTION"] == null ? "" : Row["DESCRIPTION"].ToString()
            };
            try
            {
                var requestData = JsonConvert.SerializeObject(param);
                // The request is sent synchronously on the calling thread; any exception from
                // serialising or posting is caught below and its message shown.
                var result = DataRequest.Post<int?>("/area/add", requestData, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    // Reloading replaces Data with a new table, so rows added with Add and not yet
                    // saved disappear and the grid shows what the server now holds.
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        /// <summary>
        ///     修改
        /// </summary>
        public void Update()
        {
            // Unlike Save, Update has no early check that a row is selected. It sends the same
            // fields plus the row's STATUS, and it uses non-nullable converters for the area id
            // and limits.
            if (string.IsNullOrEmpty(Des))
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Des"));
                return;
            }
            try
            {

                if (Converter.Convert<int>(Row["AREA_ID"]) == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Partition"));
                    return;
                }

                if (Id == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.PriceList"));
                    return;
                }
                // The limits are converted from their string form to decimal; payload keys mirror
                // Save's, with status added.
                var param = new
                {
                    areaId = Converter.Convert<int>(Row["AREA_ID"]),
                    name = Des,
                    memo = Row["NAME"] == null ? "" : Row["NAME"].ToString(),
                    status= Converter.Convert<int>(Row["STATUS"]),
                    estimatedTime = Row["ESTIMATED_TIME"] == null ? "" : Row["ESTIMATED_TIME"].ToString(),
                    weightLimit = Converter.Convert<decimal>(Row["WEIGHT_LIMIT"].ToString()),
                    lengthLimit = Converter.Convert<decimal>(Row["LENGTH_LIMIT"].ToString()),
                    volumeLimit = Converter.Convert<decimal>(Row["VOLUME_LIMIT"].ToString()),
                    priceId = Id,
                    description = Row["DESCRIPTION"] == null ? "" : Row["DESCRIPTION"].ToString()
                };
                var requestData = JsonConvert.SerializeObject(param);
                var result = DataRequest.Post<int?>("/area/update", requestData, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    Query();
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


        /// <summary>
        ///     目的地选择事件
        /// </summary>
        public void PriceSelect()
        {
            // Copies the selected row's NAME into Des so Save or Update send that name; with no
            // selection nothing changes.
            if (Row != null) Des = Row["NAME"] == null ? "" : Row["NAME"].ToString();
        }


        /// <summary>
        ///     增加子数据
        /// </summary>
        public void Add()
        {
            // Appends an empty row to the loaded table; Data must already exist, so Query has to
            // have run first.
            var row = Data.NewRow();
            Data.Rows.Add(row);
        }

        /// <summary>
        ///     删除子数据
        /// </summary>
        public void Delete()
        {
            var message = "";

            // Without a price list (Id 0) nothing is deleted and no message is shown.
            if (Id == 0)
            {
                return;
            }
            // Marked rows are gathered first because removing rows from Data.Rows while
            // enumerating it with foreach would break the enumeration.
            var delRowList = new List<DataRow>();
            foreach (DataRow item in Data.Rows)
            {
                // Only rows whose IsSelected value equals the string "True" are chosen.
                if (item["IsSelected"].Equals("True"))
                    delRowList.Add(item);
            }
            foreach (var dr in delRowList)
            {

                // Areas are deleted by name within the price list, not by AREA_ID, so the row's
                // NAME must match what the server stores.
                var param = new { areaName = dr["NAME"] == null ? "" : dr["NAME"].ToString(), priceId = Id };
                var requestData = JsonConvert.SerializeObject(param);
                var result = DataRequest.Post<int?>("/area/delete", requestData, 300000);
                if (result.Status == "success")
                {
                    // Only rows the server confirmed are removed locally; failed rows stay in the
                    // grid and their messages are collected.
                    Data.Rows.Remove(dr);
                }
                else
                {
                    message += dr["NAME"] == null ? "" : dr["NAME"].ToString() + " " + EH.Parse(result.Message);
                }
            }
            // All failures are reported together in one message box after every request has been
            // tried.
            if (message != "")
            {
                MessageBox.Show(message);
            }


        }

        private void SelectDes()
        {
            try
            {
                // An empty term restores the full destination list.
                if (Des == "")
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    var ch = Des.ToCharArray();
                    for (int i = 0; i < ch.Length; i++)
                    {
                        // Tests whether the character lies in the CJK unified ideograph range.
                        // Each character reassigns DataDes, so the filter chosen for the last
                        // character is the one that remains. For example, "ab" ends in a Latin
                        // letter and keeps destinations whose Code contains "AB", while a term
                        // ending in a CJK character keeps those whose Name contains the term.
                        var isC = ch[i] >= 0x4e00 && ch[i] <= 0x9fbb;
                        if (isC == true)
                        {
                            DataDes = SaveDataDes.Where(p => p.Name.Contains(Des)).ToList();
                        }
                        else
                        {
                            // Code matching is done on the upper-cased, trimmed term, and
                            // destinations without a code are skipped.
                            DataDes = SaveDataDes
                                .Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim()))
                                .ToList();
                        }
                    }
                }
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        ///     取消
        /// </summary>
        /// <param name="window"></param>
        public void Cancel(Window window)
        {
            // Closes the window passed in; the view model holds no window reference of its own.
            window.Close();
        }
    }

    /// <summary>
    /// Field set mirroring the keys of the /area/add payload that Save builds.
    /// </summary>
    public class AreaAddParam
    {
        public int areaId;
        public string name;
        public string memo;
        public string estimatedTime;
        public decimal weightLimit;
        public decimal lengthLimit;
        public decimal volumeLimit;
        public int priceId;
        public string description;

    }
}
