/*
 * Edits a device-sized list of numbered discounts and markups, each with a type, an amount and a
 * name, and moves them row by row to and from key/value collections. CreateDeviceSpecificDiscounts
 * builds one grid row per discount from a count in GlobalSettings and fills
 * comboBoxItemsStringList, whose positions are the numeric type codes used in both directions.
 * SetValues loads one incoming record into the row named by its Index, and parseIncoming turns the
 * amount from an integer count of hundredths into a comma decimal. GetValues is called repeatedly,
 * returns one row per call through the rowIndex cursor and null after the last, and uses
 * parseOutgoing for the reverse conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public class DiscountExtendedUC : SuperUserCtrl
    {
        List<Discount> discounts;
        Discount selectedDiscount;
        /// <summary>
        /// Cursor for GetValues: the next grid row to export. It is reset to 0 on each first read.
        /// </summary>
        int rowIndex;
        bool infoShown = false;
        
        /// <summary>
        /// Type labels in combo order. A label's position in this list is the numeric Type sent and
        /// received. The Count != 5 checks assume the combo holds exactly five items.
        /// </summary>
        List<string> comboBoxItemsStringList;

        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn indexColumn;
        private DataGridViewComboBoxColumn typeColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private System.ComponentModel.IContainer components = null;

        public DiscountExtendedUC()
        {
            InitializeComponent();
            
            this.xmlName = this.Name;
            discounts = new List<Discount>();
            this.rowIndex = 0;
            dataGridView1.Columns[1].Width = 120;

            dataGridView1.Columns[0].HeaderText = Properties.Resources.Index;
            // For any language other than PL, the designer's type labels are replaced by five
            // resource labels in the same order, so the numeric type codes keep their meaning.
            if (!GlobalSettings.language.ToUpper().Equals("PL"))
            {
                DataGridViewComboBoxColumn vcmb;
                vcmb = (DataGridViewComboBoxColumn) dataGridView1.Columns[1];
                vcmb.Items.Clear();
                vcmb.Items.AddRange(new object[] { "(" + Properties.Resources.Unused + ")", Properties.Resources.PercentageDiscount, Properties.Resources.QuotaDiscount,
                                                           Properties.Resources.PercentageMarkup, Properties.Resources.QuotaMarkup});                    
            }

            this.CreateDeviceSpecificDiscounts();
        }

        private void CreateDeviceSpecificDiscounts()
        {
            // int.Parse throws if the setting is not an integer, and a count of zero adds no rows.
            int numberOfDiscounts = int.Parse(GlobalSettings.selectedDeviceNumberOfDiscounts_Markups);
            
            for (int i = 0; i < numberOfDiscounts; i++)
            {
                int addedRowIndex = dataGridView1.Rows.Add();
                int indexToWrite = i;
                string valToWrite = "";
                string nameToWrite = "";

                // The index column shows a one-based number. GetValues subtracts one again when
                // exporting.
                dataGridView1.Rows[addedRowIndex].Cells["indexColumn"].Value = indexToWrite + 1;
                dataGridView1.Rows[addedRowIndex].Cells["valueColumn"].Value = valToWrite;
                dataGridView1.Rows[addedRowIndex].Cells["nameColumn"].Value = nameToWrite;

                if (this.comboBoxItemsStringList == null)
                {
                    this.comboBoxItemsStringList = new List<string>();
                }

                int typeIndexToWrite = 0;
                
                // For these three device names, the label list keeps the first two labels and
                // blanks the other three. Every row's combo is then overwritten with that list, so
                // only types 0 and 1 have visible text, while codes 2 to 4 remain as empty
                // entries.
                if (GlobalSettings.selectedDeviceName.Equals("Taxi e") ||
                    GlobalSettings.selectedDeviceName.Equals("TXe + Vega Taxi E 2.0") ||
                    GlobalSettings.selectedDeviceName.Equals("Vega Taxi E 2.0"))
                {
                    // The list is built from the first row only. Later rows find it already at
                    // five entries and reuse it.
                    if (this.comboBoxItemsStringList.Count != 5)
                    {
                        foreach (var item in ((DataGridViewComboBoxCell)this.dataGridView1.Rows[addedRowIndex].Cells["typeColumn"]).Items)
                        {
                            if (typeIndexToWrite > 1)
                                this.comboBoxItemsStringList.Add("");
                            else
                                this.comboBoxItemsStringList.Add(item.ToString());
                            typeIndexToWrite++;
                        }
                    }

                    for (int itemIndex = 0; itemIndex < this.comboBoxItemsStringList.Count; itemIndex++)
                        ((DataGridViewComboBoxCell)this.dataGridView1.Rows[addedRowIndex].Cells["typeColumn"]).Items[itemIndex] = this.comboBoxItemsStringList[itemIndex].ToString();
                }
                else
                {
                    if (this.comboBoxItemsStringList.Count != 5)
                    {
                        foreach (var item in ((DataGridViewComboBoxCell)this.dataGridView1.Rows[addedRowIndex].Cells["typeColumn"]).Items)
                        {
                            this.comboBoxItemsStringList.Add(item.ToString());
                        }
                    }
                }

                // Every new row starts as type 0, the first label.
                dataGridView1.Rows[addedRowIndex].Cells["typeColumn"].Value = this.comboBoxItemsStringList[0];
                // Turning off the placeholder new row keeps Rows.Count equal to the number of
                // discounts, which GetValues uses as its end mark.
                dataGridView1.AllowUserToAddRows = false;
            }
        }

        /// <summary>
        /// CleanWholeForm rebuilds the rows and refills the label list from their combo items.
        /// </summary>
        public override void DeleteAllClicked()
        {
            this.CleanWholeForm();
            // CleanWholeForm leaves discounts null, so a new empty list is assigned here before it
            // is used again.
            discounts = new List<Discount>();
        }
        
        /// <summary>
        /// Always returns true. Each non-null collection fills a single row, so a full load takes
        /// one call per discount.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
            {
                this.infoShown = false;
            }

            if (values != null)
            {
                this.AddToDataGridAndList(values);
            }

            return true;
        }

        private void AddToDataGridAndList(DataCollection dc)
        {
            // Index is zero-based here and must be below the row count. Larger indexes are dropped
            // without any error.
            int newIndex = (int)dc.Get("Index").Value;
            int newType = (int)dc.Get("Type").Value;
            string newValue = dc.Get("Value").Value.ToString();
            string newName = dc.Get("Name").Value.ToString().Trim(); 

            if (newIndex >= this.dataGridView1.Rows.Count)
            {
            }
            else
            {
                this.dataGridView1.Rows[newIndex].Cells["indexColumn"].Value = (newIndex + 1);
                if (newValue == "0") newValue = "";
                this.dataGridView1.Rows[newIndex].Cells["nameColumn"].Value = newName;

                if (this.comboBoxItemsStringList.Count != 5)
                {
                    foreach (var item in ((DataGridViewComboBoxCell)this.dataGridView1.Rows[newIndex].Cells["typeColumn"]).Items)
                    {
                        this.comboBoxItemsStringList.Add(item.ToString());
                    }
                }
                // Type is used as a position in the label list, so it must lie between 0 and 4.
                // For the three special device names, codes 2 to 4 show as blank.
                this.dataGridView1.Rows[newIndex].Cells["typeColumn"].Value = this.comboBoxItemsStringList[newType];

                // The amount arrives as an integer count of hundredths and is shown with a comma,
                // so 1250 becomes 12,50.
                this.dataGridView1.Rows[newIndex].Cells["valueColumn"].Value = this.parseIncoming(newValue, newType);
            }
        }

        private void CleanWholeForm()
        {
            this.dataGridView1.Rows.Clear();
            if (discounts != null)
            {
                discounts.Clear();
                discounts = null;
            }
            // Nulling the label list makes CreateDeviceSpecificDiscounts collect it again from the
            // new rows' combo items.
            this.comboBoxItemsStringList = null;
            this.CreateDeviceSpecificDiscounts();
        }

        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            // Commits any cell still being edited, so its typed value is included in the export.
            dataGridView1.EndEdit();

            if (exchangeType == DataExchangeType.DeleteDiscounts)
            {
                return null;
            }
            else if (exchangeType == DataExchangeType.ClearAllDiscounts)
            {
                // Clearing returns at most one record, built by GetDiscountToDelete, and only on
                // the first read.
                if (firstRead)
                    return this.GetDiscountToDelete();
                else
                    return null;
            }
            else
            {
                // In overwrite mode, the first read also blanks the discounts list through
                // SetToDelete.
                if (exchangeType == DataExchangeType.Read_OverwriteMode)
                {
                    if (firstRead)
                        this.SetToDelete();
                }

                // A first read restarts the cursor at the top row. Each later call continues where
                // the previous one stopped.
                if (firstRead)
                    rowIndex = 0;

                if (rowIndex == dataGridView1.Rows.Count)
                    return null;

                else
                {
                    DataCollection dcToReturn = new DataCollection();
                    DataGridViewRow r = dataGridView1.Rows[rowIndex];
                    int idx = Int32.Parse(r.Cells["indexColumn"].Value.ToString());
                    string typ = r.Cells["typeColumn"].Value.ToString();
                    string val;
                    if (r.Cells["valueColumn"].Value == null)
                    {
                        val = "";
                    }
                    else
                    {
                        val = r.Cells["valueColumn"].Value.ToString();
                    }
                    string name;
                    if (r.Cells["nameColumn"].Value == null)
                    {
                        name = "";
                    }
                    else
                    {
                        name = r.Cells["nameColumn"].Value.ToString();
                    }
                    // The type label is matched back to its position in the label list. A label
                    // not found there is sent as type 0.
                    int typeNumeric = 0;
                    for (int i = 0; i < this.comboBoxItemsStringList.Count; i++)
                    {
                        if (typ == this.comboBoxItemsStringList[i])
                        {
                            typeNumeric = i;
                            break;
                        }
                    }

                    val = this.parseOutgoing(val, typeNumeric);

                    // Index goes out zero-based, the reverse of AddToDataGridAndList.
                    dcToReturn.Add("Index", (idx-1));
                    dcToReturn.Add("Type", typeNumeric);
                    dcToReturn.Add("Value", val);
                    dcToReturn.Add("Name", name);

                    rowIndex++;
                    return dcToReturn;
                }
            }
        }

        /// <summary>
        /// Pads the value to at least three digits and puts a comma before the last two, so it
        /// reads as hundredths. For example, 5 becomes 005 and then 0,05, 1250 becomes 12,50, and
        /// an empty string becomes 0,00.
        /// </summary>
        private string parseIncoming(string value, int type)
        {
            if (value.Length < 3)
            {
                while (value.Length < 3)
                {
                    value = "0" + value;
                }
            }
            if (value != "")
            {
                return value.Insert(value.Length - 2, ",");
            }
            return value;
        }

        /// <summary>
        /// Turns a displayed amount back into an integer count of hundredths, as a string. A comma
        /// and a dot both count as the separator. The fraction is padded or cut to two digits, then
        /// leading zeros are stripped: 12,5 gives 1250, 1.234 gives 123, 3 gives 300, and 0,00 or
        /// an empty cell gives an empty string.
        /// </summary>
        private string parseOutgoing(string value, int typeNumeric)
        {
            if (value.Contains(",") || value.Contains("."))
            {
                value = value.Replace(",", ".");
                int decimalMarkIndex = value.IndexOf(".");
                value = value.Replace(".", "");
                while (value.Length - decimalMarkIndex < 2)
                {
                    value += "0";
                }
                if (value.Length - decimalMarkIndex > 2)
                {
                    value = value.Substring(0, (decimalMarkIndex + 2));
                }
            }
            else
            {
                value = value + "00";
            }

            value = value.TrimStart(new char[] { '0' });

            return value;
        }

        /// <summary>
        /// Builds a blank record (type 0, empty value and name) for the selected discount's index,
        /// or returns null when none is selected.
        /// </summary>
        private DataCollection GetDiscountToDelete()
        {
            if (this.selectedDiscount != null)
            {
                DataCollection dtr = new DataCollection();
                dtr.Add("Index", this.selectedDiscount.Index);
                dtr.Add("Type", 0);
                dtr.Add("Value", "");
                dtr.Add("Name", "");

                return dtr;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Blanks every entry in discounts in place before an overwrite-mode read.
        /// </summary>
        private void SetToDelete()
        {
            foreach (Discount disc in this.discounts)
            {
                disc.Type = 0;
                disc.Value = "";
                disc.Name = "";
            }
        }

        /// <summary>
        /// Linear search that returns the first discount with a matching Index, or null if there is
        /// none.
        /// </summary>
        private Discount GetDiscountByIndex(int index)
        {
            foreach (Discount disc in this.discounts)
            {
                if (disc.Index == index)
                    return disc;
            }

            return null;
        }

        // /------------------------/ INTERFACE OPERATIONS /------------------------/

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {


        }

        /// <summary>
        /// Acts only on the value column. When the row's type is one of the percentage labels, in
        /// either the hard-coded or the resource wording, the cell text is parsed as an int. Text
        /// that does not parse, such as 12,5, yields 0.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {

            List<string> comboItems = new List<string>();
            comboItems.Add("Obniżka %");
            comboItems.Add("Narzut %");
            comboItems.Add(Properties.Resources.PercentageDiscount);
            comboItems.Add(Properties.Resources.PercentageMarkup);

            if (e.ColumnIndex == 2)
            {
                int currentRow = e.RowIndex;
                DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dataGridView1.Rows[currentRow].Cells[1];
                if (comboItems.Contains(comboCell.Value.ToString()))
                {
                    int valueMargin;
                    Int32.TryParse(dataGridView1.Rows[currentRow].Cells[2].Value.ToString(), out valueMargin);
                    if (valueMargin > 100)
                    {
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The column order of index, type, value and name matters because the
        /// constructor and dataGridView1_CellEndEdit address columns by position. The five type
        /// labels are listed in numeric type order, 0 to 4.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscountExtendedUC));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.indexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.typeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.indexColumn,
            this.typeColumn,
            this.valueColumn,
            this.nameColumn});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // indexColumn
            // 
            resources.ApplyResources(this.indexColumn, "indexColumn");
            this.indexColumn.Name = "indexColumn";
            // 
            // typeColumn
            // 
            resources.ApplyResources(this.typeColumn, "typeColumn");
            this.typeColumn.Items.AddRange(new object[] {
            "(nieużywany)",
            "Obniżka %",
            "Obniżka kwotowa",
            "Narzut %",
            "Narzut kwotowy"});
            this.typeColumn.Name = "typeColumn";
            this.typeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.typeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // valueColumn
            // 
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            // 
            // nameColumn
            // 
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            // 
            // DiscountExtendedUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dataGridView1);
            this.Name = "DiscountExtendedUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
