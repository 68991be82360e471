/*
 * Presents a fixed two-item checked list and exchanges its state with the field named by
 * ConnectionWithField as an integer whose bit i mirrors item i. SetValues either clears the list
 * for multi-edit, fills it from InitialState for the synonym selector, or decodes a stored
 * integer. GetValues encodes the checks back. User clicks go through multicast, which marks the
 * value as changed and notifies the owner, while m_DisableChangeEvent silences that path during
 * programmatic updates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
  public partial class UC_Days_Checkbox : ComponentsLib.SuperUserCtrl
  {
    /// <summary>
    /// Holds the last encoded value, which setDecimalValueFromCheckBoxes rebuilds before each read.
    /// </summary>
    private int decimlValueOfCheckbox = 0;
    private int selected = 0;
    private int unselected = 0;
    private int total = 0;

    private long m_BitMask = 0;

    private string StringOfInts = "00000000";

    /// <summary>
    /// The check state given to every item when SetValues runs in synonym-selector mode.
    /// </summary>
    private bool m_InitialState = false;

    /// <summary>
    /// When true, encoding ignores the checks and always yields binary 10000000, that is 128.
    /// </summary>
    private bool m_Extended = false;
    //parameters specific for multi edit
    private bool multipleEditMode = false;
    /// <summary>
    /// Set by multicast after a user edit. In multi-edit mode GetValues returns null until this is
    /// true, so an untouched list reports nothing.
    /// </summary>
    private bool valueWasChanged = false;

    /// <summary>
    /// While true, multicast returns at once. SetValues raises it around its own check changes so
    /// that they are not reported as user edits.
    /// </summary>
    public bool m_DisableChangeEvent = false;
    //--------------------------------------------------------------------------
    public UC_Days_Checkbox()
    {
      InitializeComponent();
      this.StringOfInts = "00" + "0" + "0" + "0" + "0" + "0" + "0";
      this.prepareCheckBoxes();
    }

    //--------------------------------------------------------------------------
    private void prepareCheckBoxes()
    {
      string[] labels = { "bez potwierdzenia", "ustawienie zmiany"};
      string[] names = { "Monday", "Tuesday" };

      // Only the labels array becomes items, so Items.Count is 2 and the encoded value spans bits
      // 0 and 1.
      this.checkedListBox1.Items.AddRange(labels);
      this.total = this.checkedListBox1.Items.Count;
      this.checkedListBox1.CheckOnClick = true;

    }

    //--------------------------------------------------------------------------
    [Category("LorrerioProperties")]
    [Description("Bit mask to select/deselect")]
    public long BitSetMask
    {
      get { return m_BitMask; }
      set { m_BitMask = value; }
    }
    
    //--------------------------------------------------------------------------
    [Category("LorrerioProperties")]
    [Description("Initial value")]
    public Boolean InitialState
    {
      get { return m_InitialState; }
      set { m_InitialState = value; }
    }

    //--------------------------------------------------------------------------
    [Category("LorrerioProperties")]
    [Description("Extended")]
    public Boolean Extended
    {
      get { return m_Extended; }
      set { m_Extended = value; }
    }
    #region Overrides

    //--------------------------------------------------------------------------
    public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
    {
      // Multi-edit without a user change returns null before anything else, and error-message
      // exchanges never carry a value.
      if (multipleEditMode && !valueWasChanged) return null;

      if (exchangeType == DataExchangeType.detErrorMessages) return null;
      if (multipleEditMode && !valueWasChanged) return null;

      if (firstRead)
      {
        // The value is recomputed from the current checks at read time, so it reflects edits made
        // since the last SetValues.
        this.setDecimalValueFromCheckBoxes();
            DataCollection dc = new DataCollection();
            dc.Add(ConnectionWithField, this.decimlValueOfCheckbox);
            return dc;
      }
      return null;
    }
    //--------------------------------------------------------------------------
    public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
    {
      multipleEditMode = false;
      valueWasChanged = false;

      // Multi-edit unchecks every item and ignores values, so a later read only reports if the
      // user touched the list.
      if (dataExchangeType == DataExchangeType.detMultimodeEdit)
      {
        this.m_DisableChangeEvent = true;
          for (int i = 0; i < this.checkedListBox1.Items.Count; i++)
          {
              this.checkedListBox1.SetItemCheckState(i, CheckState.Unchecked);
          }
          this.m_DisableChangeEvent = false;
        multipleEditMode = true;
        return true;
      }
      else if (dataExchangeType == DataExchangeType.detSynonymSelector)
      {
          this.m_DisableChangeEvent = true;
          for (int i = 0; i < this.checkedListBox1.Items.Count; i++)
          {
              // Every item gets the same state, which is Checked when InitialState is true.
              CheckState check_state = this.InitialState ? CheckState.Checked : CheckState.Unchecked;
              this.checkedListBox1.SetItemCheckState(i, check_state);
          }
          this.m_DisableChangeEvent = false;
          return true;
      }
      else
      {
        // A normal write needs a non-null collection, an exchange that is not for error messages,
        // the first write, and a key for this field. If any of these is missing, it returns false
        // and leaves the checks as they were.
        if (values == null) return false;
        if (dataExchangeType == DataExchangeType.detErrorMessages) return false;

        if (firstWrite)
        {
          if (values.ContainsKey(this.ConnectionWithField))
          {
            this.m_DisableChangeEvent = true;
            for (int i = 0; i < this.checkedListBox1.Items.Count; i++)
            {
              // Bit i of the stored value sets item i, so 2 (binary 10) checks item 1 and unchecks
              // item 0. Value must be a boxed int for the unboxing cast.
              if ((((int)values.Get(this.ConnectionWithField).Value) & (1 << i)) != 0)
              {
                this.checkedListBox1.SetItemCheckState(i, CheckState.Checked);
                selected++;
              }
              else
              {
                this.checkedListBox1.SetItemCheckState(i, CheckState.Unchecked);
                unselected++;
              }
            }
            // Re-encoding right after decoding keeps decimlValueOfCheckbox in step with the list.
            // With Extended set, it becomes 128 instead.
            this.setDecimalValueFromCheckBoxes();
            this.setAllCheckboxes();
            this.m_DisableChangeEvent = false;
            return true;
          }
        }
      }
      return false;
    }

    #endregion Overrides
    //--------------------------------------------------------------------------
    private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Wired to both SelectedIndexChanged and ItemCheck. ItemCheck is raised before the item's
      // state changes, so the notification can come before the list shows the new check.
      setAllCheckboxes();
      multicast();
    }
    //--------------------------------------------------------------------------
    void setDecimalValueFromCheckBoxes()
    {
	    decimlValueOfCheckbox = 0;
	    string value_string = "";
        if (this.m_Extended)
        {
            value_string = "10000000";
        }
        else
        {
   	      // Each item's digit is prepended, so item 0 ends up as the rightmost, lowest bit. With
   	      // item 0 checked and item 1 not, the string goes "1" then "01", which parses to 1.
   	      for (int i = 0; i < this.checkedListBox1.Items.Count; i++) 
	      {
  	        if (this.checkedListBox1.GetItemCheckState(i) == CheckState.Checked) 
		    {
		      value_string = value_string.PadLeft(value_string.Length+1, '1');
		    }
		    else 
		    {
		      value_string = value_string.PadLeft(value_string.Length+1, '0');
		    }
	      }
        }
	    decimlValueOfCheckbox = Convert.ToInt32(value_string, 2);
    }
    //--------------------------------------------------------------------------
    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
        if (this.m_DisableChangeEvent) return;
      multicast();

      if (((CheckBox)sender).CheckState == CheckState.Checked)
      {
	      for (int i = 0; i<this.checkedListBox1.Items.Count; i++)
		  {
		    this.checkedListBox1.SetItemCheckState(i, CheckState.Checked);
		  }
      }
      else
      {
	      for (int i = 0; i<this.checkedListBox1.Items.Count; i++)
		  {
		    this.checkedListBox1.SetItemCheckState(i, CheckState.Unchecked);
		  }
      }
    }

    //--------------------------------------------------------------------------
    private void multicast()
    {
        // Returns early during programmatic updates, so SetValues never marks the value as
        // changed.
        if (this.m_DisableChangeEvent) return;
        valueWasChanged = true;        
        // Notifies the owner through the inherited multicastCallback with a stdUint32
        // value-changed event and an edit-request operation.
        multicastCallback(this, new DataExchangeIO(DataStorageTypeDef.stdUint32, DataExchangeEvents.deeValueChanged, ""), new DataExchangeIO(DataStorageTypeDef.stdNone, null, ""), DataExchangeType.detNone, TransmisionDataOperationType.odtEditRequest);
    }

    //--------------------------------------------------------------------------
    private void setAllCheckboxes()
    {
    }
    private void movePictureBox_Click(object sender, EventArgs e)
    {

    }
  }//end of: public partial class UC_Days_Checkbox.
}//end of: namespace ComponentsLib.DesignUserControls.
