namespace ComponentsLib.DesignUserControls
{
    partial class SystemSettingsUC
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemSettingsUC));
            this.labelContrast1 = new System.Windows.Forms.Label();
            this.numericUpDownContrast1 = new System.Windows.Forms.NumericUpDown();
            this.labelContrast2 = new System.Windows.Forms.Label();
            this.numericUpDownContrast2 = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast2)).BeginInit();
            this.SuspendLayout();
            // 
            // labelContrast1
            // 
            resources.ApplyResources(this.labelContrast1, "labelContrast1");
            this.labelContrast1.Name = "labelContrast1";
            // 
            // numericUpDownContrast1
            // 
            resources.ApplyResources(this.numericUpDownContrast1, "numericUpDownContrast1");
            this.numericUpDownContrast1.Name = "numericUpDownContrast1";
            this.numericUpDownContrast1.Value = new decimal(new int[] { 80, 0, 0, 0 });
            // 
            // labelContrast2
            // 
            resources.ApplyResources(this.labelContrast2, "labelContrast2");
            this.labelContrast2.Name = "labelContrast2";
            // 
            // numericUpDownContrast2
            // 
            resources.ApplyResources(this.numericUpDownContrast2, "numericUpDownContrast2");
            this.numericUpDownContrast2.Name = "numericUpDownContrast2";
            this.numericUpDownContrast2.Value = new decimal(new int[] { 80, 0, 0, 0 });
            // 
            // SystemSettingsUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.numericUpDownContrast2);
            this.Controls.Add(this.labelContrast2);
            this.Controls.Add(this.numericUpDownContrast1);
            this.Controls.Add(this.labelContrast1);
            this.Name = "SystemSettingsUC";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelContrast1;
        public System.Windows.Forms.NumericUpDown numericUpDownContrast1;
        private System.Windows.Forms.Label labelContrast2;
        public System.Windows.Forms.NumericUpDown numericUpDownContrast2;
    }
}
