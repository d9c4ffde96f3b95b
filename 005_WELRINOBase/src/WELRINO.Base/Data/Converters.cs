/*
 * Supplies the choice lists the UI binds to. Each class overrides ProvideValue from
 * CollectionMarkupExtension or DataTableMarkupExtension. Most build a fixed table of numeric or
 * text codes and look up each display name through Language.Get. Others load a DataTable through
 * DataProvider and map its columns one by one with Common.Utils.Converter. Most lists add a "none"
 * entry at index 0 when the inherited Optional flag is set; PaymentMethod and ProblemNotice ignore
 * that flag, and OrderTracks always adds a blank row. The classes share no state, and every
 * IList-returning call builds a new list, so its names reflect the language current at that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common;
using Common.Models;
using Common.Utils;
using Converter = Common.Utils.Converter;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// Bill status choices in the order 1, 2, 3, then 0; the list keeps that declared order, so
    /// code 0 comes last even though it is the smallest.
    /// </summary>
    public class OrderBillStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // ToList copies the fixed array into a List so that Insert can be used below; calling
            // Insert on the array through IList would throw NotSupportedException.
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Status.STATUS_BILL.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Status.STATUS_BILL.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Status.STATUS_BILL.3")},
                new IntEntry {Value = 0, Name = Language.Get("Lang.Status.STATUS_BILL.0")}
            }.ToList();
            // The placeholder sets only Name, so its Value keeps the IntEntry default. With
            // Optional set, the four entries become five and each real entry moves up one index.
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Two cancel-status choices, codes 1 and 2, with the optional "none" entry put in front.
    /// </summary>
    public class OrderCancelStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.OrderCancelStatus.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.OrderCancelStatus.2")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Two collection-status choices, codes 1 and 2; they follow the same build-then-prepend
    /// pattern as the other fixed lists.
    /// </summary>
    public class OrderCollectionStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Status.OrderCollection.1")},
                new IntEntry{Value = 2,Name = Language.Get("Lang.Status.OrderCollection.2")}
            }.ToList();
            if (Optional) values.Insert(0,new IntEntry{Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Four edit-field choices, codes 1 to 4, each named through the key whose suffix is its code.
    /// </summary>
    public class OrderEditField : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.OrderEditField.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.OrderEditField.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.OrderEditField.3")},
                new IntEntry {Value = 4, Name = Language.Get("Lang.Enum.OrderEditField.4")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Nine query-field choices with contiguous codes 1 to 9.
    /// </summary>
    public class OrderQueryField : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.OrderQueryField.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.OrderQueryField.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.OrderQueryField.3")},
                new IntEntry {Value = 4, Name = Language.Get("Lang.Enum.OrderQueryField.4")},
                new IntEntry {Value = 5, Name = Language.Get("Lang.Enum.OrderQueryField.5")},
                new IntEntry {Value = 6, Name = Language.Get("Lang.Enum.OrderQueryField.6")},
                new IntEntry {Value = 7, Name = Language.Get("Lang.Enum.OrderQueryField.7")},
                new IntEntry {Value = 8, Name = Language.Get("Lang.Enum.OrderQueryField.8")},
                new IntEntry {Value = 9, Name = Language.Get("Lang.Enum.OrderQueryField.9")}
            }.ToList();
            // Unlike most placeholders in this file, this one sets Value = 0 explicitly, so
            // choosing "none" yields code 0, which none of the nine real fields use.
            if (Optional) values.Insert(0, new IntEntry {Value = 0, Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Return-status choices with codes 0 to 3 in ascending order; code 0 is a real status here,
    /// not the placeholder.
    /// </summary>
    public class OrderReturnStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 0, Name = Language.Get("Lang.Status.OrderReturn.0")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Status.OrderReturn.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Status.OrderReturn.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Status.OrderReturn.3")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Seventeen order-status codes grouped by tens: 10–12, 20–22, 30, 41–47, 50, 60 and 70. A
    /// status code outside this set has no entry and therefore no display name in this list.
    /// </summary>
    public class OrderStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 10, Name = Language.Get("Lang.Status.Order.10")},
                new IntEntry {Value = 11, Name = Language.Get("Lang.Status.Order.11")},
                new IntEntry {Value = 12, Name = Language.Get("Lang.Status.Order.12")},
                new IntEntry {Value = 20, Name = Language.Get("Lang.Status.Order.20")},
                new IntEntry {Value = 21, Name = Language.Get("Lang.Status.Order.21")},
                new IntEntry {Value = 22, Name = Language.Get("Lang.Status.Order.22")},
                new IntEntry {Value = 30, Name = Language.Get("Lang.Status.Order.30")},
                new IntEntry {Value = 41, Name = Language.Get("Lang.Status.Order.41")},
                new IntEntry {Value = 42, Name = Language.Get("Lang.Status.Order.42")},
                new IntEntry {Value = 43, Name = Language.Get("Lang.Status.Order.43")},
                new IntEntry {Value = 44, Name = Language.Get("Lang.Status.Order.44")},
                new IntEntry {Value = 45, Name = Language.Get("Lang.Status.Order.45")},
                new IntEntry {Value = 46, Name = Language.Get("Lang.Status.Order.46")},
                new IntEntry {Value = 47, Name = Language.Get("Lang.Status.Order.47")},
                new IntEntry {Value = 50, Name = Language.Get("Lang.Status.Order.50")},
                new IntEntry {Value = 60, Name = Language.Get("Lang.Status.Order.60")},
                new IntEntry {Value = 70, Name = Language.Get("Lang.Status.Order.70")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Track choices read from the database rather than fixed in code; each row becomes a
    /// StringEntry pairing the CODE column with the NAME column.
    /// </summary>
    public class OrderTrackList : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Rows are read by the column names CODE and NAME, so the loaded table must contain
            // both, or the DataRow indexer throws ArgumentException. An empty table gives an empty
            // list, or just the placeholder when Optional is set.
            var dt = DataProvider.LoadOrderTrack();
            // The array is sized to the row count and filled by index. It is then copied into a
            // List, because a List can take the optional entry at position 0.
            var values = new StringEntry[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                values[i] = new StringEntry
                {
                    Value = Common.Utils.Converter.Convert<string>(dt.Rows[i]["CODE"]),
                    Name = Common.Utils.Converter.Convert<string>(dt.Rows[i]["NAME"]),
                };
            }

            var list = values.ToList();
            if (Optional) list.Insert(0, new StringEntry {Name = Language.Get("Lang.None")});
            return list;
        }
    }

    /// <summary>
    /// Offers the same track data as OrderTrackList, but returns the DataTable itself instead of
    /// entry objects, and it adds the blank first row without checking Optional.
    /// </summary>
    public class OrderTracks : DataTableMarkupExtension
    {
        public override System.Data.DataTable ProvideValue()
        {
            var dt = DataProvider.LoadOrderTrack();
            // NewRow creates a row with the table's columns but does not attach it. InsertAt then
            // places it at position 0, ahead of every loaded track.
            var row = dt.NewRow();
            // Only NAME is filled. CODE and the other columns keep their defaults, which are
            // DBNull unless a column defines its own default value.
            row["NAME"] = Language.Get("Lang.None");
            dt.Rows.InsertAt(row, 0);
            // The table returned is the same object LoadOrderTrack returned, now holding the extra
            // first row.
            return dt;
        }
    }

    /// <summary>
    /// Organization choices built from the rows of DataProvider.LoadOrganization, one
    /// OrganizationModel per row, carrying every column rather than just a code and a name.
    /// </summary>
    public class Organization : CollectionMarkupExtension<Models.OrganizationModel>
    {
        public override IList<Models.OrganizationModel> ProvideValue()
        {
            var dt = DataProvider.LoadOrganization();
            var values = new Models.OrganizationModel[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each cell goes through Converter.Convert to the type shown. ID becomes a
                // nullable int, TYPE and STATUS become short, and both dates become non-nullable
                // DateTime. A column missing from the table makes the indexer throw
                // ArgumentException.
                values[i] = new Models.OrganizationModel
                {
                    Id = Common.Utils.Converter.Convert<int?>(dt.Rows[i]["ID"]),
                    Name = Common.Utils.Converter.Convert<string>(dt.Rows[i]["NAME"]),
                    Alias = Common.Utils.Converter.Convert<string>(dt.Rows[i]["ALIAS"]),
                    Type = Common.Utils.Converter.Convert<short>(dt.Rows[i]["TYPE"]),
                    Address = Common.Utils.Converter.Convert<string>(dt.Rows[i]["ADDRESS"]),
                    Contact = Common.Utils.Converter.Convert<string>(dt.Rows[i]["CONTACT"]),
                    Phone = Common.Utils.Converter.Convert<string>(dt.Rows[i]["PHONE"]),
                    CreateUser = Common.Utils.Converter.Convert<string>(dt.Rows[i]["CREATE_USER"]),
                    CreateDate = Common.Utils.Converter.Convert<DateTime>(dt.Rows[i]["CREATE_DATE"]),
                    ModifyUser = Common.Utils.Converter.Convert<string>(dt.Rows[i]["MODIFY_USER"]),
                    ModifyDate = Common.Utils.Converter.Convert<DateTime>(dt.Rows[i]["MODIFY_DATE"]),
                    Status = Common.Utils.Converter.Convert<short>(dt.Rows[i]["STATUS"]),
                    Memo = Common.Utils.Converter.Convert<string>(dt.Rows[i]["MEMO"])
                };
            }

            var list = values.ToList();
            // The placeholder model sets only Name; every other property keeps the default of its
            // type.
            if (Optional) list.Insert(0, new Models.OrganizationModel {Name = Language.Get("Lang.None")});
            return list;
        }
    }


    /// <summary>
    /// Thirteen outbound-status codes: 1–4, 20–22, 30, 43, 45, 50, 60 and 70. The gaps mean codes
    /// such as 5 or 44 have no entry here.
    /// </summary>
    public class OutboundStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.OutboundStatus.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.OutboundStatus.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.OutboundStatus.3")},
                new IntEntry {Value = 4, Name = Language.Get("Lang.Enum.OutboundStatus.4")},
                new IntEntry {Value = 20, Name = Language.Get("Lang.Enum.OutboundStatus.20")},
                new IntEntry {Value = 21, Name = Language.Get("Lang.Enum.OutboundStatus.21")},
                new IntEntry {Value = 22, Name = Language.Get("Lang.Enum.OutboundStatus.22")},
                new IntEntry {Value = 30, Name = Language.Get("Lang.Enum.OutboundStatus.30")},
                new IntEntry {Value = 43, Name = Language.Get("Lang.Enum.OutboundStatus.43")},
                new IntEntry {Value = 45, Name = Language.Get("Lang.Enum.OutboundStatus.45")},
                new IntEntry {Value = 50, Name = Language.Get("Lang.Enum.OutboundStatus.50")},
                new IntEntry {Value = 60, Name = Language.Get("Lang.Enum.OutboundStatus.60")},
                new IntEntry {Value = 70, Name = Language.Get("Lang.Enum.OutboundStatus.70")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Two payment-method choices, codes 0 and 1.
    /// </summary>
    public class PaymentMethod : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry{Value = 0,Name = Language.Get("Lang.Enum.PaymentMethod.0")},
                new IntEntry{Value = 1,Name = Language.Get("Lang.Enum.PaymentMethod.1")}
            }.ToList();
            // Optional is never read here, so this list always has exactly two entries, with no
            // "none" choice even when one is requested.
            return values;
        }
    }

    /// <summary>
    /// Payment-status choices whose codes are strings rather than integers, so a bound value must
    /// be the text "-1", "0" or "1".
    /// </summary>
    public class PaymentStatus : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Each localization key ends with its code, so the key for the first entry ends in
            // ".-1".
            var values = new[]
            {
                new StringEntry {Value = "-1", Name = Language.Get("Lang.Status.PaymentStatus.-1")},
                new StringEntry {Value = "0", Name = Language.Get("Lang.Status.PaymentStatus.0")},
                new StringEntry {Value = "1", Name = Language.Get("Lang.Status.PaymentStatus.1")}
            }.ToList();
            // The string placeholder leaves Value unset and carries only the localized "none"
            // name.
            if (Optional) values.Insert(0, new StringEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Pay-method codes 1, 2, 3, 8 and 9. Codes 4 to 7 have no entry, so the list position of an
    /// entry does not equal its code.
    /// </summary>
    public class PayMethod : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.PayMethod.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.PayMethod.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.PayMethod.3")},
                new IntEntry {Value = 8, Name = Language.Get("Lang.Enum.PayMethod.8")},
                new IntEntry {Value = 9, Name = Language.Get("Lang.Enum.PayMethod.9")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Pickup-status choices with codes 0 to 2; the optional placeholder goes in front of code 0.
    /// </summary>
    public class PickUpStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 0, Name = Language.Get("Lang.Status.Pickup.0")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Status.Pickup.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Status.Pickup.2")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Price choices built from the rows of DataProvider.LoadPrice, one PriceModel per row, mapped
    /// column by column.
    /// </summary>
    public class Price : CollectionMarkupExtension<Models.PriceModel>
    {
        public override IList<Models.PriceModel> ProvideValue()
        {
            var dt = DataProvider.LoadPrice();
            var values = new Models.PriceModel[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // CUSTOMS_FEE, FUEL_FEE and DISCOUNT are converted to nullable decimals. The audit
                // dates use non-nullable DateTime, and STATUS uses short, matching the
                // Organization mapping.
                values[i] = new Models.PriceModel
                {
                    Id = Common.Utils.Converter.Convert<int?>(dt.Rows[i]["ID"]),
                    Name = Common.Utils.Converter.Convert<string>(dt.Rows[i]["NAME"]),
                    CustomsFee = Common.Utils.Converter.Convert<decimal?>(dt.Rows[i]["CUSTOMS_FEE"]),
                    FuelFee = Common.Utils.Converter.Convert<decimal?>(dt.Rows[i]["FUEL_FEE"]),
                    Discount = Common.Utils.Converter.Convert<decimal?>(dt.Rows[i]["DISCOUNT"]),
                    CreateUser = Common.Utils.Converter.Convert<string>(dt.Rows[i]["CREATE_USER"]),
                    CreateDate = Common.Utils.Converter.Convert<DateTime>(dt.Rows[i]["CREATE_DATE"]),
                    ModifyUser = Common.Utils.Converter.Convert<string>(dt.Rows[i]["MODIFY_USER"]),
                    ModifyDate = Common.Utils.Converter.Convert<DateTime>(dt.Rows[i]["MODIFY_DATE"]),
                    Status = Common.Utils.Converter.Convert<short>(dt.Rows[i]["STATUS"]),
                    Memo = Common.Utils.Converter.Convert<string>(dt.Rows[i]["MEMO"])
                };
            }

            var list = values.ToList();
            // As with the other model lists, the placeholder PriceModel sets only Name and is
            // inserted at index 0.
            if (Optional) list.Insert(0, new Models.PriceModel {Name = Language.Get("Lang.None")});
            return list;
        }
    }

    /// <summary>
    /// Price-type choices declared as 0, 1, 3, 2. The list keeps that order, so code 3 is offered
    /// before code 2.
    /// </summary>
    public class PriceType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 0, Name = Language.Get("Lang.Enum.PriceType.0")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.PriceType.1")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.PriceType.3")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.PriceType.2")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Date-type choices whose Value is a fixed text literal and whose Name is localized. The value
    /// passed on stays the same in every UI language, while the shown name changes with the
    /// language.
    /// </summary>
    public class ProblemDateType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Each literal Value is paired with a localization key that has its own name, not one
            // built from the value.
            var values = new[]
            {
                new StringEntry {Value = "业务日期", Name = Language.Get("Lang.BusinessDate")},
                new StringEntry {Value = "出库日期", Name = Language.Get("Lang.EntryAndExitDate")},
                new StringEntry {Value = "签收日期", Name = Language.Get("Lang.SignDate")}
            }.ToList();
            if (Optional) values.Insert(0, new StringEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Notice-type choices declared in descending order, 3, 2, 1. Optional is not consulted, so no
    /// placeholder is ever added.
    /// </summary>
    public class ProblemNotice : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 3, Name = Language.Get("Lang.Type.Notice.3")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Type.Notice.2")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Type.Notice.1")}
            }.ToList();
            return values;
        }
    }

    /// <summary>
    /// Problem-status codes 11, 12, 21 and 22; they form two pairs, with codes 13 to 20 absent.
    /// </summary>
    public class ProblemStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 11, Name = Language.Get("Lang.Status.Problem.11")},
                new IntEntry {Value = 12, Name = Language.Get("Lang.Status.Problem.12")},
                new IntEntry {Value = 21, Name = Language.Get("Lang.Status.Problem.21")},
                new IntEntry {Value = 22, Name = Language.Get("Lang.Status.Problem.22")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Ten problem types with codes 10 to 100 in steps of ten, each named through the key ending in
    /// its code.
    /// </summary>
    public class ProblemType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 10, Name = Language.Get("Lang.Type.Problem.10")},
                new IntEntry {Value = 20, Name = Language.Get("Lang.Type.Problem.20")},
                new IntEntry {Value = 30, Name = Language.Get("Lang.Type.Problem.30")},
                new IntEntry {Value = 40, Name = Language.Get("Lang.Type.Problem.40")},
                new IntEntry {Value = 50, Name = Language.Get("Lang.Type.Problem.50")},
                new IntEntry {Value = 60, Name = Language.Get("Lang.Type.Problem.60")},
                new IntEntry {Value = 70, Name = Language.Get("Lang.Type.Problem.70")},
                new IntEntry {Value = 80, Name = Language.Get("Lang.Type.Problem.80")},
                new IntEntry {Value = 90, Name = Language.Get("Lang.Type.Problem.90")},
                new IntEntry {Value = 100, Name = Language.Get("Lang.Type.Problem.100")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Builds the same three literal-valued entries and keys as ProblemDateType; the two lists are
    /// built separately, so a change to one does not carry over to the other.
    /// </summary>
    public class ProblemUrgency : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var values = new[]
            {
                new StringEntry {Value = "业务日期", Name = Language.Get("Lang.BusinessDate")},
                new StringEntry {Value = "出库日期", Name = Language.Get("Lang.EntryAndExitDate")},
                new StringEntry {Value = "签收日期", Name = Language.Get("Lang.SignDate")}
            }.ToList();
            if (Optional) values.Insert(0, new StringEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Two receive-result choices, codes 1 and 2, whose names come from the site-forwarding key
    /// group.
    /// </summary>
    public class ReceiveResult : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Status.SiteForwarding.ReceiveResult.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Status.SiteForwarding.ReceiveResult.2")}
            }.ToList();
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }

    /// <summary>
    /// Two receive-status choices, codes 1 and 2, from the same site-forwarding key group but a
    /// separate ReceiveStatus subgroup.
    /// </summary>
    public class ReceiveStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var values = new[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Status.SiteForwarding.ReceiveStatus.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Status.SiteForwarding.ReceiveStatus.2")}
            }.ToList();
            // The placeholder follows the common rule: it is inserted at index 0 only when
            // Optional is set, and it carries just a localized name.
            if (Optional) values.Insert(0, new IntEntry {Name = Language.Get("Lang.None")});
            return values;
        }
    }
}
