/*
 * Turns coded values into localized labels by building a language key from a category prefix, the
 * type name and the value. For example, Status("Order", 1) looks up Lang.Status.Order.1. Null or
 * DBNull yields null, because "as string" returns null for both.
 */
using System;
using WELRINO.Base.Data;

namespace WELRINO.Base.Utils
{
    public class ResourceUtils
    {
        public static string Status(string type, object value)
        {
            return (value != null && value != DBNull.Value) ? Language.Get("Lang.Status." + type + "." + value) : value as string;
        }
        public static string Enum(string type, object value)
        {
            return (value != null && value != DBNull.Value) ? Language.Get("Lang.Enum." + type + "." + value) : value as string;
        }
        public static string Type(string type, object value)
        {
            return (value != null && value != DBNull.Value) ? Language.Get("Lang.Type." + type + "." + value) : value as string;
        }
        public static string Urgency(string type, object value)
        {
            return (value != null && value != DBNull.Value) ? Language.Get("Lang.Urgency." + type + "." + value) : value as string;
        }
    }
}
