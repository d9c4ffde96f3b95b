namespace Common.Model
{
    /// <summary>
    /// ScanWeight.Sorting 的分拣参数（现有插件都不支持分拣，没有成员被调用）。
    /// </summary>
    public class SortingParameter
    {
    }
}
