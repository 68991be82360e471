namespace ComponentsLib.DesignUserControls
{
	partial class NonfiscalPrintoutsUC
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NonfiscalPrintoutsUC));
			this.typeComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.headerComboBox = new System.Windows.Forms.ComboBox();
			this.printAfterReceiptCheckBox = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.lineIDComboBox = new System.Windows.Forms.ComboBox();
			this.addButton = new System.Windows.Forms.Button();
			this.linesGroupBox = new System.Windows.Forms.GroupBox();
			this.removeButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.printAboveReceiptPriceCheckBox = new System.Windows.Forms.CheckBox();
			this.printWithoutHeaderCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.receiptPriceTextBox = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// typeComboBox
			// 
			resources.ApplyResources(this.typeComboBox, "typeComboBox");
			this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeComboBox.FormattingEnabled = true;
			this.typeComboBox.Name = "typeComboBox";
			this.typeComboBox.SelectedIndexChanged += new System.EventHandler(this.typeComboBox_SelectedIndexChanged);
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
			// headerComboBox
			// 
			resources.ApplyResources(this.headerComboBox, "headerComboBox");
			this.headerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.headerComboBox.FormattingEnabled = true;
			this.headerComboBox.Name = "headerComboBox";
			// 
			// printAfterReceiptCheckBox
			// 
			resources.ApplyResources(this.printAfterReceiptCheckBox, "printAfterReceiptCheckBox");
			this.printAfterReceiptCheckBox.Name = "printAfterReceiptCheckBox";
			this.printAfterReceiptCheckBox.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lineIDComboBox
			// 
			resources.ApplyResources(this.lineIDComboBox, "lineIDComboBox");
			this.lineIDComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lineIDComboBox.FormattingEnabled = true;
			this.lineIDComboBox.Name = "lineIDComboBox";
			this.lineIDComboBox.SelectedIndexChanged += new System.EventHandler(this.lineIDComboBox_SelectedIndexChanged);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// linesGroupBox
			// 
			resources.ApplyResources(this.linesGroupBox, "linesGroupBox");
			this.linesGroupBox.Name = "linesGroupBox";
			this.linesGroupBox.TabStop = false;
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.linesGroupBox);
			this.panel1.Name = "panel1";
			// 
			// printAboveReceiptPriceCheckBox
			// 
			resources.ApplyResources(this.printAboveReceiptPriceCheckBox, "printAboveReceiptPriceCheckBox");
			this.printAboveReceiptPriceCheckBox.Name = "printAboveReceiptPriceCheckBox";
			this.printAboveReceiptPriceCheckBox.UseVisualStyleBackColor = true;
			// 
			// printWithoutHeaderCheckBox
			// 
			resources.ApplyResources(this.printWithoutHeaderCheckBox, "printWithoutHeaderCheckBox");
			this.printWithoutHeaderCheckBox.Name = "printWithoutHeaderCheckBox";
			this.printWithoutHeaderCheckBox.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// receiptPriceTextBox
			// 
			resources.ApplyResources(this.receiptPriceTextBox, "receiptPriceTextBox");
			this.receiptPriceTextBox.Name = "receiptPriceTextBox";
			this.receiptPriceTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.receiptPriceTextBox_KeyPress);
			// 
			// NonfiscalPrintoutsUC
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.receiptPriceTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.printWithoutHeaderCheckBox);
			this.Controls.Add(this.printAboveReceiptPriceCheckBox);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.lineIDComboBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.printAfterReceiptCheckBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.headerComboBox);
			this.Controls.Add(this.typeComboBox);
			this.Controls.Add(this.label2);
			this.Name = "NonfiscalPrintoutsUC";
			this.X = 15;
			this.Y = 15;
			this.Load += new System.EventHandler(this.NonfiscalPrintoutsUC_Load);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.typeComboBox, 0);
			this.Controls.SetChildIndex(this.headerComboBox, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.printAfterReceiptCheckBox, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.lineIDComboBox, 0);
			this.Controls.SetChildIndex(this.addButton, 0);
			this.Controls.SetChildIndex(this.removeButton, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.printAboveReceiptPriceCheckBox, 0);
			this.Controls.SetChildIndex(this.printWithoutHeaderCheckBox, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.receiptPriceTextBox, 0);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.ComboBox typeComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox headerComboBox;
		private System.Windows.Forms.CheckBox printAfterReceiptCheckBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox lineIDComboBox;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.GroupBox linesGroupBox;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox printAboveReceiptPriceCheckBox;
		private System.Windows.Forms.CheckBox printWithoutHeaderCheckBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox receiptPriceTextBox;
	}
}
