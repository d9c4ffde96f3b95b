/*
 * Builds the two gender choices, values 0 and 1, with names resolved through Language.Get, as a
 * collection markup extension.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Client;

namespace Client.Data {
    public class Gender:CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            var array = new[] {
                                  new IntEntry() { Value = 0, Name = Language.Get( "Lang.Enum.Gender.0" ) },
                                  new IntEntry() { Value = 1, Name = Language.Get( "Lang.Enum.Gender.1" ) },
                              };
            var value = array.ToList();
            // When Optional is set, a "none" entry goes first, so the list grows from two items to
            // three.
            if (Optional) {
                value.Insert( 0, new IntEntry() { Name = Language.Get( "Lang.None" ) } );
            }
            return value;
        }
    }
}
