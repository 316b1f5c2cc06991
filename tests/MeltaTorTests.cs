/*
 * Tests for the MeltaTor helpers: Persian calendar conversion and comparison, mapping between
 * DataTables, lists and objects, number-text and reflection helpers, XML building, time-range
 * arithmetic and the error log. Most checks work in memory. The error-log test writes to the
 * working directory and runs in its own collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using MeltaTor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Price is nullable so that a DBNull cell can map to null.
    /// </summary>
    public class Row
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal? Price { get; set; }
    }

    public class PersianDateTests
    {
        [Fact]
        public void ConvertsBothWaysInTheZeroPaddedLayout()
        {
            var date = new DateTime(2024, 3, 25, 14, 5, 0);
            // 25 March 2024 is 1403/01/06, with month and day zero-padded. ToPersian starts with
            // that date before a space, and ToGregorianDate gives back the date at midnight.
            Assert.Equal("1403/01/06", PersianDate.MiladyToShamsi(date));
            Assert.Equal("1403.01.06", PersianDate.MiladyToShamsiDot(date));
            Assert.Equal("1403/01/06", PersianDate.ToPersian(date).Split(' ')[0]);
            Assert.Equal(date.Date, PersianDate.ToGregorianDate("1403/01/06"));
        }

        [Fact]
        public void DatesCompareAsText()
        {
            var earlier = PersianDate.MiladyToShamsi(new DateTime(2024, 4, 19));
            var later = PersianDate.MiladyToShamsi(new DateTime(2024, 10, 1));
            // Zero-padded month and day make ordinal text order match date order, which lets dates
            // stored as text be compared directly.
            Assert.True(string.CompareOrdinal(earlier, later) < 0);
        }

        [Fact]
        public void TextThatIsNoDateGivesNull()
        {
            Assert.Null(PersianDate.ToGregorianDate("not a date"));
            // Month 13 gives null rather than an exception.
            Assert.Null(PersianDate.ToGregorianDate("1403/13/01"));
        }
    }

    public class UtilsTests
    {
        static DataTable Table()
        {
            var table = new DataTable("Row");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Price", typeof(decimal));
            // Extra has no matching Row property, so ToList must skip it.
            table.Columns.Add("Extra", typeof(string));
            table.Rows.Add(1, "pen", 2.5m, "x");
            table.Rows.Add(2, "ink", DBNull.Value, "y");
            return table;
        }

        [Fact]
        public void ToObjectListMakesObjectsWithTheNamedProperties()
        {
            // ToObjectList builds one runtime type named "Item", with only the listed columns as
            // properties, and shares it across all rows. The DBNull price reads back as "".
            var list = Table().ToObjectList("Item", new[] { "Name", "Price" });
            Assert.Equal(2, list.Count);
            Assert.Equal("Item", list[0].GetType().Name);
            Assert.Same(list[0].GetType(), list[1].GetType());
            Assert.Equal("pen", list[0].GetType().GetProperty("Name").GetValue(list[0]));
            Assert.Equal("", list[1].GetType().GetProperty("Price").GetValue(list[1]));
        }

        [Fact]
        public void ToListSetsMatchingPropertiesAndSkipsNulls()
        {
            // Columns map to properties by name, Extra is ignored, and DBNull leaves Price null.
            var list = Utils.ToList<Row>(Table());
            Assert.Equal(new[] { 1, 2 }, list.Select(r => r.Id));
            Assert.Equal("ink", list[1].Name);
            Assert.Equal(2.5m, list[0].Price);
            Assert.Null(list[1].Price);
        }

        [Fact]
        public void ToDataTableAndToDynamicKeepEachProperty()
        {
            // The table takes its name from the type, and decimal? becomes a decimal column.
            // ToDynamic then gives the rows as dynamic objects.
            var table = Utils.ToDataTable(new List<Row> { new Row { Id = 3, Name = "cup", Price = null } });
            Assert.Equal("Row", table.TableName);
            Assert.Equal(typeof(decimal), table.Columns["Price"].DataType);
            Assert.Equal("cup", table.ToDynamic()[0].Name);
            // The second list picks the properties and the third renames them, so Name is written
            // under Title.
            var named = Utils.ToDataTable(new List<Row> { new Row { Id = 3, Name = "cup" } }, new List<string> { "Name" }, new List<string> { "Title" });
            Assert.Equal("cup", named.Rows[0]["Title"]);
        }

        [Fact]
        public void NumberTextHelpers()
        {
            Assert.Equal("0", Utils.CheckNull(""));
            // Only digits are kept, so "abc-12x3" becomes "123" without the minus sign. With no
            // digits the result is "0".
            Assert.Equal("123", Utils.GetIntegerNumber("abc-12x3"));
            Assert.Equal("0", Utils.GetIntegerNumber("abc"));
            // A slash counts as the decimal point, so "12/5 kg" becomes "12.5". Text with no
            // number gives "0.0".
            Assert.Equal("12.5", Utils.GetDoubleNumber("12/5 kg"));
            Assert.Equal("0.0", Utils.GetDoubleNumber("kg"));
            // 258 is 0x0102, written big-endian into four bytes.
            Assert.Equal(new byte[] { 0, 0, 1, 2 }, Utils.IntToByte(258));
            Assert.Equal("123", Utils.CheckNonstandardDigits("۱۲۳"));
            // "2:30" is 2 × 60 + 30 = 150 minutes.
            Assert.Equal(150, Utils.HoursMinutesToMinutes("2:30"));
        }

        [Fact]
        public void CheckRangeTellsBelowInsideAboveAndNotANumber()
        {
            // -1 means below the range, 0 inside it with both ends included, 1 above it, and -2
            // not a number.
            Assert.Equal(-1, Utils.CheckRange("0", 1, 5));
            Assert.Equal(0, Utils.CheckRange("5", 1, 5));
            Assert.Equal(1, Utils.CheckRange("6", 1, 5));
            Assert.Equal(-2, Utils.CheckRange("x", 1, 5));
        }

        [Fact]
        public void ReflectionHelpers()
        {
            var row = new Row { Id = 7, Name = "pen" };
            Assert.Equal(7, Utils.GetValue<int>(row, "Id"));
            // Id is an int, so asking for long gives the default 0 instead of a converted value.
            Assert.Equal(0L, Utils.GetValue<long>(row, "Id"));
            var copy = new Row();
            // Values come from matching string properties of another object, with "12" converted
            // to the int Id.
            Utils.InitObjectByStringPropertyObject(copy, new { Id = "12", Name = "ink" });
            Assert.Equal(12, copy.Id);
            Assert.Equal("cba", "abc".Reverse());
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Utils.MD5Encryption("abc"));
            // A missing file gives 9999999999 instead of throwing.
            Assert.Equal(9999999999, Utils.GetFileSize("/no/such/file"));
        }
    }

    public class XmlTests
    {
        [Fact]
        public void SerializesAndReadsBack()
        {
            var list = new List<Row> { new Row { Id = 1, Name = "pen", Price = 1.5m } };
            var back = Xml.GetList<Row>(Xml.GetXml(list));
            Assert.Equal("pen", back.Single().Name);
            Assert.Equal(1.5m, Xml.GetObject<Row>(Xml.GetXml(list[0])).Price);
            Assert.Single(Xml.XMLDesrializer<Row>(Xml.GetXml(list)));
        }

        [Fact]
        public void BuildsElementsInEnUsWhateverTheCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes 1.5 as "1,5", so this checks that the XML keeps "1.5".
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var list = new List<Row> { new Row { Id = 1, Name = "pen", Price = 1.5m } };
                // A list of names picks properties, a dictionary renames them (Id to Code), and no
                // argument writes every property.
                Assert.Equal("<root><item><Id>1</Id><Price>1.5</Price></item></root>", Xml.GenerateSQLXml(list, new List<string> { "Id", "Price" }));
                Assert.Equal("<root><item><Code>1</Code></item></root>", Xml.GenerateSQLXml(list, new Dictionary<string, string> { { "Id", "Code" } }));
                Assert.Equal("<root><item><Id>1</Id><Name>pen</Name><Price>1.5</Price></item></root>", Xml.GenerateSQLXml(list));
                // The thread culture is left as it was found.
                Assert.Equal("de-DE", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // A list of plain values writes each value under the given tag.
            Assert.Equal("<root><item><Id>4</Id></item></root>", Xml.GenerateSQLXml(new List<int> { 4 }, "Id"));
            // Special characters are escaped, so parsing gives back the original text.
            Assert.Equal("a & <b>", System.Xml.Linq.XElement.Parse(Xml.GenerateSQLXml(new List<Row> { new Row { Name = "a & <b>" } })).Element("item").Element("Name").Value);
            // One item per property. A null string or decimal gives an empty Value, and the int Id
            // gives 0.
            Assert.Equal("<root><item><Key>Id</Key><Value>0</Value></item><item><Key>Name</Key><Value></Value></item><item><Key>Price</Key><Value></Value></item></root>", Xml.GenerateKeyValueTagXml(new Row()));
            Assert.Equal("a,b", Xml.ConvertToStringComma(new[] { "a", "b" }));
        }
    }

    public class DateTimeUtilsTests
    {
        [Fact]
        public void OverlapAndRange()
        {
            var day = new DateTime(2024, 1, 1);
            // 8:00–10:00 and 9:30–11:00 overlap by 30 minutes. 8:00–9:00 and 10:00–11:00 leave a
            // 60-minute gap, given as -60.
            Assert.Equal(30, DateTimeUtils.TimeOverlap(day.AddHours(8), day.AddHours(10), day.AddHours(9.5), day.AddHours(11)));
            Assert.Equal(-60, DateTimeUtils.TimeOverlap(day.AddHours(8), day.AddHours(9), day.AddHours(10), day.AddHours(11)));
            // Between includes the start of the range.
            Assert.True(DateTimeUtils.Between(day, day, day.AddHours(1)));
            Assert.Equal(day.AddHours(1), DateTimeUtils.Max(day, day.AddHours(1)));
            Assert.Equal(day, DateTimeUtils.Min(day, day.AddHours(1)));
        }
    }

    [Collection("Working directory")]
    public class ErrorHandlerTests
    {
        [Fact]
        public void AppendsTheErrorUnderAShamsiHeading()
        {
            // The log is "Error log.txt" in the current directory, read as UTF-16. The "Working
            // directory" collection keeps it apart from other tests that use that directory.
            var log = Path.Combine(Directory.GetCurrentDirectory(), "Error log.txt");
            File.Delete(log);
            new InvalidOperationException("first fault").ErrorHandle(false);
            new InvalidOperationException("second fault").ErrorHandleCustomMessage("note");
            var text = File.ReadAllText(log, System.Text.Encoding.Unicode);
            Assert.Contains("first fault", text);
            Assert.Contains("second fault", text);
            Assert.Contains("note", text);
            // Each entry sits under a heading of 20 dashes followed by today's Shamsi date in
            // dotted form.
            Assert.Contains("--------------------" + PersianDate.MiladyToShamsiDot(DateTime.Now), text);
            File.Delete(log);
        }
    }
}
