/*
 * Picks one weight figure from a Root readout according to the converter parameter, and yields an
 * empty string whenever no figure is returned.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace WELRINO.Base.Converters
{
    public class WeightConverter : IValueConverter
    {
        #region IValueConverter 成员
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // WeightReadOut is a local that starts as null; each branch returns a field only when
            // it is non-null.
            Root WeightReadOut = null;
            if (value!=null && value!=DBNull.Value)
            {
                // An unset dependency property value displays as an empty string.
                if (value.Equals(DependencyProperty.UnsetValue))
                    return "";
                // The parameter codes CZ, PZ and JFZ select scaleWeight, volumetricWeight and
                // weight respectively.
                if (parameter.Equals("CZ"))
                {
                    if (WeightReadOut != null)
                    {
                        return WeightReadOut.scaleWeight;
                    }
                }
                else if (parameter.Equals("PZ"))
                {
                    if (WeightReadOut != null)
                        return WeightReadOut.volumetricWeight;
                }
                else if (parameter.Equals("JFZ"))
                {
                    if (WeightReadOut != null)
                        return WeightReadOut.weight;
                }
            }
            return "";
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
    /// <summary>
    /// Holds one weight readout: volume, volumetric, scale and final weights plus a volumetric
    /// prompt and mode; every field except volumetricWeight is nullable.
    /// </summary>
    public class Root
    {
        public double? volume { get; set; }
        public double volumetricWeight { get; set; }
        public double? volumetricPrompt { get; set; }
        public double? volumetricWeightMode { get; set; }
        public double? scaleWeight { get; set; }
        public double? weight { get; set; }

    }
}
