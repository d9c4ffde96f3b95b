/*
 * Holds the stored combo-box history: a dictionary from Id to its list of entries, marked
 * Serializable for storage. Setting creates an empty dictionary on first read, so callers and
 * deserialized copies never see it as null. ComboBoxItems raises a change notification whenever
 * Name or Value is set.
 */
using System;
using System.Collections.Generic;

namespace WELRINO.Base
{
    [Serializable]
    public class ComboBoxExtSettingModel
    {
        private Dictionary<string, List<ComboBoxItems>> _setting;
        public Dictionary<string, List<ComboBoxItems>> Setting
        {
            get
            {
                // A missing dictionary is replaced by an empty one, so callers can index or Add
                // without a null check.
                if (_setting == null) { _setting = new Dictionary<string, List<ComboBoxItems>>(); }

                return _setting;
            }
            set { _setting = value; }
        }
    }

    [Serializable]
    public class ComboBoxItems : Common.Selectable
    {

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // RaisePropertyChanged comes from the Common.Selectable base class, so bound
                // controls refresh when an entry is edited.
                this.RaisePropertyChanged("Name");
            }
        }

        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                this.RaisePropertyChanged("Value");
            }
        }


    }
}
