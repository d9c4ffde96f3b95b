namespace WELRINO.Base.Models
{
    /// <summary>
    /// 仓库 (/depot 返回的列表项)
    /// </summary>
    public class TheDepot
    {
        public TheDepot(string name, string code)
        {
            this.name = name;
            this.code = code;
        }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string code { get; set; }
    }
}
