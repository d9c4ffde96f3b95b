namespace WELRINO.Base.Models
{
    /// <summary>
    /// 订单货物明细 (OrderAddParam/OrderUpdateParam.cargoList 的元素)
    /// </summary>
    public class Cargo
    {
    }
}
