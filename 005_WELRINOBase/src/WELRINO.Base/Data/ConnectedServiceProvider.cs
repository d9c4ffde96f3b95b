/*
 * Returns the list from DataProvider.LoadConnectedServiceProvider, with a localized none entry
 * inserted at its head when Optional is set.
 */
using Common;
using Common.Models;
using WELRINO.Base.Models;
using System.Collections.Generic;

namespace WELRINO.Base.Data
{
    public class ConnectedServiceProvider : CollectionMarkupExtension<ServiceProviderConnectionMessage>
    {
        public override IList<ServiceProviderConnectionMessage> ProvideValue()
        {
            var result = DataProvider.LoadConnectedServiceProvider();

            if (Optional)
            {
                // No rows are converted here; apart from this insert the loader's list is returned
                // as it came.
                result.Insert(0, new ServiceProviderConnectionMessage { Name = Language.Get("Lang.None") });
            }

            return result;
        }
    }
}
