/*
 * Holds price table header data: id, name, customs and fuel fees, a discount, audit fields, status
 * and memo. Properties are backed by private fields. Each setter stores the value and raises a
 * notification with the property name, with no range checks.
 */
using Common;
using System;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 价格表  Model
    /// </summary>
    public class PriceModel : Selectable
    {
        private int? _id;
        /// <summary>
        /// 价格表ID
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set { _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string _name;
        /// <summary>
        /// 价格表名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Fees are decimal?, so amounts stay exact and null can mean not entered, which is
        /// distinct from a fee of 0.
        /// </summary>
        private decimal? _customsFee;
        /// <summary>
        /// 报关费
        /// </summary>
        public decimal? CustomsFee
        {
            get { return _customsFee; }
            set { _customsFee = value;
                RaisePropertyChanged("CustomsFee");
            }
        }

        private decimal? _fuelFee;
        /// <summary>
        /// 燃油费
        /// </summary>
        public decimal? FuelFee
        {
            get { return _fuelFee; }
            set { _fuelFee = value;
                RaisePropertyChanged("FuelFee");
            }
        }

        /// <summary>
        /// The scale of Discount is not fixed here; a value such as 0.9 or 90 is stored as given,
        /// and nothing in this class applies it to a price.
        /// </summary>
        private decimal? _discount;
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount
        {
            get { return _discount; }
            set { _discount = value;
                RaisePropertyChanged("Discount");
            }
        }

        /// <summary>
        /// Audit fields are set by callers; none are filled automatically.
        /// </summary>
        private string _createUser;
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUser
        {
            get { return _createUser; }
            set { _createUser = value;
                RaisePropertyChanged("CreateUser");
            }
        }

        private DateTime? _createDate;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set { _createDate = value;
                RaisePropertyChanged("CreateDate");
            }
        }

        private string _modifyUser;
        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUser
        {
            get { return _modifyUser; }
            set { _modifyUser = value;
                RaisePropertyChanged("ModifyUser");
            }
        }

        private DateTime? _modifyDate;
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value;
                RaisePropertyChanged("ModifyDate");
            }
        }

        /// <summary>
        /// short? rather than the int? used in ClientModel, so a value above 32767 cannot be
        /// stored.
        /// </summary>
        private short? _status;
        /// <summary>
        /// 状态
        /// </summary>
        public short? Status
        {
            get { return _status; }
            set { _status = value;
                RaisePropertyChanged("Status");
            }
        }

        private string _memo;
        /// <summary>
        /// 备用
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set { _memo = value;
                RaisePropertyChanged("Memo");
            }
        }
    }
}
