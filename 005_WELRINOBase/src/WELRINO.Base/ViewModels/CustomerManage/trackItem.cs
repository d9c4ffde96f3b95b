/*
 * Holds one tracking event as plain, settable string properties, such as city, date, status, note
 * and error fields, with no logic of its own.
 */
namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class trackItem
    {
        public string city { get; set; }
        public string date { get; set; }
        public string status { get; set; }
        public string state_id { get; set; }
        public string note { get; set; }
        public string error { get; set; }
        public string error_id { get; set; }
        public string tk { get; set; }
        public string tk_iid { get; set; }
    }
}
