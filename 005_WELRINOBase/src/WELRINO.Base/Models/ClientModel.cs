/*
 * Holds one client record as a set of bindable properties: identity and login, contact channels,
 * assigned staff, billing and credit settings, invoice and tax details, company registration, bank
 * details, a separate sender address block, and audit fields. Each property is backed by a private
 * field. Its setter stores the value and then calls RaisePropertyChanged, inherited through
 * Selectable, with the property's name, so listeners see the new value. No setter validates, trims
 * or compares values, so assigning the same value again still raises a notification. Numeric and
 * date members are nullable, so null stands for a value not yet entered.
 */
using Common;
using System;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 客户  Model
    /// </summary>
    public class ClientModel : Selectable
    {
        /// <summary>
        /// Null until an identifier is assigned; nothing in this class generates one, so a new
        /// client keeps a null Id until a caller sets it.
        /// </summary>
        private int? _id;
        /// <summary>
        /// 标识ID
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set { _id = value;
                // The string passed must match the property name exactly, because listeners match
                // notifications by this text; renaming Id without updating the literal leaves them
                // unaware of changes.
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Stored exactly as assigned; this class applies no hashing, masking or length check, and
        /// the getter returns the same string it was given.
        /// </summary>
        private string _password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Free-form text; uniqueness among clients is not enforced here, so two models may carry
        /// the same Key.
        /// </summary>
        private string _key;
        /// <summary>
        /// 编码
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value;
                RaisePropertyChanged("Key");
            }
        }

        /// <summary>
        /// Null and empty are both accepted; any required-field rule has to be applied by the
        /// caller before the record is used.
        /// </summary>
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

        /// <summary>
        /// Kept as a string rather than a number, so leading zeros, plus signs and separators
        /// survive; no format check is made.
        /// </summary>
        private string _mobilePhone;
        /// <summary>
        /// 手机号码
        /// </summary>
        public string MobilePhone
        {
            get { return _mobilePhone; }
            set { _mobilePhone = value;
                RaisePropertyChanged("MobilePhone");
            }
        }

        private string _email;
        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email
        {
            get { return _email; }
            set { _email = value;
                RaisePropertyChanged("Email");
            }
        }

        /// <summary>
        /// Staff are referenced by name text, not by an id; the model holds its own copy of the
        /// text, so it does not follow later renames of that person.
        /// </summary>
        private string _managerName;
        /// <summary>
        /// 客户经理
        /// </summary>
        public string ManagerName
        {
            get { return _managerName; }
            set { _managerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }

        private string _serviceUserName;
        /// <summary>
        /// 客服
        /// </summary>
        public string ServiceUserName
        {
            get { return _serviceUserName; }
            set { _serviceUserName = value;
                RaisePropertyChanged("ServiceUserName");
            }
        }

        /// <summary>
        /// Like ManagerName and ServiceUserName, this is plain text with no link to a user record
        /// in this class.
        /// </summary>
        private string _pickupUserName;
        /// <summary>
        /// 操作员
        /// </summary>
        public string PickupUserName
        {
            get { return _pickupUserName; }
            set { _pickupUserName = value;
                RaisePropertyChanged("PickupUserName");
            }
        }

        /// <summary>
        /// An integer code; the class defines no names for its values, so each number's meaning
        /// must be agreed by the code that reads and writes it.
        /// </summary>
        private int? _source;
        /// <summary>
        /// 来源
        /// </summary>
        public int? Source
        {
            get { return _source; }
            set { _source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// Unlike Source and Status, the account type is stored as text, so checks against it are
        /// string comparisons rather than numeric ones.
        /// </summary>
        private string _type;
        /// <summary>
        /// 账户类型
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value;
                RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// Also text; no list of allowed modes is enforced, so any string is accepted.
        /// </summary>
        private string _settlementMode;
        /// <summary>
        /// 结算方式
        /// </summary>
        public string SettlementMode
        {
            get { return _settlementMode; }
            set { _settlementMode = value;
                RaisePropertyChanged("SettlementMode");
            }
        }

        private string _settlerName;
        /// <summary>
        /// 结算人
        /// </summary>
        public string SettlerName
        {
            get { return _settlerName; }
            set { _settlerName = value;
                RaisePropertyChanged("SettlerName");
            }
        }

        /// <summary>
        /// Country, Province, City, Address and Postcode form the client's own address; the Sender
        /// fields further down form a second, independent address, and setting one block never
        /// copies into the other.
        /// </summary>
        private string _country;
        /// <summary>
        /// 国家
        /// </summary>
        public string Country
        {
            get { return _country; }
            set { _country = value;
                RaisePropertyChanged("Country");
            }
        }

        private string _province;
        /// <summary>
        /// 省/州
        /// </summary>
        public string Province
        {
            get { return _province; }
            set { _province = value;
                RaisePropertyChanged("Province");
            }
        }

        private string _city;
        /// <summary>
        /// 城市
        /// </summary>
        public string City
        {
            get { return _city; }
            set { _city = value;
                RaisePropertyChanged("City");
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

        private string _postcode;
        /// <summary>
        /// 邮编
        /// </summary>
        public string Postcode
        {
            get { return _postcode; }
            set { _postcode = value;
                RaisePropertyChanged("Postcode");
            }
        }

        /// <summary>
        /// QQ
        /// </summary>
        private string _qq;
        /// <summary>
        /// Qq, Wechat, Msn and Skype are separate free-text contact handles; none is required and
        /// each may stay null.
        /// </summary>
        public string Qq
        {
            get { return _qq; }
            set { _qq = value;
                RaisePropertyChanged("Qq");
            }
        }

        private string _wechat;
        /// <summary>
        /// 微信
        /// </summary>
        public string Wechat
        {
            get { return _wechat; }
            set { _wechat = value;
                RaisePropertyChanged("Wechat");
            }
        }

        private string _msn;
        /// <summary>
        /// MSN
        /// </summary>
        public string Msn
        {
            get { return _msn; }
            set { _msn = value;
                RaisePropertyChanged("Msn");
            }
        }

        private string _skype;
        /// <summary>
        /// SKYPE
        /// </summary>
        public string Skype
        {
            get { return _skype; }
            set { _skype = value;
                RaisePropertyChanged("Skype");
            }
        }

        /// <summary>
        /// Separate from MobilePhone; both can be set at once and neither is derived from the
        /// other.
        /// </summary>
        private string _telephone;
        /// <summary>
        /// 电话
        /// </summary>
        public string Telephone
        {
            get { return _telephone; }
            set { _telephone = value;
                RaisePropertyChanged("Telephone");
            }
        }

        private string _fax;
        /// <summary>
        /// 传真
        /// </summary>
        public string Fax
        {
            get { return _fax; }
            set { _fax = value;
                RaisePropertyChanged("Fax");
            }
        }

        /// <summary>
        /// Start of the sender block; it is independent of Name and of the client address fields,
        /// so each must be filled on its own.
        /// </summary>
        private string _senderName;
        /// <summary>
        /// 寄件人
        /// </summary>
        public string SenderName
        {
            get { return _senderName; }
            set { _senderName = value;
                RaisePropertyChanged("SenderName");
            }
        }



        private string _senderCountry;
        /// <summary>
        /// 寄件国家
        /// </summary>
        public string SenderCountry
        {
            get { return _senderCountry; }
            set { _senderCountry = value;
                RaisePropertyChanged("SenderCountry");
            }
        }



        private string _senderProvince;
        /// <summary>
        /// 寄件省/州
        /// </summary>
        public string SenderProvince
        {
            get { return _senderProvince; }
            set { _senderProvince = value;
                RaisePropertyChanged("SenderProvince");
            }
        }



        private string _senderCity;
        /// <summary>
        /// 寄件城市
        /// </summary>
        public string SenderCity
        {
            get { return _senderCity; }
            set { _senderCity = value;
                RaisePropertyChanged("SenderCity");
            }
        }



        private string _senderAddress;
        /// <summary>
        /// 寄件地址
        /// </summary>
        public string SenderAddress
        {
            get { return _senderAddress; }
            set { _senderAddress = value;
                RaisePropertyChanged("SenderAddress");
            }
        }



        private string _senderPostcode;
        /// <summary>
        /// 寄件邮编
        /// </summary>
        public string SenderPostcode
        {
            get { return _senderPostcode; }
            set { _senderPostcode = value;
                RaisePropertyChanged("SenderPostcode");
            }
        }



        /// <summary>
        /// SenderSms and SenderPhone are two distinct strings; assigning one leaves the other
        /// unchanged.
        /// </summary>
        private string _senderSms;
        /// <summary>
        /// 寄件人短信
        /// </summary>
        public string SenderSms
        {
            get { return _senderSms; }
            set { _senderSms = value;
                RaisePropertyChanged("SenderSms");
            }
        }



        private string _senderPhone;
        /// <summary>
        /// 寄件人手机号
        /// </summary>
        public string SenderPhone
        {
            get { return _senderPhone; }
            set { _senderPhone = value;
                RaisePropertyChanged("SenderPhone");
            }
        }



        /// <summary>
        /// Free text with no fixed vocabulary in this class.
        /// </summary>
        private string _feature;
        /// <summary>
        /// 客户特征
        /// </summary>
        public string Feature
        {
            get { return _feature; }
            set { _feature = value;
                RaisePropertyChanged("Feature");
            }
        }



        /// <summary>
        /// An integer code kept alongside CreditLimit and Paydays; the model does not check
        /// CreditLimit against any balance or block anything based on CreditStatus.
        /// </summary>
        private int? _creditStatus;
        /// <summary>
        /// 信用状态
        /// </summary>
        public int? CreditStatus
        {
            get { return _creditStatus; }
            set { _creditStatus = value;
                RaisePropertyChanged("CreditStatus");
            }
        }



        /// <summary>
        /// Decimal keeps money exact, for example 0.1 + 0.2 is exactly 0.3. Null means no limit has
        /// been entered, which is different from a limit of 0.
        /// </summary>
        private decimal? _creditLimit;
        /// <summary>
        /// 信用额度
        /// </summary>
        public decimal? CreditLimit
        {
            get { return _creditLimit; }
            set { _creditLimit = value;
                RaisePropertyChanged("CreditLimit");
            }
        }



        /// <summary>
        /// A count held as int?; negative values are not rejected here.
        /// </summary>
        private int? _paydays;
        /// <summary>
        /// 账期
        /// </summary>
        public int? Paydays
        {
            get { return _paydays; }
            set { _paydays = value;
                RaisePropertyChanged("Paydays");
            }
        }



        /// <summary>
        /// Held as int? rather than bool?, so it can carry more than two states; the class gives no
        /// meaning to particular numbers.
        /// </summary>
        private int? _invoicePrint;
        /// <summary>
        /// 打印发票
        /// </summary>
        public int? InvoicePrint
        {
            get { return _invoicePrint; }
            set { _invoicePrint = value;
                RaisePropertyChanged("InvoicePrint");
            }
        }



        /// <summary>
        /// Integer code; nothing here ties InvoiceType to InvoiceTitle or the taxpayer fields, so
        /// any combination can be stored.
        /// </summary>
        private int? _invoiceType;
        /// <summary>
        /// 发票类型
        /// </summary>
        public int? InvoiceType
        {
            get { return _invoiceType; }
            set { _invoiceType = value;
                RaisePropertyChanged("InvoiceType");
            }
        }



        private string _invoiceTitle;
        /// <summary>
        /// 发票抬头
        /// </summary>
        public string InvoiceTitle
        {
            get { return _invoiceTitle; }
            set { _invoiceTitle = value;
                RaisePropertyChanged("InvoiceTitle");
            }
        }



        /// <summary>
        /// Kept as text so any letters in the identifier are preserved; no checksum or length rule
        /// is applied.
        /// </summary>
        private string _taxpayerNum;
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string TaxpayerNum
        {
            get { return _taxpayerNum; }
            set { _taxpayerNum = value;
                RaisePropertyChanged("TaxpayerNum");
            }
        }



        private string _taxpayerName;
        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string TaxpayerName
        {
            get { return _taxpayerName; }
            set { _taxpayerName = value;
                RaisePropertyChanged("TaxpayerName");
            }
        }



        private string _taxpayerPhone;
        /// <summary>
        /// 纳税人电话
        /// </summary>
        public string TaxpayerPhone
        {
            get { return _taxpayerPhone; }
            set { _taxpayerPhone = value;
                RaisePropertyChanged("TaxpayerPhone");
            }
        }



        private string _businessLicense;
        /// <summary>
        /// 营业执照号
        /// </summary>
        public string BusinessLicense
        {
            get { return _businessLicense; }
            set { _businessLicense = value;
                RaisePropertyChanged("BusinessLicense");
            }
        }



        private string _legalPerson;
        /// <summary>
        /// 法人姓名
        /// </summary>
        public string LegalPerson
        {
            get { return _legalPerson; }
            set { _legalPerson = value;
                RaisePropertyChanged("LegalPerson");
            }
        }



        /// <summary>
        /// The property and its notification name are both spelled LegaoPersonId; bindings must use
        /// that exact spelling.
        /// </summary>
        private string _legaoPersonId;
        /// <summary>
        /// 法人身份证
        /// </summary>
        public string LegaoPersonId
        {
            get { return _legaoPersonId; }
            set { _legaoPersonId = value;
                RaisePropertyChanged("LegaoPersonId");
            }
        }



        private string _ceoName;
        /// <summary>
        /// CEO姓名
        /// </summary>
        public string CeoName
        {
            get { return _ceoName; }
            set { _ceoName = value;
                RaisePropertyChanged("CeoName");
            }
        }



        /// <summary>
        /// BankName and BankAccount are plain strings; the account number is text, so leading zeros
        /// are not lost.
        /// </summary>
        private string _bankName;
        /// <summary>
        /// 开户银行
        /// </summary>
        public string BankName
        {
            get { return _bankName; }
            set { _bankName = value;
                RaisePropertyChanged("BankName");
            }
        }



        private string _bankAccount;
        /// <summary>
        /// 银行账户
        /// </summary>
        public string BankAccount
        {
            get { return _bankAccount; }
            set { _bankAccount = value;
                RaisePropertyChanged("BankAccount");
            }
        }



        /// <summary>
        /// The audit fields are ordinary settable properties; this class never fills them in, so
        /// they hold whatever the loader or caller assigns.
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



        /// <summary>
        /// Nullable so a model built in memory can exist before it has a creation time; no time
        /// zone is attached beyond what the DateTime value itself carries.
        /// </summary>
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
        /// Integer code whose values are not defined here; null is distinct from any status number.
        /// </summary>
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



        /// <summary>
        /// Free text; no length limit is applied.
        /// </summary>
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
