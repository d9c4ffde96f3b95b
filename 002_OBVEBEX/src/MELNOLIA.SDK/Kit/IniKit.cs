/*
 * Read rescans config.ini on every call and tracks the most recent section header line by line. It
 * returns the trimmed value of the first matching key in the requested section, and the default
 * when the file or key is absent.
 */
using System;
using System.IO;
using System.Text;
using MELNOLIA.SDK.Log;

namespace MELNOLIA.SDK.Kit
{
    /// <summary>
    /// 读取程序目录下的 SDK 配置文件 config.ini（[节] 键=值，; 或 # 开头为注释，节名和键名不分大小写）。
    /// </summary>
    public static class IniKit
    {
        public static readonly string FILE_NAME = Path.Combine(PathConfig.PATH_STARTUP, "config.ini");

        public static string Read(string section, string key, string defaultValue)
        {
            if (!File.Exists(FILE_NAME))
                return defaultValue;
            string current = null;
            // Encoding.Default decodes with the platform's default encoding.
            foreach (var raw in File.ReadAllLines(FILE_NAME, Encoding.Default))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                // eq > 0 skips lines with no '=' or an empty key. Keys before any header have a
                // null section and never match a named one; under [Port], 'Baud = 9600' returns
                // "9600".
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return defaultValue;
        }
    }
}
