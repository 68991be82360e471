/*
 * Keeps a list of PLU records in step with a grid and exchanges them one record per call.
 * SetValues appends each incoming record both to the grid, which shows EAN, name, price and index,
 * and to pluList, which holds every field. GetValues hands the records back in order, or only the
 * selected one when deleting one. Clicking or editing a row finds its PLU through the grid's index
 * column and stores it in selectedPLU, which the PTU and precision combo boxes then write into.
 * GetValues reads pluList by grid row position, so both must hold the records in the same order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using TypesLib;
using System.Linq;

namespace ComponentsLib.DesignUserControls
{
    public partial class PLU_EX_UC : SuperUserCtrl
    {
        /// <summary>
        /// Holds every field of each record, including those the grid does not show; position i
        /// matches grid row i as long as both are only appended to.
        /// </summary>
        List<PLU> pluList;
        /// <summary>
        /// Record chosen by the last click or edit; the combo boxes and delete-one act on it, and
        /// null means nothing is picked.
        /// </summary>
        PLU selectedPLU;

        /// <summary>
        /// Cursor of GetValues over the rows, reset on each first read and advanced by one per
        /// record returned.
        /// </summary>
        int rowIndex;

        public PLU_EX_UC()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets Name to "PLU_EX_UC".
            xmlName = Name;
            pluList = new List<PLU>();
            rowIndex = 0;
        }

        public override void DeleteAllClicked()
        {
            cleanWholeForm();
            // cleanWholeForm leaves pluList null, so a fresh list is needed before any other
            // method touches it.
            pluList = new List<PLU>();
        }

        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (exchangeType == DataExchangeType.SET_ONLY)
            {
                return null;
            }
            else
            {
                if (firstRead)
                {
                    // Each read starts by marking every record with Task 1; delete-all then
                    // overrides this with 0 just below.
                    setTask(1);
                    rowIndex = 0;
                }

                if (exchangeType == DataExchangeType.DELETE_ONE)//TYLKO JEDNA PLU DO KASOWANIA
                {
                    // Delete-one sends only the selected record, on the first call, and the next
                    // call returns null to end the exchange; with nothing selected the first call
                    // is already null.
                    if (firstRead)
                        return getPLUToDelete();
                    else
                        return null;
                }
                else
                {
                    if (exchangeType == DataExchangeType.DELETE_ALL)
                    {
                        if (firstRead)
                            setTask(0);                        
                    }
                    // Stops one short of the grid's row count, so the grid's last row is never
                    // sent: with three records and the blank new-row, Rows.Count is 4, the calls
                    // return rows 0, 1 and 2, and the fourth returns null.
                    if(rowIndex == dataGridView1.Rows.Count - 1)//ostatnie PLU skasowane i zmieniono task na 1
                    {
                        if (exchangeType == DataExchangeType.DELETE_ALL)
                        {
                            // After the last record of a delete-all, the Task flags go back to 1,
                            // so the kept list is again marked for sending.
                            setTask(1);
                        }
                        return null;
                    }
                    DataCollection dc = new DataCollection();
                    DataGridViewRow DGVRow = dataGridView1.Rows[rowIndex];
                    // The record is taken by the same position as the grid row, not by the row's
                    // index cell.
                    PLU plu = pluList[rowIndex];

                    dc.Add("Task", plu.Task);
                    dc.Add("EAN", plu.Ean);
                    dc.Add("Index", plu.Index);
                    dc.Add("Name", plu.Name);
                    dc.Add("Price", plu.Price);
                    dc.Add("PTU", plu.Ptu);
                    dc.Add("Precision", plu.Precision);
                    dc.Add("Flags", plu.Flags);
                    dc.Add("Department", plu.Department);
                    dc.Add("HALO", plu.Halo);
                    dc.Add("Tandem", plu.Tandem);
                    dc.Add("Unit", plu.Unit);
                    dc.Add("Quantity", plu.Quantity);
                    dc.Add("KeyCode", plu.KeyCode);

                    rowIndex++;
                    return dc;
                }
            }            
        }

        private DataCollection getPLUToDelete()
        {
            if(selectedPLU != null)
            {
                DataCollection dc = new DataCollection();
                // Task 0 marks the record for deletion in the outgoing copy; the selected PLU's
                // own Task is left as it was.
                dc.Add("Task", 0);
                dc.Add("EAN", selectedPLU.Ean);
                dc.Add("Index", selectedPLU.Index);
                dc.Add("Name", selectedPLU.Name);
                dc.Add("Price", selectedPLU.Price);
                dc.Add("PTU", selectedPLU.Ptu);
                dc.Add("Precision", selectedPLU.Precision);
                dc.Add("Flags", selectedPLU.Flags);
                dc.Add("Department", selectedPLU.Department);
                dc.Add("HALO", selectedPLU.Halo);
                dc.Add("Tandem", selectedPLU.Tandem);
                dc.Add("Unit", selectedPLU.Unit);
                dc.Add("Quantity", selectedPLU.Quantity);
                dc.Add("KeyCode", selectedPLU.KeyCode);
                return dc;
            }
            else
                return null;
        }

        private void setTask(int val)
        {
            foreach(PLU plu in pluList)
            {
                plu.Task = val;
            }
        }


        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
            {
                // A new write sequence replaces everything; cleanWholeForm nulls the list, so a
                // new one is made right after.
                cleanWholeForm();
                pluList = new List<PLU>();
            }
            // A null collection on the first write only empties the form.
            if (values != null)
            {
                addToDataGridAndList(values);
            }

            // Always reports success; bad values surface as exceptions from addToDataGridAndList
            // instead.
            return true;
        }

        private void addToDataGridAndList(DataCollection dc)
        {
            // The row is added first so its position i can be filled below; pluList gains the
            // matching record at the end, keeping row i and pluList[i] together.
            int i = dataGridView1.Rows.Add();

            // Each numeric field must arrive boxed as an int, because the casts unbox; text fields
            // take the value's ToString, and EAN and name are also trimmed.
            int task = (int)dc.Get("Task").Value;
            string ean = dc.Get("EAN").Value.ToString().Trim();
            int index = (int)dc.Get("Index").Value;
            string name = dc.Get("Name").Value.ToString().Trim();
            string price = dc.Get("Price").Value.ToString();
            string ptu = dc.Get("PTU").Value.ToString();
            int precision = (int)dc.Get("Precision").Value;
            int flags = (int)dc.Get("Flags").Value;
            int department = (int)dc.Get("Department").Value;
            int halo = (int)dc.Get("HALO").Value;
            string tandem = dc.Get("Tandem").Value.ToString();
            int unit = (int)dc.Get("Unit").Value;
            string quantity = dc.Get("Quantity").Value.ToString();
            int keyCode = (int)dc.Get("KeyCode").Value;


            dataGridView1.Rows[i].Cells["eanColumn"].Value = ean;
            dataGridView1.Rows[i].Cells["nameColumn"].Value = name;
            dataGridView1.Rows[i].Cells["priceColumn"].Value = price;
            dataGridView1.Rows[i].Cells["indexColumn"].Value = index;

            PLU p = new PLU(task,ean,index,name,price,ptu,precision,flags,department,halo,tandem,unit,quantity,keyCode);

            pluList.Add(p);
        }


        private void cleanWholeForm()
        {
            dataGridView1.Rows.Clear();
            pluList.Clear();
            // Callers must assign a new list after this; both DeleteAllClicked and SetValues do.
            pluList = null;
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header click gives RowIndex -1, and the blank new-row has a null index. Both throw
            // here and end in the catch, which clears the label. The selection is dropped first, so
            // then no PLU is picked either: delete-one and the combo boxes reach no hidden record.
            selectedPLU = null;
            try
            {
                DataGridViewRow row = dataGridView1.Rows[e.RowIndex];
                // The index cell, not the row position, links a clicked row to its record.
                int index = int.Parse(row.Cells["indexColumn"].Value.ToString());

                selectedPLU = getPLUByIndex(index);
                if(selectedPLU != null)
                {
                    selectedPLUNameLabel.Text = selectedPLU.Name;
                    // Setting SelectedIndex raises SelectedIndexChanged, which writes the same
                    // value back into selectedPLU; a precision outside 0 to 3 (the combo has four
                    // items) throws here and ends in the catch.
                    precisionComboBox.SelectedIndex = selectedPLU.Precision;

                    setPtuComboBox();
                    setPrecisionComboBox();
                }
            }
            catch(Exception ex)
            {
                Console.Write(ex);
                selectedPLUNameLabel.Text = "";
            }
        }

        private void setPrecisionComboBox()
        {
            precisionComboBox.SelectedIndex = selectedPLU.Precision;
        }

        private void setPtuComboBox()
        {
            // Maps PTU letters A to G onto combo positions 0 to 6, the inverse of setPtu; any
            // other letter leaves the combo's previous selection in place.
            switch (selectedPLU.Ptu)
            {
                case "A": ptuComboBox.SelectedIndex = 0; break;
                case "B": ptuComboBox.SelectedIndex = 1; break;
                case "C": ptuComboBox.SelectedIndex = 2; break;
                case "D": ptuComboBox.SelectedIndex = 3; break;
                case "E": ptuComboBox.SelectedIndex = 4; break;
                case "F": ptuComboBox.SelectedIndex = 5; break;
                case "G": ptuComboBox.SelectedIndex = 6; break;
            }
        }

        PLU getPLUByIndex(int index)
        {
            
            // With no records at all, the first record is made with index 0 and EAN "1", whatever
            // index was asked for.
            if (pluList.Count == 0)
            {
                PLU p = new PLU();
                p.Index = 0;
                p.Ean = (1).ToString();

                pluList.Add(p);

                return p;
            }

            // Index -1 means a row without an index yet, so a new record follows the largest index
            // and largest EAN: with indexes 0, 1, 2 and EANs "5", "9", "10" it gets index 3 and
            // EAN "11".
            if (index == -1)
            {
                pluList.Sort((plu1, plu2) => plu1.Index.CompareTo(plu2.Index));
                // The sort by index serves only to read the largest index; the EAN sort after it
                // leaves the list ordered by EAN.
                int maxIndex = pluList[pluList.Count - 1].Index;

                // Sorting by length, then ordinally, gives numeric order for digit-only EANs
                // without leading zeros ("9" before "10"). long.Parse throws on non-digits, and takes
                // an EAN-13 such as 5901234123457.
                pluList.Sort((plu1, plu2) => plu1.Ean.Length != plu2.Ean.Length ? plu1.Ean.Length.CompareTo(plu2.Ean.Length) : string.CompareOrdinal(plu1.Ean, plu2.Ean));
                long maxEan = long.Parse(pluList[pluList.Count - 1].Ean);

                PLU p = new PLU();
                p.Index = maxIndex + 1;
                p.Ean = (maxEan + 1).ToString();

                pluList.Add(p);

                return p;
            }

            foreach (PLU plu in pluList)
            {
                if (plu.Index == index)
                    return plu;
            }

            // No record carries that index.
            return null;
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = dataGridView1.Rows[e.RowIndex];

            int col = e.ColumnIndex;

            string ean = "";
            if (row.Cells["eanColumn"].Value != null)
            {
                ean = row.Cells["eanColumn"].Value.ToString();
            }

            string name = "";
            if (row.Cells["nameColumn"].Value != null)
            {
                name = row.Cells["nameColumn"].Value.ToString();
            }

            string price = "";
            if (row.Cells["priceColumn"].Value != null)
            {
                price = row.Cells["priceColumn"].Value.ToString();
            }

            // A blank index cell, as on a freshly typed row, gives -1, so getPLUByIndex creates a
            // new record.
            int index = -1;
            if(row.Cells["indexColumn"].Value != null)
            {
                index = int.Parse(row.Cells["indexColumn"].Value.ToString());
            }

            selectedPLU = getPLUByIndex(index);
            if (selectedPLU != null)
            {
                // A blank EAN keeps the record's EAN, while a blank name or price overwrites the
                // stored value with an empty string.
                if (ean != "")
                {
                    selectedPLU.Ean = ean;
                }
                selectedPLU.Name = name;
                selectedPLU.Price = price;


                // Writing index and EAN back into the row ties it to the record, so later clicks
                // and edits find the same PLU.
                row.Cells["indexColumn"].Value = selectedPLU.Index;
                row.Cells["eanColumn"].Value = selectedPLU.Ean;
            }
        }

        private void ptuComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedPLU != null)
            {
                setPtu();
            }
        }

        private void setPtu()
        {
            // Position -1, when nothing is chosen, matches no case and keeps the current PTU.
            switch(ptuComboBox.SelectedIndex)
            {
                case 0: selectedPLU.Ptu = "A"; break;
                case 1: selectedPLU.Ptu = "B"; break;
                case 2: selectedPLU.Ptu = "C"; break;
                case 3: selectedPLU.Ptu = "D"; break;
                case 4: selectedPLU.Ptu = "E"; break;
                case 5: selectedPLU.Ptu = "F"; break;
                case 6: selectedPLU.Ptu = "G"; break;
            }
        }

        private void precisionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedPLU != null)
            {
                setPrecision();
            }
        }

        private void setPrecision()
        {
            // The combo position itself is stored as the precision, so the order of the combo's
            // items defines the values 0 to 3.
            selectedPLU.Precision = precisionComboBox.SelectedIndex;
        }

        private void selectAll_Click(object sender, EventArgs e)
        {
            dataGridView1.SelectAll();
        }
    }
}
