using Common;

namespace WELRINO.Base.Models
{
    /// <summary>
    /// 用户 Model
    /// </summary>
    public class UserModel : Selectable
    {
        public string Id { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
    }
}
