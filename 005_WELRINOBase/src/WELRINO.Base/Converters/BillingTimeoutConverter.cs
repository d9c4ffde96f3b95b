/*
 * Decides from a client bill number whether that bill counts as timed out, by querying the
 * database for the bill and its client's remaining credit. It returns true when the remaining
 * credit is zero or the bill date is already before today. Otherwise it returns false, including
 * for an empty number or when the query yields no dictionary.
 */
using System;
using System.Windows.Data;
using Common.Utils;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.Converters
{
    public class BillingTimeoutConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string id = System.Convert.ToString(value);
            if (!string.IsNullOrEmpty(id))
            {
                // Only bills with status 1 are matched. Remaining credit is the client's credit
                // limit minus the total of its orders not listed in any bill whose status is
                // nonzero, with nulls treated as 0 and clients whose feature is 'test' dropped.
                // Single quotes in the number are doubled so it stays inside the SQL literal.
                string sql = string.Format(
                    @"
                                            select cb.bill_num, cb.status, cb.bill_date, c.remaining_amount
                                              from t_client_bill cb
                                              left join (select c.id,
                                                                nvl(c.credit_limit, 0) - nvl(ob.total_amount, 0) remaining_amount
                                                           from (select * from t_client c where upper( c.feature)!=upper( 'test') or c.feature is null) c
                                                           left join (select sum(o.total_amount) total_amount,
                                                                            o.client_id
                                                                       from t_order o
                                                                      where not exists
                                                                      (select 1
                                                                               from t_client_bill b, t_client_bill_item i
                                                                              where b.id = i.bill_id
                                                                                and i.waybill_num = o.waybill_num
                                                                                and b.status <> 0)
                                                                      group by o.client_id) ob
                                                             on ob.client_id = c. id ) c
                                                on cb.client_id = c.id
                                             where cb.status=1  and cb.bill_num='{0}'", id.Replace("'", "''")
                    );
                System.Collections.Generic.Dictionary<string, object> dictionary = DataRequest.QueryDictionary(sql, true);
                if (dictionary != null)
                {
                    // Example: a limit of 5000 with 5000 in such orders gives 0 and returns true.
                    // A null amount or null bill date compares false, so only a present value can
                    // trigger either branch.
                    if (Converter.Convert<int?>(dictionary["REMAINING_AMOUNT"]) == 0)
                        return true;
                    else if (DateTime.Today > Converter.Convert<DateTime?>(dictionary["BILL_DATE"]))
                        return true;
                    return false;
                }
                return false;
            }
            return false;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
