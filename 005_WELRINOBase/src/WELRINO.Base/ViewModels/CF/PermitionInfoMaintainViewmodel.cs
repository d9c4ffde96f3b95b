/*
 * Backs a tree editor for one role's permissions. `Nodes` holds the top-level `TreeNode` items,
 * `DataTable` a flat permission table with `CODE`, `NAME`, `DESCRIBE` and `PARENT` columns, and
 * `Uid` the role id. `CreateTree` builds a node's children recursively by matching `PARENT` to the
 * node's `Code`. `Delete` detaches the tree's selected node from its parent. `Save` walks `Nodes`
 * with `FindNode` and posts the checked codes with `Uid` to `/role/update`.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    public class PermitionInfoMaintainViewmodel : NotificationObject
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
        /// The role id sent as `id` in the update body posted by `Save`.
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

        /// <summary>
        /// These two commands take the `TreeView` itself as their parameter, so they can read its
        /// `SelectedItem`.
        /// </summary>
        public DelegateCommand<TreeView> AddCommand { get; set; }
        public DelegateCommand<TreeView> DeleteCommand { get; set; }
        #endregion

        public PermitionInfoMaintainViewmodel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            AddCommand = new DelegateCommand<TreeView>(Add);
            DeleteCommand = new DelegateCommand<TreeView>(Delete);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
        }

        private void Add(TreeView node)
        {

        }

        /// <summary>
        /// Only nodes with a `Parent` can be removed; a top-level node is left in `Nodes`
        /// untouched. The node and its whole subtree drop out of the parent's `Children`.
        /// </summary>
        private void Delete(TreeView treeView)
        {
            var node = (treeView.SelectedItem as TreeNode);
            if (node == null || node.Parent == null) return;
            node.Parent.Children.Remove(node);

        }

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
            // An empty string means no node was checked, so a prompt is shown and nothing is
            // posted.
            if (string.IsNullOrEmpty(allPermition))
            {
                System.Windows.Forms.MessageBox.Show(Language.Get("Lang.SelectPermition"));
                return;
            }
            try
            {
                // The body carries `Uid` and the comma list built by `FindNode`, trailing comma
                // included, for example `{"id":3,"permission":"A,B,"}`.
                var strPost = JsonConvert.SerializeObject(new { id = Uid, permission = allPermition });
                var result = DataRequest.Post<int?>("/role/update", strPost, 300 * 1000);
                if (result.Status=="success")
                {
                    // On success, setting `DialogResult` also closes the window when it was opened
                    // with `ShowDialog`.
                    win.DialogResult = true;
                    Common.Utils.Toast.Show(Language.Get("Lang.UpdateSuccess"));
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(result.Message));
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Exception:" + ex.Message);

            }

        }

        private string FindNode(List<TreeNode> nodes)
        {
            // Takes only nodes whose `IsChecked` equals true and descends only into their
            // children, so a checked child under an unchecked parent is not collected. Example: A
            // (checked) with children B (checked) and C (unchecked) gives "A,B,".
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
        }
        /// <summary>
        /// 加载菜单权限
        /// </summary>
        /// <returns></returns>
        private TreeNode CreateTree(TreeNode root)
        {
            // Children are rows whose `PARENT` text equals the node's `Code`. The `PARENT` links
            // must not form a cycle, or the recursion never ends.
            var children = DataTable.AsEnumerable().Where(i => i["PARENT"].ToString() == root.Code).ToList(); ;
            List<TreeNode> childrenNodes = new List<TreeNode>();
            foreach (var child in children)
            {
                // Every child is built with false in the position that
                // `PermitionMaanageWindowViewModel.CreateTree` fills from `IsCheck`, and with
                // `root` as its parent.
                var childNode = new TreeNode(child["CODE"].ToString(), child["NAME"].ToString(), child["DESCRIBE"].ToString(), false, root);
                childrenNodes.Add(CreateTree(childNode));
            }
            root.Children = childrenNodes;
            return root;
        }
    }

}
