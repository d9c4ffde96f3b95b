/*
 * Holds one response text for a message window and raises a change notification on each
 * assignment, so a view bound to Response shows the new text.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace WELRINO.Base.ViewModels.Service
{
    public class MessageViewModel : NotificationObject
    {
        private string _response;
        public string Response
        {
            get { return _response; }
            set
            {
                _response = value;
                this.RaisePropertyChanged("Response");
            }
        }

        public MessageViewModel()
        {
        }
    }
}
