/*
 * Looks up entries in a resource dictionary loaded from a packaged Resource.xaml, either from XAML
 * or through FindResource.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Client.Data {
    public class LocalResource:MarkupExtension {
        private string _key;

        public LocalResource( string key ) {
            _key = key;
            // The dictionary is static and is created only by the first instance constructed, and
            // FindResource depends on that having happened.
            if (_resource == null) {
                _resource = new ResourceDictionary();
                _resource.Source = new Uri( "pack://application:,,,/User;component/Resource.xaml" );
            }
        }

        private static ResourceDictionary _resource;

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            // A missing key returns the key string itself.
            if (_resource.Contains( _key )) {
                return _resource[_key];
            }
            else {
                return _key;
            }
        }

        public static object FindResource( string key ) {
            return _resource[key];
        }
    }
}
