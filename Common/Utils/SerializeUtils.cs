/*
 * Stores settings as one indented JSON file per type, named after the type's full name in Folder.
 * Deserialize and Serialize go to disk each time. Get loads a type once into a shared cache, and
 * Save writes that cached object back. Serialize also replaces the cached instance, so later Get
 * calls return the object that was written.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.Utils
{
    /// <summary>
    /// 本地设置: 每个类型一个 JSON 文件, 放在 %AppData%\WELRINO\Settings\{类型全名}.json。
    /// Get/Save 共用一个缓存实例; Deserialize/Serialize 直接读写文件。
    /// </summary>
    public static class SerializeUtils
    {
        /// <summary>
        /// Keyed by runtime type and guarded by sync.
        /// </summary>
        private static readonly Dictionary<Type, object> cache = new Dictionary<Type, object>();
        private static readonly object sync = new object();

        /// <summary>
        /// 设置文件所在目录(默认在用户 AppData 下)
        /// </summary>
        public static string Folder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WELRINO", "Settings");

        private static string FileOf(Type type) => Path.Combine(Folder, type.FullName + ".json");

        /// <summary>
        /// 读取该类型的设置; 文件不存在或无法读取时为 null。
        /// </summary>
        public static T Deserialize<T>() where T : class
        {
            string file = FileOf(typeof(T));
            if (!File.Exists(file)) return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// 把对象写入它的类型的设置文件, 并作为该类型的缓存实例。
        /// </summary>
        public static void Serialize(object value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            Directory.CreateDirectory(Folder);
            // The file is chosen by the object's runtime type, so a derived instance goes to the
            // derived type's file.
            File.WriteAllText(FileOf(value.GetType()), JsonConvert.SerializeObject(value, Formatting.Indented));
            lock (sync) cache[value.GetType()] = value;
        }

        /// <summary>
        /// 该类型的设置实例(首次从文件读取, 没有则新建); 修改后用 Save 保存。
        /// </summary>
        public static T Get<T>() where T : class, new()
        {
            lock (sync)
            {
                // The first Get for a type reads the file or creates a new instance; later calls
                // return that same object.
                if (!cache.TryGetValue(typeof(T), out var value))
                {
                    value = Deserialize<T>() ?? new T();
                    cache[typeof(T)] = value;
                }
                return (T)value;
            }
        }

        /// <summary>
        /// 保存 Get 得到的实例
        /// </summary>
        public static void Save<T>() where T : class, new()
        {
            // If Get had not yet run for the type, this loads or creates the instance and writes
            // it straight back.
            Serialize(Get<T>());
        }
    }
}
