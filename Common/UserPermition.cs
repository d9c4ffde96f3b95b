/*
 * Checks permission codes against a comma-separated list that the host keeps in the application
 * properties. The public method reads that list and the internal one does the matching. Comparison
 * is exact and case-sensitive after trimming spaces.
 */
using System;
using System.Linq;
using System.Windows;

namespace Common
{
    /// <summary>
    /// 权限判断: 登录后宿主把用户的权限码(逗号分隔)放入 Application.Current.Properties["Permission"]。
    /// </summary>
    public static class UserPermition
    {
        /// <summary>
        /// 当前用户是否拥有该权限码
        /// </summary>
        public static bool HasPermition(string code)
        {
            // With no running Application, or a missing or non-string value, permission is null
            // and the check fails.
            var permission = Application.Current?.Properties["Permission"] as string;
            return HasPermition(permission, code);
        }

        internal static bool HasPermition(string permission, string code)
        {
            if (string.IsNullOrWhiteSpace(permission) || string.IsNullOrWhiteSpace(code)) return false;
            // For example "A01, B02" grants "B02", but not "b02" or "B0".
            return permission.Split(',').Any(p => string.Equals(p.Trim(), code.Trim(), StringComparison.Ordinal));
        }
    }
}
