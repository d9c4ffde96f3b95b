/*
 * Holds a currency's name and a nullable exchange rate as bindable properties, each setter storing
 * the value and raising a notification named after the property. There is no Id, and a null rate
 * means none is set.
 */
using Common;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 币种 Model
    /// </summary>
    public class CurrencyModel : Selectable
    {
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

        private decimal? _exchangeRate;
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? ExchangeRate
        {
            get { return _exchangeRate; }
            set { _exchangeRate = value;
                RaisePropertyChanged("ExchangeRate");
            }
        }
    }
}
