/*
 * Exercises Converter.Convert<T>, called both as a static method and as an extension on object,
 * with values as they come from database cells. DBNull and blank text become the target type's
 * default, decimals and numeric strings become the asked numeric type, and text that does not
 * parse becomes null. Strings also become dates and booleans, and the last test reads the cells of
 * an in-memory DataTable row instead of literals.
 */
using Common.Utils;
using System;
using System.Data;
using Xunit;

namespace Enterprise.Tests.Common
{
    public class ConverterTests
    {
        [Fact]
        public void DatabaseNullsAndBlanksBecomeDefault()
        {
            Assert.Null(Converter.Convert<int?>(DBNull.Value));
            Assert.Null(Converter.Convert<string>(DBNull.Value));
            // DBNull into a non-nullable int gives 0, the type's default, rather than null or an
            // exception.
            Assert.Equal(0, Converter.Convert<int>(DBNull.Value));
            // Text of only whitespace counts as blank, just like DBNull.
            Assert.Null(Converter.Convert<decimal?>("  "));
            Assert.Null(Converter.Convert<DateTime?>(""));
        }

        [Fact]
        public void OracleNumbersConvertToTheAskedType()
        {
            Assert.Equal(12, Converter.Convert<int?>(12m));
            Assert.Equal((short)1, Converter.Convert<short>(1m));
            Assert.Equal(3.5, Converter.Convert<double?>(3.5m));
            Assert.Equal(7L, Converter.Convert<long>("7"));
            Assert.Equal(1.25m, Converter.Convert<decimal?>("1.25"));
            // The decimal 1.5m becomes its text "1.5", not a rounded number.
            Assert.Equal("1.5", Converter.Convert<string>(1.5m));
        }

        [Fact]
        public void TextThatIsNotANumberGivesNull()
        {
            Assert.Null(Converter.Convert<int?>("abc"));
            Assert.Null(Converter.Convert<DateTime?>("not a date"));
        }

        [Fact]
        public void StringsBecomeDatesAndFlags()
        {
            Assert.Equal(new DateTime(2024, 3, 5), Converter.Convert<DateTime?>("2024-03-05"));
            Assert.Equal(new DateTime(2024, 3, 5, 8, 30, 0), "2024-03-05 08:30:00".Convert<DateTime>());
            Assert.True(Converter.Convert<bool>("True"));
            // 0m into bool? gives false, so a numeric zero counts as a flag.
            Assert.False(Converter.Convert<bool?>(0m));
        }

        [Fact]
        public void DataRowCellsConvertThroughTheExtension()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(decimal));
            table.Columns.Add("NAME", typeof(string));
            // The ID cell holds DBNull, so the extension called on the cell's object must give
            // null for int?.
            table.Rows.Add(DBNull.Value, "a");
            object id = table.Rows[0]["ID"];
            Assert.Null(id.Convert<int?>());
            Assert.Equal("a", table.Rows[0]["NAME"].Convert<string>());
            // A value already of the asked type comes back as the same instance.
            Assert.Same(table, Converter.Convert<DataTable>(table));
        }
    }
}
