/*
 * Drives the exchange-facing user controls through SetValues and GetValues and then checks what
 * each control prepares for printing. The helpers build the DataCollection rows the tests feed in.
 * ReadAll drains a control's rows by calling GetValues with true for the first row and false for
 * each later one, until it returns null. Several tests set GlobalSettings statics before building
 * or regenerating a control, so those settings must be in place first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ComponentsLib;
using ComponentsLib.DesignUserControls;
using ComponentsLib.DesignUserControls.ReportUCs;
using EditForms.Forms;
using TypesLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The forms MainWindow creates, driven as MainWindow and ControlsDataExchange drive them.
    /// </summary>
    public class FormsTests
    {
        /// <summary>
        /// Searches the whole tree under parent, not only direct children, and takes the first
        /// match; a missing name throws at the index instead of returning null, which fails the
        /// test at that point.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Collects every row a control gives out in one read, in the order the control gives them.
        /// </summary>
        private static List<DataCollection> ReadAll(SuperUserCtrl control)
        {
            List<DataCollection> rows = new List<DataCollection>();
            // True restarts the read and each false call moves to the next row; if the first call
            // already returns null, the list stays empty.
            for (DataCollection dc = control.GetValues(DataExchangeType.DATA_BASE, true); dc != null;
                 dc = control.GetValues(DataExchangeType.DATA_BASE, false))
                rows.Add(dc);
            return rows;
        }

        /// <summary>
        /// Builds one keyboard row; in these tests type 1 carries an EAN text and type 2 carries a
        /// function number as text.
        /// </summary>
        private static DataCollection Key(int code, int type, string eanOrFunction)
        {
            DataCollection dc = new DataCollection("J#00");
            dc.Add("KeyCode", code);
            dc.Add("KeyType", type);
            dc.Add("EanOrFunctionCode", eanOrFunction);
            return dc;
        }

        /// <summary>
        /// Builds one PLU row with the price as text and Department fixed at 1, which the grid test
        /// reads back as the string "1".
        /// </summary>
        private static DataCollection Plu(long rowid, string name, string ean, int index, string price, int ptu)
        {
            DataCollection dc = new DataCollection("I#04");
            dc.Add("rowid", rowid);
            dc.Add("Name", name);
            dc.Add("EAN", ean);
            dc.Add("Index", index);
            dc.Add("Price", price);
            dc.Add("PTU", ptu);
            dc.Add("Department", 1);
            return dc;
        }

        [Fact]
        public void KeyboardKeepsKeysThroughTheExchangeAndListsThemForPrinting()
        {
            // The language, keyboard file and inactive-function list are set before the control is
            // built; the index "2" is what removes one entry from the function combo box checked
            // below.
            GlobalSettings.language = "pl";
            GlobalSettings.selectedDeviceKeyboardFilename = "keyboard.xml";
            GlobalSettings.selectedDeviceNotActiveKeyFunctionsIndices = "2";
            KeyBoardUC keyboard = new KeyBoardUC();

            // The first row goes in with true and the next with false, the same first/next pattern
            // ReadAll uses on the way out.
            keyboard.SetValues(Key(3, 1, "5901234123457"), DataExchangeType.DATA_BASE, true);
            keyboard.SetValues(Key(4, 2, "1"), DataExchangeType.DATA_BASE, false);
            // MainWindow regenerates the one keyboard form on every visit.
            keyboard.regenerate(true);

            // The keyboard returns a row for each of its 24 keys, not only the two that were set;
            // untouched keys read KeyType 0, and a set key sits at its code minus one, so code 3
            // is at index 2.
            List<DataCollection> keys = ReadAll(keyboard);
            Assert.Equal(24, keys.Count);
            Assert.Equal(0, keys[0].Get("KeyType").Value);
            Assert.Equal(3, keys[2].Get("KeyCode").Value);
            Assert.Equal(1, keys[2].Get("KeyType").Value);
            Assert.Equal("5901234123457", keys[2].Get("EanOrFunctionCode").Value);
            Assert.Equal(2, keys[3].Get("KeyType").Value);
            Assert.Equal("1", keys[3].Get("EanOrFunctionCode").Value);

            // Each print button's text is the key code, a newline, then the EAN for a type-1 key
            // or the function's name for a type-2 key, so function 1 prints as "Gotówka".
            keyboard.calculateButtons();
            Assert.Equal(24, keyboard.listOfPrintButtons.Count);
            Assert.Equal("3\n5901234123457", keyboard.listOfPrintButtons[2].Text);
            Assert.Equal("4\nGotówka", keyboard.listOfPrintButtons[3].Text);

            // The device's inactive second function is not offered.
            ComboBox functions = Find<ComboBox>(keyboard, "comboBoxFunction");
            Assert.Equal(15, functions.Items.Count);
            Assert.DoesNotContain("Karta", functions.Items.Cast<string>());

            // A new exchange starts from an empty keyboard.
            keyboard.SetValues(Key(5, 2, "3"), DataExchangeType.DATA_BASE, true);
            // Setting with true again cleared key 3, which now reads KeyType 0, while the new key
            // 5 sits at index 4.
            keys = ReadAll(keyboard);
            Assert.Equal(0, keys[2].Get("KeyType").Value);
            Assert.Equal("3", keys[4].Get("EanOrFunctionCode").Value);
        }

        [Fact]
        public void PluEditFormGridGivesItsRowsBackAndPreparesThemForPrinting()
        {
            // The form is looked up by its full type name in the assembly that holds
            // UC_BaseEditForm and built through reflection.
            Type type = typeof(UC_BaseEditForm).Assembly.GetType("EditForms.Forms.UC_Edit_PLU");
            UC_BaseEditForm form = (UC_BaseEditForm)Activator.CreateInstance(type);
            // Controls.OfType only sees direct children, so the assertion below proves the grid
            // sits directly on the form.
            UC_Grid grid = ((UC_Edit_PLU)form).uC_Grid1;
            // MainWindow hands the form's SuperUserCtrl children to the exchange.
            Assert.Contains(grid, form.Controls.OfType<SuperUserCtrl>());

            // The row id, index and department go in as numbers but come back as strings, as the
            // rows[1] checks show.
            grid.SetValues(Plu(7, "Mleko", "5900000000011", 1, "2.50", 3), DataExchangeType.DATA_BASE, true);
            grid.SetValues(Plu(8, "Chleb", "5900000000028", 2, "4.20", 1), DataExchangeType.DATA_BASE, false);

            List<DataCollection> rows = ReadAll(grid);
            Assert.Equal(2, rows.Count);
            Assert.Equal("8", rows[1].Get("rowid").Value);
            Assert.Equal("Chleb", rows[1].Get("Name").Value);
            Assert.Equal("1", rows[1].Get("Department").Value);

            // listOfPLU gets one entry per grid row, in grid order, with the EAN in code and the
            // index, price and PTU as text.
            grid.prepareDataForPrint();
            Assert.Equal(2, grid.listOfPLU.Count);
            Assert.Equal("Mleko", grid.listOfPLU[0].name);
            Assert.Equal("5900000000028", grid.listOfPLU[1].code);
            Assert.Equal("2", grid.listOfPLU[1].index);
            Assert.Equal("4.20", grid.listOfPLU[1].price);
            Assert.Equal("1", grid.listOfPLU[1].ptu);
            // PrintFromDB prints the code columns whose headers are listed.
            Assert.Contains("Kod towaru EAN", grid.visibleColumns);
            Assert.Contains("Kod krótki", grid.visibleColumns);
            // The rowid column is kept out of the printed headers.
            Assert.DoesNotContain("rowid", grid.visibleColumns);
        }

        [Fact]
        public void ReportCriteriaGiveTheValuesOfTheShownGroups()
        {
            ReportCriteriaUC criteria = new ReportCriteriaUC();
            // With no group shown, all four keys read "0".
            DataCollection dc = criteria.getDataCollection();
            Assert.Equal(new object[] { "0", "0", "0", "0" },
                new[] { "start", "stop", "type", "sequence" }.Select(k => dc.Get(k).Value));

            // Once the date group is shown, start and stop become the picked dates written as
            // yyyyMMdd digits.
            criteria.ShowReportDateRanges = true;
            Find<DateTimePicker>(criteria, "dateTimePickerStart").Value = new DateTime(2024, 1, 2);
            Find<DateTimePicker>(criteria, "dateTimePickerStop").Value = new DateTime(2024, 1, 31);
            dc = criteria.getDataCollection();
            Assert.Equal("20240102", dc.Get("start").Value);
            Assert.Equal("20240131", dc.Get("stop").Value);

            // With both ranges shown the user's choice decides.
            criteria.ShowReportNumRanges = true;
            Find<NumericUpDown>(criteria, "numericUpDownStart").Value = 5;
            Find<NumericUpDown>(criteria, "numericUpDownStop").Value = 9;
            // The dates still win after the number group appears, until the numbers radio button
            // is checked; then start and stop are the spinner values as text.
            Assert.Equal("20240102", criteria.getDataCollection().Get("start").Value);
            Find<RadioButton>(criteria, "radioButtonNumbers").Checked = true;
            dc = criteria.getDataCollection();
            Assert.Equal("5", dc.Get("start").Value);
            Assert.Equal("9", dc.Get("stop").Value);

            criteria.ShowReportType = true;
            Find<ComboBox>(criteria, "comboBoxType").SelectedIndex = 1;
            criteria.ShowReportSequence = true;
            dc = criteria.getDataCollection();
            // Type is the selected combo index as text; sequence reads "8" although the test sets
            // no sequence value, so that value comes from the control itself once its group is
            // shown.
            Assert.Equal("1", dc.Get("type").Value);
            Assert.Equal("8", dc.Get("sequence").Value);
        }

        [Fact]
        public void SystemSettingsExchangeTheContrastsOfTheDevicesMechanisms()
        {
            // packetId is read when the control is built: under this packet the control exchanges
            // two contrasts, and under the one set below it exchanges only Contrast1.
            GlobalSettings.packetId = "A#17";
            SystemSettingsUC twoMechanisms = new SystemSettingsUC();
            DataCollection values = new DataCollection("A#17");
            values.Add("Contrast1", 55);
            values.Add("Contrast2", 70);
            twoMechanisms.SetValues(values, DataExchangeType.DATA_BASE, true);
            Assert.Equal(55, twoMechanisms.numericUpDownContrast1.Value);
            // Both contrasts come back in one row, so the following call with false returns null.
            DataCollection dc = twoMechanisms.GetValues(DataExchangeType.DATA_BASE, true);
            Assert.Equal(70, dc.Get("Contrast2").Value);
            Assert.Null(twoMechanisms.GetValues(DataExchangeType.DATA_BASE, false));

            GlobalSettings.packetId = "A#08";
            dc = new SystemSettingsUC().GetValues(DataExchangeType.DATA_BASE, true);
            // Listing the single row's field names shows that Contrast2 is left out.
            Assert.Equal(new[] { "Contrast1" }, Enumerable.Range(0, dc.Count).Select(i => dc.Get(i).Name));
        }

        [Fact]
        public void EditFormsAreFoundByNameAndKeepTheFollowUpPackets()
        {
            // The full and the small PLU form are checked in the same way.
            foreach (string name in new[] { "UC_Edit_PLU", "UC_Edit_PLU_small" })
            {
                Type type = typeof(UC_BaseEditForm).Assembly.GetType("EditForms.Forms." + name);
                UC_BaseEditForm form = (UC_BaseEditForm)Activator.CreateInstance(type);
                // ControlsDataExchange asks with true reading from the device, with false sending
                // from the database.
                Assert.False(form.disable_toDoAfterThis(true));
                // Both directions answer false for both forms, so neither direction switches off
                // the follow-up packets.
                Assert.False(form.disable_toDoAfterThis(false));
            }
        }
    }
}
