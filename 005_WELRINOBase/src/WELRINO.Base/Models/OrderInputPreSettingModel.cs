using System;
using System.Data;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// Under binary serialization, the backing fields of every auto-property are written, including
    /// both DataTables. Renaming or retyping a property changes the stored form and can stop older
    /// saved data from loading.
    /// </summary>
    [Serializable]
    public class OrderInputPreSettingModel
    {
        /// <summary>
        ///     读重量
        /// </summary>
        public bool IsReadWeight { get; set; }

        /// <summary>
        ///     读产品类型
        /// </summary>
        public bool IsReadExpressModel { get; set; }

        /// <summary>
        ///     读服务类型
        /// </summary>
        public bool IsReadServiceType { get; set; }

        /// <summary>
        ///     读目的地
        /// </summary>
        public bool IsReadDes { get; set; }

        /// <summary>
        ///     读取撤单状态
        /// </summary>
        public bool IsReadCancel { get; set; }

        /// <summary>
        ///     读取拦截状态
        /// </summary>
        public bool IsReadMsg { get; set; }

        /// <summary>
        ///     自动打印
        /// </summary>
        public bool IsAutoPrint { get; set; }


        /// <summary>
        ///     电子秤称重
        /// </summary>
        public bool IsElectronicBalanceWeight { get; set; }
        /// <summary>
        ///     读入语音
        /// </summary>
        public bool IsReadOutVoice { get; set; }
        /// <summary>
        ///     订单录入重量比较偏差
        /// </summary>
        public decimal? OrderInWeightError { get; set; }
        /// <summary>
        ///     订单录入重量比较偏差
        /// </summary>
        public decimal? WeightError { get; set; }
        /// <summary>
        ///     订单录入费用比较偏差
        /// </summary>
        public decimal? CostError { get; set; }

        /// <summary>
        ///     批次号数据
        /// </summary>
        public DataTable BagNumData { get; set; }

        /// <summary>
        ///     批次规则数据
        /// </summary>
        public DataTable BagRuleData { get; set; }
    }
}
