/*
 * An empty view model that inherits change-notification support but declares no state or commands.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace WELRINO.Base.ViewModels.SystemSetting
{
    public class ElectronicBalanceViewModel : NotificationObject
    {
        public ElectronicBalanceViewModel()
        {
           
        }
        
    }
}
