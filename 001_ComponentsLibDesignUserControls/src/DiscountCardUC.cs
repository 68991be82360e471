/*
 * Edits a fixed table of ten card discount rates, along with the position, length and template
 * settings in the numeric and text boxes, and converts them to and from a key/value collection.
 * Both the constructor and DeleteAllClicked build the ten default rows through
 * createDeviceSpecificDiscountList and bind the grid to the shared cardDiscounts list. GetValues
 * hands out a single collection on the first read only, sending each rate multiplied by ten as an
 * integer. SetValues passes incoming collections to addToDataGridAndList, which divides the rates
 * by ten again. The grid handlers undo input that cannot be converted and clear row error text.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls
{
    public class DiscountCardUC : SuperUserCtrl
    {
        /// <summary>
        /// Holds exactly ten rows, one per discount level. GetValues and addToDataGridAndList index
        /// it 0 to 9 directly, and the grid does not allow adding or deleting rows, so this count
        /// must not change.
        /// </summary>
        private BindingList<CardDiscount> cardDiscounts;
        private DataGridView dataGridView1;
        private NumericUpDown dcIdPositionNumericUpDown;
        private NumericUpDown dcIdLengthNumericUpDown;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox dcIdTemplateTextBox;
        private Label label5;
        private NumericUpDown dcDateLengthNumericUpDown;
        private NumericUpDown dcDatePositionNumericUpDown;
        private Label label6;
        private NumericUpDown discountIDPositionNumericUpDown;
        private Label label7;
        private System.ComponentModel.IContainer components = null;

        public DiscountCardUC()
        {
            InitializeComponent();

            // xmlName takes the control name that InitializeComponent sets, so this line must come
            // after that call.
            xmlName = Name;

            cardDiscounts = new BindingList<CardDiscount>();

            createDeviceSpecificDiscountList();

            // Binding generates the grid columns from CardDiscount, so the column settings below
            // only work after this DataSource assignment.
            dataGridView1.DataSource = cardDiscounts;
            dataGridView1.Columns[0].Width = 50;
            dataGridView1.Columns[1].Width = 50;
            dataGridView1.Columns[2].Width = 80;
            // Column 2 is the only editable column. Typing it as double makes the grid reject text
            // that doesn't convert, and that rejection is handled by dataGridView1_DataError.
            dataGridView1.Columns[2].ValueType = typeof(double);
            dataGridView1.Columns[0].ReadOnly = true;
            dataGridView1.Columns[1].ReadOnly = true;

            dataGridView1.Columns[0].HeaderText = Properties.Resources.Position;
            dataGridView1.Columns[1].HeaderText = Properties.Resources.CodeOnCard;
            dataGridView1.Columns[2].HeaderText = Properties.Resources.RebatePercentage;

            dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(dataGridView1_CellEndEdit);
            dataGridView1.DataError += new DataGridViewDataErrorEventHandler(dataGridView1_DataError);
        }

        /// <summary>
        /// Raised when a cell value cannot be committed, for example letters typed into the double
        /// column. Cancelling the edit puts back the cell's previous value instead of keeping the
        /// bad input.
        /// </summary>
        void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs anError)
        {
            dataGridView1.CancelEdit();
        }
        
        /// <summary>
        /// Clears any error text on the row once editing of one of its cells ends.
        /// </summary>
        void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            dataGridView1.Rows[e.RowIndex].ErrorText = String.Empty;
        }

        public override bool ShouldPerformDropTable()
        {
            return true;
        }
        
        /// <summary>
        /// Resets the table to its defaults. The old list is emptied and dropped, then a fresh
        /// ten-row list with default settings is built and bound again.
        /// </summary>
        public override void DeleteAllClicked()
        {
            cleanWholeForm();
            cardDiscounts = new BindingList<CardDiscount>();

            createDeviceSpecificDiscountList();

            dataGridView1.DataSource = cardDiscounts;
        }

        private void createDeviceSpecificDiscountList()
        {
            // Starting at -1.5 makes the first rate 0. Each row adds 1.5, so the ten rows get 0,
            // 1.5, 3 and so on up to 13.5. Each CardDiscount is built from the position i+1, the
            // value i and that rate.
            double lastDiscount = -1.5;
            for (int i = 0; i < 10; ++i)
            {
                    CardDiscount discount;
                    discount = new CardDiscount(i + 1, i, lastDiscount + 1.5);
                    cardDiscounts.Add(discount);
                    lastDiscount += 1.5;                
            }
            
            // These default box values are written every time the list is rebuilt, so
            // DeleteAllClicked resets them too.
            dcIdPositionNumericUpDown.Value = 1;
            dcIdLengthNumericUpDown.Value = 3;
            dcIdTemplateTextBox.Text = "771";
            dcDatePositionNumericUpDown.Value = 4;
            dcDateLengthNumericUpDown.Value = 4;
            discountIDPositionNumericUpDown.Value = 8;
        }
        
        /// <summary>
        /// Returns at most one collection per exchange: a collection only when firstRead is true,
        /// null otherwise. A DeleteDiscounts exchange yields nothing.
        /// </summary>
        public override TypesLib.DataCollection GetValues(TypesLib.DataExchangeType exchangeType, bool firstRead)
	    {
            if (exchangeType == TypesLib.DataExchangeType.DeleteDiscounts)
                return null;
            else if (exchangeType == TypesLib.DataExchangeType.ClearAllDiscounts)
            {
                // Clearing sends Task 1 with all ten rates forced to 0, but keeps the current box
                // settings.
                if (firstRead)
                {
                    TypesLib.DataCollection dcToReturn = new TypesLib.DataCollection();
                    
                    dcToReturn.Add("Task", 1);
                    dcToReturn.Add("PercentageDiscount0", 0);
                    dcToReturn.Add("PercentageDiscount1", 0);
                    dcToReturn.Add("PercentageDiscount2", 0);
                    dcToReturn.Add("PercentageDiscount3", 0);
                    dcToReturn.Add("PercentageDiscount4", 0);
                    dcToReturn.Add("PercentageDiscount5", 0);
                    dcToReturn.Add("PercentageDiscount6", 0);
                    dcToReturn.Add("PercentageDiscount7", 0);
                    dcToReturn.Add("PercentageDiscount8", 0);
                    dcToReturn.Add("PercentageDiscount9", 0);
                    dcToReturn.Add("DCIdPosition", (int)dcIdPositionNumericUpDown.Value);
                    dcToReturn.Add("DCIdLength", (int)dcIdLengthNumericUpDown.Value);
                    dcToReturn.Add("DCIdTemplate", dcIdTemplateTextBox.Text);
                    dcToReturn.Add("DCDatePosition", (int)dcDatePositionNumericUpDown.Value);
                    dcToReturn.Add("DCDateLength", (int)dcDateLengthNumericUpDown.Value);
                    dcToReturn.Add("DCDiscountIDPosition", (int)discountIDPositionNumericUpDown.Value);
                    
                    return dcToReturn;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (firstRead)
                {
                    TypesLib.DataCollection dcToReturn = new TypesLib.DataCollection();
                    
                    // Task 0 sends each grid rate multiplied by ten and cast to int, which
                    // truncates: 1.5 becomes 15, and 2.25 becomes 22.
                    dcToReturn.Add("Task", 0);
                    dcToReturn.Add("PercentageDiscount0", (int)(cardDiscounts[0].Discount * 10));
                    dcToReturn.Add("PercentageDiscount1", (int)(cardDiscounts[1].Discount * 10));
                    dcToReturn.Add("PercentageDiscount2", (int)(cardDiscounts[2].Discount * 10));
                    dcToReturn.Add("PercentageDiscount3", (int)(cardDiscounts[3].Discount * 10));
                    dcToReturn.Add("PercentageDiscount4", (int)(cardDiscounts[4].Discount * 10));
                    dcToReturn.Add("PercentageDiscount5", (int)(cardDiscounts[5].Discount * 10));
                    dcToReturn.Add("PercentageDiscount6", (int)(cardDiscounts[6].Discount * 10));
                    dcToReturn.Add("PercentageDiscount7", (int)(cardDiscounts[7].Discount * 10));
                    dcToReturn.Add("PercentageDiscount8", (int)(cardDiscounts[8].Discount * 10));
                    dcToReturn.Add("PercentageDiscount9", (int)(cardDiscounts[9].Discount * 10));
                    dcToReturn.Add("DCIdPosition", (int)dcIdPositionNumericUpDown.Value);
                    dcToReturn.Add("DCIdLength", (int)dcIdLengthNumericUpDown.Value);
                    dcToReturn.Add("DCIdTemplate", dcIdTemplateTextBox.Text);
                    dcToReturn.Add("DCDatePosition", (int)dcDatePositionNumericUpDown.Value);
                    dcToReturn.Add("DCDateLength", (int)dcDateLengthNumericUpDown.Value);
                    dcToReturn.Add("DCDiscountIDPosition", (int)discountIDPositionNumericUpDown.Value);
                    
                    return dcToReturn;
                }
                else return null;
            }       
        }
        
        /// <summary>
        /// Always returns true. A null collection on the first write of a SendForUI exchange means
        /// there is nothing to show, so the user gets a message. Any non-null collection is loaded
        /// into the grid and boxes.
        /// </summary>
        public override bool SetValues(TypesLib.DataCollection values, TypesLib.DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
            {
                if (values == null)
                {
                    if (dataExchangeType == TypesLib.DataExchangeType.SendForUI)
                    {
                        MessageBox.Show(Properties.Resources.MSGNoDiscount);
                        return true;
                    }
                }
            }
            if (values != null)
            {
                addToDataGridAndList(values);
            }

            return true;
        }

        /// <summary>
        /// Leaves cardDiscounts null. A new list must be assigned afterwards, as DeleteAllClicked
        /// does, before anything indexes it.
        /// </summary>
        private void cleanWholeForm()
        {
            this.dataGridView1.Rows.Clear();
            cardDiscounts.Clear();
            cardDiscounts = null;
        }

        private void addToDataGridAndList(TypesLib.DataCollection dc)
        {
            // Only the ten rate keys are checked. If any of them has no value, the whole
            // collection is ignored and nothing on screen changes.
            if ((dc.Get("PercentageDiscount0").Value != null) &&
                (dc.Get("PercentageDiscount1").Value != null) &&
                (dc.Get("PercentageDiscount2").Value != null) &&
                (dc.Get("PercentageDiscount3").Value != null) &&
                (dc.Get("PercentageDiscount4").Value != null) &&
                (dc.Get("PercentageDiscount5").Value != null) &&
                (dc.Get("PercentageDiscount6").Value != null) &&
                (dc.Get("PercentageDiscount7").Value != null) &&
                (dc.Get("PercentageDiscount8").Value != null) &&
                (dc.Get("PercentageDiscount9").Value != null))
            {
                int pd0 = (int)dc.Get("PercentageDiscount0").Value;
                int pd1 = (int)dc.Get("PercentageDiscount1").Value;
                int pd2 = (int)dc.Get("PercentageDiscount2").Value;
                int pd3 = (int)dc.Get("PercentageDiscount3").Value;
                int pd4 = (int)dc.Get("PercentageDiscount4").Value;
                int pd5 = (int)dc.Get("PercentageDiscount5").Value;
                int pd6 = (int)dc.Get("PercentageDiscount6").Value;
                int pd7 = (int)dc.Get("PercentageDiscount7").Value;
                int pd8 = (int)dc.Get("PercentageDiscount8").Value;
                int pd9 = (int)dc.Get("PercentageDiscount9").Value;

                int dcIdPosition = (int)dc.Get("DCIdPosition").Value;
                int dcIdLength = (int)dc.Get("DCIdLength").Value;
                string dcIdTemplate = dc.Get("DCIdTemplate").Value.ToString();
                int dcDatePosition = (int)dc.Get("DCDatePosition").Value;
                int dcDateLength = (int)dc.Get("DCDateLength").Value;
                int dcDiscountIDPosition = (int)dc.Get("DCDiscountIDPosition").Value;

                // NumericUpDown.Value throws when given a number outside the control's Minimum and
                // Maximum. The discount ID position box has a maximum of 18.
                dcIdPositionNumericUpDown.Value = dcIdPosition;
                dcIdLengthNumericUpDown.Value = dcIdLength;
                dcIdTemplateTextBox.Text = dcIdTemplate;
                dcDatePositionNumericUpDown.Value = dcDatePosition;
                dcDateLengthNumericUpDown.Value = dcDateLength;
                discountIDPositionNumericUpDown.Value = dcDiscountIDPosition;

                // Rates arrive as tenths and are divided back, so 15 becomes 1.5, matching what
                // GetValues sends.
                this.cardDiscounts[0].Discount = (double)pd0 / 10;
                this.cardDiscounts[1].Discount = (double)pd1 / 10;
                this.cardDiscounts[2].Discount = (double)pd2 / 10;
                this.cardDiscounts[3].Discount = (double)pd3 / 10;
                this.cardDiscounts[4].Discount = (double)pd4 / 10;
                this.cardDiscounts[5].Discount = (double)pd5 / 10;
                this.cardDiscounts[6].Discount = (double)pd6 / 10;
                this.cardDiscounts[7].Discount = (double)pd7 / 10;
                this.cardDiscounts[8].Discount = (double)pd8 / 10;
                this.cardDiscounts[9].Discount = (double)pd9 / 10;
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
        /// Designer layout. Adding and deleting rows is turned off on the grid, which keeps the
        /// ten-row count that the rest of the class indexes by number.
        /// </summary>
        private void InitializeComponent()
        {
		this.dataGridView1 = new System.Windows.Forms.DataGridView();
		this.dcIdPositionNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.dcIdLengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.label2 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.dcIdTemplateTextBox = new System.Windows.Forms.TextBox();
		this.label5 = new System.Windows.Forms.Label();
		this.dcDateLengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.dcDatePositionNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.label6 = new System.Windows.Forms.Label();
		this.discountIDPositionNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.label7 = new System.Windows.Forms.Label();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscountCardUC));
		((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.dcIdPositionNumericUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.dcIdLengthNumericUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.dcDateLengthNumericUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.dcDatePositionNumericUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.discountIDPositionNumericUpDown)).BeginInit();
		this.SuspendLayout();
		// 
		// dataGridView1
		// 
		resources.ApplyResources(this.dataGridView1, "dataGridView1");
		this.dataGridView1.AllowUserToAddRows = false;
		this.dataGridView1.AllowUserToDeleteRows = false;
		this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.dataGridView1.Name = "dataGridView1";
		// 
		// dcIdPositionNumericUpDown
		// 
		resources.ApplyResources(this.dcIdPositionNumericUpDown, "dcIdPositionNumericUpDown");
		this.dcIdPositionNumericUpDown.Name = "dcIdPositionNumericUpDown";
		// 
		// dcIdLengthNumericUpDown
		// 
		resources.ApplyResources(this.dcIdLengthNumericUpDown, "dcIdLengthNumericUpDown");
		this.dcIdLengthNumericUpDown.Name = "dcIdLengthNumericUpDown";
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// label3
		// 
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		// 
		// label4
		// 
		resources.ApplyResources(this.label4, "label4");
		this.label4.Name = "label4";
		// 
		// dcIdTemplateTextBox
		// 
		resources.ApplyResources(this.dcIdTemplateTextBox, "dcIdTemplateTextBox");
		this.dcIdTemplateTextBox.Name = "dcIdTemplateTextBox";
		// 
		// label5
		// 
		resources.ApplyResources(this.label5, "label5");
		this.label5.Name = "label5";
		// 
		// dcDateLengthNumericUpDown
		// 
		resources.ApplyResources(this.dcDateLengthNumericUpDown, "dcDateLengthNumericUpDown");
		this.dcDateLengthNumericUpDown.Name = "dcDateLengthNumericUpDown";
		// 
		// dcDatePositionNumericUpDown
		// 
		resources.ApplyResources(this.dcDatePositionNumericUpDown, "dcDatePositionNumericUpDown");
		this.dcDatePositionNumericUpDown.Name = "dcDatePositionNumericUpDown";
		// 
		// label6
		// 
		resources.ApplyResources(this.label6, "label6");
		this.label6.Name = "label6";
		// 
		// discountIDPositionNumericUpDown
		// 
		resources.ApplyResources(this.discountIDPositionNumericUpDown, "discountIDPositionNumericUpDown");
		this.discountIDPositionNumericUpDown.Maximum = new decimal(new int[] {
            18,
            0,
            0,
            0});
		this.discountIDPositionNumericUpDown.Name = "discountIDPositionNumericUpDown";
		// 
		// label7
		// 
		resources.ApplyResources(this.label7, "label7");
		this.label7.Name = "label7";
		// 
		// DiscountCardUC
		// 
		resources.ApplyResources(this, "$this");
		this.Controls.Add(this.label7);
		this.Controls.Add(this.discountIDPositionNumericUpDown);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.dcDateLengthNumericUpDown);
		this.Controls.Add(this.dcDatePositionNumericUpDown);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.dcIdTemplateTextBox);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.dcIdLengthNumericUpDown);
		this.Controls.Add(this.dcIdPositionNumericUpDown);
		this.Controls.Add(this.dataGridView1);
		this.Name = "DiscountCardUC";
		this.X = 15;
		this.Y = 15;
		this.Controls.SetChildIndex(this.dataGridView1, 0);
		this.Controls.SetChildIndex(this.dcIdPositionNumericUpDown, 0);
		this.Controls.SetChildIndex(this.dcIdLengthNumericUpDown, 0);
		this.Controls.SetChildIndex(this.label2, 0);
		this.Controls.SetChildIndex(this.label3, 0);
		this.Controls.SetChildIndex(this.label4, 0);
		this.Controls.SetChildIndex(this.dcIdTemplateTextBox, 0);
		this.Controls.SetChildIndex(this.label5, 0);
		this.Controls.SetChildIndex(this.dcDatePositionNumericUpDown, 0);
		this.Controls.SetChildIndex(this.dcDateLengthNumericUpDown, 0);
		this.Controls.SetChildIndex(this.label6, 0);
		this.Controls.SetChildIndex(this.discountIDPositionNumericUpDown, 0);
		this.Controls.SetChildIndex(this.label7, 0);
		((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.dcIdPositionNumericUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.dcIdLengthNumericUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.dcDateLengthNumericUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.dcDatePositionNumericUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.discountIDPositionNumericUpDown)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

        }

    }
}
