/*
 * Shows payment-form records in two grids and exchanges them as data collections, one record per
 * call. SetValues parses each record, puts the first eight into the main grid in arrival order and
 * later ones into the extra grid's six fixed rows chosen by Index 8 to 13, and keeps each as a
 * PaymentForm. On a first read, GetValues builds one collection per stored form, taking Name and
 * Kind back from the grid cells, and then hands them out until it returns null. paymentForms,
 * dataColls and rowIndex are shared across these calls, so reading must start with a firstRead
 * call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TypesLib;
using System.Resources;


namespace ComponentsLib.DesignUserControls
{
    public partial class PaymentFormUC2 : SuperUserCtrl
    {
        #region Variables
        /// <summary>
        /// One entry per record written, in arrival order; prepareDCs pairs position i with a grid
        /// row, so the order must match the grids.
        /// </summary>
        List<PaymentForm> paymentForms;
        /// <summary>
        /// Cursor into dataColls for successive GetValues calls.
        /// </summary>
        int rowIndex;
        /// <summary>
        /// Stays null until the first read builds it.
        /// </summary>
        List<TypesLib.DataCollection> dataColls = null;
        /// <summary>
        /// Copy of the extra grid's combo items; entry 0 is the default kind of each fixed row.
        /// </summary>
        List<string> comboBoxItemsStringList;
        #endregion Variables

        #region Constructor
        public PaymentFormUC2()            
            : base()
        {
            // Must run first: createDeviceSpecificDiscounts uses dataGridView2 and its columns,
            // and xmlName copies the Name set here.
            this.InitializeComponent();

            this.xmlName = this.Name;

            this.paymentForms = new List<PaymentForm>();
            this.rowIndex = 0;
            createDeviceSpecificDiscounts();
        }
        /// <summary>
        /// Adds six fixed rows to the extra grid, numbered 9 to 14 (i runs 8 to 13 and is shown as
        /// i + 1), each starting with the first combo item, "(brak)".
        /// </summary>
        private void createDeviceSpecificDiscounts()
        {
            for (int i = 8; i < 14; i++ )
            {
                int index = dataGridView2.Rows.Add();
                if (this.comboBoxItemsStringList == null)
                    this.comboBoxItemsStringList = new List<string>();
                // The cell's Items come from the column's list, so entry 0 is always "(brak)".
                if (this.comboBoxItemsStringList.Count != 5)
                {
                    foreach (var item in ((DataGridViewComboBoxCell)dataGridView2.Rows[index].Cells["additionalKindColumn"]).Items)
                    {
                        this.comboBoxItemsStringList.Add(item.ToString());
                    }
                }
                dataGridView2.Rows[index].Cells["additionalKindColumn"].Value = this.comboBoxItemsStringList[0];
                dataGridView2.Rows[index].Cells["additionalIndexColumn"].Value = i + 1;
                // With this off, the grid has no blank entry row, so Rows holds only the six rows
                // that records address by Index - 8.
                dataGridView2.AllowUserToAddRows = false;
            }
        }
        #endregion Constructor

        #region User Methods
        private void addToDataGridAndList(DataCollection dc)
        {
            // Task, Index and Kind are parsed from their text, so they may arrive as boxed numbers
            // or as digit strings; Flags is unboxed directly and must hold an int.
            int task = int.Parse(dc.Get("Task").Value.ToString());
            int index = int.Parse(dc.Get("Index").Value.ToString());
            int kind = int.Parse(dc.Get("Kind").Value.ToString());
            string name = dc.Get("Name").Value.ToString();
            int flags = (int)dc.Get("Flags").Value;
            string exchangeRate = dc.Get("ExchangeRate").Value.ToString();
            // The grid is chosen by the main grid's row count, not by Index: the first eight
            // records always land in the main grid in order, whatever their Index.
            if (dataGridView1.Rows.Count < 8)
            {
                int additionalRowCount = dataGridView1.Rows.Add();
                dataGridView1.Rows[additionalRowCount].Cells["nameColumn"].Value = name;
                dataGridView1.Rows[additionalRowCount].Cells["indexColumn"].Value = index + 1;
                dataGridView1.Rows[additionalRowCount].Cells["kindColumn"].Value = getKind(kind);
            }
            else
            {
                // Index 10 gives row 2, shown as 11; an Index outside 8 to 13 has no row, and the
                // Rows indexer throws.
                int additionalRowCount = int.Parse(dc.Get("Index").Value.ToString()) - 8;
                dataGridView2.Rows[additionalRowCount].Cells["additionalKindColumn"].Value = getKind(kind);
                dataGridView2.Rows[additionalRowCount].Cells["descriptionColumn"].Value = name;
                dataGridView2.Rows[additionalRowCount].Cells["additionalIndexColumn"].Value = index +1;
            }
            PaymentForm pf = new PaymentForm(task, index, kind, name, flags, exchangeRate);
            paymentForms.Add(pf);
        }
        /// <summary>
        /// Maps kinds 1 to 8 to a Polish name when GlobalSettings.language is "pl" and to an
        /// English name otherwise; any other value, including 0, gives "UNKNOWN". For example, 5
        /// gives "Przelew" or "Transfer".
        /// </summary>
        private String getKind(int kind)
        {
            string retString = "";
            switch (kind)
            {
                case 1:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Karta";
                    else
                        retString = "Card";
                    break;
                case 2:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Czek";
                    else
                        retString = "Cheque";
                    break;
                case 3:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Bon";
                    else
                        retString = "Voucher";
                    break;
                case 4:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Kredyt";
                    else
                        retString = "Credit";
                    break;
                case 5:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Przelew";
                    else
                        retString = "Transfer";
                    break;
                case 6:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Konto klienta";
                    else
                        retString = "Client account";
                    break;
                case 7:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Waluta";
                    else
                        retString = "Currency";
                    break;
                case 8:
                    if (TypesLib.GlobalSettings.language == "pl")
                        retString = "Gotówka";
                    else
                        retString = "Cash";
                    break;
            }
            if (retString.Length == 0)
            {
                return "UNKNOWN";
            }
            else
                return retString;
        }
        /// <summary>
        /// The kind a grid's kind text stands for: a name getKind gives, or an entry of the extra
        /// grid's list, whose position is the kind ("(brak)" is 0). Any other text keeps kind.
        /// </summary>
        private int getKindNumber(object kindText, int kind)
        {
            for (int k = 1; k <= 8; k++)
            {
                if (getKind(k).Equals(kindText))
                    return k;
            }
            // In English mode "Karta" matches no getKind name, so its list position 1 is used;
            // "(brak)" gives 0.
            int item = additionalKindColumn.Items.IndexOf(kindText);
            return item >= 0 ? item : kind;
        }
        #region Data Exchange
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            //this is the first write - so clean the controls - it is because there will be always first write.
            //That means we all will have a clean set of controls when reading the data
            if (firstWrite)
            {
                // cleanWholeForm leaves paymentForms null, so the new list below is needed before
                // addToDataGridAndList adds to it. The extra grid is not cleared, and its rows
                // keep earlier values until a record with their Index overwrites them.
                this.cleanWholeForm();
                this.paymentForms = new List<PaymentForm>();
            }
            if (values != null)
            {
                this.addToDataGridAndList(values);
            }
            return true;
        }

        /// <summary>
        /// Hands out one prepared collection per call, and null marks the end. The first read
        /// builds them from the payment forms and starts at the first.
        /// </summary>
        public override TypesLib.DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            // Software-profile exchanges get no records: the end marker comes at once.
            if (exchangeType == DataExchangeType.SoftwareProfile)
            {
                return null;
            }

            if (firstRead)
            {
                this.prepareDCs();
                this.rowIndex = 0;
            }
            // With no stored forms, even the first read returns null.
            if (this.rowIndex == dataColls.Count)
                return null;//reading finished

            DataCollection dcPaymentForm = dataColls[this.rowIndex];
            this.rowIndex++;
            return dcPaymentForm;
        }


        private void prepareDCs()
        {
            // Commits any cell still being edited, so the values read below include the user's
            // last change.
            dataGridView1.EndEdit();
            dataGridView2.EndEdit();
            this.dataColls = new List<DataCollection>();
            for (int i = 0; i < paymentForms.Count; i++)
            {
                PaymentForm pf = paymentForms[i];
                // Name and Kind come from the row addToDataGridAndList filled for the record, so
                // what was typed into the grids is sent: the first eight records are the main
                // grid's rows in order, the others the extra grid's row of their Index.
                DataGridViewRow row = i < 8 ? dataGridView1.Rows[i] : dataGridView2.Rows[pf.Index - 8];
                DataCollection dc = new DataCollection();
                dc.Add("Task", pf.Task);
                dc.Add("Index", pf.Index);
                // A main-grid cell reading "Card" gives 1, an edited extra-grid cell reading "Bon"
                // gives 3, and an empty cell falls back to the stored Kind.
                dc.Add("Kind", getKindNumber(row.Cells[i < 8 ? "kindColumn" : "additionalKindColumn"].Value, pf.Kind));
                // An empty cell gives an empty string, not null.
                dc.Add("Name", Convert.ToString(row.Cells[i < 8 ? "nameColumn" : "descriptionColumn"].Value));
                dc.Add("Flags", pf.Flags);
                // Task, Index, Flags and ExchangeRate are sent exactly as they were received; only
                // Name and Kind reflect grid edits.
                dc.Add("ExchangeRate",pf.ExchangeRate);
                dataColls.Add(dc);
            }
        }

        #endregion Data Exchange
        /// <summary>
        /// Clears only the main grid and leaves paymentForms null; the caller must assign a new
        /// list before anything uses it.
        /// </summary>
        private void cleanWholeForm()
        {
            dataGridView1.Rows.Clear();
            paymentForms.Clear();
            paymentForms = null;
        }

        #region Flags management
        /// <summary>
        /// Unchecks the balance, payment, withdrawal and description boxes; the other four flag
        /// boxes keep their state.
        /// </summary>
        private void clearFlagsCheckBoxes()
        {
            this.balanceCheckBox.Checked = false;
            this.paymentCheckBox.Checked = false;
            this.withdrawalCheckBox.Checked = false;
            this.descriptionCheckBox.Checked = false;
        }
        /// <summary>
        /// Bits 0 to 7 of val drive the eight boxes: character 31 of the string is bit 0 (balance),
        /// and character 24 is bit 7 (fixed rate). For example, 5 (binary 101) checks balance and
        /// withdrawal and unchecks the rest. Higher bits are ignored.
        /// </summary>
        private void setFlags(int val)
        {
            string bitTable = getIntBinaryString(val);
            if (bitTable[31] == '1')
                this.balanceCheckBox.Checked = true;
            else
                this.balanceCheckBox.Checked = false;
            if (bitTable[30] == '1')
                this.paymentCheckBox.Checked = true;
            else
                this.paymentCheckBox.Checked = false;
            if (bitTable[29] == '1')
                this.withdrawalCheckBox.Checked = true;
            else
                this.withdrawalCheckBox.Checked = false;
            if (bitTable[28] == '1')
                this.descriptionCheckBox.Checked = true;
            else
                this.descriptionCheckBox.Checked = false;
            if (bitTable[27] == '1')
                this.eftCheckBox.Checked = true;
            else
                this.eftCheckBox.Checked = false;
            if (bitTable[26] == '1')
                this.woChangeCheckBox.Checked = true;
            else
                this.woChangeCheckBox.Checked = false;
            if (bitTable[25] == '1')
                this.paymentNotActiveCheckBox.Checked = true;
            else
                this.paymentNotActiveCheckBox.Checked = false;
            if (bitTable[24] == '1')
                this.fixedRateCheckBox.Checked = true;
            else
                this.fixedRateCheckBox.Checked = false;
        }
        /// <summary>
        /// Builds a 32-character string with the most significant bit first: bit i goes to position
        /// 31 - i. For example, 6 ends in "110", and a negative n starts with '1'.
        /// </summary>
        private string getIntBinaryString(int n)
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
        #endregion Flags management
        /// <summary>
        /// Linear search by Index that returns the first match, so with duplicate indexes the
        /// earliest record wins; null if none matches.
        /// </summary>
        private PaymentForm getPaymentFormByID(int paymentFormIndex)
        {
            foreach (var pf in paymentForms)
            {
                if (pf.Index == paymentFormIndex)
                {
                    return pf;
                }
            }
            return null;
        }
        
        #endregion User Methods

        #region IDisposable Members
        /// <summary>
        /// Disposes the designer container when present, then lets the base class release the
        /// control itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion IDisposable Members
    }
}
