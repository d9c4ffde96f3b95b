// Stands in for the real server's file work: uploads kept in t_file (GET /file/<id> serves them back), .xlsx downloads built with NPOI from the rows they name, and the transfer-number label as a small PDF.
using MySqlConnector;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Server
{
    public partial class Program
    {
        static partial void ServeFiles()
        {
            Handlers["problem/add"] = AddProblem;
            Handlers["problem/add/att"] = AddProblemAttachments;
            Handlers["problem/delete/att"] = DeleteProblemAttachments;
            Handlers["group/file"] = GroupFile;
            Handlers["serviceProvider/addCostPrice"] = AddCostPrice;
            Handlers["serviceProvider/downloadPrice"] = DownloadPrice;
            Handlers["fm/clientBill/downloadExecl"] = DownloadBills;
            Handlers["welrino/sendin/export"] = ExportSendin;
            Handlers["group/download"] = DownloadGroup;
            Handlers["contract/download"] = DownloadContract;
            Handlers["label/transferNum"] = TransferNumLabel;
        }

        /// <summary>
        /// The body's value under a key in any case (the client sends both id and Id).
        /// </summary>
        private static string Field(JToken body, string name) => (string)(body as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// /problem/add: saves the problem (its waybill must name an order, see Lookups) and keeps its attachments
        /// [{type,fileName,suffix,content(base64)}] as /problem/add/att keeps them; answers the problem's client id, which the caller parses.
        /// </summary>
        private static object AddProblem(Request request)
        {
            object id = Save(request, "t_order_problem", (JObject)request.Body, false, request.Path).Single();
            foreach (JObject item in (request.Body["attachments"] as JArray)?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                AddProblemAttachment(request, id, Field(item, "type"), Field(item, "fileName"), Field(item, "content"));
            return Success(Rows(request.Connection, "select client_id from t_order_problem where id = ?", id)[0]["client_id"]?.ToString());
        }

        /// <summary>
        /// [{problemId,type,fileName,fileSuffix,file(base64)}]: keeps each file and lists it on the problem; answers how many were added.
        /// </summary>
        private static object AddProblemAttachments(Request request)
        {
            int count = 0;
            foreach (JObject item in request.Body.Children<JObject>())
                count += AddProblemAttachment(request, Field(item, "problemId"), Field(item, "type"), Field(item, "fileName"), Field(item, "file"));
            return count == 0 ? Error("No attachment was sent") : Success(count);
        }

        /// <summary>
        /// Keeps a file and lists it on the problem as a t_order_problem_att row whose file_id the detail page downloads.
        /// </summary>
        private static int AddProblemAttachment(Request request, object problemId, string type, string name, string base64)
        {
            string fileId = StoreFile(request.Connection, name, Convert.FromBase64String(base64 ?? ""));
            return Execute(request.Connection, "insert into t_order_problem_att (problem_id, type, file_id, file_name, create_user, create_date) values (?, ?, ?, ?, ?, sysdate)",
                problemId, type, fileId, name, UserName(request));
        }

        /// <summary>
        /// [{id}]: deletes those attachment rows and their stored files; answers how many rows went.
        /// </summary>
        private static object DeleteProblemAttachments(Request request)
        {
            object[] ids = Ids(request.Body).ToArray();
            if (ids.Length == 0)
                return Error("delete/att needs ids");
            string marks = string.Join(", ", ids.Select(i => "?"));
            Execute(request.Connection, "delete from t_file where id in (select file_id from t_order_problem_att where id in (" + marks + "))", ids);
            return Success(Execute(request.Connection, "delete from t_order_problem_att where id in (" + marks + ")", ids));
        }

        /// <summary>
        /// {fileName,contentType,base64Data}: keeps the image; the client reads its code from Message (Data is read as int?).
        /// </summary>
        private static object GroupFile(Request request)
        {
            string id = StoreFile(request.Connection, Field(request.Body, "fileName"), Convert.FromBase64String(Field(request.Body, "base64Data") ?? ""));
            return new { status = "success", message = id };
        }

        /// <summary>
        /// {name,value(base64)}: keeps the cost-price file and answers its id, which the client saves as t_service_type.cost_price_path.
        /// </summary>
        private static object AddCostPrice(Request request)
        {
            return Success(StoreFile(request.Connection, Field(request.Body, "name"), Convert.FromBase64String(Field(request.Body, "value") ?? "")));
        }

        /// <summary>
        /// {id} of a service type: its uploaded cost-price file, or when it has none, an .xlsx of the rows of its price list (price_id); base64.
        /// </summary>
        private static object DownloadPrice(Request request)
        {
            string id = Field(request.Body, "id");
            var type = Rows(request.Connection, "select cost_price_path, price_id from t_service_type where id = ?", id).FirstOrDefault();
            if (type == null)
                return Error("No service type " + id);
            var file = Rows(request.Connection, "select content from t_file where id = ?", type["cost_price_path"]).FirstOrDefault();
            if (file != null)
                return Success(Convert.ToBase64String((byte[])file["content"]));
            if (type["price_id"] == null)
                return Error("Service type " + id + " has neither a cost-price file nor a price list");
            var workbook = new XSSFWorkbook();
            AddSheet(workbook, request.Connection, "price",
                @"select (select wm_concat(a.name) from t_area a where a.price_id = i.price_id and a.area_id = i.area_id) area_name,
                         i.area_id, i.cargo_type, i.begin_weight, i.end_weight, i.price, i.price_type, i.unit_weight, i.unit_price
                    from t_price_item i where i.price_id = ? order by i.area_id, i.cargo_type, i.begin_weight", type["price_id"]);
            return Success(Convert.ToBase64String(Bytes(workbook)));
        }

        /// <summary>
        /// {ids,type} of client bills, base64: type 0 a .zip of one .xlsx per bill (named by bill number); type 2 one .xlsx of the
        /// delivery details of all their orders; otherwise one .xlsx of the bills, their items and warehousing fees.
        /// </summary>
        private static object DownloadBills(Request request)
        {
            object[] ids = Ids(request.Body["ids"] ?? new JArray()).ToArray();
            string marks = string.Join(", ", ids.Select(i => "?"));
            var bills = ids.Length == 0 ? new List<Dictionary<string, object>>() : Rows(request.Connection, "select id, bill_num from t_client_bill where id in (" + marks + ") order by id", ids);
            if (bills.Count == 0)
                return Error("No bill among the ids sent");
            string type = Field(request.Body, "type");
            if (type == "0")
            {
                using (var stream = new MemoryStream())
                {
                    using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                        foreach (var bill in bills)
                        {
                            var one = new XSSFWorkbook();
                            BillSheets(one, request.Connection, new[] { bill["id"] });
                            byte[] bytes = Bytes(one);
                            using (Stream entry = zip.CreateEntry((bill["bill_num"] ?? bill["id"]) + ".xlsx").Open())
                                entry.Write(bytes, 0, bytes.Length);
                        }
                    return Success(Convert.ToBase64String(stream.ToArray()));
                }
            }
            var workbook = new XSSFWorkbook();
            if (type == "2")
                AddSheet(workbook, request.Connection, "details",
                    @"select t.bill_num, i.waybill_num, i.transfer_num, i.weight, i.amount, i.des, o.create_date, e.name express_name,
                             o.receiver_name, o.receiver_country, o.receiver_city, o.receiver_postcode, o.memo
                        from t_client_bill t
                        join t_client_bill_item i on t.id = i.bill_id
                        left join t_sendout_order o on i.waybill_num = o.waybill_num
                        left join t_express_model e on o.model_code = e.code
                       where t.id in (" + marks + ") order by t.bill_num, o.create_date desc", ids);
            else
                BillSheets(workbook, request.Connection, ids);
            return Success(Convert.ToBase64String(Bytes(workbook)));
        }

        /// <summary>
        /// The sheets of a bill download: the bills, their order items with the fees the bill page sums, and their warehousing fees.
        /// </summary>
        private static void BillSheets(IWorkbook workbook, MySqlConnection connection, object[] ids)
        {
            string marks = string.Join(", ", ids.Select(i => "?"));
            AddSheet(workbook, connection, "bills",
                @"select b.bill_num, c.name client_name, b.bill_date, b.bill_type, b.payment_status, b.create_user, b.create_date, b.memo
                    from t_client_bill b left join t_client c on b.client_id = c.id where b.id in (" + marks + ") order by b.id", ids);
            AddSheet(workbook, connection, "items",
                @"select b.bill_num, i.waybill_num, i.transfer_num, i.des, i.weight, i.base_fee, i.ship_fee, i.insurance, i.pick_fee, i.pack_fee,
                         i.check_fee, i.remote_fee, i.tariff_fee, i.non_standard_fee, i.fuel_fee, i.other_fee,
                         nvl(i.ship_fee, 0) + nvl(i.insurance, 0) + nvl(i.other_fee, 0) + nvl(i.base_fee, 0) + nvl(i.pick_fee, 0) + nvl(i.pack_fee, 0) +
                         nvl(i.check_fee, 0) + nvl(i.remote_fee, 0) + nvl(i.tariff_fee, 0) + nvl(i.non_standard_fee, 0) + nvl(i.fuel_fee, 0) total, i.memo
                    from t_client_bill b join t_client_bill_item i on b.id = i.bill_id where b.id in (" + marks + ") order by b.id, i.id", ids);
            AddSheet(workbook, connection, "warehousing",
                @"select b.bill_num, f.sku, f.quantity, f.volume, f.sku_age, f.sku_age_range, f.warehousing_fee_date, f.amount, f.memo
                    from t_client_bill b join t_client_bill_warehousing_fee f on b.id = f.bill_id where b.id in (" + marks + ") order by b.id, f.id", ids);
        }

        /// <summary>
        /// {id} of an inbound order: its box list (each box with the SKUs packed in it) as a base64 .xlsx.
        /// </summary>
        private static object ExportSendin(Request request)
        {
            string id = Field(request.Body, "id");
            if (Rows(request.Connection, "select id from t_sendin_order where id = ?", id).Count == 0)
                return Error("No inbound order " + id);
            var workbook = new XSSFWorkbook();
            AddSheet(workbook, request.Connection, "boxes",
                @"select p.box_no, p.length, p.width, p.height, p.weight, d.sku, g.goods_cn_name, g.goods_en_name, d.quantity
                    from t_sendin_packing_list p
                    left join t_sendin_packing_detail d on d.sendin_packing_id = p.id
                    left join t_goods g on g.id = d.goods_id
                   where p.sendin_order_id = ? order by p.box_no, p.id, d.sku", id);
            return Success(Convert.ToBase64String(Bytes(workbook)));
        }

        /// <summary>
        /// {id} of a group-buying activity: its participants with the items each brought, as a base64 .xlsx.
        /// </summary>
        private static object DownloadGroup(Request request)
        {
            string id = Field(request.Body, "id");
            if (Rows(request.Connection, "select id from t_group_activity where id = ?", id).Count == 0)
                return Error("No group-buying activity " + id);
            var workbook = new XSSFWorkbook();
            AddSheet(workbook, request.Connection, "participants",
                @"select gp.name, gp.contact, gp.contact_tel, gp.manager_name, gp.create_date, ai.category_name,
                         i.length, i.width, i.height, i.quantity, i.weight, i.value
                    from t_group_participate gp
                    left join t_group_participate_item i on gp.id = i.group_participate_id
                    left join t_group_activity_item ai on ai.id = i.group_activity_item_id
                   where gp.group_activity_id = ? order by gp.create_date desc, gp.id, i.id", id);
            return Success(Convert.ToBase64String(Bytes(workbook)));
        }

        /// <summary>
        /// {Id} of a client contract: the contract and its principal and bonus installments, as a base64 .xlsx.
        /// </summary>
        private static object DownloadContract(Request request)
        {
            string id = Field(request.Body, "id");
            if (Rows(request.Connection, "select id from t_client_contract where id = ?", id).Count == 0)
                return Error("No client contract " + id);
            var workbook = new XSSFWorkbook();
            AddSheet(workbook, request.Connection, "contract",
                @"select c.name client_name, tc.name contract_name, t.begin_time, t.end_time, t.amount, t.qualified_amount,
                         t.amount * tc.rate / 100 donation, tc.periods_p, tc.periods_g
                    from t_client_contract t left join t_client c on t.client_id = c.id left join t_contract tc on t.contract_id = tc.id
                   where t.id = ?", id);
            AddSheet(workbook, request.Connection, "principal",
                "select p.periods, p.amount, p.status, p.memo, p.ref_num from t_client_contract_item_p p where p.client_contract_id = ? order by p.periods", id);
            AddSheet(workbook, request.Connection, "bonus",
                "select g.periods, g.amount, g.status, g.memo, g.ref_num from t_client_contract_item_g g where g.client_contract_id = ? order by g.periods", id);
            return Success(Convert.ToBase64String(Bytes(workbook)));
        }

        /// <summary>
        /// {source,transferNum}: a base64 PDF label that shows the transfer number, its source and the order that carries it.
        /// </summary>
        private static object TransferNumLabel(Request request)
        {
            string number = Field(request.Body, "transferNum");
            if (string.IsNullOrEmpty(number))
                return Error("transferNum is empty");
            var lines = new List<string> { "Transfer number: " + number, "Source: " + Field(request.Body, "source") };
            var order = Rows(request.Connection,
                "select waybill_num, model_code, receiver_name, receiver_city, receiver_country from t_sendout_order where transfer_num = ? order by id desc", number).FirstOrDefault();
            if (order != null)
                lines.AddRange(new[] { "Waybill number: " + order["waybill_num"], "Express model: " + order["model_code"],
                    "Receiver: " + order["receiver_name"] + ", " + order["receiver_city"] + ", " + order["receiver_country"] });
            return Success(Convert.ToBase64String(Pdf(lines)));
        }

        /// <summary>
        /// Adds a sheet of the query's result: a header row of its column names, then one row per result row.
        /// </summary>
        private static void AddSheet(IWorkbook workbook, MySqlConnection connection, string name, string sql, params object[] parameters)
        {
            ISheet sheet = workbook.CreateSheet(name);
            using (var reader = Command(connection, sql, parameters).ExecuteReader())
            {
                IRow header = sheet.CreateRow(0);
                for (int i = 0; i < reader.FieldCount; i++)
                    header.CreateCell(i).SetCellValue(reader.GetName(i).ToUpperInvariant());
                while (reader.Read())
                {
                    IRow row = sheet.CreateRow(sheet.LastRowNum + 1);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader.GetValue(i);
                        if (value is DBNull)
                            continue;
                        if (value is DateTime date)
                            row.CreateCell(i).SetCellValue(date.ToString("yyyy-MM-dd HH:mm:ss"));
                        else if (value is decimal || value is double || value is float || value is long || value is int || value is short || value is ulong || value is uint)
                            row.CreateCell(i).SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                        else
                            row.CreateCell(i).SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        private static byte[] Bytes(IWorkbook workbook)
        {
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A one-page PDF 1.4 printing the lines in Helvetica (characters outside ASCII as ?); the xref offsets are counted as the objects are written.
        /// </summary>
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 14 Tf 20 TL 30 190 Td");
            foreach (string line in lines)
                text.Append(" (" + Regex.Replace(Regex.Replace(line, "[^\x20-\x7E]", "?"), @"[\\()]", @"\$0") + ") '");
            text.Append(" ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 420 220] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1 + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
