/*
 * Maps a raw value to display text by joining a fixed prefix, a type and the value into a key for
 * Language.Get. When the value is null or DBNull, or the lookup throws, it returns the value cast
 * as string instead. That cast gives null for DBNull and for any non-string value.
 */
using Client.Data;
using System;

namespace Client.Utils
{
    public class ResourceUtils
    {
        public static string Status(string type, object value)
        {
            try
            {
                if (value == null || value == System.DBNull.Value)
                {
                    return value as string;
                }
                // For example, type Client with value 2 gives the key Lang.Status.Client.2.
                return Language.Get("Lang.Status." + type + "." + value?.ToString());
            }
            catch (Exception)
            {
                return value as string;
            }

        }

        /// <summary>
        /// type取type-tag.json中的name
        /// </summary>
        public static string Enum(string type, object value)
        {
            try
            {
                if (value == null || value == System.DBNull.Value)
                {
                    return value as string;
                }
                return Language.Get("Lang.Enum." + type + "." + value?.ToString());
            }
            catch (Exception)
            {
                return value as string;
            }
        }
    }
}
