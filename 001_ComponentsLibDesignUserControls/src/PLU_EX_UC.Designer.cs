namespace ComponentsLib.DesignUserControls
{
    partial class PLU_EX_UC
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PLU_EX_UC));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.eanColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.priceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.indexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.selectedPLUNameLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.ptuComboBox = new System.Windows.Forms.ComboBox();
            this.precisionComboBox = new System.Windows.Forms.ComboBox();
            this.selectAll = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.eanColumn,
            this.priceColumn,
            this.indexColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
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
            // indexColumn
            // 
            resources.ApplyResources(this.indexColumn, "indexColumn");
            this.indexColumn.Name = "indexColumn";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // selectedPLUNameLabel
            // 
            resources.ApplyResources(this.selectedPLUNameLabel, "selectedPLUNameLabel");
            this.selectedPLUNameLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.selectedPLUNameLabel.Name = "selectedPLUNameLabel";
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
            // selectAll
            // 
            resources.ApplyResources(this.selectAll, "selectAll");
            this.selectAll.Name = "selectAll";
            this.selectAll.UseVisualStyleBackColor = true;
            this.selectAll.Click += new System.EventHandler(this.selectAll_Click);
            // 
            // PLU_EX_UC
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.selectAll);
            this.Controls.Add(this.precisionComboBox);
            this.Controls.Add(this.ptuComboBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.selectedPLUNameLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dataGridView1);
            this.Name = "PLU_EX_UC";
            this.X = 87;
            this.Y = 15;
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.selectedPLUNameLabel, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.ptuComboBox, 0);
            this.Controls.SetChildIndex(this.precisionComboBox, 0);
            this.Controls.SetChildIndex(this.selectAll, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label selectedPLUNameLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox ptuComboBox;
        private System.Windows.Forms.ComboBox precisionComboBox;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn eanColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn priceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn indexColumn;
        private System.Windows.Forms.Button selectAll;
    }
}
