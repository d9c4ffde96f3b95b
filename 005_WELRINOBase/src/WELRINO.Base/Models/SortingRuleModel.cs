/*
 * Plain data holder for one sorting rule, deriving from Selectable; the rule itself is a string in
 * Rule, and both dates read as DateTime.MinValue until assigned.
 */
using Common;
using System;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 分拣规则 Model
    /// </summary>
    public class SortingRuleModel : Selectable
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 规则
        /// </summary>
        public string Rule { get; set; }

        public string CreateUser { get; set; }

        public DateTime CreateDate { get; set; }

        public string ModifyUser { get; set; }

        public DateTime ModifyDate { get; set; }
    }
}
