namespace ComponentsLib.DesignUserControls
{
    partial class HelpUC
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpUC));
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelSteps = new System.Windows.Forms.Label();
            this.checkBoxDontShow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // labelSteps
            // 
            resources.ApplyResources(this.labelSteps, "labelSteps");
            this.labelSteps.Name = "labelSteps";
            // 
            // checkBoxDontShow
            // 
            resources.ApplyResources(this.checkBoxDontShow, "checkBoxDontShow");
            this.checkBoxDontShow.Name = "checkBoxDontShow";
            // 
            // HelpUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.checkBoxDontShow);
            this.Controls.Add(this.labelSteps);
            this.Controls.Add(this.labelTitle);
            this.Name = "HelpUC";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelSteps;
        private System.Windows.Forms.CheckBox checkBoxDontShow;
    }
}
