/*
 * Maps each row of the service provider table into a ServiceProviderModel, copying the ID, name,
 * address, contact, phone, account, status and memo columns. The models are returned as a list in
 * table row order.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    /// <summary>
    /// 服务商
    /// </summary>
    public class ServiceProviderData : CollectionMarkupExtension<ServiceProviderModel> {
        public override IList<ServiceProviderModel> ProvideValue() {
            // The call passes null to LoadServiceProvider. Every column below is read by its
            // upper-case name, and the DataRow indexer throws if a name is missing from the table.
            var d = DataProvider.LoadServiceProvider(null);
            var arr = new ServiceProviderModel[d.Rows.Count];
            for (var i = 0; i < d.Rows.Count; i++) {
                // ID and STATUS are converted to nullable types, int? and short?, while the other
                // six columns are read as strings.
                arr[i] = new ServiceProviderModel {
                    Id = d.Rows[i]["ID"].Convert<int?>(),
                    Name = d.Rows[i]["NAME"].Convert<string>(),
                    Address = d.Rows[i]["ADDRESS"].Convert<string>(),
                    Contact = d.Rows[i]["CONTACT"].Convert<string>(),
                    Phone = d.Rows[i]["PHONE"].Convert<string>(),
                    Account = d.Rows[i]["ACCOUNT"].Convert<string>(),
                    Status = d.Rows[i]["STATUS"].Convert<short?>(),
                    Memo = d.Rows[i]["MEMO"].Convert<string>(),
                };
            }
            var list = arr.ToList();
            // The None model sets only Name. With Optional on, real providers start at index 1.
            if (Optional) { list.Insert(0, new ServiceProviderModel { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
