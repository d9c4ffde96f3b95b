namespace Common.Services
{
    /// <summary>
    /// Excel 服务(读写见 Common.Utils.ExcelHelper / ExportUtils)
    /// </summary>
    public static class ExcelService
    {
    }
}
