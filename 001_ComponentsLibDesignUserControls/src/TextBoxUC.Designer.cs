namespace ComponentsLib.DesignUserControls
{
  partial class TextBoxUC
  {
    private System.Windows.Forms.TextBox mainTextBox;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextBoxUC));
      this.mainTextBox = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // mainTextBox
      // 
      resources.ApplyResources(this.mainTextBox, "mainTextBox");
      this.mainTextBox.Name = "mainTextBox";
      // 
      // TextBoxUC
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.mainTextBox);
      this.Name = "TextBoxUC";
      this.X = 15;
      this.Y = 15;
      this.Controls.SetChildIndex(this.mainTextBox, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
