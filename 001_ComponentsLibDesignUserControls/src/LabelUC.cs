/*
 * Wraps a single inner label in a SuperUserCtrl so that its text and font can be edited as
 * designer properties under GeneralProperties. The designer part builds the label and applies
 * resources, and then the constructor copies the control name.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
  public partial class LabelUC : ComponentsLib.SuperUserCtrl
  {
    //--------------------------------------------------------------------------
    public LabelUC()
    {
      InitializeComponent();
      // Runs after InitializeComponent because Name is only set to "LabelUC" there, so xmlName
      // receives that string.
      xmlName = Name;
    }
    //--------------------------------------------------------------------------
    [Category("GeneralProperties")]
    [Description("Text that appears in the main label")]
    public string LabelText
    {
      get { return mainLabel.Text; }
      set { mainLabel.Text = value; }
    }

    //--------------------------------------------------------------------------
    [Category("GeneralProperties")]
    [Description("Font used by label")]
    public Font LabelFont
    {
      get { return mainLabel.Font; }
      set { mainLabel.Font = value; }
    }

    #region Overrides
    #endregion Overrides
  }//end of: public partial class LabelUC.
}//end of: namespace ComponentsLib.DesignUserControls.
