using System.Collections.Generic;
using System.Windows.Forms;
using EditForms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// The articles (PLU) grid of the PLU edit forms: one row a record, one column a field. The
    /// columns the list of articles prints are laid out here; the packet's other fields get a
    /// column of their own when they first arrive.
    /// </summary>
    public partial class UC_Grid : SuperUserCtrl
    {
        /// <summary>
        /// Filled by prepareDataForPrint: the articles by row, and the headers of the visible
        /// columns, which tell PrintFromDB which code columns to print.
        /// </summary>
        public Dictionary<int, PrintPLU> listOfPLU = new Dictionary<int, PrintPLU>();
        public List<string> visibleColumns = new List<string>();

        private int rowIndex = 0;

        public UC_Grid()
        {
            InitializeComponent();
            xmlName = Name;
        }

        /// <summary>
        /// One row a call, every cell as text under its column's name; the first read starts at
        /// the first row and null follows the last one.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (firstRead)
                rowIndex = 0;

            if (rowIndex >= dataGridView1.Rows.Count || dataGridView1.Rows[rowIndex].IsNewRow)
                return null;

            DataCollection dc = new DataCollection();
            foreach (DataGridViewCell cell in dataGridView1.Rows[rowIndex].Cells)
            {
                dc.Add(cell.OwningColumn.Name, cell.Value == null ? "" : cell.Value.ToString());
            }

            rowIndex++;
            return dc;
        }

        /// <summary>
        /// The first record of an exchange replaces the rows; each record adds a row.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
                dataGridView1.Rows.Clear();

            if (values == null)
                return true;

            int row = dataGridView1.Rows.Add();
            for (int i = 0; i < values.Count; i++)
            {
                DataCollection.DataField field = values.Get(i);
                if (!dataGridView1.Columns.Contains(field.Name))
                {
                    dataGridView1.Columns.Add(field.Name, field.Name);
                    // The database's rowid stays with its row, out of sight.
                    dataGridView1.Columns[field.Name].Visible = field.Name != "rowid";
                }
                dataGridView1.Rows[row].Cells[field.Name].Value = field.Value == null ? "" : field.Value.ToString();
            }

            return true;
        }

        /// <summary>
        /// Fills listOfPLU with the rows' name, EAN, short code, price and tax rate, and
        /// visibleColumns with the headers of the visible columns.
        /// </summary>
        public void prepareDataForPrint()
        {
            listOfPLU = new Dictionary<int, PrintPLU>();
            visibleColumns = new List<string>();

            foreach (DataGridViewColumn column in dataGridView1.Columns)
            {
                if (column.Visible)
                    visibleColumns.Add(column.HeaderText);
            }

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.IsNewRow)
                    continue;

                PrintPLU plu = new PrintPLU();
                plu.name = cellText(row, "Name");
                plu.code = cellText(row, "EAN");
                plu.index = cellText(row, "Index");
                plu.price = cellText(row, "Price");
                plu.ptu = cellText(row, "PTU");
                listOfPLU.Add(row.Index, plu);
            }
        }

        private string cellText(DataGridViewRow row, string columnName)
        {
            object value = row.Cells[columnName].Value;
            return value == null ? "" : value.ToString();
        }
    }
}
