namespace ComponentsLib.DesignUserControls
{
    partial class PaymentFormUC2
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaymentFormUC2));
            this.fixedRateCheckBox = new System.Windows.Forms.CheckBox();
            this.paymentNotActiveCheckBox = new System.Windows.Forms.CheckBox();
            this.woChangeCheckBox = new System.Windows.Forms.CheckBox();
            this.selectedPaymentFormLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.eftCheckBox = new System.Windows.Forms.CheckBox();
            this.descriptionCheckBox = new System.Windows.Forms.CheckBox();
            this.withdrawalCheckBox = new System.Windows.Forms.CheckBox();
            this.paymentCheckBox = new System.Windows.Forms.CheckBox();
            this.balanceCheckBox = new System.Windows.Forms.CheckBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.indexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kindColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.additionalIndexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.additionalKindColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.descriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // fixedRateCheckBox
            // 
            resources.ApplyResources(this.fixedRateCheckBox, "fixedRateCheckBox");
            this.fixedRateCheckBox.Name = "fixedRateCheckBox";
            this.fixedRateCheckBox.UseVisualStyleBackColor = true;
            // 
            // paymentNotActiveCheckBox
            // 
            resources.ApplyResources(this.paymentNotActiveCheckBox, "paymentNotActiveCheckBox");
            this.paymentNotActiveCheckBox.Name = "paymentNotActiveCheckBox";
            this.paymentNotActiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // woChangeCheckBox
            // 
            resources.ApplyResources(this.woChangeCheckBox, "woChangeCheckBox");
            this.woChangeCheckBox.Name = "woChangeCheckBox";
            this.woChangeCheckBox.UseVisualStyleBackColor = true;
            // 
            // selectedPaymentFormLabel
            // 
            resources.ApplyResources(this.selectedPaymentFormLabel, "selectedPaymentFormLabel");
            this.selectedPaymentFormLabel.Name = "selectedPaymentFormLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // eftCheckBox
            // 
            resources.ApplyResources(this.eftCheckBox, "eftCheckBox");
            this.eftCheckBox.Name = "eftCheckBox";
            this.eftCheckBox.UseVisualStyleBackColor = true;
            // 
            // descriptionCheckBox
            // 
            resources.ApplyResources(this.descriptionCheckBox, "descriptionCheckBox");
            this.descriptionCheckBox.Name = "descriptionCheckBox";
            this.descriptionCheckBox.UseVisualStyleBackColor = true;
            // 
            // withdrawalCheckBox
            // 
            resources.ApplyResources(this.withdrawalCheckBox, "withdrawalCheckBox");
            this.withdrawalCheckBox.Name = "withdrawalCheckBox";
            this.withdrawalCheckBox.UseVisualStyleBackColor = true;
            // 
            // paymentCheckBox
            // 
            resources.ApplyResources(this.paymentCheckBox, "paymentCheckBox");
            this.paymentCheckBox.Name = "paymentCheckBox";
            this.paymentCheckBox.UseVisualStyleBackColor = true;
            // 
            // balanceCheckBox
            // 
            resources.ApplyResources(this.balanceCheckBox, "balanceCheckBox");
            this.balanceCheckBox.Name = "balanceCheckBox";
            this.balanceCheckBox.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.indexColumn,
            this.kindColumn,
            this.nameColumn});
            this.dataGridView1.Name = "dataGridView1";
            // 
            // indexColumn
            // 
            resources.ApplyResources(this.indexColumn, "indexColumn");
            this.indexColumn.Name = "indexColumn";
            // 
            // kindColumn
            // 
            resources.ApplyResources(this.kindColumn, "kindColumn");
            this.kindColumn.Name = "kindColumn";
            // 
            // nameColumn
            // 
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            // 
            // dataGridView2
            // 
            resources.ApplyResources(this.dataGridView2, "dataGridView2");
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.additionalIndexColumn,
            this.additionalKindColumn,
            this.descriptionColumn});
            this.dataGridView2.Name = "dataGridView2";
            // 
            // additionalIndexColumn
            // 
            resources.ApplyResources(this.additionalIndexColumn, "additionalIndexColumn");
            this.additionalIndexColumn.Name = "additionalIndexColumn";
            // 
            // additionalKindColumn
            // 
            resources.ApplyResources(this.additionalKindColumn, "additionalKindColumn");
            this.additionalKindColumn.Items.AddRange(new object[] {
            "(brak)",
            "Karta",
            "Czek",
            "Bon",
            "Kredyt",
            "Przelew",
            "Konto klienta"});
            this.additionalKindColumn.Name = "additionalKindColumn";
            // 
            // descriptionColumn
            // 
            resources.ApplyResources(this.descriptionColumn, "descriptionColumn");
            this.descriptionColumn.Name = "descriptionColumn";
            // 
            // PaymentFormUC2
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dataGridView2);
            this.Controls.Add(this.fixedRateCheckBox);
            this.Controls.Add(this.paymentNotActiveCheckBox);
            this.Controls.Add(this.woChangeCheckBox);
            this.Controls.Add(this.selectedPaymentFormLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.eftCheckBox);
            this.Controls.Add(this.descriptionCheckBox);
            this.Controls.Add(this.withdrawalCheckBox);
            this.Controls.Add(this.paymentCheckBox);
            this.Controls.Add(this.balanceCheckBox);
            this.Controls.Add(this.dataGridView1);
            this.Name = "PaymentFormUC2";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.balanceCheckBox, 0);
            this.Controls.SetChildIndex(this.paymentCheckBox, 0);
            this.Controls.SetChildIndex(this.withdrawalCheckBox, 0);
            this.Controls.SetChildIndex(this.descriptionCheckBox, 0);
            this.Controls.SetChildIndex(this.eftCheckBox, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.selectedPaymentFormLabel, 0);
            this.Controls.SetChildIndex(this.woChangeCheckBox, 0);
            this.Controls.SetChildIndex(this.paymentNotActiveCheckBox, 0);
            this.Controls.SetChildIndex(this.fixedRateCheckBox, 0);
            this.Controls.SetChildIndex(this.dataGridView2, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.CheckBox fixedRateCheckBox;
        private System.Windows.Forms.CheckBox paymentNotActiveCheckBox;
        private System.Windows.Forms.CheckBox woChangeCheckBox;
        private System.Windows.Forms.Label selectedPaymentFormLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox eftCheckBox;
        private System.Windows.Forms.CheckBox descriptionCheckBox;
        private System.Windows.Forms.CheckBox withdrawalCheckBox;
        private System.Windows.Forms.CheckBox paymentCheckBox;
        private System.Windows.Forms.CheckBox balanceCheckBox;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridView dataGridView2;
        private System.Windows.Forms.DataGridViewTextBoxColumn indexColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn kindColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn additionalIndexColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn additionalKindColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionColumn;
    }
}
