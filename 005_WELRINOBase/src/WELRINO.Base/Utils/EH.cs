/*
 * Maps a server error message to localized text: a message containing -1009, -1002 or -1001 is
 * replaced by that code's language entry, any other text is returned unchanged, and null or empty
 * becomes an empty string.
 */
using System;
using WELRINO.Base.Data;

namespace WELRINO.Base.Utils
{
    public class EH
    {
        public static string Parse(string aMsg)
        {
            if (string.IsNullOrEmpty(aMsg))
            {
                return "";
            }
            // The checks run in this order, so a message containing both -1009 and -1001 yields
            // the -1009 text.
            if (aMsg.Contains("-1009"))
            {
                return Language.Get("Lang.ExceptionCode.-1009");
            }
            else if (aMsg.Contains("-1002"))
            {
                return Language.Get("Lang.ExceptionCode.-1002");
            }
            else if (aMsg.Contains("-1001"))
            {
                return Language.Get("Lang.ExceptionCode.-1001");
            }

            return aMsg;
        }
    }
}
