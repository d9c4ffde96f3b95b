/*
 * Validation helpers: when a required value is missing, they show a localized required-field
 * message built from the given field label and return true.
 */
using System.Windows;
using NPOI.SS.Formula.Functions;
using WELRINO.Base.Data;

namespace WELRINO.Base.Utils
{
    public static class DataCheck
    {
        /// <summary>
        /// 验证字符串数据是否为空
        /// </summary>
        public static bool IsNullOrEmpty(string aData, string aMsg)
        {
            // True means the value is missing and the message has been shown, so callers treat
            // true as "stop" rather than "valid".
            if (string.IsNullOrEmpty(aData))
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", aMsg));
                return true;
            }

            return false;
        }
        /// <summary>
        /// 验证数据是否为空
        /// </summary>
        public static bool IsNull(T aData, string aMsg)
        {
            if (aData==null)
            {
                MessageBox.Show(Language.Get("Lang.Validate.Required", aMsg));
                return true;
            }

            return false;
        }

    }
}
