/*
 * Plain holder for a code, a value and a message, all strings.
 */
namespace WELRINO.Base.Models
{
    public class ReturnData
    {
        public string Code { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
    }
}
