using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// The strings that a plug-in assembly embeds as Lang.{language}.txt, one "key=value" a line,
    /// in the language that App.config sets in LanguageType (en-us when unset).
    /// </summary>
    public class LanguageResource
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public LanguageResource(Assembly assembly) : this(assembly, ConfigurationManager.AppSettings["LanguageType"]) { }

        public LanguageResource(Assembly assembly, string language)
        {
            if (string.IsNullOrEmpty(language)) language = "en-us";
            string name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.Equals("Lang." + language + ".txt", StringComparison.OrdinalIgnoreCase));
            if (name == null) return;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int i = line.IndexOf('=');
                    if (i <= 0 || line.StartsWith("#")) continue;
                    strings[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
                }
            }
        }

        /// <summary>
        /// The text of a key, else the App.config setting of that name (server.file.url), else the key itself; arguments that are keys are translated first.
        /// </summary>
        public string this[string key, params string[] args]
        {
            get
            {
                if (key == null) return null;
                string text = strings.TryGetValue(key, out var value) ? value : ConfigurationManager.AppSettings[key] ?? key;
                if (args == null || args.Length == 0) return text;
                var values = args.Select(a => a != null && a.StartsWith("Lang.") ? this[a] : a).ToArray();
                try
                {
                    return string.Format(text, values);
                }
                catch (FormatException)
                {
                    return text;
                }
            }
        }
    }
}
