/*
 * Supplies the base directory of the running application domain and the log4net config file name,
 * which Logger joins into the config path.
 */
using System;

namespace MELNOLIA.SDK.Log
{
    public class PathConfig
    {

        /// <summary>
        /// 执行目录
        /// </summary>
        public static readonly string PATH_STARTUP = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// 日志配置文件名
        /// </summary>
        public const string LOG4NET_CONFIG_FILE_NAME = "log4net.config";
    }
}
