/*
 * Bindable entry holding an id, code, name, alias, a tracking status code and a display message,
 * all filled in by its only constructor. Each setter stores the value and raises a notification
 * named after the property.
 */
using Common;

namespace WELRINO.Base.Models
{
    public class OrderTracksListModel : Selectable
    {
        private int? _id;
        /// <summary>
        /// 标识ID
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set { _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string _code;
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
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
        private string _alias;
        /// <summary>
        /// 目的地别名
        /// </summary>
        public string Alias
        {
            get { return _alias; }
            set
            {
                _alias = value;
                RaisePropertyChanged("Alias");
            }
        }

        private int? _trackingStatus;
        public int? TrackingStatus
        {
            get { return _trackingStatus;}
            set
            {
                _trackingStatus = value;
                RaisePropertyChanged("TrackingStatus");
            }
        }

        private string _Msg;
        public string Msg
        {
            get { return _Msg; }
            set
            {
                _Msg = value;
                RaisePropertyChanged("Msg");
            }
        }
        public OrderTracksListModel(int? id, string code, string name, string alias, int? trackingStatus)
        {
            Id = id;
            Code = code;
            Name = name;
            Alias = alias;
            TrackingStatus = trackingStatus;
            // Msg is built once from Code and Name, so it must follow their assignment; later
            // changes to Code or Name do not update it. For code "AB" and name "Air" it is
            // "AB(Air)"; a null part concatenates as empty, giving "()" when both are null.
            Msg = Code + "(" + Name + ")";
        }
    }
}
