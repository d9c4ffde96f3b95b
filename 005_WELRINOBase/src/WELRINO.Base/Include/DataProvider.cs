/*
 * Static loaders for reference data such as schedules, depots, warehouses, roles, organizations,
 * prices, currencies, users, clients, service providers and destinations. Most build a fixed SQL
 * string and return the DataTable from DataRequest.Query. The ORDER BY clauses use Oracle's
 * NLSSORT with a Chinese pinyin collation so names sort by pronunciation. A few call
 * DataRequest.Post on a server path and accept the payload only when Status equals "success". On
 * failure, those methods return null, a placeholder list, or a table holding only a "None" row.
 * The methods keep no shared state and can be called in any order.
 */
using Common.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using Newtonsoft.Json;

namespace WELRINO.Base
{
    /// <summary>
    /// Every member is static, so callers use the class without creating an instance.
    /// </summary>
    public class DataProvider
    {
         public static DataTable LoadSchedule(object state = null)
        {
            // In LIKE, the dot is literal and % matches any suffix, so this returns config rows
            // whose key starts with "JOB.".
            var qs = "select t.key,t.value from t_config t where t.key like 'JOB.%'";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }


        /// <summary>
        /// Reads the depot list from the /depot endpoint as a JSON Result wrapper.
        /// </summary>
        public static List<TheDepot> LoadDepot(object state = null)
        {
            var msg = JsonConvert.DeserializeObject<Common.Result<List<TheDepot>>>(DataRequest.Post("/depot"));
            // Any status other than "success" falls through to a one-item placeholder list.
            if (msg.Status == "success")
                return msg.Data;
            // The placeholder carries a localized message as its name and a null id, so a bound
            // list shows why it is empty.
            return new List<TheDepot> { new TheDepot(Language.Get("Lang.UnaccessToGetTheDepot"), null) };
        }


        /// <summary>
        /// Unlike LoadDepot, this reads the warehouse table directly and returns its rows as
        /// TheDepot items.
        /// </summary>
        public static List<TheDepot> LoadWarehouseList()
        {
            var qs = "SELECT ID,NAME FROM T_WAREHOUSE";
            var dt = DataRequest.Query(qs, true);
            // The array is sized to the row count, so an empty table gives an empty list.
            var t = new TheDepot[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // DataTable column lookup ignores case when no two columns differ only by case, so
                // "name" and "id" find NAME and ID. The constructor takes the name first and the
                // id second.
                t[i] = new TheDepot(Common.Utils.Converter.Convert<string>(dt.Rows[i]["name"]), Common.Utils.Converter.Convert<string>(dt.Rows[i]["id"]));
            };
            return t.ToList();
        }

        public static DataTable LoadRole()
        {
            // Only roles with status 1 are returned.
            var qs = @"
            select t.id,
                    t.name,
                    t.description,
                    t.permission,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status
                from t_role t where status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// The optional parameter lets this be passed where a one-argument loader is expected. A
        /// call with no arguments binds to the parameterless LoadOrganization, because C# prefers
        /// the overload that needs no default values filled in.
        /// </summary>
        public static DataTable LoadOrganization(object state = null)
        {
            var qs =
                   @"
                select t.id,
                        t.name,
                        t.alias,
                        t.type,
                        t.address,
                        t.contact,
                        t.phone,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo
                    from t_organization t
                    where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }
        public static DataTable LoadReplenishmentType()
        {
            // Returns one row per distinct charge type, in a single column named TYPE.
            var qs = "select distinct(type) TYPE FROM t_charge order by nlssort(type,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }


        public static DataTable LoadExpressModelGroup()
        {

            // Distinct non-null group names, aliased as name.
            var qs = @" select distinct (t.express_model_group) name
                                         from t_express_model t
                                        where t.express_model_group is not null order by nlssort(t.express_model_group,'NLS_SORT=SCHINESE_PINYIN_M')";
            // Passes true as the second argument, where most loaders here pass
            // DataColumnUtils.IsSelectedDefaultFalse.
            return DataRequest.Query(qs, true);
        }

        public static DataTable LoadSupplierCost(object state = null)
        {
            // This reads the same columns of t_price as LoadPrice. Only the type filter differs: 2
            // here, 1 there.
            var qs =
                  @"
            select t.id,
                    t.name,
                    t.customs_fee,
                    t.fuel_fee,
                    t.discount,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status,
                    t.memo
                from t_price t
                where t.status = 1 and t.type=2 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// Fetches the configured service-provider connections through the typed Post overload.
        /// </summary>
        static public List<ServiceProviderConnectionMessage> LoadConnectedServiceProvider()
        {
            var result = DataRequest.Post<List<ServiceProviderConnectionMessage>>("/data/config/privder/api");
            if (result.Status == "success")
            {
                return result.Data;
            }
            else
            {
                // Callers get null, not an empty list, when the request does not report success.
                return null;
            }
        }

        public static DataTable LoadPrice()
        {
            // Prices with type 1 and status 1. LoadSupplierCost reads type 2 from the same table.
            var qs =
              @"
            select t.id,
                    t.name,
                    t.customs_fee,
                    t.fuel_fee,
                    t.discount,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status,
                    t.memo
                from t_price t
                where t.status = 1 and t.type=1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadCurrency()
        {
            // Sorted by the plain name column, not the pinyin collation the other loaders use.
            var qs =
             "select t.name, t.exchange_rate from t_currency t order by t.name";
            return DataRequest.Query(qs, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadUser()
        {
            // Returns all users with no status filter.
            string qs = @"select
                            u.id,
                            u.account,
                            u.name,
                            u.create_date
                            from t_user u
                            order by nlssort(u.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadOrderTrack()
        {
            // The condition 1 = 1 is always true, so every tracking configuration row is returned.
            string qs =
            @"select t.id, t.code, t.name, t.alias, t.tracking_status
                                  from t_tracking_config t
                                 where 1 = 1
                                 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadSortingRule()
        {
            // Only active sorting rules, those with status 1, are returned.
            var qs =
            @"
                select t.id,
                        t.name,
                        t.description,
                        t.rule,
                        t.status,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date
                    from t_sorting_rule t
                    where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadExpressModel()
        {
            // Returns every express model regardless of status.
            var qs =
            @"
                    select t.id,
                           t.code,
                           t.name,
                           t.service_type_id,
                           t.tracking_network,
                           t.price_list_id,
                           t.support_site,
                           t.published,
                           t.position,
                           t.status,
                           t.memo,
                           t.create_user,
                           t.create_date,
                           t.modify_user,
                           t.modify_date
                      from t_express_model t
                     order by nlssort(t.name, 'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }


        /// <summary>
        /// 读取配置的物流网
        /// </summary>
        public static DataTable LoadConnectedTrackNetwrok()
        {
            // Any exception, including a failed Post, makes the method return null instead of a
            // table.
            try
            {
                // The table is built by hand so callers get Name, Website and IsSelected columns
                // even though the server returns a plain dictionary.
                DataTable dt = new DataTable();
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("Website", typeof(string));
                dt.Columns.Add("IsSelected", typeof(bool));
                
                // The payload maps each network name (the key) to its website (the value).
                var result = DataRequest.Post<Dictionary<object, object>>("/data/config/tracking/network");
                if (result.Status == "success")
                {
                    // A localized "None" row always comes first. For example, a payload with two
                    // networks yields three rows.
                    DataRow dr = dt.NewRow();
                    dr["IsSelected"] = false;
                    dr["Name"] = Common.Utils.Converter.Convert<string>(Language.Get("Lang.None"));
                    dr["Website"] = Common.Utils.Converter.Convert<string>(Language.Get("Lang.None"));
                    dt.Rows.Add(dr);
                    // A null key or value throws in ToString, and the catch then turns the whole
                    // call into null.
                    foreach (var item in result.Data)
                    {
                        DataRow drr = dt.NewRow();
                        drr["IsSelected"] = false;
                        drr["Name"] = Common.Utils.Converter.Convert<string>(item.Key.ToString());
                        drr["Website"] = Common.Utils.Converter.Convert<string>(item.Value.ToString());
                        dt.Rows.Add(drr);
                    }
                    // The hand-built table is passed through Converter.Convert<DataTable> before
                    // it is returned.
                    return Common.Utils.Converter.Convert<DataTable>(dt);
                }
                // When the request does not report success, the result is null, not a table with
                // just the "None" row.
                return null;
            }
            catch
            {
                return null;
            }
        }

        public static DataTable LoadClient()
        {
            // Only clients with status 2 and a non-null name are returned.
            var qs =
                  @"
                    select u.id,
                           u.name,
                           u.create_date,
                           u.manager_name,
                           u.email,
                           u.mobile_phone,
                           u.source,
                           u.type,
                           u.settlement_mode,
                           u.settler_name,
                           u.qq,
                           u.wechat,
                           u.msn,
                           u.skype,
                           u.telephone,
                           u.fax,
                           u.feature,
                           u.credit_status,
                           u.credit_limit,
                           u.paydays,
                           u.create_user,
                           u.modify_user,
                           u.modify_date,
                           u.status,
                           u.memo,
                           u.print_pick,
                           u.auth_id
                      from t_client u
                     where u.status = 2  and u.name is not null
                     order by nlssort(u.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadServiceProvider(object state = null)
        {
            // Returns every service provider regardless of status.
            var qs =
                   @"
                    select t.id,
                            t.name,
                            t.address,
                            t.contact,
                            t.phone,
                            t.account,
                            t.status,
                            t.memo
                    from t_service_provider t order by nlssort(name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadServiceType(object state = null)
        {
            // Only active service types are returned. Each row carries service_provider_id, which
            // links it to a service provider.
            var qs =
                 @"
                select t.id,
                        t.name,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo,
                        t.api_code,
                        t.service_provider_id
                    from t_service_type t
                    where status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadDestination()
        {
            // Only active destinations are returned. The row includes the postcode and phone
            // expressions stored for each one.
            var qs = @"select t.id,t.name,t.postcode_expression,t.phone_expression,t.code,t.alias from t_des t where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }
        /// <summary>
        /// This runs the same query as the overload that takes a state argument.
        /// </summary>
        public static DataTable LoadOrganization()
        {
            var qs =
                  @"
                select t.id,
                        t.name,
                        t.alias,
                        t.type,
                        t.address,
                        t.contact,
                        t.phone,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo
                    from t_organization t
                    where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(qs, DataColumnUtils.IsSelectedDefaultFalse);
        }
      
    }
}
