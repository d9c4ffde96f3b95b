/*
 * Turns the user table from DataProvider.LoadUser into UserModel items in table order, each
 * holding the ID converted to a string, the account and the name.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    public class UserData : CollectionMarkupExtension<UserModel> {
        public override IList<UserModel> ProvideValue() {
            var d = DataProvider.LoadUser();
            // The array has exactly one slot per row, so an empty table gives an empty list, or
            // only the None entry when Optional is set.
            var arr = new UserModel[d.Rows.Count];
            for (var i = 0; i < d.Rows.Count; i++) {
                arr[i] = new UserModel {
                    Id = d.Rows[i]["ID"].Convert<string>(),
                    Account = d.Rows[i]["ACCOUNT"].Convert<string>(),
                    Name = d.Rows[i]["NAME"].Convert<string>(),
                };
            }
            var list = arr.ToList();
            // The None entry sets Id to null explicitly, so a binding on Id yields null when it is
            // chosen. Real users carry their ID text.
            if (Optional) { list.Insert(0, new UserModel { Id = null, Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
