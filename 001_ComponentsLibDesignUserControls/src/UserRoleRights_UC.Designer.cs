namespace ComponentsLib.DesignUserControls
{
    partial class UserRoleRights_UC
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserRoleRights_UC));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.triStateTreeView = new My.Examples.UserControls.TriStateTreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.selectedRoleLabel = new System.Windows.Forms.Label();
            this.rightsTextBox = new System.Windows.Forms.TextBox();
            this.rights2TextBox = new System.Windows.Forms.TextBox();
            this.afterChangeTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // triStateTreeView
            // 
            resources.ApplyResources(this.triStateTreeView, "triStateTreeView");
            this.triStateTreeView.CheckBoxes = true;
            this.triStateTreeView.Name = "triStateTreeView";
            this.triStateTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.triStateTreeView_AfterCheck);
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
            // selectedRoleLabel
            // 
            resources.ApplyResources(this.selectedRoleLabel, "selectedRoleLabel");
            this.selectedRoleLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.selectedRoleLabel.Name = "selectedRoleLabel";
            // 
            // rightsTextBox
            // 
            resources.ApplyResources(this.rightsTextBox, "rightsTextBox");
            this.rightsTextBox.Name = "rightsTextBox";
            // 
            // rights2TextBox
            // 
            resources.ApplyResources(this.rights2TextBox, "rights2TextBox");
            this.rights2TextBox.Name = "rights2TextBox";
            // 
            // afterChangeTextBox
            // 
            resources.ApplyResources(this.afterChangeTextBox, "afterChangeTextBox");
            this.afterChangeTextBox.Name = "afterChangeTextBox";
            // 
            // UserRoleRights_UC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.afterChangeTextBox);
            this.Controls.Add(this.rights2TextBox);
            this.Controls.Add(this.rightsTextBox);
            this.Controls.Add(this.selectedRoleLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.triStateTreeView);
            this.Controls.Add(this.dataGridView1);
            this.Name = "UserRoleRights_UC";
            this.X = 15;
            this.Y = -131;
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.triStateTreeView, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.selectedRoleLabel, 0);
            this.Controls.SetChildIndex(this.rightsTextBox, 0);
            this.Controls.SetChildIndex(this.rights2TextBox, 0);
            this.Controls.SetChildIndex(this.afterChangeTextBox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        My.Examples.UserControls.TriStateTreeView triStateTreeView;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label selectedRoleLabel;
        private System.Windows.Forms.TextBox rightsTextBox;
        private System.Windows.Forms.TextBox rights2TextBox;
        private System.Windows.Forms.TextBox afterChangeTextBox;
    }
}
