namespace EditForms.Forms
{
    partial class UC_Edit_PLU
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UC_Edit_PLU));
            this.uC_Grid1 = new ComponentsLib.DesignUserControls.UC_Grid();
            this.SuspendLayout();
            // 
            // uC_Grid1
            // 
            resources.ApplyResources(this.uC_Grid1, "uC_Grid1");
            this.uC_Grid1.Name = "uC_Grid1";
            // 
            // UC_Edit_PLU
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uC_Grid1);
            this.Name = "UC_Edit_PLU";
            this.ResumeLayout(false);

        }

        #endregion

        public ComponentsLib.DesignUserControls.UC_Grid uC_Grid1;
    }
}
