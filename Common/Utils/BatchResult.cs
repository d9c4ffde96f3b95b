/*
 * Models a batch submission result: total and succeeded counts, and a list of failed items with a
 * target and a message each.
 */
using System.Collections.Generic;

namespace Common.Utils
{
    /// <summary>
    /// 批量提交的结果: 失败的条目在 errorList 中
    /// </summary>
    public class BatchResult
    {
        public int total { get; set; }

        public int ok { get; set; }

        /// <summary>
        /// Starts empty, so a new result has a list to add failures to.
        /// </summary>
        public List<BatchError> errorList { get; set; } = new List<BatchError>();
    }

    /// <summary>
    /// 批量提交中失败的一条: 对象(单号等)与原因
    /// </summary>
    public class BatchError
    {
        public object target { get; set; }

        public string message { get; set; }

        public bool success { get; set; }
    }
}
