namespace ComponentsLib.DesignUserControls
{
  partial class UC_PluFlags
  {
    private System.Windows.Forms.CheckBox checkBoxOpenPrice;
    private System.Windows.Forms.CheckBox checkBoxPriceProgramed;
    private System.Windows.Forms.CheckBox checkBoxAutoRepeat;
    private System.Windows.Forms.CheckBox checkBoxSingleSale;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UC_PluFlags));
      this.checkBoxOpenPrice = new System.Windows.Forms.CheckBox();
      this.checkBoxPriceProgramed = new System.Windows.Forms.CheckBox();
      this.checkBoxAutoRepeat = new System.Windows.Forms.CheckBox();
      this.checkBoxSingleSale = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // checkBoxOpenPrice
      // 
      resources.ApplyResources(this.checkBoxOpenPrice, "checkBoxOpenPrice");
      this.checkBoxOpenPrice.Name = "checkBoxOpenPrice";
      this.checkBoxOpenPrice.UseVisualStyleBackColor = true;
      // 
      // checkBoxPriceProgramed
      // 
      resources.ApplyResources(this.checkBoxPriceProgramed, "checkBoxPriceProgramed");
      this.checkBoxPriceProgramed.Name = "checkBoxPriceProgramed";
      this.checkBoxPriceProgramed.UseVisualStyleBackColor = true;
      // 
      // checkBoxAutoRepeat
      // 
      resources.ApplyResources(this.checkBoxAutoRepeat, "checkBoxAutoRepeat");
      this.checkBoxAutoRepeat.Name = "checkBoxAutoRepeat";
      this.checkBoxAutoRepeat.UseVisualStyleBackColor = true;
      // 
      // checkBoxSingleSale
      // 
      resources.ApplyResources(this.checkBoxSingleSale, "checkBoxSingleSale");
      this.checkBoxSingleSale.Name = "checkBoxSingleSale";
      this.checkBoxSingleSale.UseVisualStyleBackColor = true;
      // 
      // UC_PluFlags
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.checkBoxSingleSale);
      this.Controls.Add(this.checkBoxAutoRepeat);
      this.Controls.Add(this.checkBoxPriceProgramed);
      this.Controls.Add(this.checkBoxOpenPrice);
      this.Name = "UC_PluFlags";
      this.X = 15;
      this.Y = 15;
      this.Controls.SetChildIndex(this.checkBoxOpenPrice, 0);
      this.Controls.SetChildIndex(this.checkBoxPriceProgramed, 0);
      this.Controls.SetChildIndex(this.checkBoxAutoRepeat, 0);
      this.Controls.SetChildIndex(this.checkBoxSingleSale, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
