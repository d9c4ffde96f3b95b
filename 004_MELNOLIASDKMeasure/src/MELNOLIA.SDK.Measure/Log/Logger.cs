/*
 * Gives the rest of the library three named log4net loggers, configured from a log4net.config file
 * in the application's base directory. Each property getter calls Init on first use, while its
 * field is still null. Init writes the config file from an embedded resource if the file is
 * missing, configures log4net from it, then fetches all three loggers at once.
 */
using log4net;
using System.IO;
using System.Reflection;

namespace MELNOLIA.SDK.Log
{
    public class Logger
    {
        private static ILog log_db = null;
        private static ILog log_info = null;
        private static ILog log_error = null;
        public static ILog LOG_DB
        {
            get
            {
                if (log_db == null)
                {
                    Init();
                }
                return log_db;
            }
        }
        public static ILog LOG_INFO
        {
            get
            {
                if (log_info == null)
                {
                    Init();
                }
                return log_info;
            }
        }
        public static ILog LOG_ERROR
        {
            get
            {
                if (log_error == null)
                {
                    Init();
                }
                return log_error;
            }
        }

        /// <summary>
        /// Init is public and can be called directly; each call re-reads the config and reassigns
        /// all three fields. The file must exist before XmlConfigurator.Configure runs, which is
        /// why the extraction step comes first.
        /// </summary>
        public static void Init()
        {
            //日志文件配置
            var configFile = Path.Combine(PathConfig.PATH_STARTUP, PathConfig.LOG4NET_CONFIG_FILE_NAME);
            if (!File.Exists(configFile))
                WriteLog4NetConfig(configFile);
            var fileInfo = new FileInfo(configFile);
            log4net.Config.XmlConfigurator.Configure(fileInfo);
            //获取日志记录类中的员，以记录日志
            log_error = LogManager.GetLogger("logerror");
            log_db = LogManager.GetLogger("logdb");
            log_info = LogManager.GetLogger("loginfo");
        }
        /// <summary>
        /// Copies, byte for byte, the embedded resource named after the Logger namespace, a dot and
        /// log4net.config into fileName. If no resource has that name, the stream is null and
        /// reading its Length throws before any file is created.
        /// </summary>
        private static void WriteLog4NetConfig(string fileName)
        {
            FileStream fs = null;
            Stream configFileStream = null;
            try
            {
                var currentAssembly = Assembly.GetExecutingAssembly();
                configFileStream = currentAssembly.GetManifestResourceStream(typeof(Logger).Namespace + "." + PathConfig.LOG4NET_CONFIG_FILE_NAME);
                // The buffer is sized to the whole resource, so one read normally copies
                // everything; the loop still repeats until Read returns 0.
                var buffer = new byte[configFileStream.Length];
                int readCount;
                using (fs = File.Create(fileName))
                {
                    while ((readCount = configFileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, readCount);
                        fs.Flush();
                    }
                }
            }
            finally
            {
                if (fs != null)
                    fs.Close();
                if (configFileStream != null)
                    configFileStream.Close();
            }
        }
    }
}
