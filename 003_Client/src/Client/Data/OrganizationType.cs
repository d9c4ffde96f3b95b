/*
 * Offers the three organization type choices, values 1 to 3, with names from the matching
 * Lang.Enum.OrganizationType keys, as a collection markup extension.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Client;

namespace Client.Data {
    public class OrganizationType:CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            var array = new[] {
                                  new IntEntry() { Value = 1, Name = Language.Get( "Lang.Enum.OrganizationType.1" ) },
                                  new IntEntry() { Value = 2, Name = Language.Get( "Lang.Enum.OrganizationType.2" ) },
                                  new IntEntry() { Value = 3, Name = Language.Get( "Lang.Enum.OrganizationType.3" ) },
                              };
            var value = array.ToList();
            // With Optional set, the Lang.None entry is inserted first, so the three types move to
            // indexes 1 to 3.
            if (Optional) {
                value.Insert( 0, new IntEntry() { Name = Language.Get( "Lang.None" ) } );
            }
            return value;
        }
    }
}
