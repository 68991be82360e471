/*
 * Exercises three ServiceApp features against temporary files. The first test builds an XML report
 * from received packets and checks it both directly and after rendering through two XSLT
 * templates. The second finds the known table sections in a Tango export text file. The third
 * covers DBDataExchange: round-tripping column names, finding free integers, and deleting by field
 * values on a SQLite database. The first and third tests change the shared Settings singleton
 * through reflection before they call the code under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using ServiceApp;
using ServiceApp.DatabaseAccess;
using TypesLib;
using Xunit;

namespace Tests
{
    public class ReceivedPacketsToXmlConverterTests
    {
        /// <summary>
        /// Gives each packet a single field, Name, labelled Nazwa. The report test expects that
        /// label in the field's label attribute and in the rendered table headers.
        /// </summary>
        static Packet MakePacket(string id, string description)
        {
            Packet packet = new Packet(id) { PacketID = id, PacketDescription = description };
            packet.addField(new PacketField { Name = "Name", Description = "Nazwa" });
            return packet;
        }

        /// <summary>
        /// Templates load from the data folder beside the test binaries. Whitespace between tags is
        /// collapsed, so "&gt;\n  &lt;" becomes "&gt;&lt;", and the Contains checks can compare
        /// compact markup.
        /// </summary>
        static string Transform(string template, string reportPath)
        {
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", template));
            StringWriter html = new StringWriter();
            xslt.Transform(reportPath, null, html);
            return Regex.Replace(html.ToString(), @">\s+<", "><");
        }

        [Fact]
        public void ReportOfTwoPacketsInTheDatabaseFolderShownByTheTemplates()
        {
            // A fresh GUID folder keeps this run's report apart from any earlier run's.
            string dbFolder = Path.Combine(Path.GetTempPath(), "report" + Guid.NewGuid().ToString("N"));
            // Properties.Settings is internal to ServiceApp: set the database folder through its property.
            Type settings = typeof(ReceivedPacketsToXmlConverter).Assembly.GetType("ServiceApp.Properties.Settings");
            settings.GetProperty("DBPath").SetValue(settings.GetProperty("Default").GetValue(null), dbFolder);

            Dictionary<string, Packet> packets = new Dictionary<string, Packet> { { "A#01", MakePacket("A#01", "Towary") }, { "B#02", MakePacket("B#02", "Kasjerzy") } };
            // The first argument becomes the stylesheet href general.xslt and the second the
            // report title, as the assertions below check.
            ReceivedPacketsToXmlConverter converter = new ReceivedPacketsToXmlConverter("general", "Raport", packets, "1", "5");
            DataCollection milk = new DataCollection("A#01"), bread = new DataCollection("A#01"), cashier = new DataCollection("B#02");
            milk.Add("Name", "Mleko");
            bread.Add("Name", "Chleb");
            cashier.Add("Name", "Jan");
            cashier.Add("Code", 7);
            // According to the assertions, true opens a new group and false adds a row to the
            // current one. Milk and bread share group A#01 and the cashier gets group 2.
            converter.appendToReport(true, milk, 1);
            converter.appendToReport(false, bread, 1);
            converter.appendToReport(true, cashier, 1);
            // The trailing call passes null data just before the report is finalized.
            converter.appendToReport(false, null, 1);
            string path = converter.finalizeAndGetReportPath();

            // The report is written to report/report.xml under the configured database folder.
            Assert.Equal(Path.Combine(dbFolder, "report", "report.xml"), path);
            XmlDocument report = new XmlDocument();
            report.Load(path);
            Assert.Equal("type=\"text/xsl\" href=\"general.xslt\"", report.SelectSingleNode("processing-instruction('xml-stylesheet')").Value);
            Assert.Equal("Raport", report.SelectSingleNode("/report/@title").Value);
            Assert.Equal(2, report.SelectNodes("/report/group[@packet='A#01' and @description='Towary']/row").Count);
            // Rows keep their append order, so row 2 of group 1 is the bread record.
            Assert.Equal("Chleb", report.SelectSingleNode("/report/group[1]/row[2]/field[@name='Name' and @label='Nazwa']").InnerText);
            // Code has no PacketField in its packet, and its label comes out as the field name
            // itself.
            Assert.Equal("7", report.SelectSingleNode("/report/group[2]/row/field[@label='Code']").InnerText);

            // general.xslt renders each group as an h2 followed by a table with one header row of
            // labels and one row per record.
            string table = Transform("general.xslt", path);
            Assert.Contains("<h2>Towary</h2><table><tr><th>Nazwa</th></tr><tr><td>Mleko</td></tr><tr><td>Chleb</td></tr></table>", table);
            Assert.Contains("<tr><th>Nazwa</th><th>Code</th></tr><tr><td>Jan</td><td>7</td></tr>", table);
            // general_mixed_row.xslt instead puts each label beside its value, one field per table
            // row.
            Assert.Contains("<h2>Kasjerzy</h2><table><tr><th>Nazwa</th><td>Jan</td></tr><tr><th>Code</th><td>7</td></tr></table>", Transform("general_mixed_row.xslt", path));
        }
    }

    public class ClassTango98ImportTests
    {
        [Fact]
        public void FindsTheRangesOfKnownTablesAndTheirColumns()
        {
            string file = Path.GetTempFileName();
            // The file holds the header tag, two known tables and an unknown Other.DB section,
            // which is expected to be skipped.
            File.WriteAllText(file, "[TANGOEXPORT]\r\n[PLU.DB]\r\nNazwa;EAN\r\nMleko;590\r\nChleb;591\r\n[Cashier.DB]\r\nKod;Nazwa\r\n1;Jan\r\n[Other.DB]\r\nx\r\ny\r\n");
            TableEntry[] tables = ClassTango98Import.GetAvaibleTablesToImport(file);

            Assert.Equal(new[] { "[PLU.DB]", "[Cashier.DB]" }, Array.ConvertAll(tables, t => t.TagInFile));
            string text = File.ReadAllText(file);
            // Each range is used as character offsets into the text. It starts after the
            // column-header line and ends where the next section tag begins.
            Func<TableEntry, string> data = t => text.Substring((int)t.DataStartPosiotion, (int)(t.DataEndPosiotion - t.DataStartPosiotion));
            Assert.Equal("Mleko;590\r\nChleb;591\r\n", data(tables[0]));
            Assert.Equal("1;Jan\r\n", data(tables[1]));
            Assert.Equal("I#04", tables[0].TableDefEntry.PacketId);
            // The column names come from the table definition, not the file header. They include
            // Price, which the file never lists, and Nazwa maps to Name.
            Assert.Equal(new[] { "Name", "EAN", "Price" }, tables[0].TableDefEntry.DbColumnNames.GetRange(0, 3));
            Assert.Equal("D#00", tables[1].TableDefEntry.PacketId);
            Assert.Equal("Code", tables[1].TableDefEntry.DbColumnNames[0]);

            // LF-only line endings give the same ranges. The text is read again because the data
            // lambda captures the text variable.
            File.WriteAllText(file, "[TANGOEXPORT]\n[PLU.DB]\nNazwa;EAN\nMleko;590\nChleb;591\n[Other.DB]\nx\n");
            text = File.ReadAllText(file);
            Assert.Equal("Mleko;590\nChleb;591\n", data(ClassTango98Import.GetAvaibleTablesToImport(file)[0]));

            File.WriteAllText(file, "[PLU.DB]\r\nx\r\n");
            // A file without the leading TANGOEXPORT tag yields null, not an empty array.
            Assert.Null(ClassTango98Import.GetAvaibleTablesToImport(file));
        }
    }

    public class DbColumnNameTests
    {
        [Fact]
        public void EveryPacketFieldTypeParsesBackFromItsColumnName()
        {
            // The constructor opens a database and names WPF's MessageBox, which Mono lacks.
            DBDataExchange db = (DBDataExchange)FormatterServices.GetUninitializedObject(typeof(DBDataExchange));
            foreach (string packetFieldType in new[] { "str", "char", "int", "tax", "date", "datetime", "time", "bool", "amount", "totaltax", "curr", "cashID" })
            {
                DataCollection.DataFieldType type = db.GetTypeOfPacketFieldType(packetFieldType);
                // Column names take the form 'Type!Name!P', with the trailing P marking a primary
                // key. Every field type must survive this round trip.
                DBDataExchange.TableSchemaItem item = new DBDataExchange.TableSchemaItem("'" + type + "!Index!P' INTEGER ", true);
                Assert.Equal(type, item.DataCollectionDataType);
                Assert.Equal("Index", item.ColumnName);
                Assert.True(item.MarkedAsPrimary);
            }

            // The first free value of a column starts at the requested minimum, whatever lies below it.
            db.DbConnection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Path.GetTempFileName());
            db.DbConnection.Open();
            // Code holds 1, 2 and 10, so with a minimum of 5 the first lookup finds 5 unused.
            Assert.True(db.RunCustomQuery("create table 'T'('DataFieldInt!Code!P' INTEGER, 'DataFieldString!Name!' TEXT, 'DataFieldInt!Index!' INTEGER); insert into 'T' values (1, 'a', 1), (2, 'b', 2), (10, 'c', 3)"));
            Dictionary<string, DBDataExchange.TableSchemaItem> schema = new Dictionary<string, DBDataExchange.TableSchemaItem> { { "Code", new DBDataExchange.TableSchemaItem("'DataFieldInt!Code!P' INTEGER ", true) } };
            Assert.Equal(5, db.GetFirstFreeIntForColumn("T", schema, "Code", 5));
            // After this update Code holds 1, 2 and 3, and 5 is still the first free value from 5
            // upward.
            Assert.True(db.RunCustomQuery("update 'T' set \"DataFieldInt!Code!P\" = 3 where \"DataFieldInt!Code!P\" = 10"));
            Assert.Equal(5, db.GetFirstFreeIntForColumn("T", schema, "Code", 5));
            // From a minimum of 2, the values 2 and 3 are taken, so 4 is returned.
            Assert.Equal(4, db.GetFirstFreeIntForColumn("T", schema, "Code", 2));

            // A record with no key field is deleted by all its fields, the last one here being Index.
            // The delete is logged beside the last open database, a Windows path in the settings.
            Type settings = typeof(DBDataExchange).Assembly.GetType("ServiceApp.Properties.Settings");
            // The path uses backslashes, matching the Windows form the settings hold.
            settings.GetProperty("LastOpenDatabase").SetValue(settings.GetProperty("Default").GetValue(null), "DBNAME=t;PATH=" + Path.GetTempPath().Replace('/', '\\') + "t.db;");
            Packet packet = new Packet("T");
            packet.addField(new PacketField { Name = "Name", Type = "str" });
            packet.addField(new PacketField { Name = "Index", Type = "int" });
            DataCollection record = new DataCollection("T");
            record.Add("Name", "b");
            record.Add("Index", 2);
            // Name b with Index 2 matches only the second row, so three rows drop to two.
            Assert.True(db.DeleteDCinDB("T", record, packet));
            Assert.Equal(2, db.RunCustomScalar("select count(*) from 'T'"));

            // The connection may be finalized before the DBDataExchange holding it; its finalizer must not throw then.
            db.DbConnection.Dispose();
        }
    }
}
