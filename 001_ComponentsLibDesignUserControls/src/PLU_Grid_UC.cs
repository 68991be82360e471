/*
 * Shows any sequence of records in a grid whose columns are built from the first record, and hands
 * the rows back one per call as collections of column name and text. SetValues defines the columns
 * on its first call and appends rows afterwards, while GetValues walks the rows with rowIndex and
 * getValuesCount. Fields are matched to columns by position, so every record must list its fields
 * in the same order as the first.
 */
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public partial class PLU_Grid_UC : SuperUserCtrl
    {
        /// <summary>
        /// Set once the columns exist and never cleared, so columns are built only once per
        /// instance and later first writes just add rows.
        /// </summary>
        bool firstSetValues = false;
        int rowIndex = 0;
        /// <summary>
        /// Counts the first-read calls answered with null.
        /// </summary>
        int getValuesCount = 0;

        public PLU_Grid_UC()
        {
            InitializeComponent();
            xmlName = Name;
            firstSetValues = false;
        }

        /// <summary>
        /// The first two first-read calls return null before any row is sent. The counter and the
        /// row cursor reset once the rows run out, so the next export starts again at row 0.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (firstRead && getValuesCount < 2)
            {
                getValuesCount++;
                return null;
            }

            // Stops before the grid's last row: with two data rows and the blank new-row,
            // Rows.Count is 3, rows 0 and 1 are sent and the third call returns null.
            if (rowIndex == dataGridView1.Rows.Count - 1)
            {
                getValuesCount = 0;
                rowIndex = 0;
                return null;
            }
            
            DataCollection dc = new DataCollection();
            DataGridViewRow DGVRow = dataGridView1.Rows[rowIndex];

            foreach (DataGridViewCell dgvc in DGVRow.Cells)
            {
                object o = dgvc.Value;
                string colName = dgvc.OwningColumn.Name;
                // A null cell is sent as an empty string, so every column appears in each record.
                string val = "";
                if(dgvc.Value != null)
                    val = dgvc.Value.ToString();

                dc.Add(colName, val);
            }

            rowIndex++;
            return dc;
        }        

        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            // The firstWrite flag is not consulted; only whether the columns exist decides which
            // path runs.
            if (!firstSetValues)
            {
                createColumnsAndAddFirstRow(values);
            }
            else
            {
                addToDataGrid(values);
            }

            return true;
        }

        public override void SetVisible(bool value)
        {
            // Called off the UI thread, the call is re-sent to the UI thread through Invoke with
            // the same argument; any exception Invoke throws is swallowed and the visibility stays
            // unchanged.
            if (dataGridView1.InvokeRequired)
            {
                PLUGridEventCallback d = new PLUGridEventCallback(SetVisible);
                try
                {
                    this.Invoke(d, new object[] { value });
                }
                catch { }
            }
            else
            {
                this.dataGridView1.Visible = value;
            }
        }

        delegate void PLUGridEventCallback(bool visibility);

        private void createColumnsAndAddFirstRow(DataCollection dc)
        {

            for (int i = 0; i < dc.Count; i++)
            {
                DataCollection.DataField dfield = dc.Get(i);
                // The field name serves as both column name and header text, and GetValues later
                // uses it as the key.
                dataGridView1.Columns.Add(dfield.Name,dfield.Name);
            }

            int rowAdd = dataGridView1.Rows.Add();

            for (int i = 0; i < dc.Count; i++)
            {
                DataCollection.DataField dfield = dc.Get(i);
                dataGridView1.Rows[rowAdd].Cells[i].Value = dfield.Value.ToString();
            }

            firstSetValues = true;
        }

        private void addToDataGrid(DataCollection dc)
        {
            int i = dataGridView1.Rows.Add();

            for (int j = 0; j < dc.Count; j++)
            {
                DataCollection.DataField dfield = dc.Get(j);
                // Cells are filled by position: a record with more fields than the first throws
                // out of range, and one with fewer leaves the trailing cells empty.
                dataGridView1.Rows[i].Cells[j].Value = dfield.Value.ToString();
            }

            
        }
    }
}
