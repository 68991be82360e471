/*
 * Shows a drop-down of connection options for one COM port of the selected device, and converts
 * between the list position the user picks and the number exchanged through GetValues and
 * SetValues. When the control is built, the device name chooses a set of per-port dictionaries.
 * Each key is a list position allowed on that port and its value is the number that gets stored;
 * an empty dictionary allows every position and stores it unchanged. GetValues maps a position to
 * a number and SetValues maps a number back to a position. The selection handler rejects positions
 * the map does not allow, and the owner-draw handler greys them out. On every call the port is
 * found by matching ConnectionWithField against comNames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public class COMSettingsComboBox : SuperUserCtrl
    {
        #region variables

        /// <summary>
        /// Position i in this array pairs with comDict[i]. If ConnectionWithField matches none of
        /// these names, no lookup loop finds a port, so GetValues stores 0, SetValues and the
        /// selection handler select 0, and items are not drawn.
        /// </summary>
        private string[] comNames = { "COM1Device", "COM2Device", "COM3Device", "COM4Device", "COM5Device", "COM6Device", "COM7Device", "COM8Device", "COM9Device", "COM10Device" };
        /// <summary>
        /// Read once when the instance is created, so a later change of the selected device does
        /// not re-run the dictionary setup for this control.
        /// </summary>
        private string devName = GlobalSettings.selectedDeviceName;
        /// <summary>
        /// Per-port maps from list position (key) to stored number (value). Several of these can
        /// refer to the same instance; for Sento, com2Dict and com3Dict are com1Dict itself.
        /// </summary>
        private Dictionary<int, int> com1Dict;
        private Dictionary<int, int> com2Dict;
        private Dictionary<int, int> com3Dict;
        private Dictionary<int, int> com4Dict;
        private Dictionary<int, int> com5Dict;
        private Dictionary<int, int> com6Dict;
        private Dictionary<int, int> com7Dict;
        private Dictionary<int, int> com8Dict;
        private Dictionary<int, int> com9Dict;
        private Dictionary<int, int> com10Dict;

        /// <summary>
        /// Indexed like comNames and filled by initializeComLists, which replaces every null slot
        /// with an empty dictionary.
        /// </summary>
        private Dictionary<int, int>[] comDict;

        private string comName;
        /// <summary>
        /// Last list position the selection handler accepted; it is used to revert a pick that the
        /// port's map does not allow.
        /// </summary>
        private int prevIndex = 0;

        private System.Windows.Forms.ComboBox optionComboBox;
        private System.ComponentModel.IContainer components = null;

        #endregion
        
        public COMSettingsComboBox()
        {
            // InitializeComponent must run first. It creates optionComboBox, which
            // initializeComLists may refill, and it sets Name, which is then copied into xmlName.
            InitializeComponent();

            xmlName = this.Name;

            initializeComLists();
        }

        /// <summary>
        /// Builds the per-port maps for devName and gathers them into comDict. Devices not listed
        /// in the switch get empty maps for ports 1–7, so every position is allowed and stored
        /// unchanged there; ports 8–10 stay null until the loop at the end fills them.
        /// </summary>
        private void initializeComLists()
        {
            // get the connection name from comSelect
            comName = ConnectionWithField;

            // for Taxi e models change the combo box items
            if (devName.Equals("Taxi e") ||
                devName.Equals("TXe + Vega Taxi E 2.0"))
            {
                // For these two names the nineteen designer items are replaced with five resource
                // strings, so positions run 0–4. Neither name is a case in the switch, so the
                // default empty maps apply and the position is stored directly.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(COMSettingsComboBox));

                optionComboBox.Items.Clear();

                optionComboBox.Items.AddRange(new object[] {
                    resources.GetString("optionComboBox.Items"),
                    resources.GetString("optionComboBox.Items1"),
                    resources.GetString("optionComboBox.Items5"),
                    resources.GetString("optionComboBox.Items10"),
                    resources.GetString("optionComboBox.Items13")});
            }

            switch (devName)
            {
                case "Mała":
                case "Mała Plus E":
                case "Mała Plus E 3.0":
                case "Mała Plus":
                case "Lupo":
                case "Lupo E":
                    // Example: picking position 10 on COM1 stores 6, and a stored 6 selects
                    // position 10 again. Positions 6–9 and 11–18 are not keys, so they are greyed
                    // and rejected.
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2}, 
                        {3, 3}, 
                        {4, 4}, 
                        {5, 5}, 
                        {10, 6}
                    };

                    com2Dict = com1Dict;
                    break;

                case "Sento E":
                case "Sento E 2.0":
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2}, 
                        {3, 3}, 
                        {4, 4}, 
                        {5, 5}, 
                        {6, 6}, 
                        {10, 7}, 
                        {11, 8}, 
                        {12, 9}, 
                        {13, 10}, 
                        {14, 11}
                    };

                    com2Dict = com1Dict;

                    // COM3 allows only a subset of COM1's positions and stores the same numbers
                    // for them; for example, position 12 stores 9.
                    com3Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 7},    
                        {11, 8}, 
                        {12, 9}
                    };
                    break;

                case "Sento":
                    // Position 7 maps to 13, which is listed after 15 → 12, so the stored numbers
                    // do not follow position order. SetValues searches the values, so a stored 13
                    // still selects position 7.
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2}, 
                        {3, 3}, 
                        {4, 4}, 
                        {5, 5}, 
                        {6, 6}, 
                        {10, 7}, 
                        {11, 8}, 
                        {12, 9}, 
                        {13, 10}, 
                        {14, 11}, 
                        {15, 12},
                        {7, 13}
                    };

                    com2Dict = com1Dict;
                    com3Dict = com1Dict;
                    break;

                case "PS3000 NET":
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2}, 
                        {3, 3}, 
                        {4, 4}, 
                        {5, 5}, 
                        {6, 6}, 
                        {7, 7}, 
                        {8, 8}, 
                        {9, 9}, 
                        {10, 10}, 
                        {11, 11}, 
                        {12, 12}
                    };

                    com2Dict = com1Dict;
                    com3Dict = com1Dict;
                    com4Dict = com1Dict;

                    break;

                case "Sento LAN E":
                case "Sento LAN E 2.0":
                case "Sento Greece":
                case "Soleo LAN E":
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2}, 
                        {3, 3}, 
                        {4, 4}, 
                        {5, 5}, 
                        {6, 6}, 
                        {7, 7}, 
                        {8, 8}, 
                        {9, 9}, 
                        {10, 10}, 
                        {11, 11}, 
                        {12, 12}, 
                        {13, 13}, 
                        {14, 14}, 
                        {15, 15}, 
                        {16, 16}
                    };

                    com2Dict = com1Dict;
                    com3Dict = com1Dict;

                    // Ports 4 and 5 share this reduced map, while ports 1–3 share the full one.
                    com4Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 10}, 
                        {11, 11}, 
                        {12, 12}
                    };
                    com5Dict = com4Dict;

                    break;

                case "Sento By":
                    // The stored numbers skip 15: positions 15, 16 and 17 store 16, 17 and 18.
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2}, 
                        {3, 3}, 
                        {4, 4}, 
                        {5, 5}, 
                        {6, 6}, 
                        {7, 7}, 
                        {8, 8}, 
                        {9, 9}, 
                        {10, 10}, 
                        {11, 11}, 
                        {12, 12}, 
                        {13, 13}, 
                        {14, 14}, 
                        {15, 16}, 
                        {16, 17}, 
                        {17, 18}
                    };

                    com2Dict = com1Dict;
                    com3Dict = com1Dict;

                    com4Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 10}, 
                        {11, 11}, 
                        {12, 12}
                    };
                    com5Dict = com4Dict;

                    break;

                case "Soleo E Plus":
                case "Soleo Plus":
                case "Soleo":
                    // The empty maps leave COM1–COM5 unrestricted; only COM6 and COM7 are limited
                    // to positions 0, 1, 10, 11 and 12.
                    com1Dict = new Dictionary<int, int>();

                    com2Dict = new Dictionary<int, int>();

                    com3Dict = new Dictionary<int, int>();

                    com4Dict = new Dictionary<int, int>();

                    com5Dict = new Dictionary<int, int>();

                    com6Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 10}, 
                        {11, 11}, 
                        {12, 12} 
                    };

                    com7Dict = com6Dict;

                    break;

                case "Nano E":
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {2, 2},
                        {3, 3},
                        {4, 4},
                        {5, 5},
                        {10, 10}
                    };

                    com2Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {2, 2} 
                    };

                    com3Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {2, 2}
                    };

                   break;

                case "Nano E 3.0":
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {2, 2},
                        {3, 3},
                        {4, 4},
                        {5, 5},
                        {10, 10}
                    };

                    // On COM2 this device allows positions 3 and 10 but not 2, unlike Nano E,
                    // whose COM2 allows 0–2.
                    com2Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 10},
                        {3, 3}
                    };

                    com3Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {10, 10}
                    };

                    break;

                case "Nano E 4.0":
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {2, 2},
                        {3, 3},
                        {4, 4},
                        {5, 5},
                        {10, 10}
                    };

                    com2Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 10},
                        {3, 3}
                    };

                    com3Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {10, 10}
                    };

                    break;

                case "Nano Online 1.0":
                    // Position 15 is not a key, so it is greyed and rejected on all seven ports
                    // that share this map.
                    com1Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1},
                        {2, 2},
                        {3, 3},
                        {4, 4},
                        {5, 5},
                        {6, 6},
                        {7, 7},
                        {8, 8},
                        {9, 9},
                        {10, 10},
                        {11, 11},
                        {12, 12},
                        {13, 13},
                        {14, 14},
                        {16, 16},
                        {17, 17},
                        {18, 18}
                    };

                    com2Dict = com1Dict;
                    com3Dict = com1Dict;
                    com4Dict = com1Dict;
                    com5Dict = com1Dict;
                    com6Dict = com1Dict;
                    com7Dict = com1Dict;

                    break;

                case "Vega Taxi e":
                    // Only COM1 is restricted. Position 15 stores 0, and position 0 itself is not
                    // allowed, so a stored 0 selects position 15.
                    com1Dict = new Dictionary<int, int>()
                    {
                        {1, 1},
                        {15, 0},
                        {10, 2}
                    };

                    break;

                case "Vega Taxi Online 3.0":
                    // COM1 is not assigned here, so it becomes an empty, unrestricted map in the
                    // final loop. COM2–COM10 share this map; for example, position 13 stores 4 and
                    // position 4 stores 5.
                    com2Dict = new Dictionary<int, int>()
                    {
                        {0, 0}, 
                        {1, 1}, 
                        {10, 2}, 
                        {5, 3}, 
                        {13, 4}, 
                        {4, 5}, 
                        {16, 6}, 
                        {17, 7}, 
                        {18, 8}
                    };

                    com3Dict = com2Dict;
                    com4Dict = com2Dict;
                    com5Dict = com2Dict;
                    com6Dict = com2Dict;
                    com7Dict = com2Dict;
                    com8Dict = com2Dict;
                    com9Dict = com2Dict;
                    com10Dict = com2Dict;

                    break;

                default:
                    // Ports 8–10 are not assigned here and are filled by the loop below.
                    com1Dict = new Dictionary<int, int>();

                    com2Dict = new Dictionary<int, int>();

                    com3Dict = new Dictionary<int, int>();

                    com4Dict = new Dictionary<int, int>();

                    com5Dict = new Dictionary<int, int>();

                    com6Dict = new Dictionary<int, int>();

                    com7Dict = new Dictionary<int, int>();

                    break;
            }

            // Any slot whose field the chosen case did not assign is null at this point.
            comDict = new Dictionary<int, int> [] { com1Dict, com2Dict, com3Dict, com4Dict, com5Dict, com6Dict, com7Dict, com8Dict, com9Dict, com10Dict };

            // After this loop every slot holds a dictionary, so a lookup by port index always
            // finds one.
            for (int i = 0; i < comDict.Length; i++)
            {
                if (comDict[i] == null)
                    comDict[i] = new Dictionary<int, int>();
            }
        }

        #region SuperController implementaion

        /// <summary>
        /// Produces a value for this port only on the first read; later reads return null. The
        /// selected position is looked up as a key: an empty map passes it through unchanged, and a
        /// non-empty map without that key yields 0.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            // get the connection name from comSelect
            comName = ConnectionWithField;

            if (firstRead)
            {
                int newIndex = optionComboBox.SelectedIndex;
                int val = 0;
                DataCollection dc = new DataCollection();

                // Finds this control's port by name; if no name matches, val stays 0.
                for (int i = 0; i < comNames.Length; i++)
                {
                    if (comName.Equals(comNames[i]))
                    {
                        if (comDict[i] == null)
                            val = newIndex;
                        else if (comDict[i].Count == 0)
                            val = newIndex;
                        else if (comDict[i].ContainsKey(newIndex))
                            val = comDict[i][newIndex];
                        else
                            val = 0;

                        break;
                    }
                }

                // Panama E bypasses the dictionaries here too, so position 10 is stored as 6.
                if (devName.Equals("Panama E"))
                    val = (newIndex == 10) ? 6 : newIndex;

                // The entry is keyed by ConnectionWithField, the same key SetValues reads back.
                dc.Add(ConnectionWithField, val);

                return dc;
            }
            else
                return null;
        }

        /// <summary>
        /// Inverse of GetValues: turns a stored number back into a list position and selects it. A
        /// null collection selects position 0 and still reports success.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            // get the connection name from comSelect
            comName = ConnectionWithField;

            if (values == null)
            {
                optionComboBox.SelectedIndex = 0;
                return true;
            }
            else
            {
                int index = 0;
                // The stored object is unboxed straight to int. For Panama E, 6 selects position
                // 10 and any other number selects the same position, which mirrors GetValues.
                int newIndex = (int)values.Get(ConnectionWithField).Value;

                if (devName.Equals("Panama E"))
                {
                    switch (newIndex)
                    {
                        case 6: index = 10; break;
                        default: index = newIndex; break;
                    }
                }
                else
                {
                    for (int i = 0; i < comNames.Length; i++)
                    {
                        if (comName.Equals(comNames[i]))
                        {
                            if (comDict[i] == null)
                                index = newIndex;
                            else if (comDict[i].Count == 0)
                                index = newIndex;
                            else if (comDict[i].ContainsValue(newIndex))
                            {
                                // Reverse lookup by scanning the entries; for Mała, a stored 6
                                // yields position 10.
                                foreach (var item in comDict[i])
                                {
                                    if (item.Value == newIndex)
                                        index = item.Key;
                                }
                            }
                            else
                                index = 0;

                            break;
                        }
                    }
                }

                // When this changes the selection, SelectedIndexChanged runs and checks the
                // position against the port's map again.
                optionComboBox.SelectedIndex = index;

                return true;
            }
        }

        #endregion

        // sets index based on connection type
        private void optionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int newIndex = 0;

            // get the connection name from comSelect
            comName = ConnectionWithField;

            // The handler is detached while it writes SelectedIndex back, because that write would
            // otherwise raise this event again and re-enter. It is reattached at the end.
            optionComboBox.SelectedIndexChanged -= new EventHandler(optionComboBox_SelectedIndexChanged);

            int selIndex = optionComboBox.SelectedIndex;

            // Only for Sento on COM2, and only when the combo box reports selected text, a warning
            // is shown; the selection itself is not blocked.
            if (comName.Equals( "COM2Device" ) &&
                devName.Equals("Sento"))
            {
                if (((ComboBox)sender).SelectionLength > 0)
                {
                    MessageBox.Show("The change may restart device!",  
                                    "Warning", 
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                }
            }

            for (int i = 0; i < comNames.Length; i++)
            {
                if (comName.Equals(comNames[i]))
                {
                    // A null map leaves newIndex at 0, which then selects position 0.
                    if (comDict[i] == null)
                        break;

                    // An empty map accepts any position; otherwise a position that is not a key
                    // reverts to prevIndex. Example for Mała on COM1: picking 7 while 10 was
                    // selected puts the list back at 10.
                    if (comDict[i].Count == 0)
                        newIndex = selIndex;
                    else if (comDict[i].ContainsKey(selIndex))
                        newIndex = selIndex;
                    else
                        newIndex = prevIndex;

                    break;
                }
            }
                
            optionComboBox.SelectedIndex = newIndex;
            // prevIndex changes only here, so it holds the last position this handler accepted,
            // including positions set through SetValues.
            prevIndex = newIndex;

            optionComboBox.SelectedIndexChanged += new EventHandler(optionComboBox_SelectedIndexChanged);
        }

        // blocks particiular combobox items depending on selected connection type
        private void optionComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can arrive with index -1, for example when nothing is selected; there is no
            // item to paint then.
            if (e.Index < 0)
                return;

            // get the connection name from comSelect
            comName = ConnectionWithField;

            // If no port name matches, nothing is drawn for the item.
            for (int i = 0; i < comNames.Length; i++)
            {
                if (comName.Equals(comNames[i]))
                {
                    if (comDict[i] == null)
                    {
                        e.DrawBackground();
                        e.Graphics.DrawString(optionComboBox.Items[e.Index].ToString(), optionComboBox.Font, Brushes.Black, e.Bounds);
                        e.DrawFocusRectangle();
                        break;
                    }

                    // Allowed positions get the normal background, black text and focus rectangle.
                    // Disallowed ones get only light-grey text, so they look disabled and show no
                    // highlight.
                    if (comDict[i].Count == 0 || comDict[i].ContainsKey(e.Index))
                    {
                        e.DrawBackground();
                        e.Graphics.DrawString(optionComboBox.Items[e.Index].ToString(), optionComboBox.Font, Brushes.Black, e.Bounds);
                        e.DrawFocusRectangle();
                    }
                    else
                    {
                        e.Graphics.DrawString(optionComboBox.Items[e.Index].ToString(), optionComboBox.Font, Brushes.LightGray, e.Bounds);
                    }

                    break;
                }
            }
        }

        #region Designer generated code

        /// <summary>
        /// When called with disposing true, this disposes the designer-tracked components, then
        /// lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OwnerDrawFixed hands all item painting to optionComboBox_DrawItem, and DropDownList
        /// limits input to the listed items. The nineteen items give positions 0–18, the range of
        /// keys the dictionaries use.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(COMSettingsComboBox));
            this.optionComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // optionComboBox
            // 
            this.optionComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.optionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.optionComboBox.FormattingEnabled = true;
            this.optionComboBox.Items.AddRange(new object[] {
            resources.GetString("optionComboBox.Items"),
            resources.GetString("optionComboBox.Items1"),
            resources.GetString("optionComboBox.Items2"),
            resources.GetString("optionComboBox.Items3"),
            resources.GetString("optionComboBox.Items4"),
            resources.GetString("optionComboBox.Items5"),
            resources.GetString("optionComboBox.Items6"),
            resources.GetString("optionComboBox.Items7"),
            resources.GetString("optionComboBox.Items8"),
            resources.GetString("optionComboBox.Items9"),
            resources.GetString("optionComboBox.Items10"),
            resources.GetString("optionComboBox.Items11"),
            resources.GetString("optionComboBox.Items12"),
            resources.GetString("optionComboBox.Items13"),
            resources.GetString("optionComboBox.Items14"),
            resources.GetString("optionComboBox.Items15"),
            resources.GetString("optionComboBox.Items16"),
            resources.GetString("optionComboBox.Items17"),
            resources.GetString("optionComboBox.Items18")});
            resources.ApplyResources(this.optionComboBox, "optionComboBox");
            this.optionComboBox.Name = "optionComboBox";
            this.optionComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.optionComboBox_DrawItem);
            this.optionComboBox.SelectedIndexChanged += new System.EventHandler(this.optionComboBox_SelectedIndexChanged);
            // 
            // COMSettingsComboBox
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.optionComboBox);
            this.Name = "COMSettingsComboBox";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.optionComboBox, 0);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
