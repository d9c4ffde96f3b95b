/*
 * Serializable holder of settings: seven boolean flags, two optional decimal values and two
 * DataTables. It has only auto-properties with no logic, so the values are read and set elsewhere.
 */
using System;
using System.Data;

namespace WELRINO.Base.Views.ServiceProvider
{
    [Serializable]
    public class OrderInputPreSettingModel
    {
        public bool IsReadWeight { get; set; }

        public bool IsReadExpressModel { get; set; }

        public bool IsReadServiceType { get; set; }

        public bool IsReadDes { get; set; }

        public bool IsAutoPrint { get; set; }

        public bool IsElectronicBalanceWeight { get; set; }

        public bool IsReadOutVoice { get; set; }

        public decimal? WeightError { get; set; }

        public decimal? CostError { get; set; }

        public DataTable BagNumData { get; set; }

        public DataTable BagRuleData { get; set; }
    }
}
