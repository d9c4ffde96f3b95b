/*
 * Looks up a depot's display name by scanning the list from DataProvider.LoadDepot for an exact
 * code match; an empty string means no depot matched.
 */
using System.Collections.Generic;
using WELRINO.Base.Utils;
using WELRINO.Base.Models;
using System.Windows;

namespace WELRINO.Base.Utils
{
    public class CommonUtils
    {
        public static string GetDepotNameByCode(string aDepotCode)
        {
            // The list is loaded again on every call, and the first depot whose code equals the
            // argument wins.
            List<TheDepot> depotList = DataProvider.LoadDepot(null);
            foreach (TheDepot dt in depotList)
            {
                if (dt.code == aDepotCode)
                {
                    return dt.name;
                }
            }
            return "";
        }
        public static string GetWarehouseNameByCode(string aDepotCode)
        {
            return "";
        }


    }
}
