/*
 * A WinForms control for defining a nonfiscal printout: a checkbox and two combo boxes filled from
 * resources let the user set a print-after-receipt flag, a header and a line type. Selection
 * handlers write these choices into one DataCollection under the keys "PrintAfterReciept" and
 * "HeaderID", and each add-line click adds a "LineID" entry from a running count. Choosing the
 * first line type shows a text box with a live count against a 42-character limit and moves the
 * add button below it; any other choice hides those inputs again. The host gets the collection
 * through GetValues, but only on its first read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TypesLib;
namespace ComponentsLib.DesignUserControls
{
    public class NonfiscalPrintout : SuperUserCtrl
    {
        /// <summary>
        /// Both selection fields hold a SelectedIndex rendered as text, so the second item gives
        /// "1"; they stay empty until their selection event fires.
        /// </summary>
        private string selectedHeader = "";
        private bool printAfterReciept = false;
        private string selectedLineType = "";
        /// <summary>
        /// Designer position of the add button, recorded once so the text-input toggle can move the
        /// button down and back to the same spot without drift.
        /// </summary>
        private Point addButtonStartPoint;
        /// <summary>
        /// The single collection that the handlers write into and that GetValues hands to the host.
        /// </summary>
        DataCollection dataCollection = new DataCollection();
        /// <summary>
        /// Count of add-line clicks, used as the next LineID; it is set to zero only in the
        /// constructor.
        /// </summary>
        private int linesCount;
        private System.ComponentModel.IContainer components = null;

        private CheckBox checkBoxPrintAfterReciept;
        private ComboBox comboBoxHeaderType;
        private ComboBox comboBoxLineType;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Button buttonAddLine;
        private RichTextBox richTextBox1;
        private Button buttonRemoveLastRow;
        private TextBox textBoxLineText;
        private Label labelCharCount;
        private Label labelTextLine;
        private Label labelLabelCharCount;
        

        public NonfiscalPrintout()
        {
            InitializeComponent();
            fillComboboxes();
            labelCharCount.Text = "";
            linesCount = 0;
            // Must run after InitializeComponent, which is where the button's location is set;
            // with the designer values this records (348, 276).
            addButtonStartPoint = new Point(buttonAddLine.Location.X,buttonAddLine.Location.Y);
        }

        private void fillComboboxes()
        {
            comboBoxHeaderType.Items.Add(ComponentsLib.Properties.Resources.NonFiscalHeader1);
            comboBoxHeaderType.Items.Add(ComponentsLib.Properties.Resources.NonFiscalHeader2);
            comboBoxLineType.Items.Add(ComponentsLib.Properties.Resources.NonFiscalLineType1);
            comboBoxLineType.Items.Add(ComponentsLib.Properties.Resources.NonFiscalLineType2);
        }

        private void checkBoxPrintAfterReciept_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxPrintAfterReciept.Checked)
            {
                printAfterReciept = true;
            }
            else
            {
                printAfterReciept = false;
            }
            // The flag is stored as bool.ToString text, "True" or "False".
            dataCollection.UpdateOrAdd("PrintAfterReciept", printAfterReciept.ToString());
        }

        private void comboBoxHeaderType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no item selected, SelectedIndex is -1, which is stored as "-1".
            selectedHeader = comboBoxHeaderType.SelectedIndex.ToString();
            dataCollection.UpdateOrAdd("HeaderID", selectedHeader);
        }

        private void comboBoxLineType_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedLineType = comboBoxLineType.SelectedIndex.ToString();
            // Index 0 shows and clears the text inputs; any other index, including -1, hides them.
            if (comboBoxLineType.SelectedIndex == 0) {
                cleanTextLineInputs();
            }
            else{
                hideTextLineInputs();
            }
        }

        private void hideTextLineInputs() {
            textBoxLineText.Visible = false;
            labelCharCount.Visible = false;
            labelTextLine.Visible = false;
            labelLabelCharCount.Visible = false;
            buttonAddLine.Location = addButtonStartPoint;
        }

        private void cleanTextLineInputs()
        {
            textBoxLineText.Visible = true;
            textBoxLineText.Text = "";
            labelCharCount.Visible = true;
            // Resets the counter display to match the cleared text box.
            labelCharCount.Text = "0" + "/42";
            labelCharCount.ForeColor = Color.DarkGray;
            labelLabelCharCount.Visible = true;
            labelTextLine.Visible = true;
            // Moves the add button 50 pixels below its start, e.g. from Y 276 to 326, so it sits
            // under the text box at Y 278 instead of overlapping it.
            buttonAddLine.Location = new Point(addButtonStartPoint.X,addButtonStartPoint.Y + 50);
        }

        private void buttonAddLine_Click(object sender, EventArgs e)
        {
            // Incremented before use, so the first added line gets LineID 1.
            linesCount++;
            dataCollection.Add("LineID", linesCount);

            if (selectedLineType.Equals("0"))
            {
            }
        }

        private void buttonRemoveLastRow_Click(object sender, EventArgs e)
        {

        }

        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if(values != null)
            {
            }
            return true;
        }

        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            // Only the first read receives the collection; every later read returns null.
            if (firstRead)
            {
                return dataCollection;
            }
            else
            {
                return null;
            }
        }

        private void textBoxLineText_TextChanged(object sender, EventArgs e)
        {
            // More than 41 characters, so 42 and up, turns the counter red; at 41 it stays grey
            // and shows "41/42".
            if (textBoxLineText.Text.Length > 41) {
                labelCharCount.ForeColor = Color.Red;
            }
            else {
                labelCharCount.ForeColor = Color.DarkGray;
            }
            labelCharCount.Text = textBoxLineText.Text.Length.ToString() + "/42";
        }

        private void NonfiscalPrintout_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer component container, if there is one, before the base control is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, positions and wires up the controls; the line text box and its labels start
        /// hidden and appear only when line type 0 is chosen.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxPrintAfterReciept = new System.Windows.Forms.CheckBox();
            this.comboBoxHeaderType = new System.Windows.Forms.ComboBox();
            this.comboBoxLineType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.buttonAddLine = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.buttonRemoveLastRow = new System.Windows.Forms.Button();
            this.textBoxLineText = new System.Windows.Forms.TextBox();
            this.labelCharCount = new System.Windows.Forms.Label();
            this.labelTextLine = new System.Windows.Forms.Label();
            this.labelLabelCharCount = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // 
            // checkBoxPrintAfterReciept
            // 
            this.checkBoxPrintAfterReciept.AutoSize = true;
            this.checkBoxPrintAfterReciept.Location = new System.Drawing.Point(23, 47);
            this.checkBoxPrintAfterReciept.Name = "checkBoxPrintAfterReciept";
            this.checkBoxPrintAfterReciept.Size = new System.Drawing.Size(106, 17);
            this.checkBoxPrintAfterReciept.TabIndex = 1;
            this.checkBoxPrintAfterReciept.Text = "Print after reciept";
            this.checkBoxPrintAfterReciept.UseVisualStyleBackColor = true;
            this.checkBoxPrintAfterReciept.CheckedChanged += new System.EventHandler(this.checkBoxPrintAfterReciept_CheckedChanged);
            // 
            // comboBoxHeaderType
            // 
            this.comboBoxHeaderType.FormattingEnabled = true;
            this.comboBoxHeaderType.Location = new System.Drawing.Point(100, 135);
            this.comboBoxHeaderType.Name = "comboBoxHeaderType";
            this.comboBoxHeaderType.Size = new System.Drawing.Size(271, 21);
            this.comboBoxHeaderType.TabIndex = 2;
            this.comboBoxHeaderType.SelectedIndexChanged += new System.EventHandler(this.comboBoxHeaderType_SelectedIndexChanged);
            // 
            // comboBoxLineType
            // 
            this.comboBoxLineType.FormattingEnabled = true;
            this.comboBoxLineType.Location = new System.Drawing.Point(100, 232);
            this.comboBoxLineType.Name = "comboBoxLineType";
            this.comboBoxLineType.Size = new System.Drawing.Size(271, 21);
            this.comboBoxLineType.TabIndex = 3;
            this.comboBoxLineType.SelectedIndexChanged += new System.EventHandler(this.comboBoxLineType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(20, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(206, 18);
            this.label1.TabIndex = 4;
            this.label1.Text = "Define 200th nonfiscal prinout:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.Location = new System.Drawing.Point(430, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 18);
            this.label2.TabIndex = 5;
            this.label2.Text = "Preview:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Define header";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(28, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "header type:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 194);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Define line";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(45, 235);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(49, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "line type:";
            // 
            // buttonAddLine
            // 
            this.buttonAddLine.Location = new System.Drawing.Point(348, 276);
            this.buttonAddLine.Name = "buttonAddLine";
            this.buttonAddLine.Size = new System.Drawing.Size(23, 23);
            this.buttonAddLine.TabIndex = 11;
            this.buttonAddLine.Text = "+";
            this.buttonAddLine.UseVisualStyleBackColor = true;
            this.buttonAddLine.Click += new System.EventHandler(this.buttonAddLine_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(397, 45);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(285, 290);
            this.richTextBox1.TabIndex = 12;
            this.richTextBox1.Text = "";
            // 
            // buttonRemoveLastRow
            // 
            this.buttonRemoveLastRow.Location = new System.Drawing.Point(575, 341);
            this.buttonRemoveLastRow.Name = "buttonRemoveLastRow";
            this.buttonRemoveLastRow.Size = new System.Drawing.Size(107, 23);
            this.buttonRemoveLastRow.TabIndex = 13;
            this.buttonRemoveLastRow.Text = "remove last row";
            this.buttonRemoveLastRow.UseVisualStyleBackColor = true;
            this.buttonRemoveLastRow.Click += new System.EventHandler(this.buttonRemoveLastRow_Click);
            // 
            // textBoxLineText
            // 
            this.textBoxLineText.Location = new System.Drawing.Point(100, 278);
            this.textBoxLineText.Name = "textBoxLineText";
            this.textBoxLineText.Size = new System.Drawing.Size(271, 20);
            this.textBoxLineText.TabIndex = 14;
            this.textBoxLineText.Visible = false;
            this.textBoxLineText.TextChanged += new System.EventHandler(this.textBoxLineText_TextChanged);
            // 
            // labelCharCount
            // 
            this.labelCharCount.AutoSize = true;
            this.labelCharCount.Location = new System.Drawing.Point(100, 322);
            this.labelCharCount.Name = "labelCharCount";
            this.labelCharCount.Size = new System.Drawing.Size(79, 13);
            this.labelCharCount.TabIndex = 15;
            this.labelCharCount.Text = "labelCharCount";
            this.labelCharCount.Visible = false;
            // 
            // labelTextLine
            // 
            this.labelTextLine.AutoSize = true;
            this.labelTextLine.Location = new System.Drawing.Point(67, 286);
            this.labelTextLine.Name = "labelTextLine";
            this.labelTextLine.Size = new System.Drawing.Size(27, 13);
            this.labelTextLine.TabIndex = 16;
            this.labelTextLine.Text = "text:";
            this.labelTextLine.Visible = false;
            // 
            // labelLabelCharCount
            // 
            this.labelLabelCharCount.AutoSize = true;
            this.labelLabelCharCount.Location = new System.Drawing.Point(34, 322);
            this.labelLabelCharCount.Name = "labelLabelCharCount";
            this.labelLabelCharCount.Size = new System.Drawing.Size(60, 13);
            this.labelLabelCharCount.TabIndex = 17;
            this.labelLabelCharCount.Text = "characters:";
            this.labelLabelCharCount.Visible = false;
            // 
            // NonfiscalPrintout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelLabelCharCount);
            this.Controls.Add(this.labelTextLine);
            this.Controls.Add(this.labelCharCount);
            this.Controls.Add(this.textBoxLineText);
            this.Controls.Add(this.buttonRemoveLastRow);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.buttonAddLine);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxLineType);
            this.Controls.Add(this.comboBoxHeaderType);
            this.Controls.Add(this.checkBoxPrintAfterReciept);
            this.Name = "NonfiscalPrintout";
            this.Size = new System.Drawing.Size(741, 469);
            this.X = 15;
            this.Y = 15;
            this.Load += new System.EventHandler(this.NonfiscalPrintout_Load);
            this.Controls.SetChildIndex(this.checkBoxPrintAfterReciept, 0);
            this.Controls.SetChildIndex(this.comboBoxHeaderType, 0);
            this.Controls.SetChildIndex(this.comboBoxLineType, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.buttonAddLine, 0);
            this.Controls.SetChildIndex(this.richTextBox1, 0);
            this.Controls.SetChildIndex(this.buttonRemoveLastRow, 0);
            this.Controls.SetChildIndex(this.textBoxLineText, 0);
            this.Controls.SetChildIndex(this.labelCharCount, 0);
            this.Controls.SetChildIndex(this.labelTextLine, 0);
            this.Controls.SetChildIndex(this.labelLabelCharCount, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
