/*
 * Converts database values, JSON values and user input to a requested type without throwing for
 * bad data. Null, DBNull, blank text and values that cannot be converted all give default(T).
 * Strings are trimmed first. Then bool, DateTime, enum and numeric targets each get their own
 * parsing before a general IConvertible change.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Utils
{
    /// <summary>
    /// 数据库值/界面输入的类型转换: null、DBNull、空白字符串和无法转换的值得到 default(T)。
    /// </summary>
    public static class Converter
    {
        public static T Convert<T>(object value)
        {
            object result = Convert(value, typeof(T));
            // A null result becomes default(T), so int gives 0 but int? gives null.
            return result == null ? default(T) : (T)result;
        }

        private static object Convert(object value, Type type)
        {
            // A Json.NET JValue is unwrapped to its raw value first.
            if (value is JValue json) value = json.Value;
            if (value == null || value is DBNull) return null;
            // A value already of the target type is returned untouched, so a string target keeps
            // its spaces.
            if (type.IsInstanceOfType(value)) return value;

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // Nullable targets are converted as their underlying type.
            if (target == typeof(string))
                return value is DateTime date ? date.ToString() : System.Convert.ToString(value, CultureInfo.InvariantCulture);

            if (value is string text)
            {
                text = text.Trim();
                // Blank text counts as no value.
                if (text.Length == 0) return null;
                value = text;
            }
            try
            {
                if (target == typeof(bool))
                    return ToBool(value);
                if (target == typeof(DateTime))
                    return value is string s ? ParseDate(s) : System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                if (target.IsEnum)
                    return value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, value);
                if (value is string number && IsNumber(target))
                    return System.Convert.ChangeType(decimal.Parse(number, NumberStyles.Any, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            return null;
        }

        private static bool IsNumber(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        private static object ToBool(object value)
        {
            if (value is string s)
            {
                switch (s.ToLowerInvariant())
                {
                    // Text other than these eight words gives null, so it ends as false, or null
                    // for bool?.
                    case "true": case "1": case "y": case "yes": return true;
                    case "false": case "0": case "n": case "no": return false;
                    default: return null;
                }
            }
            return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static object ParseDate(string text)
        {
            // Tries the current culture, then invariant, then compact or dashed and slashed forms
            // like yyyyMMdd.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date)) return date;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
            if (DateTime.TryParseExact(text, new[] { "yyyyMMdd", "yyyyMMddHHmmss", "yyyy/M/d", "yyyy-M-d" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
            return null;
        }
    }

    /// <summary>
    /// 转换的扩展方法
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>
        /// 同 Converter.Convert
        /// </summary>
        public static T Convert<T>(this object value)
        {
            return Converter.Convert<T>(value);
        }

        /// <summary>
        /// 按类型取值, 类型不符时为 default(T)
        /// </summary>
        public static T As<T>(this object value)
        {
            return value is T t ? t : default(T);
        }

        /// <summary>
        /// 服务端消息的显示文本: 还原 \uXXXX 转义, 去掉首尾空白; null 为空字符串。
        /// </summary>
        public static string Parse(this string value)
        {
            if (value == null) return "";
            // Each backslash-u escape with four hex digits becomes the one character with that
            // code, and then the result is trimmed.
            return Regex.Replace(value, @"\\u([0-9a-fA-F]{4})", m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString()).Trim();
        }
    }
}
