/*
 * Edits a table of decimal values with one grid row per item, where the row count comes from
 * GlobalSettings.selectedDeviceNumberOfHaloItems. Rows are created with a 1-based index and a
 * default value. SetValues writes incoming values into them on a first write. GetValues checks and
 * clamps each cell and returns them under keys "_1" to "_N". Both methods index rows by position,
 * so the grid must hold as many rows as the device count.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public partial class HaloTableUC : SuperUserCtrl
    {
        public HaloTableUC()
        {
            InitializeComponent();
            xmlName = Name;
            halo = new List<HaloTable>();
            createDeviceSpecificHalo();
            dataGridView1.Width = 250;
            dataGridView1.Height = 380;
            dataGridView1.Columns[0].HeaderText = Properties.Resources.Index;
            dataGridView1.Columns[1].HeaderText = Properties.Resources.Value;

        }

        /// <summary>
        /// Rows take defaults from the descending defaultValues list, so row 1 gets "100000.00" and
        /// row 15 gets "1.00". Any rows past the fifteenth get "0.00".
        /// </summary>
        private void createDeviceSpecificHalo()
        {
            int totalHaloItems = GlobalSettings.selectedDeviceNumberOfHaloItems;

            for (int i = 0; i < totalHaloItems; i++)
            {
                int index = dataGridView1.Rows.Add();
                int indexToShow = i;
                string value;
                if (i < defaultValues.Length)
                    value = defaultValues[i].ToString("0.00");
                else
                    value = "0.00";

                dataGridView1.Rows[index].Cells["indexColumn"].Value = indexToShow+1;
                dataGridView1.Rows[index].Cells["valueColumn"].Value = value;
                dataGridView1.AllowUserToAddRows = false;
            }
        }

        /// <summary>
        /// Clearing rebuilds the grid with its default values rather than leaving it empty.
        /// </summary>
        public override void DeleteAllClicked()
        {
            cleanWholeForm();
        }

        /// <summary>
        /// Writes happen only on the first write; a value that fails to parse shows as "0.00".
        /// </summary>
        public override Boolean SetValues(DataCollection values, DataExchangeType dataExchangeType, Boolean firstWrite)
        {
            if (firstWrite)
            {
                if (values != null)
                {
                    for (int i = 1; i <= GlobalSettings.selectedDeviceNumberOfHaloItems; ++i)
                    {
                        decimal value = default(decimal);
                        decimal.TryParse(values.Get("_" + i.ToString()).Value.ToString(), out value);
                        dataGridView1.Rows[i - 1].Cells["valueColumn"].Value = value.ToString("0.00");
                    }

                }
            }
            return true;
        }

        private void cleanWholeForm()
        {
            dataGridView1.Rows.Clear();
            createDeviceSpecificHalo();
        }

        public override DataCollection GetValues(DataExchangeType exchangeType, Boolean firstRead)
        {
            if (exchangeType == DataExchangeType.READ)
            {
                return null;
            }
            else
            {
                // Commits a cell still being edited so its text is included in what is read below.
                dataGridView1.EndEdit();
                if (firstRead)
                {
                
                    DataCollection values = new DataCollection();

                    Int32 totalHaloItems = GlobalSettings.selectedDeviceNumberOfHaloItems;
                    Decimal haloValue;
                    for (Int32 i = 1; i <= totalHaloItems; ++i)
                    {
                        haloValue = default(decimal);

                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i - 1];
                        // Counts digits by removing commas and dots. For example, "12345678901"
                        // has 11 digits, so a message is shown and the whole collection is dropped
                        // by returning null.
                        String decimalString = dataGridViewRow.Cells["valueColumn"].Value.ToString().Replace(",","");
                        decimalString = decimalString.Replace(".","");
                        if (decimalString.Length > 10)
                        {
                            MessageBox.Show(Properties.Resources.HaloTooLongString1 + " " +
                                dataGridViewRow.Cells["valueColumn"].Value.ToString() + "\n" +
                                Properties.Resources.HaloTooLongString2);
                            return null;
                        }
                        // Commas are treated as the decimal point and parsing uses the invariant
                        // culture, so "1234,5" becomes 1234.5; a failed parse leaves 0.
                        decimal.TryParse(dataGridViewRow.Cells["valueColumn"].Value.ToString().Replace(",","."),
                            System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out haloValue);
                        haloValue = Math.Abs(haloValue);

                        // Negative values were already made positive. Values above UInt32.MaxValue
                        // are clamped, so "9999999999" becomes 4294967290.
                        if (haloValue > UInt32.MaxValue)
                        {
                            haloValue = UInt32.MaxValue - 5;
                        }


                        String key = "_" + i.ToString();

                        values.Add(key, haloValue);

                    }

                    if (firstRead)
                        return values;
                    else
                        return null;
                }
                else
                    return null;
            }
        }
    }
}
