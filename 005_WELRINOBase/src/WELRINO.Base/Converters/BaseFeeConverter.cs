/*
 * Turns a stored fee-rule description into display text by swapping each ${Name} placeholder for
 * the localized string that Language.Get returns for its resource key. The substitutions run one
 * after another on the same string, so later steps also see text inserted by earlier ones.
 * Placeholders outside the fixed set are left as they are. The converter works in one direction
 * only for data binding.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using WELRINO.Base.Data;

namespace WELRINO.Base.Converters
{
    public class BaseFeeConverter : IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// Works on value.ToString(), so a number or other non-string input is turned into text
        /// first; the result is always a string unless the input is null or DBNull.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both null and database DBNull map to null, so the bound control shows nothing
            // instead of the text of DBNull.
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            else
            {
                // Example: "${FirstWeight}: 1${KG}" ends up as the localized first-weight label,
                // then ": 1", then the localized kilogram unit. Each replace covers every
                // occurrence of its placeholder.
                if(value.ToString().Contains("${FirstWeight}"))
                {
                    value = value.ToString().Replace("${FirstWeight}", Language.Get("Lang.FirstWeight"));
                }
                if(value.ToString().Contains("${AddWeight}"))
                {
                    value=value.ToString().Replace("${AddWeight}", Language.Get("Lang.AddWeight"));

                }
                if (value.ToString().Contains("${CurrencyUnit}"))
                {
                    value = value.ToString().Replace("${CurrencyUnit}", Language.Get("Lang.CurrencyUnit"));
                }
                if (value.ToString().Contains("${G}"))
                {
                    value = value.ToString().Replace("${G}", Language.Get("Lang.G"));
                }
                if (value.ToString().Contains("${KG}"))
                {
                    value = value.ToString().Replace("${KG}", Language.Get("Lang.KG"));
                }
                //规则公式替换
                if (value.ToString().Contains("${Algorithm1}"))
                {
                    // The four Algorithm placeholders map one to one onto resource keys with the
                    // same suffix.
                    value = value.ToString().Replace("${Algorithm1}", Language.Get("Lang.Algorithm1"));
                }
                if (value.ToString().Contains("${Algorithm2}"))
                {
                    value = value.ToString().Replace("${Algorithm2}", Language.Get("Lang.Algorithm2"));
                }
                if (value.ToString().Contains("${Algorithm3}"))
                {
                    value = value.ToString().Replace("${Algorithm3}", Language.Get("Lang.Algorithm3"));
                }
                if (value.ToString().Contains("${Algorithm4}"))
                {
                    value = value.ToString().Replace("${Algorithm4}", Language.Get("Lang.Algorithm4"));
                }
                //折扣
                if (value.ToString().Contains("${Discount}"))
                {
                    value = value.ToString().Replace("${Discount}", Language.Get("Lang.Discount"));
                }
                //额外费用
                if (value.ToString().Contains("${ExtraFee}"))
                {
                    // Here the placeholder name and the resource key differ: ${ExtraFee} reads the
                    // Lang.AdditionalPrice entry.
                    value=value.ToString().Replace("${ExtraFee}",Language.Get("Lang.AdditionalPrice"));
                }
                //燃油费
                if (value.ToString().Contains("${FuelFee}"))
                {
                    value = value.ToString().Replace("${FuelFee}", Language.Get("Lang.FuelFee"));
                }
                //报关费
                if (value.ToString().Contains("${CustomsFee}"))
                {
                    value = value.ToString().Replace("${CustomsFee}",Language.Get("Lang.CustomsFee"));
                }
                // The remaining fee placeholders follow the same Lang.<name> key pattern as the
                // ones above.
                if (value.ToString().Contains("${PickFee}"))
                {
                    value = value.ToString().Replace("${PickFee}", Language.Get("Lang.PickFee"));
                }
                if (value.ToString().Contains("${ShipFee}"))
                {
                    value = value.ToString().Replace("${ShipFee}", Language.Get("Lang.ShipFee"));
                }
                if (value.ToString().Contains("${PackFee}"))
                {
                    value = value.ToString().Replace("${PackFee}", Language.Get("Lang.PackFee"));
                }
                if (value.ToString().Contains("${CheckFee}"))
                {
                    value = value.ToString().Replace("${CheckFee}", Language.Get("Lang.CheckFee"));
                }
                if (value.ToString().Contains("${OtherFee}"))
                {
                    value = value.ToString().Replace("${OtherFee}", Language.Get("Lang.OtherFee"));
                }
                return value.ToString();
            }
        }

        /// <summary>
        /// Always throws, so bindings using this converter must be one-way.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception();
        }

        #endregion
    }
}
