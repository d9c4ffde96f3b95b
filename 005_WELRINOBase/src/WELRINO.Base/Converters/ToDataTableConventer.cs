/*
 * Parses a comma-separated list of SKU=quantity pairs, such as "A1=2,B7=5", into a DataTable with
 * a string SKU column and an integer QTY column for binding.
 */
using System;
using System.Data;
using System.Windows.Data;

namespace WELRINO.Base.Converters
{
    public class ToDataTableConventer : IValueConverter
    {
        #region IValueConverter 成员

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any failure, such as a pair without '=' or a quantity that is not an integer, makes
            // the whole conversion return null rather than a partial table.
            try
            {
                if (value != null&&value.ToString()!="")
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("SKU", typeof(string));
                    dt.Columns.Add("QTY", typeof(int));
                    string[] skuArry = value.ToString().Split(',');
                    foreach (var item in skuArry)
                    {
                        // Empty segments, as from a trailing comma, are skipped.
                        if (!string.IsNullOrEmpty(item))
                        {
                            string[] codeArry = item.ToString().Split('=');
                            DataRow dr = dt.NewRow();
                            dr["SKU"] = codeArry[0];
                            dr["QTY"] = codeArry[1];
                            dt.Rows.Add(dr);
                        }
                    }
                    return dt;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Passes the value back unchanged.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
