/*
 * Describes one express product: its code and name, links by integer id to a service type, a
 * sorting method and a price list, volumetric weight settings, site and display flags, ordering,
 * status and audit fields. All members are nullable bindable properties. Each setter stores the
 * value and raises a notification with the property's name, and no setter checks or converts its
 * input. The id fields hold numbers only, so resolving them to the related records is left to
 * callers.
 */
using Common;
using System;

namespace WELRINO.Base.Models
{
    public class ExpressModel : Selectable
    {
        /// <summary>
        /// Leaves every field at its default, so all properties start null until assigned.
        /// </summary>
        public ExpressModel()
        {

        }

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
        /// <summary>
        /// 快递产品编码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value;
                RaisePropertyChanged("Code");
            }
        }

        private string _name;
        /// <summary>
        /// 快递产品名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// ServiceTypeId, SortingId and PriceListId are bare ids; the model holds no reference to
        /// the records they point at, so a stale or unknown id is not detected here.
        /// </summary>
        private int? _serviceTypeId;
        /// <summary>
        /// 服务类型ID
        /// </summary>
        public int? ServiceTypeId
        {
            get { return _serviceTypeId; }
            set { _serviceTypeId = value;
                RaisePropertyChanged("ServiceTypeId");
            }
        }

        private int? _sortingId;
        /// <summary>
        /// 分拣方式ID
        /// </summary>
        public int? SortingId
        {
            get { return _sortingId; }
            set { _sortingId = value;
                RaisePropertyChanged("SortingId");
            }
        }

        private int? _priceListId;
        /// <summary>
        /// 价格表ID
        /// </summary>
        public int? PriceListId
        {
            get { return _priceListId; }
            set { _priceListId = value;
                RaisePropertyChanged("PriceListId");
            }
        }

        /// <summary>
        /// An int? rather than bool?, so callers must agree on which numbers mean what.
        /// </summary>
        private int? _multiplePieces;
        /// <summary>
        /// 多件计价
        /// </summary>
        public int? MultiplePieces
        {
            get { return _multiplePieces; }
            set { _multiplePieces = value;
                RaisePropertyChanged("MultiplePieces");
            }
        }

        /// <summary>
        /// Together with VolumetricWeight this only stores settings; no volume or weight arithmetic
        /// happens in this class.
        /// </summary>
        private int? _volumetricMethod;
        /// <summary>
        /// 体积重方式
        /// </summary>
        public int? VolumetricMethod
        {
            get { return _volumetricMethod; }
            set { _volumetricMethod = value;
                RaisePropertyChanged("VolumetricMethod");
            }
        }

        /// <summary>
        /// Declared int?, so a fractional factor cannot be stored; converting a decimal needs an
        /// explicit cast, which truncates, so 5000.7m becomes 5000.
        /// </summary>
        private int? _volumetricWeight;
        /// <summary>
        /// 体积重系数
        /// </summary>
        public int? VolumetricWeight
        {
            get { return _volumetricWeight; }
            set { _volumetricWeight = value;
                RaisePropertyChanged("VolumetricWeight");
            }
        }

        /// <summary>
        /// A single string; how several sites are combined in it is not defined here, so any
        /// parsing is up to the reader.
        /// </summary>
        private string _supportSite;
        /// <summary>
        /// 适用网点(Branch,VIP,Share)
        /// </summary>
        public string SupportSite
        {
            get { return _supportSite; }
            set { _supportSite = value;
                RaisePropertyChanged("SupportSite");
            }
        }

        /// <summary>
        /// An int? rather than bool?; the class attaches no meaning to particular values.
        /// </summary>
        private int? _published;
        /// <summary>
        /// 是否VIP专享
        /// </summary>
        public int? Published
        {
            get { return _published; }
            set { _published = value;
                RaisePropertyChanged("Published");
            }
        }

        private int? _printPick;
        /// <summary>
        /// 是否打印揽件网单
        /// </summary>
        public int? PrintPick
        {
            get { return _printPick; }
            set { _printPick = value;
                RaisePropertyChanged("PrintPick");
            }
        }

        /// <summary>
        /// Sort key only; nothing here sorts lists or keeps positions unique, so ties and gaps are
        /// possible.
        /// </summary>
        private int? _position;
        /// <summary>
        /// 排序
        /// </summary>
        public int? Position
        {
            get { return _position; }
            set { _position = value;
                RaisePropertyChanged("Position");
            }
        }

        private int? _status;
        /// <summary>
        /// 状态
        /// </summary>
        public int? Status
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

        /// <summary>
        /// Audit fields are plain settable values; this class never stamps them itself.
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
        /// An ordinary bindable property like the rest, holding text rather than an id.
        /// </summary>
        private string _trackingNetwork;
        /// <summary>
        /// 承运商
        /// </summary>
        public string TrackingNetwork
        {
            get { return _trackingNetwork; }
            set { _trackingNetwork = value;
                RaisePropertyChanged("TrackingNetwork");
            }
        }
    }
}
