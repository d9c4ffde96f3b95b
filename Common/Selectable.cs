/*
 * Gives a data model a bindable tick state; the setter raises a change notice on every set, even
 * when the value is unchanged.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Common
{
    /// <summary>
    /// 可勾选的数据模型基类
    /// </summary>
    public class Selectable : NotificationObject
    {
        private bool _isSelected;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
