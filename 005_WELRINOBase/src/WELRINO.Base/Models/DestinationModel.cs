/*
 * Describes a destination by id, name, code and alias, plus two text rules for postcodes and phone
 * numbers. All are bindable properties whose setters store the value and raise a notification
 * named after the property.
 */
using Common;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 目的地 Model
    /// </summary>
    public class DestinationModel : Selectable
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

        /// <summary>
        /// Stored as text only; nothing in this class compiles or applies the rule, so an invalid
        /// rule is accepted and surfaces only where it is evaluated.
        /// </summary>
        private string _postcodeExpression;
        /// <summary>
        /// 邮编规则
        /// </summary>
        public string PostcodeExpression
        {
            get { return _postcodeExpression; }
            set { _postcodeExpression = value;
                RaisePropertyChanged("PostcodeExpression");
            }
        }

        private string _phoneExpression;
        /// <summary>
        /// 电话规则
        /// </summary>
        public string PhoneExpression
        {
            get { return _phoneExpression; }
            set { _phoneExpression = value;
                RaisePropertyChanged("PhoneExpression");
            }
        }

        private string _code;
        /// <summary>
        /// 目的地编码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value;
                RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// Alias sits beside Code and Name with no link between them; setting one never changes the
        /// others.
        /// </summary>
        private string _alias;
        /// <summary>
        /// 目的地别名
        /// </summary>
        public string Alias
        {
            get { return _alias; }
            set { _alias = value;
                RaisePropertyChanged("Alias");
            }
        }
    }
}
