/*
 * Manages label templates held in the t_label table. Query loads every label without the template
 * bytes, only their stored length, and selecting a row copies its columns into the editable
 * properties. Add inserts an unsaved row at the top of the grid. Save either creates a label or
 * updates the current one, sending the template file as Base64 JSON. Delete removes an unsaved row
 * locally or asks the server to delete a saved one. SelectFile loads a PDF from disk into
 * LocalTemplateFile, and Download fetches the stored file on demand and writes it to a chosen
 * path.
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
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    public class LabelManagementViewModel : NotificationObject
    {
        #region Command
        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand SelectFileCommand { get; private set; }

        public DelegateCommand DownloadCommand { get; private set; }

        public DelegateCommand SelectionChangeCommand { get; private set; }
        #endregion

        #region Property
        DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// The grid's current row. SelectionChange reads its ID, NAME, TYPE, TEMPLATE_FILE_LENGTH
        /// and TEMPLATE_CONFIG columns.
        /// </summary>
        DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Set to 0 after Query and Add so that the first row, the newest one after Add, becomes
        /// the selection.
        /// </summary>
        int? _selectedIndex;
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Null for a row not yet saved. Save and Delete branch on this value to choose between the
        /// add and update paths, or the local and server delete paths.
        /// </summary>
        int? _id;
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Display text for the template: "--" when none is stored, a size such as "2KB" for a
        /// stored file, or the full path once a local file is picked.
        /// </summary>
        string _template;
        public string Template
        {
            get { return _template; }
            set
            {
                _template = value;
                RaisePropertyChanged("Template");
            }
        }

        /// <summary>
        /// Bytes of a file picked in this session. SelectionChange clears it, so a null value means
        /// the stored file is left unchanged.
        /// </summary>
        byte[] _localTemplateFile;
        public byte[] LocalTemplateFile
        {
            get { return _localTemplateFile; }
            set
            {
                _localTemplateFile = value;
                RaisePropertyChanged("LocalTemplateFile");
            }
        }

        /// <summary>
        /// Stored template size in bytes taken from the query. A positive value means the server
        /// holds a file that Save and Download can fetch.
        /// </summary>
        int? _templateFileLength;
        public int? TemplateFileLength
        {
            get { return _templateFileLength; }
            set
            {
                _templateFileLength = value;
                RaisePropertyChanged("TemplateFileLength");
            }
        }

        string _templateConfig;
        public string TemplateConfig
        {
            get { return _templateConfig; }
            set
            {
                _templateConfig = value;
                RaisePropertyChanged("TemplateConfig");
            }
        }

        string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }
        #endregion

        public LabelManagementViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand(Save);
            SelectFileCommand = new DelegateCommand(SelectFile);
            DownloadCommand = new DelegateCommand(Download);
            SelectionChangeCommand = new DelegateCommand(SelectionChange);
        }

        /// <summary>
        /// Reloads every label and then refreshes the edit fields from the current row. Any failure
        /// is shown in a message box instead of propagating.
        /// </summary>
        public void Query()
        {
            try
            {
                // The template column is returned as an empty string so the file contents are not
                // transferred. nvl turns a missing file into a length of 0, so the size display
                // can still work.
                string sql =
                    @"select t.id,t.name,t.type,'' as template_file,nvl(dbms_lob.getlength(t.template_file),0) as template_file_length,t.template_config from t_label t";
                Data = DataRequest.Query(sql);

                SelectedIndex = 0;
                // SelectionChange is called directly so the edit fields match the reloaded data
                // even without a separate selection event.
                SelectionChange();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// The new row has no ID, so once selected it leads Save into the add path and Delete into
        /// a local removal.
        /// </summary>
        public void Add()
        {
            var row = Data.NewRow();
            row["NAME"] = Language.Get("Lang.NewItem");
            row["TYPE"] = "ORDER";
            // Inserting at index 0 matches the SelectedIndex of 0 set next.
            Data.Rows.InsertAt(row, 0);
            SelectedIndex = 0;
        }

        /// <summary>
        /// A row without an Id exists only in the grid, so it is removed with no prompt and no
        /// server call. A saved row needs OK in the confirmation box before the request is sent.
        /// </summary>
        public void Delete()
        {
            if (!Id.HasValue && Row != null)
            {
                Data.Rows.Remove(Row.Row);
            }
            else if (Id.HasValue && MessageBox.Show(Language.Get("Lang.ConfirmDelete", "Lang.PriceList"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                var model = new
                {
                    id = Id
                };
                var modelStr = JsonConvert.SerializeObject(model);
                Common.Result<int?> result = DataRequest.Post<int?>("/label/delete", modelStr);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                    // Re-querying drops the deleted row and moves the selection back to the first
                    // row.
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                }
            }
        }

        /// <summary>
        /// Both branches validate the same four fields in the same order: name, type, template
        /// file, then config. The update branch also sends the id and first recovers the stored
        /// file when no new one was picked.
        /// </summary>
        public void Save()
        {
            if (!Id.HasValue)
            {
                // The file bytes travel as a Base64 string in templateFile. The memo is always
                // sent empty.
                var model = new
                {
                    name = Name, //name
                    type = Type, //type
                    templateFile = LocalTemplateFile == null ? null : Convert.ToBase64String(LocalTemplateFile), //template_file
                    templateConfig = TemplateConfig,//template_config
                    memo = ""
                };
                if (string.IsNullOrEmpty(model.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Code"));
                    return;
                }
                if (string.IsNullOrEmpty(model.type))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.SurfaceLabelType"));
                    return;
                }
                // A new label cannot be saved until a file has been picked through SelectFile,
                // because templateFile is null without one.
                if (string.IsNullOrEmpty(model.templateFile))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.SurfaceLabelTemplate"));
                    return;
                }
                if (string.IsNullOrEmpty(model.templateConfig))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.SurfaceLabelConfig"));
                    return;
                }
                var modelStr = JsonConvert.SerializeObject(model);
                Common.Result<int?> result = DataRequest.Post<int?>("/label/add", modelStr);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
            else
            {

                // With no new file picked, the stored file is fetched and decoded back into
                // LocalTemplateFile so the update sends the existing bytes. Without this,
                // templateFile would be null and the required check below would block the save.
                if (LocalTemplateFile == null && TemplateFileLength > 0)
                {
                    var templateFile = DataRequest.QueryOne<string>(@"select t.template_file from t_label t where t.id = ?", Id);
                    LocalTemplateFile = Convert.FromBase64String(templateFile);
                }
                var model = new
                {
                    id = Id,
                    name = Name, //name
                    type = Type, //type
                    templateFile = LocalTemplateFile == null ? null : Convert.ToBase64String(LocalTemplateFile), //template_file
                    templateConfig = TemplateConfig,//template_config
                    memo = ""
                };
                if (string.IsNullOrEmpty(model.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Code"));
                    return;
                }
                if (string.IsNullOrEmpty(model.type))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.SurfaceLabelType"));
                    return;
                }
                if (string.IsNullOrEmpty(model.templateFile))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.SurfaceLabelTemplate"));
                    return;
                }
                if (string.IsNullOrEmpty(model.templateConfig))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.SurfaceLabelConfig"));
                    return;
                }
                var modelStr = JsonConvert.SerializeObject(model);
                Common.Result<int?> result = DataRequest.Post<int?>("/label/update", modelStr);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    // After a successful update the list is reloaded, which also clears
                    // LocalTemplateFile through SelectionChange.
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
        }

        /// <summary>
        /// Copies the current row's columns into the edit properties, or clears them all when there
        /// is no row.
        /// </summary>
        public void SelectionChange()
        {
            // Discards any file picked for the previously selected row so it cannot be saved
            // against this one.
            LocalTemplateFile = null;
            if (Row != null)
            {
                Id = Converter.Convert<int?>(Row["ID"]);
                Name = Converter.Convert<string>(Row["NAME"]);
                Type = Converter.Convert<string>(Row["TYPE"]);
                TemplateFileLength = Converter.Convert<int?>(Row["TEMPLATE_FILE_LENGTH"]);
                TemplateConfig = Converter.Convert<string>(Row["TEMPLATE_CONFIG"]);
                // A null or zero length means no file is stored, so "--" is shown and the size
                // formatting is skipped.
                if (!TemplateFileLength.HasValue || TemplateFileLength == 0)
                {
                    Template = "--";
                    return;
                }
                //计算文件大小
                Template = FileSize(TemplateFileLength.Value);
            }
            else
            {
                Id = null;
                Name = "";
                Type = "";
                TemplateFileLength = null;
                TemplateConfig = "";
                Template = "";
            }
        }

        //文件size转换
         private string FileSize(double size)
        {
            // Six units, so an index of 5 covers anything of 1024^5 bytes and above. The loop
            // below would run past the end of the array only for sizes of 1024^6 bytes or more.
            string[] units = new string[] { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            // The size is divided by 1024 until it drops below 1024, counting the steps as the
            // unit index. For example, 1536 becomes 1.5 with i = 1, and 1023 stays at i = 0 and
            // gives "1023B".
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            // Math.Round rounds halves to the nearest even number, so 1.5 gives "2KB" but 2.5
            // (2560 bytes) gives "2KB" too.
            return Math.Round(size) + units[i];
        }

        /// <summary>
        /// 下载模板文件
        /// </summary>
        public void Download()
        {
            // A null length compares as false, so nothing happens for a row with no stored file.
            if (TemplateFileLength > 0)
            {
                var templateFile = DataRequest.QueryOne<string>(@"select t.template_file from t_label t where t.id = ?", Id);
                byte[] buffer = Convert.FromBase64String(templateFile);
                // An empty decoded file is not written and no dialog is shown.
                if (buffer.Length == 0) return;
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.FileName = Name;
                fileDialog.Filter = "pdf files|*.pdf|all files|*.*";
                fileDialog.DefaultExt = ".pdf";
                if (fileDialog.ShowDialog() == true)
                {
                    FileInfo file = new FileInfo(fileDialog.FileName);
                    // The existing file is deleted first because OpenWrite does not truncate, and
                    // a longer old file would otherwise keep its trailing bytes after the new
                    // content.
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    FileStream stream = file.OpenWrite();
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// 选择路径
        /// </summary>
        public void SelectFile()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "pdf files|*.pdf";
            // Only an existing file chosen in the dialog is read. Cancelling leaves Template and
            // LocalTemplateFile as they were.
            if (fileDialog.ShowDialog() == true && File.Exists(fileDialog.FileName))
            {
                Template = fileDialog.FileName;
                // The whole file is read into memory at once. Its bytes stay here until Save sends
                // them or a selection change clears them.
                LocalTemplateFile = File.ReadAllBytes(fileDialog.FileName);
            }
        }
    }
}
