/*
 * Binds one inner text box to the data field named by ConnectionWithField. GetValues reads the box
 * text out on the first read, SetValues writes a field value back in, and Text passes straight
 * through to the box.
 */
using System;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
  public partial class TextBoxUC : ComponentsLib.SuperUserCtrl
  {
    //--------------------------------------------------------------------------
    public TextBoxUC()
    {
      InitializeComponent();
      xmlName = Name;
    }
    #region Overrides
    //--------------------------------------------------------------------------
    public override string Text
    {
      get
      {
        return mainTextBox.Text;
      }
      set
      {
        mainTextBox.Text = value;
      }
    }
    //--------------------------------------------------------------------------
    public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
    {
      // Only a first read builds a collection; calls with firstRead false return null.
      if (firstRead)
      {
        DataCollection dc = new DataCollection();
        dc.Add(ConnectionWithField, mainTextBox.Text);        
        return dc;
      }
      else
      {
        return null;
      }
    }
    //--------------------------------------------------------------------------
    public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
    {
      if(values != null)
      {          
        // The stored value goes through ToString and Trim, so a field " 12 " shows as "12". A null
        // collection clears the box, and both paths return true.
        mainTextBox.Text = values.Get(ConnectionWithField).Value.ToString().Trim();
      }
      else
      {
        mainTextBox.Text = "";
      }
      return true;        
    }
    #endregion Overrides
  }//end of: public partial class TextBoxUC.
}//end of: namespace ComponentsLib.DesignUserControls.
