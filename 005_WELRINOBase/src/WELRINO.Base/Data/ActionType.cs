/*
 * Supplies six fixed action codes, each paired with a display name from Language.Get. Unlike the
 * other lists here, ProvideValue never checks Optional, so it never adds an empty placeholder
 * entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace WELRINO.Base.Data {
    public class ActionType:CollectionMarkupExtension<StringEntry> 
    {
        public override IList<StringEntry> ProvideValue()
        {
            return new List<StringEntry>() {
                new StringEntry("INBOUND",Language.Get("Lang.CheckIn")),
                new StringEntry("OUTBOUND",Language.Get("Lang.CheckOut")),
                new StringEntry("SEND",Language.Get("Lang.SiteSending")),
                new StringEntry("RECEIVE",Language.Get("Lang.SiteReceiving")),
                new StringEntry("INTERCEPT",Language.Get("Lang.OrderIntercept")),
                new StringEntry("UNPAID",Language.Get("Lang.Arrears"))
            };
        }
    }
}
