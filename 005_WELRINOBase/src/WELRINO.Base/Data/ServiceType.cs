/*
 * Reads the service type table from DataProvider.LoadServiceType(null) and copies each row into a
 * ServiceTypeModel, including the create/modify audit columns, STATUS and API_CODE. The models are
 * returned in table order.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    /// <summary>
    /// 服务类型
    /// </summary>
    public class ServiceType : CollectionMarkupExtension<ServiceTypeModel> {
        public override IList<ServiceTypeModel> ProvideValue() {
            var d = DataProvider.LoadServiceType(null);
            var arr = new ServiceTypeModel[d.Rows.Count];
            // Each of the nine columns is looked up by its upper-case name, and the DataRow
            // indexer throws if any of them is missing from the table.
            for (var i = 0; i < d.Rows.Count; i++) {
                arr[i] = new ServiceTypeModel {
                    Id = d.Rows[i]["ID"].Convert<int?>(),
                    Name = d.Rows[i]["NAME"].Convert<string>(),
                    CreateUser = d.Rows[i]["CREATE_USER"].Convert<string>(),
                    CreateDate = d.Rows[i]["CREATE_DATE"].Convert<System.DateTime>(),
                    ModifyUser = d.Rows[i]["MODIFY_USER"].Convert<string>(),
                    ModifyDate= d.Rows[i]["MODIFY_DATE"].Convert<string>(),
                    Status = d.Rows[i]["STATUS"].Convert<short>(),
                    Memo = d.Rows[i]["MEMO"].Convert<string>(),
                    ApiCode = d.Rows[i]["API_CODE"].Convert<string>(),
                };
            }
            var list = arr.ToList();
            // With Optional, a model that holds only the localized "None" Name is placed first,
            // and all its other fields are left unset.
            if (Optional) { list.Insert(0, new ServiceTypeModel { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
