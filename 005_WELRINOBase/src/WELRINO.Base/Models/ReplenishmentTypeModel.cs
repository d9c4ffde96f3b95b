/*
 * Wraps one replenishment type string in a bindable property that raises a notification whenever
 * it is set.
 */
using Common;

namespace WELRINO.Base.Models
{
    public class ReplenishmentTypeModel : Selectable
    {
        private string _type;

        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }
    }
}
