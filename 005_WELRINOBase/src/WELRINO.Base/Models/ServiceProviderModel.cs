/*
 * Plain data holder for one service provider, deriving from Selectable; Id and Status are
 * nullable, so a record can leave them unset.
 */
using Common;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 服务商 Model
    /// </summary>
    public class ServiceProviderModel : Selectable
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Contact { get; set; }

        public string Phone { get; set; }

        public string Account { get; set; }

        public short? Status { get; set; }

        public string Memo { get; set; }
    }
}
