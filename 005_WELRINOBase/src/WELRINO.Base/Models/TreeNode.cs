/*
 * A node of a checkable tree, deriving from Selectable, with Parent and Children linking the
 * nodes. Setting IsChecked raises change notification and then pushes any non-null value down
 * through every descendant, recursively.
 */
using Common;
using System.Collections.Generic;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 权限树节点: 勾选一个节点时其子节点随之勾选
    /// </summary>
    public class TreeNode : Selectable
    {
        public TreeNode(string code, string name, string describe) : this(code, name, describe, false, null) { }

        public TreeNode(string code, string name, string describe, bool isChecked, TreeNode parent)
        {
            Code = code;
            Name = name;
            Describe = describe;
            // Writes the field, not the property, so construction neither notifies nor touches any
            // children.
            _isChecked = isChecked;
            Parent = parent;
        }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Describe { get; set; }

        public TreeNode Parent { get; set; }

        public List<TreeNode> Children { get; set; } = new List<TreeNode>();

        private bool? _isChecked;
        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
                // A null (indeterminate) value is stored on this node only, and the children keep
                // their own state.
                if (value.HasValue && Children != null)
                    Children.ForEach(c => c.IsChecked = value);
            }
        }
    }
}
