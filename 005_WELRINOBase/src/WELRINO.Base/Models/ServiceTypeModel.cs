/*
 * Plain data holder for one service type, deriving from Selectable; Id may be null, while
 * CreateDate and Status are value types that read as DateTime.MinValue and 0 until assigned.
 */
using Common;
using System;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 服务类型 Model
    /// </summary>
    public class ServiceTypeModel : Selectable
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        public string CreateUser { get; set; }

        public DateTime CreateDate { get; set; }

        public string ModifyUser { get; set; }

        public string ModifyDate { get; set; }

        public short Status { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// 接口编码
        /// </summary>
        public string ApiCode { get; set; }
    }
}
