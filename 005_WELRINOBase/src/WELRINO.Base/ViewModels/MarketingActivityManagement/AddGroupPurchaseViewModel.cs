/*
 * Backs a dialog for creating or editing a group-purchase activity: header fields bound to the
 * form, plus a grid of goods rows held in Data. Query has to run first. It builds Data's columns
 * and, when Id is set, fills the header and the rows from two SQL queries over t_group_activity
 * and t_group_activity_item. AddLine, DeleteLine and UploadImg then edit Data, either directly or
 * through the selected Row. Save turns the header and rows into a JSON body and posts it to an add
 * or an update endpoint, chosen by whether Id is null.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    class AddGroupPurchaseViewModel : NotificationObject
    {

        #region 数据库对应字段
        DataTable _saveData;
        public DataTable SaveData
        {
            get => _saveData;
            set
            {
                _saveData = value; RaisePropertyChanged("SaveData");
            }
        }

        int? _isCanShip;
        public int? IsCanShip
        {
            get => _isCanShip;
            set
            {
                _isCanShip = value; RaisePropertyChanged("IsCanShip");
            }
        }
        long? _id;
        public long? Id
        {
            get => _id;
            set
            {
                _id = value; RaisePropertyChanged("Id");
            }
        }
        int? _clientId;
        public int? ClientId
        {
            get => _clientId;
            set
            {
                _clientId = value; RaisePropertyChanged("ClientId");
            }
        }

        DataTable _data;
        public DataTable Data
        {
            get => _data;
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        string _groupBuyingName;
        public string GroupBuyingName
        {
            get => _groupBuyingName;
            set
            {
                _groupBuyingName = value; RaisePropertyChanged("GroupBuyingName");
            }
        }

        string _titile;
        public string Titile
        {
            get => _titile;
            set
            {
                _titile = value;
                RaisePropertyChanged("Titile");
            }
        }

        /// <summary>
        /// Starts as false. Query sets it to true only when the stored STATUS is "2", and Save maps
        /// true to status 2 and anything else (false or null) to 1.
        /// </summary>
        bool? _status = false;
        public bool? Status
        {
            get => _status;
            set
            {
                _status = value; RaisePropertyChanged("Status");
            }
        }
        string _groupBuyingPrice;
        public string GroupBuyingPrice
        {
            get => _groupBuyingPrice;
            set
            {
                _groupBuyingPrice = value; RaisePropertyChanged("GroupBuyingPrice");
            }
        }
        string _referenceWeight;
        public string ReferenceWeight
        {
            get => _referenceWeight;
            set
            {
                _referenceWeight = value; RaisePropertyChanged("ReferenceWeight");
            }
        }
        string _groupPurchaseProductName;
        public string GroupPurchaseProductName
        {
            get => _groupPurchaseProductName;
            set
            {
                _groupPurchaseProductName = value; RaisePropertyChanged("GroupPurchaseProductName");
            }
        }

        DateTime? _endTime;
        DateTime? _startTime;
        public DateTime? StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value; RaisePropertyChanged("StartTime");
            }
        }
        /// <summary>
        /// The selected grid row, into which UploadImg writes IMG_CODE, IMG_NAME and IMGLIST. It
        /// refers to a row of whichever table was bound when the row was selected.
        /// </summary>
        DataRowView _row;
        public DataRowView Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value; RaisePropertyChanged("EndTime");
            }
        }
        #endregion
        #region 命令
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ChangeDamagesCommand { get; private set; }
        public DelegateCommand UploadImgCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        #endregion

        /// <summary>
        /// Wires the parameterless commands to the grid methods. SaveCommand and CloseCommand take
        /// the dialog Window as their parameter, so Save can set its DialogResult and CloseWindown
        /// can close it.
        /// </summary>
        public AddGroupPurchaseViewModel()
        {
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            AddLineCommand = new DelegateCommand(AddLine);
            QueryCommand = new DelegateCommand(Query);
            UploadImgCommand = new DelegateCommand(UploadImg);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            /*初始化保存命令*/
            SaveCommand = new DelegateCommand<Window>(Save);
    }
        public void UploadImg()
        {

            // Images are uploaded per row, so no file dialog opens until a row is selected.
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseSelectRow"));
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "图片|*.jpg;*.png;*.gif;*.jpeg;*.bmp";  //文件后缀
            bool? result = openFileDialog.ShowDialog();
            if (result == true && !string.IsNullOrEmpty(openFileDialog.SafeFileName))      //打开文件
            {
                List<object> imglist = new List<object>();
                var tmpfile = new
                {
                    fileName = openFileDialog.SafeFileName,
                    contentType = openFileDialog.SafeFileName.Substring(openFileDialog.SafeFileName.IndexOf(".") + 1),
                    base64Data = Convert.ToBase64String(File.ReadAllBytes(openFileDialog.FileName))
                };
                try
                {
                    string param = JsonConvert.SerializeObject(tmpfile);

                    // On success the server's Message becomes the row's IMG_CODE, which Save later
                    // sends as each goods item's img.
                    Result<int?> result1 = DataRequest.Post<int?>("/group/file", param, 300 * 1000);
                    if (result1.Status == "success")
                    {
                        Row["IMG_CODE"] = result1.Message;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result1.Message);
                    }

                }
                catch (Exception)
                { }
                // These assignments run after the try whatever the upload outcome. A failed or
                // thrown upload still shows the file name, while IMG_CODE keeps its previous
                // value.
                imglist.Add(tmpfile);
                Row["IMG_NAME"] = tmpfile.fileName;
                Row["IMGLIST"] = imglist;
                // Reassigning Data to a copy made by DefaultView.ToTable raises the Data change
                // notification, so the grid redraws the edited row. The copy has the same columns
                // and the rows the view shows.
                Data = Data.DefaultView.ToTable();
            }
        }
        public void Save()
        {

        }
        public void AddLine()
        {
            // Needs Data to exist, so Query must have run. IsSelected is set to false here so that
            // DeleteLine can parse it.
            DataRow newRow = Data.NewRow();
            newRow["IsSelected"] = false;
            Data.Rows.Add(newRow);
        }
        public void DeleteLine()
        {
            // Selected rows are gathered first and removed in a second loop, because removing from
            // Rows while enumerating it throws InvalidOperationException.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow showrow in Data.Rows)
            {
                // Every row's IsSelected must hold a boolean. bool.Parse accepts "True" or "False"
                // in any case, and the empty text of an unset cell throws FormatException.
                if (bool.Parse(showrow["IsSelected"].ToString()))
                {
                    rows.Add(showrow);
                }
            }
            foreach (DataRow row in rows)
            {
                Data.Rows.Remove(row);
            }
        }
        public void Query()
        {


            // The table and its columns are rebuilt on every query, before the Id check. A new
            // activity (Id null) therefore still gets an empty grid that AddLine can append to.
            Data = new DataTable();
            Data.Columns.Add("IsSelected", typeof(bool));
            Data.Columns.Add("GOODSNAME", typeof(string));
            Data.Columns.Add("GOODSID", typeof(string));
            Data.Columns.Add("IMG_NAME", typeof(string));
            Data.Columns.Add("IMG_CODE", typeof(string));
            Data.Columns.Add("IMGLIST", typeof(List<object>));


            if (Id == null)
                return;

            // wm_concat joins the category names of all the activity's items into one
            // comma-separated value, which fills GroupPurchaseProductName.
            string sql = string.Format(@"SELECT t.*, (SELECT wm_concat(i.category_name)
                                          FROM t_group_activity_item i
                                         where t.id = i.group_activity_id) category_name
                                            FROM t_group_activity t where t.id={0}", Id);
            DataTable data = DataRequest.Query(sql);

            // One row is expected per id. If several came back, each would overwrite the header
            // fields and the last would win. With no row, the fields keep their current values.
            foreach (DataRow row in data.Rows)
            {
                GroupBuyingName = Converter.Convert<string>(row["GROUP_NAME"].ToString());

                GroupBuyingPrice = Converter.Convert<string>(row["GROUP_PRICE"].ToString());

                ReferenceWeight = Converter.Convert<string>(row["WEIGHT_LIMIT"].ToString());

                GroupPurchaseProductName = Converter.Convert<string>(row["CATEGORY_NAME"].ToString());

                StartTime = Converter.Convert<DateTime?>(row["BEGIN_TIME"]);

                EndTime = Converter.Convert<DateTime?>(row["END_TIME"]);
                // Status is only ever raised to true here and never reset, so a value that is
                // already true stays true for any other STATUS.
                if (row["STATUS"].ToString() == "2")
                {
                    Status = true;
                }
            }
            string sql1 =
                string.Format(
                    @" SELECT i.category_name GOODSNAME,i.image,i.id FROM t_group_activity_item i where i.group_activity_id={0}",
                    Id);
            // DataTable column lookup ignores case when names are unique, so the lower-case
            // aliases image and id are read below as IMAGE and ID.
            DataTable data1 = DataRequest.Query(sql1, DataColumnUtils.IsSelectedDefaultFalse);
            foreach (DataRow row in data1.Rows)
            {
                // create a new line
                DataRow newRow = Data.NewRow();

                // set values
                newRow["GOODSNAME"] = row["GOODSNAME"];
                // GOODSID keeps the item's database id so the update branch of Save can send it as
                // goodsId. Rows added through AddLine have no GOODSID.
                newRow["GOODSID"] = row["ID"];
                newRow["IMG_CODE"] = row["IMAGE"];

                Data.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Both branches run the same check and build the same body. The update branch also adds
        /// the activity id and each row's goodsId, and it posts to /group/activity/update instead
        /// of /group/activity/add.
        /// </summary>
        public void Save(Window win)
        {
            try
            {
                if (this.Id == null)
                {
                    // Only null is rejected, so empty strings pass, and at least one goods row is
                    // required. ReferenceWeight is sent under the name targetNum.
                    if (!(GroupBuyingName != null && GroupBuyingPrice != null && (ReferenceWeight != null) && StartTime != null && EndTime != null && Data.Rows.Count != 0))
                    {
                        MessageBox.Show(Language.Get("Lang.PleaseCompleteInformation"));
                        return;
                    }
                    List<object> goods = new List<object>();
                    foreach (DataRow row in Data.Rows)
                    {
                        var datagoods = new
                        {
                            goodsname = row["GOODSNAME"],
                            img = row["IMG_CODE"],
                        };
                        goods.Add(datagoods);
                    }
                    int i = 1;
                    if (Status == true)
                    {
                        i = 2;
                    }
                    string param = JsonConvert.SerializeObject(new
                    {
                        groupBuyingName = GroupBuyingName,
                        groupBuyingPrice = GroupBuyingPrice,
                        targetNum = ReferenceWeight,
                        beginTime = StartTime,
                        endTime = EndTime,
                        status = i,
                        goods = goods
                    });

                    Result<long?> result1 = DataRequest.Post<long?>("/group/activity/add", param, 300 * 1000);
                    if (result1.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DoSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // returns true to the caller. On failure the dialog stays open and shows
                        // the server message.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result1.Message);
                    }
                }
                else
                {
                    if (!(GroupBuyingName != null && GroupBuyingPrice != null && (ReferenceWeight != null) && StartTime != null && EndTime != null && Data.Rows.Count != 0))
                    {
                        MessageBox.Show(Language.Get("Lang.PleaseCompleteInformation"));
                        return;
                    }
                    List<object> goods = new List<object>();
                    foreach (DataRow row in Data.Rows)
                    {
                        var datagoods = new
                        {
                            goodsId = row["GOODSID"],
                            goodsname = row["GOODSNAME"],
                            img = row["IMG_CODE"],
                        };
                        goods.Add(datagoods);
                    }
                    int i = 1;
                    if (Status == true)
                    {
                        i = 2;
                    }
                    string param = JsonConvert.SerializeObject(new
                    {
                        id = Id,
                        groupBuyingName = GroupBuyingName,
                        groupBuyingPrice = GroupBuyingPrice,
                        targetNum = ReferenceWeight,
                        beginTime = StartTime,
                        endTime = EndTime,
                        status = i,
                        goods = goods
                    });

                    Result<long?> result1 = DataRequest.Post<long?>("/group/activity/update", param, 300 * 1000);
                    if (result1.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DoSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result1.Message);
                    }
                }
            }
            catch (Exception)
            {

            }

           
        }
        public void CloseWindown(Window win)
        {
            // Closes without setting DialogResult, so a ShowDialog caller gets false and nothing
            // is saved.
            win.Close();
        }

    }
}
