/*
 * Reads a comma-separated config value stored in t_config under the key cost.type, turns each part
 * into an ExpressModel that carries only a Name, and returns them in config order.
 */
using System.Collections.Generic;
using System.Data;
using WELRINO.Base.Include.DataAccess;
using System.Linq;
using Common;
using Common.Utils;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 计费类型
    /// </summary>
    public class CostModel : CollectionMarkupExtension<ExpressModel>
    {
        public override IList<ExpressModel> ProvideValue()
        {
            DataTable data = null;
            // string.Format has no placeholders here, so the SQL text is used exactly as written.
            var sql = string.Format("select t.value from t_config t where t.key='cost.type'");
            var value = DataRequest.QueryOne<string>(sql);
            // For example, a value of "A,B" yields two parts, A and B; spaces around the commas
            // are kept.
            var listvalue = value.Split(',');
            data = new DataTable();
            data.Columns.Add("Name", typeof(string));
         
            foreach (var item in listvalue)
            {
                var dr = data.NewRow();
                dr["Name"] = Converter.Convert<string>(item);
                data.Rows.Add(dr);
            }
            
            var expressModels = new ExpressModel[data.Rows.Count];
            for (int i = 0; i < data.Rows.Count; i++)
            {
                // DataTable column lookup ignores case by default, so NAME reads the Name column
                // added above.
                expressModels[i] = new ExpressModel()
                {
                    Name = Converter.Convert<string>(data.Rows[i]["NAME"]),
                };
            }
            return expressModels.ToList();
        }
    }
}
