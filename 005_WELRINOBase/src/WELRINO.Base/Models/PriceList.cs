/*
 * Holds one row of pricing input and result: a destination path, weight, the three dimensions, a
 * price, destination, city, postcode and a total value. It derives from Prism's
 * NotificationObject, whose RaisePropertyChanged raises PropertyChanged with the given name. Every
 * setter here stores the value and then raises the notification without comparing old and new.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace WELRINO.Base.Models
{
    public class PriceList : NotificationObject
    {
        private string _path;
        /// <summary>
        /// 目的地
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                RaisePropertyChanged("Path");
            }
        }

        private decimal? _weight;
        /// <summary>
        /// 重量
        /// </summary>
        public decimal? Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                RaisePropertyChanged("Weight");
            }
        }

        /// <summary>
        /// Length, Width and Height are independent; no volume or volumetric weight is derived from
        /// them in this class.
        /// </summary>
        private decimal? _length;
        /// <summary>
        /// 长
        /// </summary>
        public decimal? Length
        {
            get { return _length; }
            set
            {
                _length = value;
                RaisePropertyChanged("Length");
            }
        }

        private decimal? _width;
        /// <summary>
        /// 宽
        /// </summary>
        public decimal? Width
        {
            get { return _width; }
            set
            {
                _width = value;
                RaisePropertyChanged("Width");
            }
        }

        private decimal? _height;
        /// <summary>
        /// 高
        /// </summary>
        public decimal? Height
        {
            get { return _height; }
            set
            {
                _height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// Price and TotalValue are separate fields; neither is calculated from the other or from
        /// Weight, so callers must keep them consistent.
        /// </summary>
        private decimal? _price;
        /// <summary>
        /// 价格
        /// </summary>
        public decimal? Price
        {
            get { return _price; }
            set
            {
                _price = value;
                RaisePropertyChanged("Price");
            }
        }

        /// <summary>
        /// Des and Path are separate strings; the class does not keep them in step.
        /// </summary>
        private string _des;
        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }

        private string _city;
        /// <summary>
        /// 城市
        /// </summary>
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                RaisePropertyChanged("City");
            }
        }

        /// <summary>
        /// The notification name is "PostCode" with a capital C, matching this property, unlike the
        /// Postcode spelling in ClientModel.
        /// </summary>
        private string _postCode;
        public string PostCode
        {
            get { return _postCode; }
            set
            {
                _postCode = value;
                RaisePropertyChanged("PostCode");
            }
        }

        private decimal? _totalValue;
        public decimal? TotalValue
        {
            get { return _totalValue; }
            set
            {
                _totalValue = value;
                RaisePropertyChanged("TotalValue");
            }
        }
    }
}
