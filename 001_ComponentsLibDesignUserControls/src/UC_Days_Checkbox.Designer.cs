namespace ComponentsLib.DesignUserControls
{
  partial class UC_Days_Checkbox
  {
    private System.Windows.Forms.CheckedListBox checkedListBox1;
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
      this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
      this.SuspendLayout();
      // 
      // checkedListBox1
      // 
      this.checkedListBox1.FormattingEnabled = true;
      this.checkedListBox1.Location = new System.Drawing.Point(3, 3);
      this.checkedListBox1.Name = "checkedListBox1";
      this.checkedListBox1.Size = new System.Drawing.Size(120, 109);
      this.checkedListBox1.TabIndex = 0;
      this.checkedListBox1.SelectedIndexChanged += new System.EventHandler(this.checkedListBox1_SelectedIndexChanged);
      this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox1_SelectedIndexChanged);
      // 
      // UC_Days_Checkbox
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkedListBox1);
      this.Name = "UC_Days_Checkbox";
      this.Size = new System.Drawing.Size(128, 146);
      this.X = 15;
      this.Y = 15;
      this.Controls.SetChildIndex(this.checkedListBox1, 0);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
