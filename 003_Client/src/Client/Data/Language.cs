/*
 * Resolves localized strings from one shared LanguageResource built over the executing assembly.
 * From XAML, the key given to the constructor is looked up in ProvideValue; from code, the Get
 * overloads pass a key with zero to three arguments.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using Common;

namespace Client.Data {
    public class Language : MarkupExtension {
        private static LanguageResource _languageResource = new LanguageResource( Assembly.GetExecutingAssembly() );
        private string _key;

        public Language( string key ) {
            _key = key;
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return _languageResource[_key];
        }

        public static string Get( string key ) {
            return _languageResource[key];
        }

        /// <summary>
        /// The one-, two- and three-argument overloads wrap their arguments in an array, in the
        /// given order, before calling the resource indexer.
        /// </summary>
        public static string Get( string key, string arg ) {
            return _languageResource[key, new[] { arg }];
        }

        public static string Get( string key, string arg1, string arg2 ) {
            return _languageResource[key, new[] { arg1, arg2 }];
        }

        public static string Get( string key, string arg1, string arg2, string arg3 ) {
            return _languageResource[key, new[] { arg1, arg2, arg3 }];
        }

        public string Get( string key, string[] args ) {
            return _languageResource[key, args];
        }
    }
}
