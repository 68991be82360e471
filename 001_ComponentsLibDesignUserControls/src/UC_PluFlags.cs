/*
 * Shows four flag check boxes and hides three of them depending on FlagsType. Recreate applies the
 * visibility for the current type. The constructor runs it for the default OldVersion, and the
 * FlagsType setter runs it again after every change, so the visible boxes follow the property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
  public partial class UC_PluFlags : SuperUserCtrl
  {
    //--------------------------------------------------------------------------
    public enum PluFlagsType
    {
      OldVersion = 0,
      NewVersion = 1,
    }

    //--------------------------------------------------------------------------
    private PluFlagsType m_FlagsType = PluFlagsType.OldVersion;

    //--------------------------------------------------------------------------
    public UC_PluFlags()
    {
      InitializeComponent();
      xmlName = Name;

      Recreate();
    }
    //--------------------------------------------------------------------------
    private void Recreate()
    {
      // OldVersion shows all four check boxes, while NewVersion leaves only checkBoxOpenPrice
      // visible. Any other enum value matches no case and leaves visibility untouched.
      switch(m_FlagsType)
      {
        case PluFlagsType.OldVersion:
            this.checkBoxAutoRepeat.Visible = true;
            this.checkBoxOpenPrice.Visible = true;
            this.checkBoxPriceProgramed.Visible = true;
            this.checkBoxSingleSale.Visible = true;
          break;

        case PluFlagsType.NewVersion:
            this.checkBoxAutoRepeat.Visible = false;
            this.checkBoxOpenPrice.Visible = true;
            this.checkBoxPriceProgramed.Visible = false;
            this.checkBoxSingleSale.Visible = false;
            break;
      }
    }
    //--------------------------------------------------------------------------
    [Category("GeneralProperties")]
    [Description("Flags type")]
    public PluFlagsType FlagsType
    {
      get { return m_FlagsType; }
      // The field must be stored before Recreate runs, since Recreate reads m_FlagsType rather
      // than the incoming value.
      set { m_FlagsType = value; Recreate(); }
    }
    #region Overrides
    #endregion Overrides
  }//end of: public partial class UC_PluFlags.
}//end of: namespace ComponentsLib.DesignUserControls.
