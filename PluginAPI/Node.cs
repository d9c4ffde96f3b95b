/*
 * Holds one entry of a tree for data binding. Each property setter stores its value, then raises
 * PropertyChanged with that property's own name through the Prism NotificationObject base, so
 * bound views refresh. Nodes can be linked in two ways: by the Id and ParentId numbers, or by the
 * Parent and Children object references. Nothing here keeps the two in step, so code that builds
 * the tree must set both sides itself.
 */
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;


namespace PluginAPI
{
    public class Node : NotificationObject
    {
        /// <summary>
        /// Id and ParentId are nullable, so either can stay unset.
        /// </summary>
        private int? _id;
        private int? _parentId;
        private string _name;
        private bool _isSelected;
        private bool _isExpanded;
        private Node _parent;
        /// <summary>
        /// Stays null until Children is assigned, because no collection is created here. Code that
        /// adds children must create the collection first.
        /// </summary>
        private ObservableCollection<Node> _children;
        /// <summary>
        /// Five untyped slots for extra data a caller keeps with the node. This class only stores
        /// them and never reads them.
        /// </summary>
        private object _tag1;
        private object _tag2;
        private object _tag3;
        private object _tag4;
        private object _tag5;

        /// <summary>
        /// 获取或设置Id
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                // The value is stored and the event raised even when it equals the old value, so
                // every set makes listeners refresh.
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }
        /// <summary>
        /// 获取或设置父Id
        /// </summary>
        public int? ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
                this.RaisePropertyChanged("ParentId");
            }
        }
        /// <summary>
        /// 获取或设置名字
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 获取或设置是否展开
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
            }
        }
        /// <summary>
        /// 获取或设置是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Setting IsSelected does not change IsSelected on any other node.
                _isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 获取或设置父节点
        /// </summary>
        public Node Parent
        {
            get { return _parent; }
            set
            {
                // Setting Parent does not add this node to the new parent's Children or remove it
                // from the old parent's.
                _parent = value;
                this.RaisePropertyChanged("Parent");
            }
        }
        /// <summary>
        /// 获取或设置子节点
        /// </summary>
        public ObservableCollection<Node> Children
        {
            get { return _children; }
            set
            {
                // Only replacing the whole collection raises Children here. Adds and removes
                // inside an existing collection are reported by the ObservableCollection's own
                // CollectionChanged event instead.
                _children = value;
                this.RaisePropertyChanged("Children");
            }
        }
        /// <summary>
        /// 获取或设置附加数据对象1
        /// </summary>
        public object Tag1
        {
            get { return _tag1; }
            set
            {
                _tag1 = value;
                this.RaisePropertyChanged("Tag1");
            }
        }

        /// <summary>
        /// 获取或设置附加数据对象2
        /// </summary>
        public object Tag2
        {
            get { return _tag2; }
            set
            {
                _tag2 = value;
                this.RaisePropertyChanged("Tag2");
            }
        }
        /// <summary>
        /// 获取或设置附加数据对象3
        /// </summary>
        public object Tag3
        {
            get { return _tag3; }
            set
            {
                _tag3 = value;
                this.RaisePropertyChanged("Tag3");
            }
        }
        /// <summary>
        /// 获取或设置附加数据对象4
        /// </summary>
        public object Tag4
        {
            get { return _tag4; }
            set
            {
                _tag4 = value;
                this.RaisePropertyChanged("Tag4");
            }
        }
        /// <summary>
        /// 获取或设置附加数据对象5
        /// </summary>
        public object Tag5
        {
            get { return _tag5; }
            set
            {
                _tag5 = value;
                this.RaisePropertyChanged("Tag5");
            }
        }
    }
}
