/*
 * Holds one organization record: id, name, alias, a type code, address, contact person and phone,
 * audit fields, status and memo. Each property is backed by a private field whose setter stores
 * the value and raises a notification with the property name. Values are not checked or converted.
 * Type and Status are short? while Id is int?, so comparisons with int constants go through
 * implicit widening.
 */
using Common;
using System;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 组织机构 Model
    /// </summary>
    public class OrganizationModel : Selectable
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

        private string _alias;
        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get { return _alias; }
            set { _alias = value;
                RaisePropertyChanged("Alias");
            }
        }

        /// <summary>
        /// short? holds -32768 to 32767; assigning a larger int needs an explicit cast, which wraps
        /// in an unchecked context, so 40000 becomes -25536.
        /// </summary>
        private short? _type;
        /// <summary>
        /// 类型
        /// </summary>
        public short? Type
        {
            get { return _type; }
            set { _type = value;
                RaisePropertyChanged("Type");
            }
        }

        private string _address;
        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return _address; }
            set { _address = value;
                RaisePropertyChanged("Address");
            }
        }

        /// <summary>
        /// Contact and Phone describe one contact person; they are independent strings and neither
        /// is validated.
        /// </summary>
        private string _contact;
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contact
        {
            get { return _contact; }
            set { _contact = value;
                RaisePropertyChanged("Contact");
            }
        }

        private string _phone;
        /// <summary>
        /// 联系电话
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set { _phone = value;
                RaisePropertyChanged("Phone");
            }
        }

        /// <summary>
        /// Audit values are whatever the caller assigns; the class sets none of them.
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
        /// Null means no status has been assigned, which is distinct from 0.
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
