/*
 * Describes a service provider connection and turns a dictionary of setting names and descriptions
 * into an editable list of properties. Setting Properties rebuilds PropertyList, whose setter
 * raises the only notification in the first class; in the second class only Value notifies.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;

namespace WELRINO.Base.Models
{
    public class ServiceProviderConnectionMessage : NotificationObject
    {
        /// <summary>
        /// The Name, Code and Type setters raise no notification, so a bound view keeps the value
        /// it read earlier.
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }
        private string _code;
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
            }
        }
        private string _type;
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private Dictionary<string, string> _properties;
        public Dictionary<string, string> Properties
        {
            get { return _properties; }
            set
            {
                _properties = value;
                var properties = new List<ServiceProviderConnectionProperty>();
                // The dictionary must not be null, since the loop enumerates it directly. Each key
                // becomes Name and each value becomes Memo, with Value blank; {"Port": "port
                // number"} yields one entry with Name "Port", Memo "port number" and Value "".
                foreach (var item in _properties)
                {
                    var property = new ServiceProviderConnectionProperty();
                    property.Name = item.Key;
                    property.Value = "";
                    property.Memo = item.Value;
                    properties.Add(property);
                }
                // A new list replaces the old one, so any Values typed into the previous list are
                // discarded.
                PropertyList = properties;
            }
        }

        private List<ServiceProviderConnectionProperty> _propertyList;
        /// <summary>
        /// 设置集
        /// </summary>
        public List<ServiceProviderConnectionProperty> PropertyList
        {
            get { return _propertyList; }
            set { _propertyList = value; RaisePropertyChanged("PropertyList");  }
        }
    }
    public class ServiceProviderConnectionProperty : NotificationObject
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _value;

        public string Value
        {
            get { return _value; }
            // Only Value raises a notification; changes to Name and Memo are not signalled.
            set { _value = value; RaisePropertyChanged("Value"); }
        }
        private string _memo;

        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }

    }
}
