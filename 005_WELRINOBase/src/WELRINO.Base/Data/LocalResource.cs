/*
 * Looks up entries in the Resource.xaml dictionary of the WELRINO.Base assembly, loading it once
 * into a static field on first use from either the constructor or FindResource.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace WELRINO.Base.Data
{
    public class LocalResource : MarkupExtension
    {
        private string _key;

        private static ResourceDictionary _resource;

        public LocalResource(string key)
        {
            _key = key;
            if (_resource == null)
            {
                _resource = new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/WELRINO.Base;component/Resource.xaml"),
                };
            }
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {

            // For a missing key the extension returns the key text itself, so an absent resource
            // shows its key in place of a value.
            if (_resource.Contains(_key))
            {
                return _resource[_key];
            }

            return _key;
        }

        public static object FindResource(string key)
        {
            if (_resource == null)
            {
                _resource = new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/WELRINO.Base;component/Resource.xaml"),
                };
            }
            // Unlike ProvideValue, this returns the dictionary's indexer result directly, with no
            // fallback to the key.
            return _resource[key];
        }
    }
}
