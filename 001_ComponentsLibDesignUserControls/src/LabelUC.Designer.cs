namespace ComponentsLib.DesignUserControls
{
  partial class LabelUC
  {
    private System.Windows.Forms.Label mainLabel;
    private System.ComponentModel.IContainer components = null;

    //--------------------------------------------------------------------------
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    //--------------------------------------------------------------------------
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelUC));
      this.mainLabel = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // mainLabel
      // 
      resources.ApplyResources(this.mainLabel, "mainLabel");
      this.mainLabel.Name = "mainLabel";
      // 
      // LabelUC
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.mainLabel);
      this.Name = "LabelUC";
      this.X = 15;
      this.Y = 15;
      this.Controls.SetChildIndex(this.mainLabel, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
