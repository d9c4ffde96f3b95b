/*
 * Builds the site list from DataProvider.LoadOrganization. Each organization row's thirteen
 * columns are mapped onto an OrganizationModel, in table order. The result can be preceded by a
 * "None" entry.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    public class Site : CollectionMarkupExtension<OrganizationModel> {
        public override IList<OrganizationModel> ProvideValue() {
            // Every row the provider returns is included, with no filtering on TYPE or STATUS in
            // this method.
            var table = DataProvider.LoadOrganization();
            // The array is sized to the row count, so array index i always holds table row i.
            var arr = new OrganizationModel[table.Rows.Count];
            for (var i = 0; i < table.Rows.Count; i++) {
                // Each column is read by its upper-case name. The ID column becomes int?, while
                // TYPE and STATUS become non-nullable short and both dates become DateTime.
                arr[i] = new OrganizationModel() {
                    Id = table.Rows[i]["ID"].Convert<int?>(),
                    Name = table.Rows[i]["NAME"].Convert<string>(),
                    Alias = table.Rows[i]["ALIAS"].Convert<string>(),
                    Type = table.Rows[i]["TYPE"].Convert<short>(),
                    Address = table.Rows[i]["ADDRESS"].Convert<string>(),
                    Contact = table.Rows[i]["CONTACT"].Convert<string>(),
                    Phone = table.Rows[i]["PHONE"].Convert<string>(),
                    CreateUser = table.Rows[i]["CREATE_USER"].Convert<string>(),
                    CreateDate = table.Rows[i]["CREATE_DATE"].Convert<System.DateTime>(),
                    ModifyUser = table.Rows[i]["MODIFY_USER"].Convert<string>(),
                    ModifyDate = table.Rows[i]["MODIFY_DATE"].Convert<System.DateTime>(),
                    Status = table.Rows[i]["STATUS"].Convert<short>(),
                    Memo = table.Rows[i]["MEMO"].Convert<string>(),
                };
            }
            var list = arr.ToList();
            // The None model sets only Name. With Optional on, the real sites move to index 1 and
            // later.
            if (Optional) { list.Insert(0, new OrganizationModel() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
