/*
 * Loads organization rows from DataProvider.LoadOrganization and turns each row into an
 * OrganizationModel for XAML binding, reading every column by name through Converter.Convert. With
 * Optional set, a placeholder named by Lang.None goes ahead of the rows.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using WELRINO.Base.Models;
using WELRINO.Base;

namespace Client.Data {
    public class Organization:CollectionMarkupExtension<OrganizationModel> {
        public override IList<OrganizationModel> ProvideValue() {
            var table = DataProvider.LoadOrganization();
            // The array is sized from the row count, so row i fills slot i. With no rows and
            // Optional off, the result is empty.
            var array = new OrganizationModel[table.Rows.Count];
            for (int i = 0; i < table.Rows.Count; i++) {
                // Id is read as a nullable int, Type and Status as short, and the two dates as
                // DateTime.
                array[i] = new OrganizationModel() {
                    Id = Converter.Convert<int?>( table.Rows[i]["ID"] ),
                    Name = Converter.Convert<string>( table.Rows[i]["NAME"] ),
                    Alias = Converter.Convert<string>( table.Rows[i]["ALIAS"] ),
                    Type = Converter.Convert<short>( table.Rows[i]["TYPE"] ),
                    Address = Converter.Convert<string>( table.Rows[i]["ADDRESS"] ),
                    Contact = Converter.Convert<string>( table.Rows[i]["CONTACT"] ),
                    Phone = Converter.Convert<string>( table.Rows[i]["PHONE"] ),
                    CreateUser = Converter.Convert<string>( table.Rows[i]["CREATE_USER"] ),
                    CreateDate = Converter.Convert<System.DateTime>( table.Rows[i]["CREATE_DATE"] ),
                    ModifyUser = Converter.Convert<string>( table.Rows[i]["MODIFY_USER"] ),
                    ModifyDate = Converter.Convert<System.DateTime>( table.Rows[i]["MODIFY_DATE"] ),
                    Status = Converter.Convert<short>( table.Rows[i]["STATUS"] ),
                    Memo = Converter.Convert<string>( table.Rows[i]["MEMO"] ),
                };
            }
            var value = array.ToList();
            // For a table of three rows the result then holds four items, with row i at index i +
            // 1.
            if (Optional) {
                value.Insert( 0, new OrganizationModel() { Name = Language.Get("Lang.None") } );
            }
            return value;
        }
    }
}
