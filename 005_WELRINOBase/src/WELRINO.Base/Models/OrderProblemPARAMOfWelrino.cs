/*
 * Carries a client id and an optional notification type in public fields, both set by the only
 * constructor.
 */
namespace WELRINO.Base.Models
{
    /// <summary>
    /// 问题件钉钉通知参数 (/problem/send/dingTalk)
    /// </summary>
    public class OrderProblemPARAMOfWelrino
    {
        public OrderProblemPARAMOfWelrino(long clientId, int? msgType)
        {
            this.clientId = clientId;
            this.msgType = msgType;
        }

        public long clientId;

        /// <summary>
        /// 通知类型
        /// </summary>
        public int? msgType;
    }
}
