/*
 * Checks the named, typed field collection and the small value types that format tax, rebate,
 * total tax and amount numbers. The DataCollection tests cover typed adding, cloning, updating,
 * merging of flag fields, database text and conversion from text. Each test class sets the thread
 * culture to invariant in its constructor, so the expected texts with decimal points do not depend
 * on the machine.
 */
using System;
using System.Globalization;
using System.Threading;
using TypesLib;
using Xunit;

// The program's code keeps its state in statics (GlobalSettings, the settings class), which the
// tests of every part set and read: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class DataCollectionTests
    {
        public DataCollectionTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test on the
            // thread that runs it.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void TypedAddGetUpdateAndClone()
        {
            // The field type follows the value's CLR type: int gives DataFieldInt, decimal gives
            // DataFieldCurrency and tax gives DataFieldTaxRate.
            DataCollection dc = new DataCollection("P#00");
            dc.Add("Index", 5);
            dc.Add("Name", "Mleko");
            dc.Add("Price", 1.25m);
            dc.Add("Open", true);
            dc.Add("PTU", new tax(2300));
            Assert.Equal(DataCollection.DataFieldType.DataFieldInt, dc.Get("Index").Type);
            Assert.Equal(DataCollection.DataFieldType.DataFieldCurrency, dc.Get("Price").Type);
            Assert.Equal(DataCollection.DataFieldType.DataFieldTaxRate, dc.Get("PTU").Type);
            // A name that is not present returns a field typed DataFieldNull rather than null or
            // an exception.
            Assert.Equal(DataCollection.DataFieldType.DataFieldNull, dc.Get("Missing").Type);

            // Updating the clone leaves the original unchanged, and Update returns false for a
            // missing name instead of adding it.
            DataCollection copy = dc.Clone();
            Assert.True(copy.Update("Name", "Chleb"));
            Assert.False(copy.Update("Missing", 1));
            Assert.Equal("Mleko", dc.Get("Name").Value);
            Assert.Equal("Chleb", copy.Get("Name").Value);
            Assert.Equal("P#00", copy.DataCollectionName);
            // Name was added second but is listed last, so Update moves the changed field to the
            // end.
            Assert.Equal("Index,Price,Open,PTU,Name", copy.ToList(','));
        }

        [Fact]
        public void MergeOrsFlagsAndRefusesDuplicates()
        {
            DataCollection dc = new DataCollection();
            // The third argument marks a flag field; adding a collection with the same flag field
            // ORs the values, 1 | 4 = 5, and copies the other fields across.
            dc.Add("Flags", 1L, true);
            DataCollection other = new DataCollection("B");
            other.Add("Flags", 4L, true);
            other.Add("Name", "x");
            dc.Add(other);
            Assert.Equal(5L, dc.Get("Flags").Value);
            // A second plain add throws because Name would repeat; with true it goes through, and
            // Flags stays 5 because 5 | 4 is still 5.
            Assert.Throws<Exception>(() => dc.Add(other));
            dc.Add(other, true);
            Assert.Equal(5L, dc.Get("Flags").Value);
        }

        [Fact]
        public void ToDbStringPerType()
        {
            DataCollection dc = new DataCollection();
            dc.Add("s", "O'Neil ");
            dc.Add("c", '\'');
            dc.Add("blank", ' ');
            dc.Add("i", 42);
            dc.Add("cur", 12.5m);
            dc.Add("dbl", DataCollection.DataFieldType.DataFieldCurrency, 3.25d, false);
            dc.Add("b", false);
            dc.Add("t", new tax(800));
            dc.Add("d", new DateTime(2024, 2, 3, 4, 5, 6));
            dc.Add("row", DataCollection.DataFieldType.DataFieldIntDbRowId, 7L, false);
            dc.Add("nul", DataCollection.DataFieldType.DataFieldInt, DBNull.Value, false);
            dc.Add("flag", 2L, true);
            dc.Add("empty", (string)null);

            // Strings are trimmed, wrapped in single quotes and have inner quotes doubled, so the
            // trailing space goes and one apostrophe becomes two.
            Assert.Equal("'O''Neil'", dc.ToDbString("s"));
            // A quote char gives four quotes, the outer pair plus the doubled one, while a blank
            // char gives NULL.
            Assert.Equal("''''", dc.ToDbString("c"));
            Assert.Equal("NULL", dc.ToDbString("blank"));
            // Ints, currencies, tax rates and row ids are quoted text with a point decimal; a
            // double stored as currency is written the same way.
            Assert.Equal("'42'", dc.ToDbString("i"));
            Assert.Equal("'12.5'", dc.ToDbString("cur"));
            Assert.Equal("'3.25'", dc.ToDbString("dbl"));
            Assert.Equal("0", dc.ToDbString("b"));
            Assert.Equal("'800'", dc.ToDbString("t"));
            // Dates are quoted in yyyy-MM-dd HH:mm:ss form, and a false boolean is the unquoted 0.
            Assert.Equal("'2024-02-03 04:05:06'", dc.ToDbString("d"));
            Assert.Equal("'7'", dc.ToDbString("row"));
            // DBNull and a null string both give NULL, while a flag field has no database text and
            // throws.
            Assert.Equal("NULL", dc.ToDbString("nul"));
            Assert.Equal("NULL", dc.ToDbString("empty"));
            Assert.Throws<Exception>(() => dc.ToDbString("flag"));
            // Names are double-quoted, and a NULL value becomes "is null" instead of "=NULL", so
            // the joined text can serve as a WHERE condition.
            Assert.Equal("\"s\"='O''Neil' AND \"nul\"is null", Where(dc, "s", "nul"));
        }

        /// <summary>
        /// Copies just the named fields into a fresh collection so that only they are joined.
        /// </summary>
        private static string Where(DataCollection source, params string[] names)
        {
            DataCollection dc = new DataCollection();
            foreach (string name in names)
                dc.Add(source.Get(name));
            return dc.ToListWithValues(" AND ", true);
        }

        [Fact]
        public void ConvertToTypeFromText()
        {
            DataCollection dc = new DataCollection();
            dc.Add("bool", "1");
            dc.Add("cur", "12,50");
            dc.Add("int", "17");
            dc.Add("long", "5901234123457");
            dc.Add("empty", "");
            dc.Add("char", "XY");
            dc.Add("tax", "2300");
            dc.Add("date", "2024-02-03 04:05:06");
            dc.Add("str", 5);
            dc.Add("bad", "abc");

            // Each field is converted in place, and its type changes along with its value.
            dc.ConvertToType("bool", DataCollection.DataFieldType.DataFieldBool);
            dc.ConvertToType("cur", DataCollection.DataFieldType.DataFieldCurrency);
            dc.ConvertToType("int", DataCollection.DataFieldType.DataFieldInt);
            // DataFieldInt holds a long when the digits exceed the int range: 17 stays an int,
            // while the 13-digit code comes back as a long.
            dc.ConvertToType("long", DataCollection.DataFieldType.DataFieldInt);
            // Empty text becomes a database null rather than zero, and a longer text converted to
            // char keeps only its first character.
            dc.ConvertToType("empty", DataCollection.DataFieldType.DataFieldInt);
            dc.ConvertToType("char", DataCollection.DataFieldType.DataFieldChar);
            dc.ConvertToType("tax", DataCollection.DataFieldType.DataFieldTaxRate);
            dc.ConvertToType("date", DataCollection.DataFieldType.DateTime);
            dc.ConvertToType("str", DataCollection.DataFieldType.DataFieldString);

            Assert.Equal(true, dc.Get("bool").Value);
            Assert.Equal(12.5m, dc.Get("cur").Value);
            Assert.Equal(17, dc.Get("int").Value);
            Assert.Equal(5901234123457L, dc.Get("long").Value);
            Assert.True(dc.Get("empty").IsDbNull);
            Assert.Equal('X', dc.Get("char").Value);
            Assert.Equal(2300m, ((tax)dc.Get("tax").Value).Value);
            Assert.Equal(new DateTime(2024, 2, 3, 4, 5, 6), dc.Get("date").Value);
            Assert.Equal("5", dc.Get("str").Value);
            Assert.Equal(DataCollection.DataFieldType.DataFieldString, dc.Get("str").Type);

            // Text that cannot be converted throws SystemException and carries that text in
            // HelpLink.
            SystemException ex = Assert.Throws<SystemException>(() => dc.ConvertToType("bad", DataCollection.DataFieldType.DataFieldBool));
            Assert.Equal("abc", ex.HelpLink);
        }
    }

    public class ValueTypesTests
    {
        /// <summary>
        /// The UI culture is set as well, so resource lookups resolve to the default texts that the
        /// Polish expectations are written in.
        /// </summary>
        public ValueTypesTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ReservedCodesShowResourceTexts()
        {
            // These codes and the -1 values show a resource text instead of a number.
            Assert.Equal("Bez znaczenia", new tax(9999).ToString());
            Assert.Equal("Odwołany", new tax(9899).ToString());
            Assert.Equal("Odwołany", new tax(0xFFFF).ToString());
            Assert.Equal("Faktura", new tax(9997).ToString());
            Assert.Equal("Bez znaczenia", new rebate(-1).ToString());
            Assert.Equal("Bez znaczenia", new totaltax(-1).ToString());
        }

        [Fact]
        public void OtherValuesAreFormatted()
        {
            // Tax, rebate and total tax are stored in hundredths: 2300 is 23.00 %, 1250 is 12.50
            // and 12345 is 123.45.
            Assert.Equal("23.00 %", new tax(2300).ToString());
            Assert.Equal("12.50", new rebate(1250).ToString());
            Assert.Equal("123.45", new totaltax(12345).ToString());
            // An amount defaults to three decimals, so 12346 reads 12.346; with a second argument
            // of 2 the same number is read as hundredths, 123.46, and still printed with three
            // decimals.
            Assert.Equal("12.346", new amount(12346).ToString());
            Assert.Equal("123.460", new amount(12346, 2).ToString());
        }
    }
}
