/*
 * Loads sorting rules from DataProvider.LoadSortingRule and maps each row's id, name, description,
 * rule text and create/modify audit columns into a SortingRuleModel. The result is a list in table
 * order.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    public class SortingRule : CollectionMarkupExtension<SortingRuleModel> {
        public override IList<SortingRuleModel> ProvideValue() {
            var table = DataProvider.LoadSortingRule();
            var arr = new SortingRuleModel[table.Rows.Count];
            for (var i = 0; i < table.Rows.Count; i++) {
                // RULE is copied as a plain string, and this method neither parses nor checks its
                // content.
                arr[i] = new SortingRuleModel() {
                    Id = table.Rows[i]["ID"].Convert<int?>(),
                    Name = table.Rows[i]["NAME"].Convert<string>(),
                    Description = table.Rows[i]["DESCRIPTION"].Convert<string>(),
                    Rule = table.Rows[i]["RULE"].Convert<string>(),
                    CreateUser = table.Rows[i]["CREATE_USER"].Convert<string>(),
                    CreateDate = table.Rows[i]["CREATE_DATE"].Convert<System.DateTime>(),
                    ModifyUser = table.Rows[i]["MODIFY_USER"].Convert<string>(),
                    ModifyDate = table.Rows[i]["MODIFY_DATE"].Convert<System.DateTime>(),
                };
            }
            var list = arr.ToList();
            // The placeholder carries only the localized Name, so it has no Id, Rule or
            // Description. With Optional on, real rules start at index 1.
            if (Optional) {
                list.Insert(0, new SortingRuleModel { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
