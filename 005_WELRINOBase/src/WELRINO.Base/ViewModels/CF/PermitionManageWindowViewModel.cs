/*
 * Loads and saves one role's permissions as a checkbox tree. `Loaded` must run after `Uid` is set.
 * It reads the role's comma-separated `PERMISSION` value into `PerList`, loads every row of
 * `t_permition`, and builds the tree under a `ROOT` node whose children become `Nodes`.
 * `CreateTree` passes `IsCheck(code)` for each node, so codes already in `PerList` come out
 * pre-set. `Save` collects the checked codes with `FindNode` and posts them with `Uid` to
 * `/role/update`, setting `DialogResult` true on success.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    public class PermitionMaanageWindowViewModel : NotificationObject
    {
        #region Propertises

        /// <summary>
        /// 菜单权限
        /// </summary>
        private List<TreeNode> _nodes;
        public List<TreeNode> Nodes
        {
            get { return _nodes; }
            set
            {
                _nodes = value;
                RaisePropertyChanged("Nodes");
            }
        }
        /// <summary>
        /// 数据表权限
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>
        /// The role id that `Loaded` puts into its SQL and `Save` sends as `id`; it must be
        /// assigned before `LoadedCommand` runs.
        /// </summary>
        private Int32 _uid;
        /// <summary>
        /// UID
        /// </summary>
        public Int32 Uid
        {
            get { return _uid; }
            set
            {
                _uid = value;
                RaisePropertyChanged("Uid");
            }
        }

        /// <summary>
        /// 已操作的权限列表
        /// </summary>
        List<String> PerList;

        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CloseCommand { get; set; }
        #endregion

        public PermitionMaanageWindowViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
        }

        /// <summary>
        /// Closing without a `DialogResult` makes a `ShowDialog` caller receive false.
        /// </summary>
        private void Close(Window win)
        {
            win.Close();
        }

        private void Save(Window win)
        {
            //保存已修改权限
            string allPermition = "";
            //查询已经选择的权限
            if (Nodes != null)
            {
                allPermition = FindNode(Nodes);
                //且父权限
            }
            // Nothing is posted when no node is checked, so this screen cannot save an empty
            // permission list.
            if (string.IsNullOrEmpty(allPermition))
            {
                System.Windows.Forms.MessageBox.Show(Language.Get("Lang.SelectPermition"));
                return;
            }
            try
            {
                var strPost = JsonConvert.SerializeObject(new { id = Uid, permission = allPermition });
                var result = DataRequest.Post< int?> ("/role/update", strPost, 300 * 1000);
                if (result.Status == "success")
                {
                    // Setting `DialogResult` also closes a window that was opened with
                    // `ShowDialog`.
                    win.DialogResult = true;
                    Common.Utils.Toast.Show(Language.Get("Lang.UpdateSuccess"));
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Language.Get("Lang.UpdateFailed") +" "+EH.Parse(result.Message));
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Exception:" + ex.Message);

            }

        }

        /// <summary>
        /// Same walk as in `PermitionInfoMaintainViewmodel`. Example: A (checked) with child B
        /// (checked), plus C (unchecked) with child D (checked), gives "A,B,"; D is skipped because
        /// its parent C is unchecked.
        /// </summary>
        private string FindNode(List<TreeNode> nodes)
        {
            var tmp = nodes.AsEnumerable().Where(n => n.IsChecked == true).ToList();
            var result = "";
            foreach (var n in tmp)
            {
                result = result + n.Code + ",";
                if (n.Children != null && n.Children.Count > 0)
                {
                    var tmpStr = FindNode(n.Children);
                    if (!String.IsNullOrEmpty(tmpStr))
                    {
                        result += tmpStr;
                    }
                }

            }
            return result;
        }

        private void Loaded()
        {
            try
            {
                //查询该角色的已拥有的权限列表
                 var sql = $@"SELECT PERMISSION FROM t_role   where id = {Uid}";
                // A null result leaves `PerList` as it was.
                var per = DataRequest.QueryDictionary(sql);
                if (per != null)
                {
                    var p = per["PERMISSION"].ToString();
                    if (!String.IsNullOrEmpty(p))
                    {
                        // Splits the stored text on commas, for example "A,B" into ["A","B"].
                        PerList = Regex.Split(p.ToString(), ",", RegexOptions.IgnoreCase).ToList();
                    }
                }
                // The aliases provide the `DESCRIBE` and `PARENT` columns that `CreateTree` reads
                // by name.
                DataTable = DataRequest.Query(@"SELECT t.code,
       t.name,
       t.description describe,
       t.pcode parent FROM t_permition t");//查询权限表
                //创建树
                TreeNode root = new TreeNode("ROOT", Language.Get("Lang.AllPermition"), Language.Get("Lang.AllPermition"));

                // Top-level permissions are the rows whose `pcode` is "ROOT". The root node itself
                // is not shown; only its children are bound.
                CreateTree(root);
                Nodes = root.Children;//绑定树结构
            }
            catch (Exception ex)
            {
                // Any failure while loading is shown as a message and leaves `Nodes` unchanged.
                System.Windows.MessageBox.Show("Exception:" + ex.Message);
            }

           
        }
        /// <summary>
        /// 加载菜单权限
        /// </summary>
        /// <returns></returns>
        private TreeNode CreateTree(TreeNode root)
        {
            // Recursively attaches the rows whose `PARENT` text equals the node's `Code`. The
            // links must not form a cycle, or the recursion never ends.
            var children = DataTable.AsEnumerable().Where(i => i["PARENT"].ToString() == root.Code).ToList(); ;
            List<TreeNode> childrenNodes = new List<TreeNode>();
            foreach (var child in children)
            {
                // Each node's fourth argument comes from `IsCheck`. Example: with `PerList`
                // ["A","B"], a row with `CODE` "B" gets true.
                var childNode = new TreeNode(child["CODE"].ToString(), child["NAME"].ToString(), child["DESCRIBE"].ToString(), IsCheck(child["CODE"].ToString()), root);
                childrenNodes.Add(CreateTree(childNode));
            }
            root.Children = childrenNodes;
            return root;
        }
        /// <summary>
        /// 是否已选择
        /// </summary>
        /// <param name="permition"></param>
        /// <returns></returns>
        //为了编辑查阅权限
        public bool IsCheck(string permition)
        {
            // Uses an exact, case-sensitive comparison, so spaces in the stored list matter: "A,
            // B" splits into "A" and " B", and code "B" would not match.
            if (PerList != null)
            {
                foreach (var per in PerList)
                {

                    if (per.Equals(permition))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

}
