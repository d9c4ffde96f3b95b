/*
 * Resolves localized text from one static LanguageResource built over the executing assembly,
 * either in XAML through this markup extension given a key, or in code through the Get overloads
 * that pass up to three arguments or an array.
 */
using Common;
using System.Reflection;
using System.Windows.Markup;

namespace WELRINO.Base.Data
{
    public class Language : MarkupExtension
    {
        private string _key;

        /// <summary>
        /// Shared by every instance and by the static Get methods, so all lookups go to the same
        /// resource set.
        /// </summary>
        private static LanguageResource _languageResource = new LanguageResource(Assembly.GetExecutingAssembly());

        public Language(string key)
        {
            _key = key;
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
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

        public static string Get(string key, string arg1, string arg2)
        {
            return _languageResource[key, arg1, arg2];
        }

        public static string Get(string key, string arg1, string arg2, string arg3)
        {
            return _languageResource[key, arg1, arg2, arg3];
        }

        /// <summary>
        /// Unlike the other overloads this one is an instance method, so calling it needs a
        /// Language object.
        /// </summary>
        public string Get(string key, string[] args)
        {
            return _languageResource[key, args];
        }
    }
}
