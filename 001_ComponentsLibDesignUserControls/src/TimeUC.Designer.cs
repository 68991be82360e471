namespace ComponentsLib.DesignUserControls
{
  partial class TimeUC
  {
    private System.Windows.Forms.DateTimePicker dateTimePicker;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeUC));
      this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
      this.SuspendLayout();
      // 
      // dateTimePicker
      // 
      this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      resources.ApplyResources(this.dateTimePicker, "dateTimePicker");
      this.dateTimePicker.Name = "dateTimePicker";
      this.dateTimePicker.ShowUpDown = true;
      // 
      // TimeUC
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.dateTimePicker);
      this.Name = "TimeUC";
      this.X = 15;
      this.Y = 15;
      this.Controls.SetChildIndex(this.dateTimePicker, 0);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
