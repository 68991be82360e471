/*
 * Shows PLU records in a grid and exchanges them with the host through SetValues and GetValues.
 * SetGlobalProviders must run first: it reads PTU rate records, departments and descriptions
 * through dbaCallback, and fills lookup lists and the grid's combo column items from them.
 * SetValues then adds one grid row and one PLU to pluList per call. Cell edits, the precision and
 * PTU boxes and five flag checkboxes change selectedPLU, which is one of the objects in pluList.
 * GetValues sends pluList back one PLU per call, sorted, with the rowIndex field as its cursor.
 * The delete modes send Task 0 instead of 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ComponentsLib;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// Grid rows and pluList entries are added together in SetValues. GetValues counts data rows
    /// from the grid but reads the values from pluList, so the two must stay the same length.
    /// </summary>
    public class PLU_EX3_UC : SuperUserCtrl
    {
        /// <summary>
        /// Designer container, disposed along with the control when it is set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// cleanWholeForm sets this to null, so each of its callers assigns a new list right after.
        /// </summary>
        private List<PLU> pluList;
        /// <summary>
        /// Set by a grid click or edit; the combo and checkbox handlers write into it only when it
        /// is not null.
        /// </summary>
        private PLU selectedPLU;
        /// <summary>
        /// Cursor for GetValues, reset to 0 on each first read. Locals with the same name in
        /// addToDataGridAndList and the grid handlers hide this field.
        /// </summary>
        private int rowIndex;
		private List<string> comboBoxPTUStringList;
		/// <summary>
		/// Department id and name pairs from the "H" query; cells show names, and setFromComboCell
		/// maps them back to ids.
		/// </summary>
		private List<DepartmentNameIDTouple> departments;
		private List<DescriptionNameIDTouple> descriptions;
		private ComboBox precisionComboBox;
        private ComboBox ptuComboBox;
        private Label label4;
        private Label label3;
        private Label selectedPLUNameLabel;
        private Label label2;
        private DataGridView dataGridView1;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private DataGridViewTextBoxColumn indexColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn eanColumn;
        private DataGridViewTextBoxColumn priceColumn;
        private DataGridViewComboBoxColumn tandemColumn;
		private DataGridViewComboBoxColumn departmentColumn;
		private DataGridViewTextBoxColumn discountIndexColumn;
		private DataGridViewComboBoxColumn ptuComboBoxColumn;
		private DataGridViewComboBoxColumn descriptionIndexColumn;
        /// <summary>
        /// Delegate that all three build methods page through; while it is null, they leave their
        /// lists empty.
        /// </summary>
        private GlobalDbDataAccess dbaCallback = null;
        private CallCallback multicastCallback = null;
        /// <summary>
        /// Number of PTU rate records read by buildPTUList; zero makes SetGlobalProviders warn and
        /// disable a toolbar button.
        /// </summary>
        private int ptuInDBCount = 0;
        /// <summary>
        /// Letter A to G whose rate value equals "9899" in the latest record that has one. A loaded
        /// PTU "Z" becomes this letter; it stays empty if no letter matched.
        /// </summary>
        private String PTU_Z = "";


        public PLU_EX3_UC()
        {
            InitializeComponent();
            // InitializeComponent sets Name to "PLU_EX3_UC", so xmlName takes that value only
            // because this line comes after it.
            xmlName = Name;
            pluList = new List<PLU>();
            rowIndex = 0;
        }

        public override void DeleteAllClicked()
        {
            // cleanWholeForm leaves pluList null; the next line replaces it.
            cleanWholeForm();
            pluList = new List<PLU>();
            rowIndex = 0;
        }

        public override void SetGlobalProviders(GlobalDbDataAccess dbaCallback, CallCallback multicastCallback, StoreValueInConfigDB storeValueInConfigDB, GetValueFromConfigDB getValueFromConfigDB)
        {
            this.dbaCallback = dbaCallback;
            this.multicastCallback = multicastCallback;

            // PTU rates are read first so that ptuInDBCount is known below. The column updates run
            // only after their lists are built.
            buildPTUList();
			buildDepartmentsList();
			buildDescriptionsList();
			updateDepartmensColumn();
			updateDescriptionsColumn();

            // Zero also covers a null dbaCallback, since buildPTUList returns before it counts
            // anything.
            if (ptuInDBCount == 0)
            {
                MessageBox.Show("Proszę najpierw odczytac stawki podatku z urządzenia");
                // Goes three parents up and takes that control's first child, which must contain a
                // ToolStrip named toolStrip1 for the button lookup to work.
                Control nullTImeCtrl = Parent.Parent.Parent.Controls[0];
                Control toolStr = nullTImeCtrl.Controls["toolStrip1"];
                ToolStrip strip = null;
                if(toolStr is ToolStrip)
                    strip = (ToolStrip)toolStr;
                strip.Items["toolStripButtonReadPacket"].Enabled = false;
            }
        }

		private void buildDepartmentsList()
		{
			// The handle is passed by ref, so it carries the read position from one callback call
			// to the next.
			DbDataCallbackHandle handle = new DbDataCallbackHandle();
			departments = new List<DepartmentNameIDTouple>();

			bool firstDataRead = true;
			while (true)
			{
				if (dbaCallback == null)
					return;

				// The first call passes firstDataRead true and later calls pass false. The loop
				// ends on the first null result, so the list holds every record returned before
				// it.
				DataCollection dc = dbaCallback(ref handle, "H", null, "", firstDataRead, "", null);
				if (dc == null)
					return;
				firstDataRead = false;

				addDepartment(dc);
			}
		}

		private void updateDepartmensColumn()
		{
			// Items are appended in list order and none are removed here.
			DataGridViewComboBoxColumn dvccc = (DataGridViewComboBoxColumn)dataGridView1.Columns["departmentColumn"];
			foreach (DepartmentNameIDTouple dntSingleTouple in departments)
			{
				dvccc.Items.Add(dntSingleTouple.Name);
			}
		}

		private void updateDescriptionsColumn()
		{
			DataGridViewComboBoxColumn dgvcc = (DataGridViewComboBoxColumn)dataGridView1.Columns["descriptionIndexColumn"];
			// The empty first item lets a cell show "" for a PLU whose DescriptionIndex is -1.
			dgvcc.Items.Add("");
			foreach (DescriptionNameIDTouple ddnSingleTouple in descriptions)
			{
				dgvcc.Items.Add(ddnSingleTouple.DescriptionTitle);
			}
		}

		private void buildDescriptionsList()
		{
			DbDataCallbackHandle handle = new DbDataCallbackHandle();
			descriptions = new List<DescriptionNameIDTouple>();

			bool firstDataRead = true;
			while (true)
			{
				if (dbaCallback == null)
					return;

				// Same paging as buildDepartmentsList, using the "H#01" query.
				DataCollection dc = dbaCallback(ref handle, "H#01", null, "", firstDataRead, "", null);
				if (dc == null)
					return;
				firstDataRead = false;

				addDescription(dc);
			}
		}

		private void addDepartment(DataCollection dc)
		{
			// The unboxing cast needs Value to hold an int exactly; any other boxed type throws
			// InvalidCastException.
			int id = (int)dc.Get("DeptID").Value;
			String name = dc.Get("Name").Value.ToString();
			DepartmentNameIDTouple doubleInfo = new DepartmentNameIDTouple(name, id);
			departments.Add(doubleInfo);
		}

		private void addDescription(DataCollection dc)
		{
			int id = (int)dc.Get("DescriptionIndex").Value;
			String title = dc.Get("DescriptionTitle").Value.ToString();
			DescriptionNameIDTouple doubleInfo = new DescriptionNameIDTouple(id, title);
			descriptions.Add(doubleInfo);
		}


		private void buildPTUList()
        {
            DbDataCallbackHandle handle = new DbDataCallbackHandle();
            // The count and the raw value list start over on each call.
            ptuInDBCount = 0;
            comboBoxPTUStringList = new List<string>();
            String[] letters = new String[]{
            "A", "B", "C", "D", "E", "F", "G"};

            bool firstDataRead = true;
            while(true)
            {
                if(dbaCallback == null)
                    return;

                // Paged like the other lists; each record returned adds one to ptuInDBCount.
                DataCollection dataFromDB = dbaCallback(ref handle, "0", null, "", firstDataRead, "", null);
                if(dataFromDB == null)
                    return;
                firstDataRead = false;

                addPTU(dataFromDB);
                ptuInDBCount++;
            }
        }

        /// <summary>
        /// Each record holds seven rate values keyed A to G. The PTU column offers only letters
        /// whose value passes isPTUDefined: if C is "9999" and the rest are not, the choices are A,
        /// B, D, E, F and G.
        /// </summary>
        private void addPTU(DataCollection values)
        {
            String A = values.Get("A").Value.ToString();
            String B = values.Get("B").Value.ToString();
            String C = values.Get("C").Value.ToString();
            String D = values.Get("D").Value.ToString();
            String E = values.Get("E").Value.ToString();
            String F = values.Get("F").Value.ToString();
            String G = values.Get("G").Value.ToString();

            comboBoxPTUStringList.Add(A);
            comboBoxPTUStringList.Add(B);
            comboBoxPTUStringList.Add(C);
            comboBoxPTUStringList.Add(D);
            comboBoxPTUStringList.Add(E);
            comboBoxPTUStringList.Add(F);
            comboBoxPTUStringList.Add(G);
            // Run on every record, so a later record with a "9899" value replaces the letter found
            // earlier.
            findZ_PTU_correspondance(A, B, C, D, E, F, G);
            // Items are appended to the column for each record read.
            DataGridViewComboBoxColumn dc = (DataGridViewComboBoxColumn)dataGridView1.Columns["ptuComboBoxColumn"];

            if (isPTUDefined(A))
            {
                dc.Items.Add("A");
            }
            if (isPTUDefined(B))
            {
                dc.Items.Add("B");
            }
            if (isPTUDefined(C))
            {
                dc.Items.Add("C");
            }
            if (isPTUDefined(D))
            {
                dc.Items.Add("D");
            }
            if (isPTUDefined(E))
            {
                dc.Items.Add("E");
            }
            if (isPTUDefined(F))
            {
                dc.Items.Add("F");
            }
            if (isPTUDefined(G))
            {
                dc.Items.Add("G");
            }
        }

        /// <summary>
        /// Later checks win, so if both B and E equal "9899", PTU_Z ends as "E". With no match, the
        /// value from earlier calls is kept.
        /// </summary>
        private void findZ_PTU_correspondance(String A, String B, String C, String D, String E, String F, String G)
        {
            if(A == "9899")
                PTU_Z = "A"; 
            if(B == "9899")
                PTU_Z = "B";
            if(C == "9899")
                PTU_Z = "C";
            if(D == "9899")
                PTU_Z = "D";
            if(E == "9899")
                PTU_Z = "E";
            if(F == "9899")
                PTU_Z = "F";
            if(G == "9899")
                PTU_Z = "G";
        }

        /// <summary>
        /// Any value other than "9999" counts as defined, including an empty string.
        /// </summary>
        private Boolean isPTUDefined(String value)
        {
            if (value != "9999")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Called repeatedly, with firstRead true only on the first call, until it returns null.
        /// Read mode always returns null. The other modes send one PLU per call in sorted order.
        /// Example: with 3 loaded rows the grid has 4 rows (the last is the new row), so the calls
        /// return pluList[0], [1] and [2], then null when rowIndex reaches 3.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if(exchangeType == DataExchangeType.Read)
            {
                return null;
            }
            if (firstRead == true)
            {
                // Every PLU first gets Task 1; delete-all then overrides it with 0 below.
                setTask(1);
                rowIndex = 0;
                // Sorting happens before any item is sent, so the send order follows PLU's own
                // comparison, not the grid order.
                sortList();
            }
            if (exchangeType == DataExchangeType.DeletePluById)
            {
                if (firstRead)
                {
                    // Only the selected PLU is sent for this mode, with Task 0.
                    DataCollection getPLUToDel = getPLUToDelete();
                    if (getPLUToDel != null)
                    {
                        return getPLUToDel;
                    }
                    else
                    {
                        MessageBox.Show("PLU not selected. Select PLU first than press Delete");
                    }
                }
                else
                    return null;
            }
            if (exchangeType == DataExchangeType.DeleteAll)
            {
                if (firstRead)
                    setTask(0);
            }
            // Rows.Count - 1 is the number of data rows because the grid's last row is the new
            // row.
            if (rowIndex == dataGridView1.Rows.Count - 1)
            {
                if (exchangeType == DataExchangeType.DeleteAll)
                {
                    // Task is set back to 1 after a delete-all pass, so a later plain send is not
                    // a delete.
                    setTask(1);
                }
                return null;
            }
            DataCollection sendDataCollection = new DataCollection();
            DataGridViewRow row = dataGridView1.Rows[rowIndex];
            // pluList, not the grid row, supplies every value sent.
            PLU plu = pluList[rowIndex];
            sendDataCollection.Add("Task", plu.Task);
            sendDataCollection.Add("EAN", plu.Ean);
            sendDataCollection.Add("Index", plu.Index);
            sendDataCollection.Add("Name", plu.Name);
            sendDataCollection.Add("Price", plu.Price);
            sendDataCollection.Add("PTU", plu.Ptu);
            sendDataCollection.Add("Precision", plu.Precision);
            sendDataCollection.Add("Flags", plu.Flags);
            sendDataCollection.Add("Department", plu.Department);
            sendDataCollection.Add("HALO", plu.Halo);
            sendDataCollection.Add("Tandem", plu.Tandem);
            sendDataCollection.Add("Unit", plu.Unit);
            sendDataCollection.Add("Quantity", plu.Quantity);
            sendDataCollection.Add("KeyCode", plu.KeyCode);
			// Discount and description indexes go out here, but the delete record from
			// getPLUToDelete carries neither.
			sendDataCollection.Add("DiscountIndex", plu.DiscountIndex);
			sendDataCollection.Add("DescriptionIndex", plu.DescriptionIndex);
            rowIndex++;
            return sendDataCollection;
        }

        private void sortList()
        {
            pluList.Sort();
        }

        private DataCollection getPLUToDelete()
        {
            // Returns null when no row has been clicked or edited, or after a click on the header
            // or the new row cleared the selection.
            if (selectedPLU == null)
                return null;
            DataCollection sendDataCollection = new DataCollection();
            sendDataCollection.Add("Task", 0);
            sendDataCollection.Add("EAN", selectedPLU.Ean);
            sendDataCollection.Add("Index", selectedPLU.Index);
            sendDataCollection.Add("Name", selectedPLU.Name);
            sendDataCollection.Add("Price", selectedPLU.Price);
            sendDataCollection.Add("PTU", selectedPLU.Ptu);
            sendDataCollection.Add("Precision", selectedPLU.Precision);
            sendDataCollection.Add("Flags", selectedPLU.Flags);
            sendDataCollection.Add("Department", selectedPLU.Department);
            sendDataCollection.Add("HALO", selectedPLU.Halo);
            sendDataCollection.Add("Tandem", selectedPLU.Tandem);
            sendDataCollection.Add("Unit", selectedPLU.Unit);
            sendDataCollection.Add("Quantity", selectedPLU.Quantity);
            sendDataCollection.Add("KeyCode", selectedPLU.KeyCode);
            return sendDataCollection;
        }

        private void setTask(int val)
        {
            // Applies to every record in pluList, including ones created by getPLUByIndex.
            foreach (PLU plu in pluList)
            {
                plu.Task = val;
            }
        }

        private void initializeGridHeight()
        {
           
        }

        /// <summary>
        /// On the first call the grid and list are emptied even if values is null. Each non-null
        /// values adds one row. The result is true in every case.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
            {
                initializeGridHeight();
                cleanWholeForm();
                // Replaces the null that cleanWholeForm leaves.
                pluList = new List<PLU>();
            }
            if (values != null)
            {
                addToDataGridAndList(values);
            }
            return true;
        }

        private void addToDataGridAndList(DataCollection dc)
        {
            // The row is added before reading the values, so a cast that throws below leaves an
            // empty row in the grid with no matching PLU in pluList.
            int rowIndex = dataGridView1.Rows.Add();          

            // Each of these int casts needs the value to hold an int exactly.
            int task = (int)dc.Get("Task").Value;
            string eanDC = dc.Get("EAN").Value.ToString().Trim();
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
            int discountIndex = (int)dc.Get("DiscountIndex").Value;
            int descriptionIndex = (int)dc.Get("DescriptionIndex").Value;
            
            dataGridView1.Rows[rowIndex].Cells["eanColumn"].Value = eanDC;
            dataGridView1.Rows[rowIndex].Cells["nameColumn"].Value = name;
            dataGridView1.Rows[rowIndex].Cells["priceColumn"].Value = price;
            dataGridView1.Rows[rowIndex].Cells["indexColumn"].Value = index;
			dataGridView1.Rows[rowIndex].Cells["discountIndexColumn"].Value = "";
            // An id with no matching department gives "", so the cell shows no department.
            string newName = getNameByID(department);
			dataGridView1.Rows[rowIndex].Cells["departmentColumn"].Value = newName;
            dataGridView1.Rows[rowIndex].Cells["discountIndexColumn"].Value = discountIndex;

			// -1 means no description and shows the empty item added by updateDescriptionsColumn.
			if (descriptionIndex == -1)
			{
				dataGridView1.Rows[rowIndex].Cells["descriptionIndexColumn"].Value = "";
			}
			else
			{
				string title = getDescriptionTitleByID(descriptionIndex);
				dataGridView1.Rows[rowIndex].Cells["descriptionIndexColumn"].Value = title;

			}
            // Both the cell and the stored PLU get the letter instead of "Z": if rate E held
            // "9899", a "Z" record shows and stores "E".
            if (ptu == "Z")
            {
                ptu = PTU_Z;
            }
			dataGridView1.Rows[rowIndex].Cells["ptuComboBoxColumn"].Value = ptu;
			PLU plu = new PLU(task, eanDC, index, name, price, ptu, precision, flags, department, halo, tandem, unit, quantity, keyCode, discountIndex, descriptionIndex);
            pluList.Add(plu);
        }

		/// <summary>
		/// Linear search; the first matching entry wins, and "" comes back when none matches.
		/// </summary>
		private String getDescriptionTitleByID(int index)
		{
			foreach (DescriptionNameIDTouple doubleInfo in descriptions)
			{
				if(doubleInfo.DescriptionIndex == index)
					return doubleInfo.DescriptionTitle;
			}
			return "";
		}

        /// <summary>
        /// Linear search over departments; the first matching id wins, and "" comes back when none
        /// matches.
        /// </summary>
        private String getNameByID(int depID)
        {
			foreach (DepartmentNameIDTouple doubleInfo in departments)
			{
				if (doubleInfo.Id == depID)
					return doubleInfo.Name;
			}
            return "";
        }

        private void cleanWholeForm()
        {
            dataGridView1.Rows.Clear();
            pluList.Clear();
            // Callers must assign a new list before anything reads pluList again.
            pluList = null;
        }

        private void setPrecisionComboBox()
        {
            // Precision is used directly as the item position of a box with four items, so only
            // values 0 to 3 fit.
            precisionComboBox.SelectedIndex = selectedPLU.Precision;
        }

        /// <summary>
        /// Letters A to G select positions 0 to 6, the reverse of setPtu. Any other value, such as
        /// "" or "Z", leaves the selection as it was.
        /// </summary>
        private void setPtuComboBox()
        {
            switch (selectedPLU.Ptu)
            {
                case "A":
                    ptuComboBox.SelectedIndex = 0;
                    break;
                case "B":
                    ptuComboBox.SelectedIndex = 1;
                    break;
                case "C":
                    ptuComboBox.SelectedIndex = 2;
                    break;
                case "D":
                    ptuComboBox.SelectedIndex = 3;
                    break;
                case "E":
                    ptuComboBox.SelectedIndex = 4;
                    break;
                case "F":
                    ptuComboBox.SelectedIndex = 5;
                    break;
                case "G":
                    ptuComboBox.SelectedIndex = 6;
                    break;
            }
        }

        /// <summary>
        /// Handles three cases. With an empty list it creates Index 0 and EAN "1" whatever index
        /// was asked for. With -1 it creates the next PLU. Otherwise it returns the first PLU with
        /// that Index, or null. Example for -1: Indexes 0, 1 and 4 with EANs "9" and "10" give a
        /// new PLU with Index 5 and EAN "11". Each new PLU is appended to pluList.
        /// </summary>
        private PLU getPLUByIndex(int index)
        {
            if (pluList.Count == 0)
            {
                PLU newPlu = new PLU();
                newPlu.Index = 0;
                newPlu.Ean = (1).ToString();
                pluList.Add(newPlu);
                return newPlu;
            }
            if (index == -1)
            {
                // Sorting by Index makes the last element the largest Index.
                pluList.Sort(delegate(PLU plu1, PLU plu2)
                {
                    return plu1.Index.CompareTo(plu2.Index);
                });
                int indexLastPLU = pluList[pluList.Count - 1].Index;
                // Sorting by length, then ordinally, gives numeric order for digit-only EANs
                // without leading zeros ("9" before "10"), and leaves pluList in that order.
                // long.Parse requires the last EAN to be numeric.
                pluList.Sort(delegate(PLU plu1, PLU plu2)
                {
                    return plu1.Ean.Length != plu2.Ean.Length ? plu1.Ean.Length.CompareTo(plu2.Ean.Length) : string.CompareOrdinal(plu1.Ean, plu2.Ean);
                });
                long eanLastPlu = long.Parse(pluList[pluList.Count - 1].Ean);

                PLU newPlu = new PLU();
                newPlu.Index = indexLastPLU + 1;
                newPlu.Ean = (eanLastPlu + 1).ToString();
                pluList.Add(newPlu);
                return newPlu;
            }
            foreach (PLU plu in pluList)
            {
                if (plu.Index == index)
                {
                    return plu;
                }
            }
            return null;
        }

        /// <summary>
        /// The reverse of setPtuComboBox; a position outside 0 to 6, such as -1, leaves Ptu
        /// unchanged.
        /// </summary>
        private void setPtu()
        {
            switch (ptuComboBox.SelectedIndex)
            {
                case 0:
                    selectedPLU.Ptu = "A";
                    break;
                case 1:
                    selectedPLU.Ptu = "B";
                    break;
                case 2:
                    selectedPLU.Ptu = "C";
                    break;
                case 3:
                    selectedPLU.Ptu = "D";
                    break;
                case 4:
                    selectedPLU.Ptu = "E";
                    break;
                case 5:
                    selectedPLU.Ptu = "F";
                    break;
                case 6:
                    selectedPLU.Ptu = "G";
                    break;
            }
        }

        private void setPrecision()
        {
            // Stores the position directly, so Precision uses the same 0 to 3 numbering as the
            // box.
            selectedPLU.Precision = precisionComboBox.SelectedIndex;
        }

        /// <summary>
        /// Bit 0 sets checkBox5, bit 1 checkBox4, bit 2 checkBox3, bit 3 checkBox2 and bit 4
        /// checkBox1. For example, 6 (binary 110) checks checkBox4 and checkBox3. Each change fires
        /// modifyFlags, so the last change rebuilds Flags from the five boxes alone. After a click,
        /// Flags keeps only bits 0 to 4.
        /// </summary>
        private void setFlags(int flags)
        {
            clearCheckBoxes();
            string strFlags = GetIntBinaryString(flags);
            char[] charArr = strFlags.ToCharArray();
            // GetIntBinaryString puts the highest bit first; reversing puts bit 0 at position 0.
            Array.Reverse(charArr);
            if (charArr[0] == '1')
                checkBox5.Checked = true;
            else
                checkBox5.Checked = false;
            if (charArr[1] == '1')
                checkBox4.Checked = true;
            else
                checkBox4.Checked = false;
            if (charArr[2] == '1')
                checkBox3.Checked = true;
            else
                checkBox3.Checked = false;
            if (charArr[3] == '1')
                checkBox2.Checked = true;
            else
                checkBox2.Checked = false;
            if (charArr[4] == '1')
                checkBox1.Checked = true;
            else
                checkBox1.Checked = false;
        }

        /// <summary>
        /// Each box that changes fires modifyFlags. Values written partway through are overwritten
        /// once setFlags has set the last box.
        /// </summary>
        private void clearCheckBoxes()
        {
            checkBox1.Checked = false;
            checkBox2.Checked = false;
            checkBox3.Checked = false;
            checkBox4.Checked = false;
            checkBox5.Checked = false;
        }

        /// <summary>
        /// Any failure here clears the name label: a header click (RowIndex -1), an empty index
        /// cell, or a precision outside 0 to 3. Setting the combos fires their handlers, which
        /// write the same values back to selectedPLU. The selection is dropped first, so a click on
        /// the header or the new row leaves no PLU picked for delete or the flag and combo boxes.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            selectedPLU = null;
            try
            {
                DataGridViewRow row = dataGridView1.Rows[e.RowIndex];
                // The Index cell, not the grid position, picks the PLU, so the lookup still works
                // after pluList has been re-sorted.
                int rowIndex = int.Parse(row.Cells["indexColumn"].Value.ToString());
                selectedPLU = getPLUByIndex(rowIndex);
                if (selectedPLU != null)
                {
                    selectedPLUNameLabel.Text = selectedPLU.Name;
                    precisionComboBox.SelectedIndex = selectedPLU.Precision;
                    setPtuComboBox();
                    setPrecisionComboBox();
                    setFlags(selectedPLU.Flags);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                selectedPLUNameLabel.Text = "";
            }
        }

        /// <summary>
        /// A row with no index yet gets -1, so getPLUByIndex creates a new PLU with the next Index
        /// and EAN. Both are written back into the row. Name, price and discount are taken from
        /// their cells on every edit; tandem, department, PTU and description only from the cell
        /// just edited, as rows loaded from the device show no tandem and the PTU box beside the
        /// grid changes the PLU's PTU too.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = dataGridView1.Rows[e.RowIndex];
            int currentColumnIndex = e.ColumnIndex;
            string EAN = "";
            if (row.Cells["eanColumn"].Value != null)
            {
                EAN = dataGridView1.Rows[e.RowIndex].Cells["eanColumn"].Value.ToString();
            }
            string Name = "";
            if (row.Cells["nameColumn"].Value != null)
            {
                Name = dataGridView1.Rows[e.RowIndex].Cells["nameColumn"].Value.ToString();
            }
            string Price = "";
            if (row.Cells["priceColumn"].Value != null)
            {
                Price = dataGridView1.Rows[e.RowIndex].Cells["priceColumn"].Value.ToString();
            }
            string Tandem = "";
            if (row.Cells["tandemColumn"].Value != null)
            {
                Tandem = dataGridView1.Rows[e.RowIndex].Cells["tandemColumn"].Value.ToString();
            }
			// Text that is not a whole number leaves the PLU's discount as it was (below).
			int discountIndex = -1;
			bool discountIsNumber = true;
			if (row.Cells["discountIndexColumn"].Value != null)
			{
				// TryParse sets discountIndex to 0 when it fails, so the flag, not the number,
				// decides what happens below.
				discountIsNumber = int.TryParse(dataGridView1.Rows[e.RowIndex].Cells["discountIndexColumn"].Value.ToString(), out discountIndex);
			}
			int rowIndex = -1;
			if (row.Cells["indexColumn"].Value != null)
			{
				rowIndex = int.Parse(dataGridView1.Rows[e.RowIndex].Cells["indexColumn"].Value.ToString());
			}

            selectedPLU = getPLUByIndex(rowIndex);
            if (selectedPLU != null)
            {
                // An empty EAN cell keeps the PLU's EAN, including one just generated by
                // getPLUByIndex.
                if (EAN != "")
                {
                    selectedPLU.Ean = EAN;
                }
                selectedPLU.Name = Name;
                selectedPLU.Price = Price;
                if (currentColumnIndex == tandemColumn.Index)
                {
                    selectedPLU.Tandem = Tandem;
                }
                // A new row keeps -1, as when its discount cell is empty; the cell shows the kept
                // value again.
                if (!discountIsNumber)
                {
                    // Example: typing "abc" over a PLU whose DiscountIndex is 2 puts 2 back in the
                    // cell and keeps 2 in the PLU.
                    discountIndex = rowIndex == -1 ? -1 : selectedPLU.DiscountIndex;
                    row.Cells["discountIndexColumn"].Value = discountIndex;
                }
				selectedPLU.DiscountIndex = discountIndex;
                setFromComboCell(row, currentColumnIndex);
				// Writing Index back means the next edit of this row finds the same PLU instead of
				// creating another.
				row.Cells["indexColumn"].Value = selectedPLU.Index;
                row.Cells["eanColumn"].Value = selectedPLU.Ean; 
            }
        }

        /// <summary>
        /// Stores in selectedPLU what was picked in the department, PTU or description cell. The
        /// department and description cells show names, turned back into their ids here; the empty
        /// description is -1. A name not in the lists, or an empty department or PTU cell, leaves
        /// the PLU's value as it was.
        /// </summary>
        private void setFromComboCell(DataGridViewRow row, int columnIndex)
        {
            // Only the edited cell is read; edits in the other columns fall through every branch
            // below.
            object value = row.Cells[columnIndex].Value;
            string text = value == null ? "" : value.ToString();
            if (columnIndex == departmentColumn.Index)
            {
                // If two departments share a name, the first in the list wins.
                DepartmentNameIDTouple department = departments.FirstOrDefault(d => d.Name == text);
                if (department != null)
                    selectedPLU.Department = department.Id;
            }
            else if (columnIndex == ptuComboBoxColumn.Index)
            {
                if (text != "")
                    selectedPLU.Ptu = text;
            }
            else if (columnIndex == descriptionIndexColumn.Index)
            {
                if (text == "")
                {
                    selectedPLU.DescriptionIndex = -1;
                }
                else
                {
                    DescriptionNameIDTouple description = descriptions.FirstOrDefault(d => d.DescriptionTitle == text);
                    if (description != null)
                        selectedPLU.DescriptionIndex = description.DescriptionIndex;
                }
            }
        }

        private void precisionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while nothing is selected, for example after a header click has cleared
            // selectedPLU.
            if (selectedPLU != null)
            {
                setPrecision();
            }
        }

        private void ptuComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while nothing is selected, so picking a letter with no PLU chosen changes
            // nothing.
            if (selectedPLU != null)
            {
                setPtu();
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            modifyFlags();
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            modifyFlags();
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            modifyFlags();
        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            modifyFlags();
        }

        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            modifyFlags();
        }

        /// <summary>
        /// Builds the bits from checkBox5 to checkBox1, then reverses them so that checkBox1 is the
        /// highest bit. Example: checkBox5 and checkBox3 checked give "10100", reversed to "00101",
        /// which is 5.
        /// </summary>
        private void modifyFlags()
        {
            if (selectedPLU == null)
                return;
            StringBuilder sb = new StringBuilder();
            if (checkBox5.Checked)
                sb.Append('1');
            else
                sb.Append('0');
            if (checkBox4.Checked)
            {
                sb.Append('1');
                // Checking this box offers the PLU's Index as a tandem choice; unchecking it does
                // not remove the choice.
                modifyTandemColumn();
            }
            else
                sb.Append('0');
            if (checkBox3.Checked)
                sb.Append('1');
            else
                sb.Append('0');
            if (checkBox2.Checked)
                sb.Append('1');
            else
                sb.Append('0');
            if (checkBox1.Checked)
                sb.Append('1');
            else
                sb.Append('0');
            char[] charArr = sb.ToString().ToCharArray();
            Array.Reverse(charArr);
            string bufor = new string(charArr);
            selectedPLU.Flags = Convert.ToInt32(bufor, 2);
        }

        private void modifyTandemColumn()
        {
            // The tandem column is sorted, so new Index strings take their place in text order,
            // not at the end.
            DataGridViewComboBoxColumn dc = (DataGridViewComboBoxColumn)dataGridView1.Columns["tandemColumn"];
            if (!tandemInListAlreadExist(selectedPLU.Index.ToString()))
            {
                dc.Items.Add(selectedPLU.Index.ToString());
            }
        }

        private bool tandemInListAlreadExist(string val)
        {
            DataGridViewComboBoxColumn dc = (DataGridViewComboBoxColumn)dataGridView1.Columns["tandemColumn"];
            // The items are compared as strings, and only Index strings are added to this column
            // here.
            foreach (string arg in dc.Items)
            {
                if (arg == val)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns all 32 bits, most significant first. For example, 5 gives 29 zeros followed by
        /// "101", and a negative number starts with '1'.
        /// </summary>
        private static string GetIntBinaryString(int n)
        {
            char[] b = new char[32];
            int pos = 31;
            int i = 0;

            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }

        protected override void Dispose(bool disposing)
        {
            // components is released only during an explicit dispose, never from the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: texts and layout come from the resources. The order in Columns.AddRange
        /// sets the column Index values that the handlers compare against. The precision box gets
        /// four items and the PTU box seven. The grid, combo and checkbox events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PLU_EX3_UC));
            this.precisionComboBox = new System.Windows.Forms.ComboBox();
            this.ptuComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.selectedPLUNameLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.indexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.eanColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.priceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tandemColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.departmentColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.discountIndexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ptuComboBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.descriptionIndexColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // precisionComboBox
            // 
            resources.ApplyResources(this.precisionComboBox, "precisionComboBox");
            this.precisionComboBox.FormattingEnabled = true;
            this.precisionComboBox.Items.AddRange(new object[] {
            resources.GetString("precisionComboBox.Items"),
            resources.GetString("precisionComboBox.Items1"),
            resources.GetString("precisionComboBox.Items2"),
            resources.GetString("precisionComboBox.Items3")});
            this.precisionComboBox.Name = "precisionComboBox";
            this.precisionComboBox.SelectedIndexChanged += new System.EventHandler(this.precisionComboBox_SelectedIndexChanged);
            // 
            // ptuComboBox
            // 
            resources.ApplyResources(this.ptuComboBox, "ptuComboBox");
            this.ptuComboBox.FormattingEnabled = true;
            this.ptuComboBox.Items.AddRange(new object[] {
            resources.GetString("ptuComboBox.Items"),
            resources.GetString("ptuComboBox.Items1"),
            resources.GetString("ptuComboBox.Items2"),
            resources.GetString("ptuComboBox.Items3"),
            resources.GetString("ptuComboBox.Items4"),
            resources.GetString("ptuComboBox.Items5"),
            resources.GetString("ptuComboBox.Items6")});
            this.ptuComboBox.Name = "ptuComboBox";
            this.ptuComboBox.SelectedIndexChanged += new System.EventHandler(this.ptuComboBox_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // selectedPLUNameLabel
            // 
            resources.ApplyResources(this.selectedPLUNameLabel, "selectedPLUNameLabel");
            this.selectedPLUNameLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.selectedPLUNameLabel.Name = "selectedPLUNameLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.indexColumn,
            this.nameColumn,
            this.eanColumn,
            this.priceColumn,
            this.tandemColumn,
            this.departmentColumn,
            this.discountIndexColumn,
            this.ptuComboBoxColumn,
            this.descriptionIndexColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // indexColumn
            // 
            resources.ApplyResources(this.indexColumn, "indexColumn");
            this.indexColumn.Name = "indexColumn";
            // 
            // nameColumn
            // 
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            // 
            // eanColumn
            // 
            resources.ApplyResources(this.eanColumn, "eanColumn");
            this.eanColumn.Name = "eanColumn";
            // 
            // priceColumn
            // 
            resources.ApplyResources(this.priceColumn, "priceColumn");
            this.priceColumn.Name = "priceColumn";
            // 
            // tandemColumn
            // 
            resources.ApplyResources(this.tandemColumn, "tandemColumn");
            this.tandemColumn.Name = "tandemColumn";
            this.tandemColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.tandemColumn.Sorted = true;
            this.tandemColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // departmentColumn
            // 
            resources.ApplyResources(this.departmentColumn, "departmentColumn");
            this.departmentColumn.Name = "departmentColumn";
            this.departmentColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.departmentColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // discountIndexColumn
            // 
            resources.ApplyResources(this.discountIndexColumn, "discountIndexColumn");
            this.discountIndexColumn.Name = "discountIndexColumn";
            // 
            // ptuComboBoxColumn
            // 
            resources.ApplyResources(this.ptuComboBoxColumn, "ptuComboBoxColumn");
            this.ptuComboBoxColumn.Name = "ptuComboBoxColumn";
            this.ptuComboBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // descriptionIndexColumn
            // 
            resources.ApplyResources(this.descriptionIndexColumn, "descriptionIndexColumn");
            this.descriptionIndexColumn.Name = "descriptionIndexColumn";
            this.descriptionIndexColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.descriptionIndexColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // checkBox3
            // 
            resources.ApplyResources(this.checkBox3, "checkBox3");
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.UseVisualStyleBackColor = true;
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // checkBox4
            // 
            resources.ApplyResources(this.checkBox4, "checkBox4");
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // checkBox5
            // 
            resources.ApplyResources(this.checkBox5, "checkBox5");
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.UseVisualStyleBackColor = true;
            this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox5_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.checkBox5);
            this.Controls.Add(this.checkBox4);
            this.Controls.Add(this.checkBox3);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.precisionComboBox);
            this.Controls.Add(this.ptuComboBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.selectedPLUNameLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dataGridView1);
            this.Name = "PLU_EX3_UC";
            this.X = 15;
            this.Y = 12;
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.selectedPLUNameLabel, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.ptuComboBox, 0);
            this.Controls.SetChildIndex(this.precisionComboBox, 0);
            this.Controls.SetChildIndex(this.checkBox1, 0);
            this.Controls.SetChildIndex(this.checkBox2, 0);
            this.Controls.SetChildIndex(this.checkBox3, 0);
            this.Controls.SetChildIndex(this.checkBox4, 0);
            this.Controls.SetChildIndex(this.checkBox5, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
