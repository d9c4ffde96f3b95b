/*
 * Pairs a nullable long value with a display name as bindable properties. The class has no access
 * modifier, so it is internal and only visible inside this assembly.
 */
using Common;

namespace WELRINO.Base.Models
{
    class LongEntity : Selectable
    {
        private long? _value;
        public long? Value
        {
            get { return _value; }
            set { _value = value;
                RaisePropertyChanged("Value");
            }
        }

        private string _name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value;
                RaisePropertyChanged("Name");
            }
        }
    }
}
