/*
 * Drives the ComponentsLib device-form controls on a shown form. Each test builds a control, hosts
 * it with Host, feeds it a DataCollection through SetValues and checks what GetValues returns. The
 * constructor resets the thread culture and the shared GlobalSettings statics, which the controls
 * read. Multi-row controls are read by one GetValues call with the flag true, then calls with
 * false until null comes back. Record builds the input records, and AssertLaidOut checks the
 * geometry of visible children, recursing into group boxes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ComponentsLib;
using ComponentsLib.DesignUserControls;
using My.Examples.UserControls;
using TypesLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ComponentsLib controls (first half of the device forms), driven as ControlsDataExchange
    /// drives them: SetValues with a device record, then GetValues. Under Mono they need Xvfb.
    /// </summary>
    public class ComponentsLibATests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one. It puts back
        /// the culture, device name and packet id that some tests change, so one test's settings do
        /// not carry into the next.
        /// </summary>
        public ComponentsLibATests()
        {
            // pl-PL uses a comma as the decimal mark, which inputs such as "12," and the Polish
            // tree texts checked below depend on.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            GlobalSettings.language = "pl";
            GlobalSettings.selectedDeviceName = "";
            GlobalSettings.packetId = "";
            // Device limits for the controls; the counts of discounts and roles are kept as
            // strings, the others as ints.
            GlobalSettings.selectedDeviceLineLength = 40;
            GlobalSettings.selectedDeviceHeaderLineCount = 6;
            GlobalSettings.selectedDeviceNumberOfDiscounts_Markups = "3";
            GlobalSettings.selectedDeviceNumberOfHaloItems = 15;
            GlobalSettings.selectedDeviceNumberOfRoles = "0";
            GlobalSettings.selectedDeviceRoleRightsFile = "rights.xml";
        }

        /// <summary>
        /// Makes the form 30 pixels larger than the control in each direction and shows it, so
        /// handles and layout exist before data is exchanged. Callers dispose the returned form,
        /// which disposes the hosted control with it.
        /// </summary>
        static Form Host(Control control)
        {
            Form form = new Form { ClientSize = control.Size + new Size(30, 30) };
            form.Controls.Add(control);
            form.Show();
            // Processes queued window messages once, so the work started by Show has run before
            // the caller reads sizes or rows.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Adds fields in the given order. Int, string and bool go to their typed Add overloads;
        /// any other value, such as null or a decimal, goes to the object overload.
        /// </summary>
        static DataCollection Record(params (string name, object value)[] fields)
        {
            DataCollection dc = new DataCollection();
            foreach (var (name, value) in fields)
            {
                if (value is int i) dc.Add(name, i);
                else if (value is string s) dc.Add(name, s);
                else if (value is bool b) dc.Add(name, b);
                else dc.Add(name, value);
            }
            return dc;
        }

        /// <summary>
        /// Each visible child must lie wholly inside the parent's client area and must not
        /// intersect any other visible child. For example, children at (0,0,50,20) and
        /// (40,10,50,20) intersect, so the check fails. Hidden children are left out, and only
        /// GroupBox children are checked recursively.
        /// </summary>
        static void AssertLaidOut(Control parent)
        {
            Control[] shown = parent.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
            foreach (Control child in shown)
            {
                // Contains needs the whole child rectangle inside, so a child reaching one pixel
                // past the right edge fails.
                Assert.True(parent.ClientRectangle.Contains(child.Bounds), parent.Name + ": " + child.Name + " " + child.Bounds + " outside " + parent.ClientRectangle);
                // Every pair is checked in both orders, so an overlap is reported under whichever
                // child comes first.
                foreach (Control other in shown.Where(o => o != child))
                    Assert.False(child.Bounds.IntersectsWith(other.Bounds), parent.Name + ": " + child.Name + " overlaps " + other.Name);
                if (child is GroupBox)
                    AssertLaidOut(child);
            }
        }

        /// <summary>
        /// Each name is resolved as a type in ComponentsLib.DesignUserControls. If a class is
        /// renamed, GetType returns null and CreateInstance throws.
        /// </summary>
        [Theory]
        [InlineData("COMSettingsComboBox")]
        [InlineData("CustomMenuUC")]
        [InlineData("DiscountCardUC")]
        [InlineData("DiscountExtendedUC")]
        [InlineData("ECRNumberUC")]
        [InlineData("EthernetServiceSettingsUC")]
        [InlineData("EthernetSettings")]
        [InlineData("ExchangeRate_UC")]
        [InlineData("FTPManagerOptions")]
        [InlineData("FTPManagerSettingsUC")]
        [InlineData("GraphicalLogoUC")]
        [InlineData("HaloTableUC")]
        [InlineData("Header_B00_UC")]
        [InlineData("Header_B_UC")]
        [InlineData("LabelUC")]
        [InlineData("NonfiscalPrintoutsUC")]
        [InlineData("OptionsTreeUC")]
        [InlineData("PLU_EX3_UC")]
        [InlineData("PLU_EX_UC")]
        [InlineData("PLU_Grid_UC")]
        [InlineData("PaymentFormUC2")]
        [InlineData("TaxRatesUC")]
        [InlineData("TextBoxUC")]
        [InlineData("TimeUC")]
        [InlineData("UC_Days_Checkbox")]
        [InlineData("UC_PluFlags")]
        [InlineData("UniqueNumberUC")]
        [InlineData("UserRoleRights_UC")]
        public void ControlConstructsByNameAndShowsItsFieldsLaidOut(string name)
        {
            Type type = typeof(SuperUserCtrl).Assembly.GetType("ComponentsLib.DesignUserControls." + name);
            SuperUserCtrl control = (SuperUserCtrl)Activator.CreateInstance(type);
            using (Form form = Host(control))
            {
                // At least one child must be visible, so a control with nothing shown cannot pass
                // AssertLaidOut vacuously.
                Assert.Contains(control.Controls.Cast<Control>(), c => c.Visible);
                AssertLaidOut(control);
            }
        }

        /// <summary>
        /// The category count depends on the selected device: 6 with no device name, 3 for each
        /// Vega Taxi variant listed.
        /// </summary>
        [Theory]
        [InlineData("", 6)]
        [InlineData("Vega Taxi E", 3)]
        [InlineData("Vega Taxi E 2.0", 3)]
        [InlineData("Vega Taxi Online 3.0", 3)]
        public void CustomMenuReadsTheDevicesMenuFile(string device, int categoryCount)
        {
            // Set before the constructor, because the menu contents are checked right after
            // construction with no further call.
            GlobalSettings.selectedDeviceName = device;
            CustomMenuUC menu = new CustomMenuUC();
            Assert.Equal(categoryCount, menu.categories.Count);
            // In every case listed, the first category carries function id 991 and the first
            // function carries id 1.
            Assert.Equal(991, menu.categories[0].IdOfFunction);
            Assert.Equal(1, menu.functions[0].IdOfFunction);
            // No loaded item may keep the placeholder description "No item Label".
            Assert.DoesNotContain(menu.categories.Concat(menu.functions), item => item.Description == "No item Label");
        }

        /// <summary>
        /// The number of reports under the third root node depends on the device: 10 with no name,
        /// 7 for PS3000 NET.
        /// </summary>
        [Theory]
        [InlineData("", 10)]
        [InlineData("PS3000 NET", 7)]
        public void FtpManagerOptionsReadsItsOptionFiles(string device, int reportsToSend)
        {
            GlobalSettings.selectedDeviceName = device;
            FTPManagerOptions options = new FTPManagerOptions();
            // Find with true searches nested containers. Indexing [0] throws if the control name
            // is absent.
            TriStateTreeView reports = (TriStateTreeView)options.Controls.Find("reportOptionsTriStateTreeView", true)[0];
            TriStateTreeView dbSend = (TriStateTreeView)options.Controls.Find("dbSendTriStateTreeView", true)[0];
            Assert.Equal(3, reports.Nodes.Count);
            Assert.Equal(reportsToSend, reports.Nodes[2].Nodes.Count);
            Assert.Equal(2, dbSend.Nodes.Count);
            // The node text is Polish because GlobalSettings.language is "pl".
            Assert.Equal("Dane do wysłania", dbSend.Nodes[0].Text);
        }

        /// <summary>
        /// Stored device values and list positions differ per device; SetValues followed by
        /// GetValues must give the stored value back.
        /// </summary>
        [Fact]
        public void ComSettingsTranslatesStoredValuesToPositionsAndBack()
        {
            GlobalSettings.selectedDeviceName = "Sento";
            COMSettingsComboBox combo = new COMSettingsComboBox { ConnectionWithField = "COM1Device" };
            using (Host(combo))
            {
                combo.SetValues(Record(("COM1Device", 13)), DataExchangeType.normal, true);
                Assert.Equal(13, combo.GetValues(DataExchangeType.normal, true).Get("COM1Device").Value);
                // A single-field control gives one record, so the continuation read returns null.
                Assert.Null(combo.GetValues(DataExchangeType.normal, false));
                // A value no position stores selects the first item.
                combo.SetValues(Record(("COM1Device", 99)), DataExchangeType.normal, true);
                // Stored 99 matches no item, so position 0 is selected and 0 is stored back.
                Assert.Equal(0, combo.GetValues(DataExchangeType.normal, true).Get("COM1Device").Value);
            }
            // Panama E shows stored 6 at position 10 and stores it back as 6.
            GlobalSettings.selectedDeviceName = "Panama E";
            // A new combo is built after the device change, so its items follow Panama E.
            combo = new COMSettingsComboBox { ConnectionWithField = "COM1Device" };
            using (Host(combo))
            {
                combo.SetValues(Record(("COM1Device", 6)), DataExchangeType.normal, true);
                Assert.Equal(6, combo.GetValues(DataExchangeType.normal, true).Get("COM1Device").Value);
            }
        }

        /// <summary>
        /// The menu is saved as codes in Item1 to Item30, with "000" as filler.
        /// </summary>
        [Fact]
        public void CustomMenuRebuildsTheTreeFromItemCodes()
        {
            CustomMenuUC menu = new CustomMenuUC();
            string[] codes = { "991", "101", "105", "x", "992", "110", "005" };
            DataCollection record = new DataCollection();
            // Item1 to Item7 get the seven codes and Item8 to Item30 get "000".
            for (int i = 0; i < 30; i++)
                record.Add("Item" + (i + 1), i < codes.Length ? codes[i] : "000");
            using (Host(menu))
            {
                menu.SetValues(record, DataExchangeType.normal, true);
                DataCollection back = menu.GetValues(DataExchangeType.normal, true);
                // Count is 6: the seven codes minus the unparsable "x".
                Assert.Equal(6, back.Get("Count").Value);
                // The unparsable code is skipped; the rest come back in tree order.
                string[] expected = { "991", "101", "105", "992", "110", "005", "000" };
                // The six kept codes fill Item1 to Item6, so Item7 already comes back as "000"
                // filler.
                for (int i = 0; i < expected.Length; i++)
                    Assert.Equal(expected[i], back.Get("Item" + (i + 1)).Value);
                Assert.Equal("000", back.Get("Item30").Value);
            }
        }

        /// <summary>
        /// The record has PercentageDiscount0 to PercentageDiscount9 set to 25 × i, that is 0, 25,
        /// … 225.
        /// </summary>
        [Fact]
        public void DiscountCardTakesAllTenRebatesOrNone()
        {
            DiscountCardUC card = new DiscountCardUC();
            DataCollection record = Record(("DCIdPosition", 2), ("DCIdLength", 4), ("DCIdTemplate", "5901"),
                ("DCDatePosition", 6), ("DCDateLength", 6), ("DCDiscountIDPosition", 12));
            for (int i = 0; i < 10; i++)
                record.Add("PercentageDiscount" + i, 25 * i);
            using (Host(card))
            {
                card.SetValues(record, DataExchangeType.normal, true);
                DataCollection back = card.GetValues(DataExchangeType.normal, true);
                // A normal read reports Task 0.
                Assert.Equal(0, back.Get("Task").Value);
                // PercentageDiscount9 = 25 × 9 = 225.
                Assert.Equal(225, back.Get("PercentageDiscount9").Value);
                Assert.Equal("5901", back.Get("DCIdTemplate").Value);
                Assert.Equal(12, back.Get("DCDiscountIDPosition").Value);
                // A ClearAllDiscounts read gives zeroed rebates while the layout fields stay as
                // loaded.
                Assert.Equal(0, card.GetValues(DataExchangeType.ClearAllDiscounts, true).Get("PercentageDiscount9").Value);

                // A record with a missing rebate changes nothing, layout included.
                record.Update("PercentageDiscount9", null);
                record.Update("DCIdTemplate", "771");
                card.SetValues(record, DataExchangeType.normal, true);
                Assert.Equal("5901", card.GetValues(DataExchangeType.normal, true).Get("DCIdTemplate").Value);
            }
        }

        /// <summary>
        /// The control holds three slots, Index 0 to 2, and each GetValues call gives one of them.
        /// </summary>
        [Fact]
        public void DiscountExtendedSendsOneRowPerCallInHundredths()
        {
            DiscountExtendedUC discounts = new DiscountExtendedUC();
            using (Host(discounts))
            {
                discounts.SetValues(Record(("Index", 1), ("Type", 3), ("Value", "1250"), ("Name", "Happy hour ")), DataExchangeType.normal, true);
                // An index past the last slot is ignored.
                discounts.SetValues(Record(("Index", 3), ("Type", 1), ("Value", "500"), ("Name", "Extra")), DataExchangeType.normal, false);

                // Slot 0 was never set, so it comes back with type 0 and an empty value.
                DataCollection first = discounts.GetValues(DataExchangeType.normal, true);
                Assert.Equal(0, first.Get("Index").Value);
                Assert.Equal(0, first.Get("Type").Value);
                Assert.Equal("", first.Get("Value").Value);
                DataCollection second = discounts.GetValues(DataExchangeType.normal, false);
                Assert.Equal(1, second.Get("Index").Value);
                Assert.Equal(3, second.Get("Type").Value);
                Assert.Equal("1250", second.Get("Value").Value);
                // The trailing space of "Happy hour " is trimmed.
                Assert.Equal("Happy hour", second.Get("Name").Value);
                Assert.NotNull(discounts.GetValues(DataExchangeType.normal, false));
                // After slots 0, 1 and 2 the sequence ends with null.
                Assert.Null(discounts.GetValues(DataExchangeType.normal, false));

                // After delete-all a row still sends the type chosen in it, and an amount that
                // ends with the decimal mark goes out in hundredths.
                discounts.DeleteAllClicked();
                DataGridView grid = (DataGridView)discounts.Controls.Find("dataGridView1", true)[0];
                DataGridViewComboBoxCell type = (DataGridViewComboBoxCell)grid.Rows[0].Cells["typeColumn"];
                type.Value = type.Items[3];
                grid.Rows[0].Cells["valueColumn"].Value = "12,";
                DataCollection typed = discounts.GetValues(DataExchangeType.normal, true);
                Assert.Equal(3, typed.Get("Type").Value);
                // With the comma mark, "12," is 12, sent in hundredths as 12 × 100 = 1200.
                Assert.Equal("1200", typed.Get("Value").Value);
            }
        }

        /// <summary>
        /// The value type of EcrID depends on GlobalSettings.packetId at the time of each call, not
        /// at construction.
        /// </summary>
        [Fact]
        public void EcrNumberIsAnIntegerForP00AndACharacterOtherwise()
        {
            ECRNumberUC ecr = new ECRNumberUC();
            using (Host(ecr))
            {
                GlobalSettings.packetId = "P#00";
                ecr.SetValues(Record(("EcrID", 41)), DataExchangeType.normal, true);
                Assert.Equal(41, ecr.GetValues(DataExchangeType.normal, true).Get("EcrID").Value);
                // The designer's limit is 41.
                Assert.Throws<ArgumentOutOfRangeException>(() => ecr.SetValues(Record(("EcrID", 42)), DataExchangeType.normal, true));

                GlobalSettings.packetId = "A#01";
                ecr.SetValues(Record(("EcrID", "C")), DataExchangeType.normal, true);
                // The string "C" comes back as the char 'C'.
                Assert.Equal('C', ecr.GetValues(DataExchangeType.normal, true).Get("EcrID").Value);
            }
        }

        [Fact]
        public void EthernetServiceSettingsRoundTripAndUnknownServiceFallsBack()
        {
            EthernetServiceSettingsUC service = new EthernetServiceSettingsUC();
            using (Host(service))
            {
                service.SetValues(Record(("ServiceID", 1), ("LocalPort", 0), ("RemoteHost", "ftp.example.pl"),
                    ("RemotePort", 21), ("Protocol", 0), ("Settings", 3)), DataExchangeType.normal, true);
                DataCollection back = service.GetValues(DataExchangeType.normal, true);
                Assert.Equal(1, back.Get("ServiceID").Value);
                Assert.Equal("ftp.example.pl", back.Get("RemoteHost").Value);
                Assert.Equal(21, back.Get("RemotePort").Value);
                Assert.Equal(3, back.Get("Settings").Value);
                Assert.Equal(0, back.Get("Protocol").Value);
                // An online-start read gives a single field, start = 1.
                Assert.Equal(1, service.GetValues(DataExchangeType.DATA_EXCHANGE_ONLINE_START, true).Get("start").Value);

                service.SetValues(Record(("ServiceID", 7), ("LocalPort", 0), ("RemoteHost", ""),
                    ("RemotePort", 0), ("Protocol", 1), ("Settings", 0)), DataExchangeType.normal, true);
                back = service.GetValues(DataExchangeType.normal, true);
                Assert.Equal(0, back.Get("ServiceID").Value);
                Assert.Equal("000.000.000.000", back.Get("RemoteHost").Value);
            }
        }

        [Fact]
        public void EthernetSettingsPassTheAddressesThrough()
        {
            EthernetSettings settings = new EthernetSettings();
            using (Host(settings))
            {
                settings.SetValues(Record(("Address", "10.0.0.7"), ("Mask", "255.255.255.0"), ("Gate", "10.0.0.1"), ("DNS", "10.0.0.2")), DataExchangeType.normal, true);
                DataCollection back = settings.GetValues(DataExchangeType.normal, true);
                Assert.Equal("255.255.255.0", back.Get("Mask").Value);
                Assert.Equal("10.0.0.2", back.Get("DNS").Value);
                // Reserved is not in the input, yet it is sent as an empty string.
                Assert.Equal("", back.Get("Reserved").Value);
            }
        }

        [Fact]
        public void ExchangeRateTravelsTimesTenThousandAndZeroSendsNothing()
        {
            ExchangeRate_UC rate = new ExchangeRate_UC();
            using (Host(rate))
            {
                // The rate is already scaled by 10000 on the device; "43215" comes back as the
                // decimal 43215.
                rate.SetValues(Record(("EURExchangeRate", "43215")), DataExchangeType.normal, true);
                Assert.Equal(43215m, rate.GetValues(DataExchangeType.normal, true).Get("EURExchangeRate").Value);
                rate.SetValues(Record(("EURExchangeRate", "")), DataExchangeType.normal, true);
                // An empty rate makes GetValues return null, so nothing is sent.
                Assert.Null(rate.GetValues(DataExchangeType.normal, true));
            }
        }

        [Fact]
        public void FtpManagerOptionsKeepTheFlagsOfTreesAndCheckBoxes()
        {
            FTPManagerOptions options = new FTPManagerOptions();
            // Start and Stop are HHMM strings. The option words are bit sets spread over the trees
            // and check boxes.
            DataCollection record = Record(("ConnectionOptions", 19), ("Start", "0800"), ("Stop", "1730"),
                ("ConnectionInterval", 60), ("RetryCount", 3), ("RetryInterval", 5), ("ReportOptions1", 0x205),
                ("DataOptions", 0x21), ("ExportSettings", 0x6), ("ReportOptions2", 0),
                ("ReportPrintoutOptions", 0x4), ("ReportListToPrint", 0x9));
            using (Host(options))
            {
                options.SetValues(record, DataExchangeType.normal, true);
                DataCollection back = options.GetValues(DataExchangeType.normal, true);
                foreach (string field in new[] { "ConnectionOptions", "Start", "Stop", "ConnectionInterval", "RetryCount", "RetryInterval",
                                                 "ReportOptions1", "DataOptions", "ExportSettings", "ReportOptions2", "ReportPrintoutOptions", "ReportListToPrint" })
                    Assert.Equal(record.Get(field).Value, back.Get(field).Value);

                // A word with bit 31 set, as GetValues gives it for the 32nd report, loads again.
                record.Update("ReportOptions1", unchecked((int)0x80000205));
                // unchecked((int)0x80000205) is -2147483131. It must load without error, and only
                // the low bits 0x205 = 517 come back.
                options.SetValues(record, DataExchangeType.normal, true);
                Assert.Equal(0x205, options.GetValues(DataExchangeType.normal, true).Get("ReportOptions1").Value);
            }
        }

        [Fact]
        public void FtpManagerSettingsRoundTripWithPortAsTextOrNumber()
        {
            FTPManagerSettingsUC ftp = new FTPManagerSettingsUC();
            // Only the port and Active vary between the two records; the server name carries a
            // trailing space to check the trim.
            Func<object, object, DataCollection> record = (port, active) => Record(("FTPServer", "ftp.example.pl "), ("FTPPort", port),
                ("Active", active), ("Login", "kasa"), ("Password", "tajne"), ("ServerPath", "/raporty"), ("ConnectionOptions", 1), ("Options", 9));
            using (Host(ftp))
            {
                ftp.SetValues(record("21", true), DataExchangeType.normal, true);
                DataCollection back = ftp.GetValues(DataExchangeType.normal, true);
                // The trailing space of the server name is removed.
                Assert.Equal("ftp.example.pl", back.Get("FTPServer").Value);
                Assert.Equal("21", back.Get("FTPPort").Value);
                Assert.Equal(true, back.Get("Active").Value);
                Assert.Equal(1, back.Get("ConnectionOptions").Value);
                Assert.Equal(9, back.Get("Options").Value);
                // A READ request makes the control return null.
                Assert.Null(ftp.GetValues(DataExchangeType.READ, true));

                // From the database the port may be a number and Active an int, where only 1 is on.
                ftp.SetValues(record(2121, 2), DataExchangeType.normal, true);
                back = ftp.GetValues(DataExchangeType.normal, true);
                Assert.Equal("2121", back.Get("FTPPort").Value);
                // The int 2 is not 1, so Active reads as false; the number 2121 comes back as the
                // text "2121".
                Assert.Equal(false, back.Get("Active").Value);
            }
        }

        [Fact]
        public void GraphicalLogoReadBackIsSentAgainAsOnePacket()
        {
            GraphicalLogoUC logo = new GraphicalLogoUC();
            // 10 x 2 pixels: two bytes a row, after the 4-byte size header.
            string data = "000A0002" + "F0C0" + "0F40";
            using (Host(logo))
            {
                logo.SetValues(Record(("Task", 2), ("Options", "0"), ("Data", data)), DataExchangeType.normal, true);
                DataCollection packet = logo.GetValues(DataExchangeType.normal, true);
                // The first read gives Task 1 with the whole data, the next read Task 2, and then
                // null ends the sequence.
                Assert.Equal(1, packet.Get("Task").Value);
                Assert.Equal(data, packet.Get("Data").Value);
                Assert.Equal(8, packet.Get("Size").Value);
                Assert.Equal(2, logo.GetValues(DataExchangeType.normal, false).Get("Task").Value);
                Assert.Null(logo.GetValues(DataExchangeType.normal, false));

                // Empty data clears the logo, so there is nothing to send.
                logo.SetValues(Record(("Task", 2), ("Options", "0"), ("Data", "")), DataExchangeType.normal, true);
                Assert.Null(logo.GetValues(DataExchangeType.normal, true));
            }
        }

        [Theory]
        [InlineData("pl-PL")]
        [InlineData("en-US")]
        public void HaloValuesComeBackUnscaledAndPositive(string culture)
        {
            // This overrides the constructor's culture, so amounts must come back the same under
            // both comma and dot decimal marks.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            HaloTableUC halo = new HaloTableUC();
            DataCollection record = new DataCollection();
            for (int i = 1; i <= 15; i++)
                record.Add("_" + i, i == 2 ? -12.5m : 1000m * i + 0.25m);
            using (Host(halo))
            {
                halo.SetValues(record, DataExchangeType.normal, true);
                DataCollection back = halo.GetValues(DataExchangeType.normal, true);
                Assert.Equal(1000.25m, back.Get("_1").Value);
                // The negative amount comes back as its absolute value, 12.5.
                Assert.Equal(12.5m, back.Get("_2").Value);
                Assert.Equal(15000.25m, back.Get("_15").Value);
                Assert.Null(halo.GetValues(DataExchangeType.READ, true));
            }
        }

        [Fact]
        public void HeaderB00KeepsLinesAndTheirAttributes()
        {
            // The second header has empty lines between filled ones; the lines after them load too.
            DataCollection[] records =
            {
                Record(("Line1Text", "SKLEP"), ("Line1Attributes", 3), ("Line2Text", "ul. Dluga 1"), ("Line2Attributes", 1),
                    ("Line3Text", "NIP {123}\\"), ("Line3Attributes", 0), ("Line4Text", ""), ("Line4Attributes", 0),
                    ("Line5Text", ""), ("Line5Attributes", 0), ("Line6Text", ""), ("Line6Attributes", 0)),
                Record(("Line1Text", "SKLEP"), ("Line1Attributes", 1), ("Line2Text", ""), ("Line2Attributes", 0),
                    ("Line3Text", ""), ("Line3Attributes", 0), ("Line4Text", "ul. Dluga 1"), ("Line4Attributes", 3),
                    ("Line5Text", "NIP 123"), ("Line5Attributes", 0), ("Line6Text", ""), ("Line6Attributes", 0)),
            };
            // A new control is built for each record, so lines from the first header cannot stay
            // in the second.
            foreach (DataCollection record in records)
            {
                Header_B00_UC header = new Header_B00_UC();
                using (Host(header))
                {
                    header.SetValues(record, DataExchangeType.normal, true);
                    DataCollection back = header.GetValues(DataExchangeType.normal, true);
                    for (int line = 1; line <= 6; line++)
                    {
                        // All six lines must match, text and attributes alike, including the empty
                        // lines in the middle of the second header.
                        Assert.Equal(record.Get("Line" + line + "Text").Value, back.Get("Line" + line + "Text").Value);
                        Assert.Equal(record.Get("Line" + line + "Attributes").Value, back.Get("Line" + line + "Attributes").Value);
                    }
                }
            }
        }

        [Fact]
        public void HeaderBKeepsTheTextLines()
        {
            Header_B_UC header = new Header_B_UC();
            using (Host(header))
            {
                header.SetValues(Record(("Text", "SKLEP {1}\nul. Dluga 1\\2")), DataExchangeType.normal, true);
                // The text is split on '\n' and empty lines are dropped before comparing, so only
                // the two filled lines are checked, with braces and backslash intact.
                Assert.Equal(new[] { "SKLEP {1}", "ul. Dluga 1\\2" }, ((string)header.GetValues(DataExchangeType.normal, true).Get("Text").Value).Split('\n').Where(l => l.Length > 0));
                // A FacordDataSet read gives 12 fields.
                Assert.Equal(12, header.GetValues(DataExchangeType.FacordDataSet, true).Count);
            }
        }
    }
}
