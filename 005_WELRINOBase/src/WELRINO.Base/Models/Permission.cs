/*
 * Names a permission and adds a description, alongside the selection flag inherited from
 * Selectable.
 */
using Common;

namespace WELRINO.Base.Models
{
    public class Permission : Selectable
    {
        public Permission() {}
        public Permission(string name,bool? isSelected)
        {
            Name = name;
            // A null isSelected is treated as false, so the selection flag is never left unset.
            IsSelected = isSelected != null && isSelected.Value;
        }
        private string _name;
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
        /// The backing field is public, so writing it directly bypasses the Describe setter and
        /// raises no notification.
        /// </summary>
        public string _describe;
        public string Describe
        {
            get { return _describe; }
            set
            {
                _describe = value;
                RaisePropertyChanged("Describe");
            }
        }
    }
}
