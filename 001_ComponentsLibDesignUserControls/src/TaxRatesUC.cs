/*
 * Lets a user view and edit seven tax rates, A to G, and converts them between display text and
 * four-digit codes. SetValues reads each stored value, turns it into text with processValue and
 * sets the initialized flag. If no values have ever been loaded, it fills in defaults instead.
 * GetValues goes the other way, turning each box's text into a code with getStrRepresentation, or
 * sending the empty code for every rate during config init. A shared Validating handler checks
 * each entry before focus can leave the box.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using ComponentsLib.Properties;
using TypesLib;


namespace ComponentsLib.DesignUserControls
{
    public partial class TaxRatesUC : SuperUserCtrl
    {
        /// <summary>
        /// Kept from SetGlobalProviders; the multicast callback is what updateInDb calls.
        /// </summary>
        private GlobalDbDataAccess dbaCallback = null;
        private CallCallback multicastCallback = null;

        /// <summary>
        /// Stays false until SetValues gets a non-null collection; until then SetValues shows
        /// defaults and updateInDb does nothing.
        /// </summary>
        private bool initialized = false;

        public TaxRatesUC()
        {
            InitializeComponent();

            // Read after InitializeComponent, which sets Name, so xmlName gets "TaxRatesUC".
            xmlName = Name;

            // All seven boxes share one handler, which reads the text from sender, so the rules
            // for A apply to every rate.
            ptuACustomTextBox.Validating += ptuACustomTextBox_Validating;
            ptuBCustomTextBox.Validating += ptuACustomTextBox_Validating;
            ptuCCustomTextBox.Validating += ptuACustomTextBox_Validating;
            ptuDCustomTextBox.Validating += ptuACustomTextBox_Validating;
            ptuECustomTextBox.Validating += ptuACustomTextBox_Validating;
            ptuFCustomTextBox.Validating += ptuACustomTextBox_Validating;
            ptuGCustomTextBox.Validating += ptuACustomTextBox_Validating;

        }

        void ptuACustomTextBox_Validating(object sender, CancelEventArgs e)
        {
            // Dots become commas before matching, so "8.5" and "8,5" are checked alike; an empty
            // box skips the check.
            string s = ((TextBox)sender).Text.Replace(".", ",");

            if (s.Length > 0)
            {
                // Accepts one or two digits with an optional one- or two-digit fraction, such as
                // "23" or "5,5", or exactly ZW, zw, R, r, Z or z. "100", ",5" and "Zw" are
                // rejected.
                string regexString = @"^[0-9]{1,2}([\.\,][0-9]{1,2})?$" +
                    @"|(^ZW$)|(^zw$)" +
                    @"|(^R$)|(^r$)" +
                    @"|(^Z$)|(^z$)" +
                    @"|^$";

                Regex reg = new Regex(regexString);
                if (!reg.IsMatch(s))
                {
                    MessageBox.Show(Resources.PTUOutOfRange);
                    // Cancelling keeps focus in the box until the text matches.
                    e.Cancel = true;
                }

            }
        }

        #region overrides

        public override bool ShouldPerformDropTable()
        {
            return true;
        }

        /// <summary>
        /// Only the data access and multicast callbacks are stored; the config read and write
        /// delegates are not kept.
        /// </summary>
        public override void SetGlobalProviders(
          GlobalDbDataAccess dbaCallback,
          CallCallback multicastCallback,
          StoreValueInConfigDB storeValueInConfigDB,
          GetValueFromConfigDB getValueFromConfigDB
          )
        {
            this.dbaCallback = dbaCallback;
            this.multicastCallback = multicastCallback;
        }

        /// <summary>
        /// Clears the boxes only; GetValues will then send the empty code 9999 for every rate.
        /// </summary>
        public override void DeleteAllClicked()
        {
            setEmpty();
        }

        private void updateInDb()
        {
            // The multicast callback is only invoked after SetValues has loaded real values.
            if (initialized)
            {
                multicastCallback(this,
                  new DataExchangeIO(DataStorageTypeDef.Config,
                                     null,
                                     ""),
                  new DataExchangeIO(DataStorageTypeDef.Db,
                                     null,
                                     "0"),
                  DataExchangeType.FromUIToStorage,
                  TransmisionDataOperationType.Insert);
            }
        }

        /// <summary>
        /// Reads tax objects under keys A to G and converts each through processValue. A null
        /// collection leaves the boxes as they are once initialized, and shows setDefaultValues
        /// before that. It always returns true.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (values != null)
            {
                string taxValueA = ((tax)values.Get("A").Value).Value.ToString();
                string taxValueB = ((tax)values.Get("B").Value).Value.ToString();
                string taxValueC = ((tax)values.Get("C").Value).Value.ToString();
                string taxValueD = ((tax)values.Get("D").Value).Value.ToString();
                string taxValueE = ((tax)values.Get("E").Value).Value.ToString();
                string taxValueF = ((tax)values.Get("F").Value).Value.ToString();
                string taxValueG = ((tax)values.Get("G").Value).Value.ToString();

                ptuGCustomTextBox.Text = processValue(taxValueG);
                ptuFCustomTextBox.Text = processValue(taxValueF);
                ptuECustomTextBox.Text = processValue(taxValueE);
                ptuDCustomTextBox.Text = processValue(taxValueD);
                ptuCCustomTextBox.Text = processValue(taxValueC);
                ptuBCustomTextBox.Text = processValue(taxValueB);
                ptuACustomTextBox.Text = processValue(taxValueA);

                // Set after the boxes are filled, so later calls with null values no longer reset
                // them to defaults.
                initialized = true;
            }

            if (!initialized)
            {
                setDefaultValues();
            }

            return true;
        }

        private void setEmpty()
        {
            ptuACustomTextBox.Text = "";
            ptuBCustomTextBox.Text = "";
            ptuCCustomTextBox.Text = "";
            ptuDCustomTextBox.Text = "";
            ptuECustomTextBox.Text = "";
            ptuFCustomTextBox.Text = "";
            ptuGCustomTextBox.Text = "";
        }

        /// <summary>
        /// Default texts; once GetValues encodes them, "23" becomes 2300, "8" 0800, "5" 0500, the
        /// empty boxes 9999 and "ZW" 9899.
        /// </summary>
        private void setDefaultValues()
        {
            ptuACustomTextBox.Text = "23";
            ptuBCustomTextBox.Text = "8";
            ptuCCustomTextBox.Text = "5";
            ptuDCustomTextBox.Text = "";
            ptuECustomTextBox.Text = "";
            ptuFCustomTextBox.Text = "";
            ptuGCustomTextBox.Text = "ZW";
        }

        /// <summary>
        /// Inverse of getStrRepresentation: 9999, 9998, 9899 and 65535 become "", "R", "ZW" and
        /// "ZW". Other values are hundredths, because the number gets a comma two places from the
        /// right.
        /// </summary>
        private string processValue(string val)
        {
            if (val == "9999")
                return "";

            if (val == "9998")
                return "R";

            if (val == "9899")
                return "ZW";

            if (val == "65535")
                return "ZW";

            if (val == "0")
                return val;

            // Examples: "2300" gives "23,00", "800" gives "8,00", "50" gives "0,50" and "5" gives
            // "0,05". Any other length is returned unchanged.
            if (val.Length == 4)
            {
                string value = val.Insert(2, ",");
                return value;
            }

            if (val.Length == 3)
            {
                string value = val.Insert(1, ",");
                return value;
            }

            if (val.Length == 2)
            {
                string value = val.Insert(0, "0,");
                return value;
            }

            if (val.Length == 1)
            {
                string value = val.Insert(0, "0,0");
                return value;
            }

            return val;
        }

        /// <summary>
        /// ShutdownWrite never returns data, and a call that is not a first read returns null for
        /// any exchange type.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (exchangeType == DataExchangeType.ShutdownWrite)
                return null;

            // On the first config init read, every rate is sent as 9999, which processValue shows
            // as an empty box.
            if (exchangeType == DataExchangeType.Configinit)
            {
                if (firstRead)
                {
                    DataCollection ret = new DataCollection();

                    ret.Add("A", "9999");
                    ret.Add("B", "9999");
                    ret.Add("C", "9999");
                    ret.Add("D", "9999");
                    ret.Add("E", "9999");
                    ret.Add("F", "9999");
                    ret.Add("G", "9999");

                    return ret;
                }
                else
                    return null;
            }
            else
            {

                // Otherwise, on the first read, each box's current text is encoded.
                if (firstRead)
                {
                    DataCollection ret = new DataCollection();

                    ret.Add("A", getStrRepresentation(ptuACustomTextBox.Text));
                    ret.Add("B", getStrRepresentation(ptuBCustomTextBox.Text));
                    ret.Add("C", getStrRepresentation(ptuCCustomTextBox.Text));
                    ret.Add("D", getStrRepresentation(ptuDCustomTextBox.Text));
                    ret.Add("E", getStrRepresentation(ptuECustomTextBox.Text));
                    ret.Add("F", getStrRepresentation(ptuFCustomTextBox.Text));
                    ret.Add("G", getStrRepresentation(ptuGCustomTextBox.Text));

                    return ret;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Turns display text into a four-digit string of hundredths. R gives 9998, ZW or Z gives
        /// 9899, empty gives 9999 and "0" stays "0".
        /// </summary>
        private string getStrRepresentation(string val)
        {
            // Upper-casing lets "zw" and "z" match the ZW test. Commas become dots, so the decimal
            // separator is found by IndexOf below.
            val = val.ToUpper();
            val = val.Replace(",", ".");


            if (val == "r" || val == "R")
            {
                return "9998"; 
            }

            if (val == "ZW" || val == "Z")
            {
                return "9899"; 
            }

            if (val.Length == 0)
            {
                return "9999"; 
            }

            if (val == "0")
            {
                return "0";
            }


            // Without a separator, the digits count as whole units: "23" is padded to "2300", "8"
            // to "0800", and "12345" is cut to "1234".
            int ind = val.IndexOf(".");
            if (ind == -1)
            {
                if (val.Length > 4)
                {
                    val = val.Substring(0, 4);
                }

                if (val.Length == 3)
                {
                    val = val + "0";
                }

                if (val.Length == 2)
                {
                    val = val + "00";
                }

                if (val.Length == 1)
                {
                    val = "0" + val + "00";
                }
            }
            else
            {
                // Pads or trims so that exactly two digits come before the separator: ".5" becomes
                // "00.5", "5.5" becomes "05.5", and "123.45" drops its first digit to "23.45".
                switch (ind)
                {
                    case 0:
                        val = "00" + val;
                        break;
                    case 1:
                        val = "0" + val;
                        break;
                    case 2:
                        break;
                    default:
                        // Keeps the two digits just before the separator, so higher digits are
                        // lost.
                        val = val.Substring(ind - 2);
                        break;
                }

                val = val.Replace(".", "");


                if (val.Length > 4)
                {
                    val = val.Substring(0, 4);
                }

                // After the dot is removed, "055" is padded to "0550" (5,50), so the last two
                // digits are always hundredths.
                if (val.Length == 3)
                {
                    val = val + "0";
                }

                if (val.Length == 2)
                {
                    val = val + "00";
                }
            }

            // Text that does not parse, such as leftover letters, leaves conv at 0 and encodes as
            // "0000".
            decimal conv = 0;
            decimal.TryParse(val, out conv);

            if (conv < 0)
            {
                conv = 0;
            }

            // The cap keeps typed rates below the codes 9899, 9998 and 9999 that this method uses
            // for ZW, R and empty; for example "99,99" is stored as 9898.
            if (conv > 9898)
            {
                conv = 9898;
            }

            val = conv.ToString();

            // Parsing drops leading zeros ("0550" becomes 550), so zeros are put back to make four
            // digits, "0550".
            int numDigits = val.Length;
            for (int i = 0; i < (4 - numDigits); i++)
            {
                val = "0" + val;
            }

            return val;
        }
        #endregion

        private void ptuGCustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ptuACustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ptuBCustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ptuCCustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ptuDCustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ptuECustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ptuFCustomTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
        }
    }
}
