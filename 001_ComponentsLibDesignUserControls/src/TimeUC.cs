/*
 * Edits a time of day through a DateTimePicker and exchanges it with the field named by
 * ConnectionWithField. The form of the exchanged value depends on the picker format. After
 * setHHMMTimeFormat switches it to Custom, times travel as four-digit strings; otherwise they
 * travel as DateTime values. GetValues and SetValues convert between the picker and these forms.
 */
using System;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
  public partial class TimeUC : ComponentsLib.SuperUserCtrl
  {
    //--------------------------------------------------------------------------
    public TimeUC()
    {
      InitializeComponent();
      xmlName = Name;
    }
    #region Overrides
    //--------------------------------------------------------------------------
    public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
    {
      if (firstRead)
      {
        
        DataCollection dc = new DataCollection();
        
        // Custom format is only set by setHHMMTimeFormat. In that case the time is zero-padded to
        // HHmm, so 9:05 gives "09" + "05" = "0905".
        if (dateTimePicker.Format == DateTimePickerFormat.Custom)
        {
        string hours = dateTimePicker.Value.Hour.ToString();
        string minutes = dateTimePicker.Value.Minute.ToString();
        if (hours.Length == 1) hours = "0" + hours;
        if (minutes.Length == 1) minutes = "0" + minutes;

        dc.Add(ConnectionWithField, hours + minutes);
        }
        else 
        {
          dc.Add(ConnectionWithField, dateTimePicker.Value);
        }
        return dc;
      }
      return null;
    }
    //--------------------------------------------------------------------------
    public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
    {
      if(values != null)
      {
        if (values.Get(ConnectionWithField).Type == DataCollection.DataFieldType.DataFieldString)
        {
          // Only four-character strings are applied, so "1430" becomes 14:30 on 1 January 2000.
          // Other lengths leave the picker unchanged. Non-digit or out-of-range parts make
          // int.Parse or the DateTime constructor throw.
          if (values.Get(ConnectionWithField).Value.ToString().Length == 4)
          {
            string tmp = values.Get(ConnectionWithField).Value.ToString();
            string h = tmp.Substring(0, 2);
            string m = tmp.Substring(2, 2);
            DateTime dt = new DateTime(2000, 1, 1, int.Parse(h), int.Parse(m), 0);
            dateTimePicker.Value = dt;
          }
        }
        else
        {
          // Any non-string field type is unboxed as DateTime. A null collection skips both
          // branches, and the method still returns true.
          dateTimePicker.Value = (DateTime)values.Get(ConnectionWithField).Value;
        }
      }
      return true;
    }
    #endregion Overrides
    //--------------------------------------------------------------------------
    public void setHHMMTimeFormat()
    {
      dateTimePicker.Format = DateTimePickerFormat.Custom;
      dateTimePicker.CustomFormat = "HH mm";
    }

    //--------------------------------------------------------------------------
    public void setConnectionWithField(string connectionWithValue)
    {
      ConnectionWithField = connectionWithValue;
    }

    //--------------------------------------------------------------------------
  }//end of: public partial class TimeUC.
}//end of: namespace ComponentsLib.DesignUserControls.
