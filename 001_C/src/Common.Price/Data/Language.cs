using Common;
using System;
using System.Reflection;
using System.Windows.Markup;

namespace Common.Price.Data
{
    /// <summary>
    /// Common.Price 的语言文字: {data:Language Lang.X} 与 Language.Get(key[, arg])，读本程序集的 Lang.{语言}.txt
    /// </summary>
    public class Language : MarkupExtension
    {
        /// <summary>
        /// Shared by every instance. Keys resolve only against the language file of this assembly,
        /// not against any other assembly's texts.
        /// </summary>
        private static LanguageResource _languageResource = new LanguageResource(Assembly.GetExecutingAssembly());
        private string _key;

        public Language(string key)
        {
            _key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The text is looked up once, when XAML evaluates the extension, and the returned
            // string stays fixed on the element.
            return _languageResource[_key];
        }

        public static string Get(string key)
        {
            return _languageResource[key];
        }

        public static string Get(string key, string arg)
        {
            return _languageResource[key, arg];
        }
    }
}
