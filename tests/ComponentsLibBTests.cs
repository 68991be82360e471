using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentsLib;
using ComponentsLib.DesignUserControls;
using TypesLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The device form controls LabelUC to UserRoleRights_UC: each that exchanges data gives back
    /// through GetValues what SetValues put in, as ControlsDataExchange drives them.
    /// </summary>
    public class ComponentsLibBTests
    {
        public ComponentsLibBTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            GlobalSettings.language = "pl";
            GlobalSettings.selectedDeviceName = "";
            GlobalSettings.selectedDeviceNumberOfRoles = "0";
            GlobalSettings.selectedDeviceRoleRightsFile = "rights.xml";
            GlobalSettings.packetId = "";
        }

        /// <summary>
        /// Creates the control as MainWindow does, by its class name in ComponentsLib.
        /// </summary>
        private static SuperUserCtrl Create(string name)
        {
            Assembly asm = typeof(SuperUserCtrl).Assembly;
            return (SuperUserCtrl)Activator.CreateInstance(asm.GetType("ComponentsLib.DesignUserControls." + name));
        }

        private static DataCollection Record(params object[] nameValues)
        {
            DataCollection dc = new DataCollection();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                if (nameValues[i + 1] is string)
                    dc.Add((string)nameValues[i], (string)nameValues[i + 1]);
                else
                    dc.Add((string)nameValues[i], nameValues[i + 1]);
            }
            return dc;
        }

        private static string Dump(DataCollection dc)
        {
            List<string> fields = new List<string>();
            for (int i = 0; i < dc.Count; i++)
                fields.Add(dc.Get(i).Name + "=" + dc.Get(i).Value);
            return string.Join(";", fields);
        }

        /// <summary>
        /// What ControlsDataExchange collects from a control: a first read, then reads until null.
        /// </summary>
        private static List<string> ReadAll(SuperUserCtrl c, DataExchangeType type)
        {
            List<string> rows = new List<string>();
            for (DataCollection dc = c.GetValues(type, true); dc != null; dc = c.GetValues(type, false))
                rows.Add(Dump(dc));
            return rows;
        }

        [Theory]
        [InlineData("A#15", "", 11)]
        [InlineData("A#17", "Soleo E", 14)]
        [InlineData("A#49", "", 16)]
        [InlineData("A#00", "Soleo E Plus", 9)]
        public void OptionsTreeLoadsTheDefaultOptionsAndGivesBackTheOptionBits(string packetId, string device, int options)
        {
            GlobalSettings.packetId = packetId;
            GlobalSettings.selectedDeviceName = device;
            SuperUserCtrl c = Create("OptionsTreeUC");
            TreeView tree = (TreeView)c.Controls["triStateTreeView"];
            Assert.Equal(16, tree.Nodes.Count);
            Assert.Equal("Opcje 1", tree.Nodes[0].Text);

            // Option 6 packs its groups' items (3, 3, 2) for the packets without their own branch,
            // bit 6 left out; elsewhere each of its 3 groups is one bit.
            DataCollection record = new DataCollection();
            for (int i = 1; i <= options; i++)
                record.Add("Options_" + i, i == 6 ? (packetId == "A#00" ? 1 + 16 + 256 : 5) : i % 16);
            Assert.True(c.SetValues(record, DataExchangeType.MULTIPLE, true));

            Assert.Equal(Dump(record), Dump(c.GetValues(DataExchangeType.MULTIPLE, true)));
        }

        [Fact]
        public void TaxRatesGiveBackTheDeviceCodesAndKeepReservedCodesFree()
        {
            SuperUserCtrl c = Create("TaxRatesUC");
            c.SetValues(Record("A", new tax(2300), "B", new tax(800), "C", new tax(550), "D", new tax(9998),
                "E", new tax(65535), "F", new tax(9999), "G", new tax(0)), DataExchangeType.MULTIPLE, true);
            Assert.Equal("A=2300;B=0800;C=0550;D=9998;E=9899;F=9999;G=0", Dump(c.GetValues(DataExchangeType.MULTIPLE, true)));

            // A rate that would read as a reserved code is capped below them.
            c.Controls["ptuACustomTextBox"].Text = "99,99";
            c.Controls["ptuBCustomTextBox"].Text = "zw";
            Assert.StartsWith("A=9898;B=9899;", Dump(c.GetValues(DataExchangeType.MULTIPLE, true)));
            Assert.Null(c.GetValues(DataExchangeType.MULTIPLE, false));
        }

        [Fact]
        public void TextBoxAndTimeGiveBackTheirField()
        {
            SuperUserCtrl text = Create("TextBoxUC");
            text.ConnectionWithField = "Name";
            text.SetValues(Record("Name", "  Kasa 1  "), DataExchangeType.MULTIPLE, true);
            Assert.Equal("Name=Kasa 1", Dump(text.GetValues(DataExchangeType.MULTIPLE, true)));
            text.SetValues(null, DataExchangeType.MULTIPLE, true);
            Assert.Equal("Name=", Dump(text.GetValues(DataExchangeType.MULTIPLE, true)));

            TimeUC time = new TimeUC();
            time.setConnectionWithField("Start");
            DateTime at = new DateTime(2000, 1, 1, 13, 45, 10);
            time.SetValues(Record("Start", at), DataExchangeType.MULTIPLE, true);
            Assert.Equal(at, time.GetValues(DataExchangeType.MULTIPLE, true).Get("Start").Value);

            time.setHHMMTimeFormat();
            time.SetValues(Record("Start", "0905"), DataExchangeType.MULTIPLE, true);
            Assert.Equal("Start=0905", Dump(time.GetValues(DataExchangeType.MULTIPLE, true)));
            // A string of another length is no time: the picker keeps its value.
            time.SetValues(Record("Start", "905"), DataExchangeType.MULTIPLE, true);
            Assert.Equal("Start=0905", Dump(time.GetValues(DataExchangeType.MULTIPLE, true)));
        }

        [Fact]
        public void UniqueNumberShowsTheDevicesNumber()
        {
            SuperUserCtrl c = Create("UniqueNumberUC");
            c.SetValues(Record("UniqueID", " ABC12345678 "), DataExchangeType.MULTIPLE, true);
            Assert.Equal("ABC12345678", c.Controls["uniqueLabel"].Text);
        }

        [Fact]
        public void DaysCheckboxGivesBackTheBitsOfItsItems()
        {
            SuperUserCtrl c = Create("UC_Days_Checkbox");
            c.ConnectionWithField = "Mode";
            Assert.True(c.SetValues(Record("Mode", 2), DataExchangeType.MULTIPLE, true));
            Assert.Equal("Mode=2", Dump(c.GetValues(DataExchangeType.MULTIPLE, true)));
            // Only two items: bit 2 has no box and is dropped.
            c.SetValues(Record("Mode", 7), DataExchangeType.MULTIPLE, true);
            Assert.Equal("Mode=3", Dump(c.GetValues(DataExchangeType.MULTIPLE, true)));
            Assert.False(c.SetValues(Record("Mode", 1), DataExchangeType.MULTIPLE, false));
            Assert.False(c.SetValues(null, DataExchangeType.MULTIPLE, true));

            // In multi-edit mode a box ticked without a change of selection counts as an edit.
            c.SetGlobalProviders(null, delegate { }, null, null);
            c.SetValues(null, DataExchangeType.detMultimodeEdit, true);
            ((CheckedListBox)c.Controls["checkedListBox1"]).SetItemChecked(1, true);
            Assert.Equal("Mode=2", Dump(c.GetValues(DataExchangeType.MULTIPLE, true)));
        }

        private static DataCollection Plu(int index, string ean, string tandem, string ptu)
        {
            return Record("Task", 1, "EAN", ean, "Index", index, "Name", "Towar " + index, "Price", "1,50", "PTU", ptu,
                "Precision", 2, "Flags", 3, "Department", 1, "HALO", 0, "Tandem", tandem, "Unit", 0, "Quantity", "1",
                "KeyCode", 0);
        }

        /// <summary>
        /// Types a name into the grid's new row, as a user does, and gives back the Index and EAN
        /// the row then shows.
        /// </summary>
        private static string[] TypeNameIntoNewRow(SuperUserCtrl c, string name)
        {
            DataGridView grid = (DataGridView)c.Controls["dataGridView1"];
            using (Form form = new Form())
            {
                form.Controls.Add(c);
                form.Show();
                DataGridViewRow row = grid.Rows[grid.NewRowIndex];
                TypeIntoCell(grid, row.Index, "nameColumn", name);
                string[] shown = { row.Cells["indexColumn"].Value.ToString(), row.Cells["eanColumn"].Value.ToString() };
                form.Controls.Remove(c);
                form.Close();
                return shown;
            }
        }

        /// <summary>
        /// Types text into a cell (in a combo cell: picks the item with that text) and ends the
        /// edit, as a user does. The grid's control must be shown.
        /// </summary>
        private static void TypeIntoCell(DataGridView grid, int row, string column, string text)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.BeginEdit(false);
            if (grid.EditingControl is ComboBox box)
                box.SelectedIndex = box.Items.IndexOf(text);
            else
                grid.EditingControl.Text = text;
            Assert.True(grid.EndEdit());
        }

        /// <summary>
        /// Calls the control's handler of a grid cell event as the grid would, where Mono's grid
        /// does not raise it: a click on the header (row -1), or an edit that ends with text the
        /// cell refuses.
        /// </summary>
        private static void CallGridHandler(SuperUserCtrl c, string handler, int column, int row)
        {
            c.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { c.Controls["dataGridView1"], new DataGridViewCellEventArgs(column, row) });
        }

        [Fact]
        public void PluListGivesBackItsRecordsAndDeletesAll()
        {
            SuperUserCtrl c = Create("PLU_EX_UC");
            DataCollection[] device = { Plu(1, "9", "", "A"), Plu(2, "5901234123457", "", "B") };
            c.SetValues(device[0], DataExchangeType.MULTIPLE, true);
            c.SetValues(device[1], DataExchangeType.MULTIPLE, false);
            Assert.Equal(device.Select(Dump), ReadAll(c, DataExchangeType.MULTIPLE));
            // A name typed into the new row makes a new PLU after the highest index and EAN.
            Assert.Equal(new[] { "3", "5901234123458" }, TypeNameIntoNewRow(c, "Chleb"));
            Assert.All(ReadAll(c, DataExchangeType.DELETE_ALL), r => Assert.StartsWith("Task=0;", r));
            Assert.StartsWith("Task=1;", ReadAll(c, DataExchangeType.MULTIPLE)[0]);

            // A click on the header after a pick leaves no PLU picked, so delete-one sends none.
            CallGridHandler(c, "dataGridView1_CellClick", 0, 1);
            Assert.StartsWith("Task=0;EAN=5901234123457;Index=2;", Assert.Single(ReadAll(c, DataExchangeType.DELETE_ONE)));
            CallGridHandler(c, "dataGridView1_CellClick", 0, -1);
            Assert.Empty(ReadAll(c, DataExchangeType.DELETE_ONE));
        }

        [Fact]
        public void PluEx3SortsByTandemMapsZAndGivesNewPluTheNextEan()
        {
            SuperUserCtrl c = Create("PLU_EX3_UC");
            Dictionary<string, DataCollection[]> tables = new Dictionary<string, DataCollection[]>
            {
                { "0", new[] { Record("A", "2300", "B", "800", "C", "500", "D", "0", "E", "9999", "F", "9999", "G", "9899") } },
                { "H", new[] { Record("DeptID", 1, "Name", "Pieczywo"), Record("DeptID", 2, "Name", "Nabiał") } },
                { "H#01", new[] { Record("DescriptionIndex", 0, "DescriptionTitle", "Opis"), Record("DescriptionIndex", 1, "DescriptionTitle", "Drugi opis") } },
            };
            int next = 0;
            GlobalDbDataAccess db = (ref DbDataCallbackHandle h, string table, string[] columns, string where, bool first, string order, string group) =>
            {
                next = first ? 0 : next;
                return next < tables[table].Length ? tables[table][next++] : null;
            };
            c.SetGlobalProviders(db, null, null, null);

            DataCollection[] device = { Plu(1, "5901234123457", "10", "A"), Plu(2, "5901234123464", "9", "Z"), Plu(3, "5901234123440", "", "B") };
            for (int i = 0; i < device.Length; i++)
            {
                device[i].Add("DiscountIndex", 3);
                device[i].Add("DescriptionIndex", i - 1);
                c.SetValues(device[i], DataExchangeType.MULTIPLE, i == 0);
            }
            // The device's "Z" rate is shown and sent as the letter whose rate is 9899.
            Assert.Equal(new[] { device[2], device[1], device[0] }.Select(d => Dump(d).Replace("PTU=Z", "PTU=G")), ReadAll(c, DataExchangeType.MULTIPLE));

            // A name typed into the new row makes a new PLU after the highest index and EAN.
            Assert.Equal(new[] { "4", "5901234123465" }, TypeNameIntoNewRow(c, "Nowy"));

            // What is picked in the grid is kept, and the tandem the grid does not show stays.
            // Discount text that is no number keeps the discount; Mono's grid refuses such text,
            // so it is put in and the edit ended by hand.
            DataGridView grid = (DataGridView)c.Controls["dataGridView1"];
            using (Form form = new Form())
            {
                form.Controls.Add(c);
                form.Show();
                TypeIntoCell(grid, 0, "nameColumn", "Chleb");
                TypeIntoCell(grid, 0, "departmentColumn", "Nabiał");
                TypeIntoCell(grid, 0, "ptuComboBoxColumn", "C");
                TypeIntoCell(grid, 0, "descriptionIndexColumn", "Drugi opis");
                grid.Rows[0].Cells["discountIndexColumn"].Value = "abc";
                CallGridHandler(c, "dataGridView1_CellEndEdit", grid.Columns["discountIndexColumn"].Index, 0);
                // After a click on the header no PLU is picked, so the PTU box changes none.
                CallGridHandler(c, "dataGridView1_CellClick", 0, -1);
                ((ComboBox)c.Controls["ptuComboBox"]).SelectedIndex = 3;
                form.Controls.Remove(c);
            }
            Assert.Equal(Dump(device[0]).Replace("Towar 1", "Chleb").Replace("Department=1", "Department=2").Replace("PTU=A", "PTU=C").Replace("DescriptionIndex=-1", "DescriptionIndex=1"),
                ReadAll(c, DataExchangeType.MULTIPLE).Single(r => r.Contains(";Index=1;")));
        }

        [Fact]
        public void PluGridExportsItsRowsEveryTime()
        {
            SuperUserCtrl c = Create("PLU_Grid_UC");
            c.SetValues(Record("Index", 1, "Name", "Chleb"), DataExchangeType.MULTIPLE, true);
            c.SetValues(Record("Index", 2, "Name", "Mleko"), DataExchangeType.MULTIPLE, false);
            for (int export = 0; export < 2; export++)
            {
                // The control answers its first two first reads with nothing.
                Assert.Null(c.GetValues(DataExchangeType.MULTIPLE, true));
                Assert.Null(c.GetValues(DataExchangeType.MULTIPLE, true));
                Assert.Equal(new[] { "Index=1;Name=Chleb", "Index=2;Name=Mleko" }, ReadAll(c, DataExchangeType.MULTIPLE));
            }
        }

        [Fact]
        public void PaymentFormsGiveBackTheirRecordsWithWhatIsTypedIntoTheGrids()
        {
            SuperUserCtrl c = Create("PaymentFormUC2");
            // The first eight records fill the main grid, the ninth (Index 8) the extra grid.
            DataCollection[] device = Enumerable.Range(0, 9).Select(i =>
                Record("Task", 1, "Index", i, "Kind", i % 8 + 1, "Name", "Forma " + i, "Flags", 5, "ExchangeRate", "0")).ToArray();
            for (int i = 0; i < device.Length; i++)
                c.SetValues(device[i], DataExchangeType.MULTIPLE, i == 0);
            Assert.Equal(device.Select(Dump), ReadAll(c, DataExchangeType.MULTIPLE));

            ((DataGridView)c.Controls.Find("dataGridView1", true)[0]).Rows[1].Cells["nameColumn"].Value = "Visa Gold";
            ((DataGridView)c.Controls.Find("dataGridView2", true)[0]).Rows[0].Cells["additionalKindColumn"].Value = "Bon";
            List<string> edited = device.Select(Dump).ToList();
            edited[1] = edited[1].Replace("Forma 1", "Visa Gold");
            edited[8] = edited[8].Replace("Kind=1", "Kind=3");
            Assert.Equal(edited, ReadAll(c, DataExchangeType.MULTIPLE));
            Assert.Null(c.GetValues(DataExchangeType.SoftwareProfile, true));
        }

        [Fact]
        public void NonfiscalPrintoutGivesBackItsHeaderBlankSlotsAndLines()
        {
            SuperUserCtrl c = Create("NonfiscalPrintoutsUC");
            DataCollection header = Record("PrintoutID", 200, "HeaderID", 1, "Attribs", 5);
            header.Add("Price", 12.5m);
            header.DataCollectionName = "V#00";
            DataCollection line = Record("Action", 1, "Index", 0, "LineID", 3, "_reserved", "", "Attrib1", 1, "Attrib2", 0,
                "Attrib3", 0, "Attrib4", 2, "Text1", "Dziękujemy", "Text2", "", "Text3", "", "Text4", "");
            line.DataCollectionName = "V#01";
            c.SetValues(header, DataExchangeType.MULTIPLE, true);
            c.SetValues(line, DataExchangeType.MULTIPLE, false);

            List<string> sent = ReadAll(c, DataExchangeType.MULTIPLE);
            Assert.Equal(22, sent.Count);
            Assert.Equal("PrintoutID=200;HeaderID=1;Attribs=5;Price=12,50", sent[0]);
            Assert.Equal("Action=0;Index=19;LineID=0;_reserved=;Attrib1=;Attrib2=;Attrib3=;Attrib4=;Text1=;Text2=;Text3=;Text4=", sent[20]);
            Assert.Equal(Dump(line), sent[21]);

            // The dot is the decimal mark whatever the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            c.Controls["receiptPriceTextBox"].Text = "12.50";
            Assert.EndsWith(";Price=12.50", ReadAll(c, DataExchangeType.MULTIPLE)[0]);

            // A price past 7 integer digits is sent as 0.
            c.Controls["receiptPriceTextBox"].Text = "12345678";
            Assert.EndsWith(";Price=0", ReadAll(c, DataExchangeType.MULTIPLE)[0]);
            Assert.Null(c.GetValues(DataExchangeType.ReadConfig, true));
        }

        [Fact]
        public void RoleRightsLoadTheRightsFileAndGiveBackTheRoles()
        {
            SuperUserCtrl c = Create("UserRoleRights_UC");
            TreeView tree = (TreeView)c.Controls["triStateTreeView"];
            Assert.Equal("Uprawnienia", tree.Nodes[0].Text);
            Assert.Equal(64, tree.Nodes[0].Nodes.Count);

            using (Form form = new Form())
            {
                form.Controls.Add(c);
                form.Show();
                GlobalSettings.selectedDeviceNumberOfRoles = "2";
                c.SetValues(Record("Task", 1, "Role", 1, "Name", "Kierownik", "Rights", "4294967295", "Rights2", "5"), DataExchangeType.MULTIPLE, true);
                Assert.Equal(new[] { "Task=1;Role=0;Name=<Rola 0>;Rights=0;Rights2=0", "Task=1;Role=1;Name=Kierownik;Rights=-1;Rights2=5" },
                    ReadAll(c, DataExchangeType.MULTIPLE));

                // Picking the role ticks its rights: Rights2 holds rights 1 to 32, Rights 33 to 64.
                DataGridView grid = (DataGridView)c.Controls["dataGridView1"];
                grid.CurrentCell = grid.Rows[1].Cells[grid.Columns.Cast<DataGridViewColumn>().First(col => col.Visible).Index];
                Assert.Equal(new[] { 0, 2 }.Concat(Enumerable.Range(32, 32)),
                    tree.Nodes[0].Nodes.Cast<TreeNode>().Where(n => n.Checked).Select(n => n.Index));
                Assert.EndsWith("Rights=-1;Rights2=5", ReadAll(c, DataExchangeType.MULTIPLE)[1]);

                // Rights read afresh are not overwritten by a tick in the tree of the role picked before.
                c.SetValues(Record("Task", 1, "Role", 1, "Name", "Kierownik", "Rights", "0", "Rights2", "0"), DataExchangeType.MULTIPLE, false);
                tree.Nodes[0].Nodes[5].Checked = true;
                Assert.EndsWith("Rights=0;Rights2=0", ReadAll(c, DataExchangeType.MULTIPLE)[1]);
                form.Close();
            }
        }
    }
}
