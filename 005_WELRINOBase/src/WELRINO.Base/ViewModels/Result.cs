/*
 * Plain data shapes: BatchResult holds counts and three lists of ErrorList entries, each pairing
 * any target object with a message and success flag.
 */
using System.Collections.Generic;

namespace WELRINO.Base.ViewModels
{
    public class BatchResult
    {
        public int total { get; set; }
        public int ok { get; set; }
        public List<ErrorList> resultList { get; set; }
        public List<ErrorList> okList { get; set; }
        public List<ErrorList> errorList { get; set; }
    }
    /// <summary>
    /// Internal class, usable only within this assembly; weight is nullable, so it may be left
    /// unset.
    /// </summary>
    class UpdateRowParameter
    {
        public string sku { get; set; }
        public decimal? weight { get; set; }
        public string waybillNum { get; set; }
    }
    public class ErrorList
    {
        public object target { get; set; }
        public string message { get; set; }
        public bool success { get; set; }
    }
}
