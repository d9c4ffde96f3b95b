/*
 * Maps a bill number to a flag by querying the database on every conversion. For a bill with
 * status 1, the flag is true when the client's remaining amount is exactly zero or when today is
 * later than the bill date. It is false otherwise, including for an empty number or when no bill
 * matches. Only the forward direction is supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    public class BillingTimeoutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var billNum = System.Convert.ToString(value);
            if (!string.IsNullOrEmpty(billNum))
            {
                // The remaining amount is the client's credit limit minus the summed amounts of
                // its orders whose STATUS_PAYMENT isn't 2 and whose waybill is not on any bill
                // with a status other than 0; nvl turns missing values into 0. Example: a limit of
                // 5000 and such orders totalling 5000 give 0, so the flag is true.
                var sql = $@"
                                            select cb.bill_num, cb.status, cb.bill_date, c.remaining_amount
                                              from t_client_bill cb
                                              left join (select c.id,
                                                                nvl(c.credit_limit, 0) - nvl(ob.total_amount, 0) remaining_amount
                                                           from t_client c
                                                           left join (select sum(o.amount) total_amount,
                                                                            o.client_id
                                                                       from t_sendout_order o
                                                                      where o.STATUS_PAYMENT <> 2 and not exists
                                                                      (select 1
                                                                               from t_client_bill b, t_client_bill_item i
                                                                              where b.id = i.bill_id
                                                                                and i.waybill_num = o.waybill_num
                                                                                and b.status <> 0)
                                                                      group by o.client_id) ob
                                                             on ob.client_id = c. id) c
                                                on cb.client_id = c.id
                                             where cb.status=1 and cb.bill_num='{billNum.Replace("'", "''")}'";
                // A null result means no status-1 bill has this number, which yields false.
                var obj = Include.DataAccess.DataRequest.QueryDictionary(sql, true);
                if (obj != null)
                {
                    var amount = Common.Utils.Converter.Convert<decimal?>(obj["REMAINING_AMOUNT"]);
                    // Under lifted comparison a null amount is not equal to 0, so it falls through
                    // to the date check.
                    if (amount == 0)
                    {
                        return true;
                    }
                    else
                    {
                        // DateTime.Today has no time part, so a bill dated today, at any time, is
                        // not past, while a bill dated yesterday is. A null bill date makes the
                        // comparison false.
                        DateTime dateTime = DateTime.Today;
                        var date= Common.Utils.Converter.Convert<DateTime?>(obj["BILL_DATE"]);

                        if (dateTime > date)
                        {

                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                   
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
