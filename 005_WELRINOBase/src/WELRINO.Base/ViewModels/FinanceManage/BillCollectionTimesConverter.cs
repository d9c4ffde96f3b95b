/*
 * Turns a bound numeric value into a flag that is true at 3 or more and false below that; only the
 * forward direction is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    public class BillCollectionTimesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value converts to 0 and so yields false, while text that isn't an integer
            // throws.
            var num = System.Convert.ToInt32(value);
            if (num >= 3)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
