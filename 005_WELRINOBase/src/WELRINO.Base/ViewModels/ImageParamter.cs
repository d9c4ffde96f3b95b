/*
 * Holds an image's address and identifier as bindable properties; each setter stores the value,
 * then raises a change notification naming that property.
 */
using Common.Model;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using PluginAPI;
using System.Windows;
using System.Windows.Threading;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels
{
    public class ImageParamter : NotificationObject
    {
        private string _imageUrl;
        public string ImageUrl { get=> _imageUrl; 
            set {
                // Notifies even when the value is unchanged, since no equality check comes first.
                _imageUrl = value;
                RaisePropertyChanged("ImageUrl");
            }
        }


        private string _imageId;
        public string ImageId
        {
            get => _imageId;
            set
            {
                _imageId = value;
                RaisePropertyChanged("ImageId");
            }
        }
    }
}
