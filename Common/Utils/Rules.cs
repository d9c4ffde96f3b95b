/*
 * Holds small shared rules and constants: server status values, comparison outcomes, Visibility
 * strings, return waybill numbers and the single-row selection check.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Windows;

namespace Common.Utils
{
    /// <summary>
    /// 服务端返回的状态
    /// </summary>
    public enum EnumStatus
    {
        success,
        error
    }

    /// <summary>
    /// 对账比对结果
    /// </summary>
    public enum ComparisonResultEnum
    {
        NotMatch = 0,
        Match = 1
    }

    /// <summary>
    /// 绑定到 Visibility 的字符串取值
    /// </summary>
    public static class VisibilityModel
    {
        public const string VISIBLE = "Visible";
        public const string HIDDEN = "Hidden";
        public const string COLLAPSED = "Collapsed";
    }

    /// <summary>
    /// 兼容单号: 退件单号写作 原单号 + "-R" (可带序号, 如 "AB123-R2"), 查询时换回原单号。
    /// </summary>
    public static class WaybillNumberRule
    {
        /// <summary>
        /// Lazy capture with the end anchor takes everything before the last -R plus digits;
        /// "AB123-R2" gives "AB123", and "ab-r" matches too.
        /// </summary>
        private static readonly Regex ReturnNumber = new Regex(@"^(?<no>.+?)-R\d*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// 退件单号对应的原单号; 不是退件单号时为 null。
        /// </summary>
        public static string ReturnNo(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) return null;
            var match = ReturnNumber.Match(number.Trim());
            // Numbers without the suffix give null, so callers can tell a return number from an
            // ordinary one.
            return match.Success ? match.Groups["no"].Value : null;
        }
    }

    /// <summary>
    /// 选中行校验
    /// </summary>
    public static class ValidateSelectData
    {
        /// <summary>
        /// 必须恰好选中一行, 否则提示并返回 false。
        /// </summary>
        public static bool ValidateOne<T>(List<T> rows)
        {
            // A null list counts as no selection.
            int count = rows?.Count ?? 0;
            if (count == 1) return true;
            // Only LanguageType zh-cn shows Chinese text; every other value shows English.
            bool zh = string.Equals(ConfigurationManager.AppSettings["LanguageType"], "zh-cn", StringComparison.OrdinalIgnoreCase);
            MessageBox.Show(count == 0 ? (zh ? "请选择一条数据" : "Please select one row.") : (zh ? "只能选择一条数据" : "Please select only one row."));
            return false;
        }
    }
}
