/*
 * Shows FTP connection settings and converts them to and from a DataCollection keyed by field
 * names such as FTPServer, Active, ConnectionOptions and Options. SetValues reads the collection,
 * accepting the port as a string or an int and Active as an int or a Boolean, and fills the text
 * boxes, the check box and the radio buttons. The Options integer is split by setOptions into five
 * check boxes, one per low bit. GetValues builds the reverse collection only for a first non-READ
 * exchange, packing the radio buttons and bit check boxes back into integers.
 */
using System;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public partial class FTPManagerSettingsUC : SuperUserCtrl
    {

        public FTPManagerSettingsUC()
        {
            InitializeComponent();
            // For device names starting with either prefix, the fifth option box is hidden, but
            // setOptions still sets its Checked state and getOptions still reads it, so bit 16
            // passes through unchanged.
            if (GlobalSettings.selectedDeviceName.StartsWith("Soleo") || GlobalSettings.selectedDeviceName.StartsWith("Sento") )
            {
                bit5CheckBox.Visible = false;
            }
            // Name is assigned inside InitializeComponent, so this must come after that call.
            xmlName = Name;
        }

        /// <summary>
        /// Clearing the form has no effect here; the fields keep their values.
        /// </summary>
        public override void DeleteAllClicked()
        {
        }

        public override bool ShouldPerformDropTable()
        {            
            return true;
        }


        /// <summary>
        /// A null collection leaves the controls untouched; the result is true in every case.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (values != null)
            {
                String ftpServer = values.Get("FTPServer").Value.ToString();
                int port = 0;
                // An empty port string, or a value that is neither string nor Int32, leaves the
                // port at 0, which then shows as "0".
                if (values.Get("FTPPort").Value is string)
                {
                    if (values.Get("FTPPort").Value.ToString() != "")
                        port = int.Parse(values.Get("FTPPort").Value.ToString());
                }
                else if (values.Get("FTPPort").Value is Int32)
                {
                    port = (Int32)values.Get("FTPPort").Value;
                }
                
                Boolean active = false;
                // With an int field, only the value 1 means active. Any other number clears
                // the box.
                if (values.Get("Active").Type == DataCollection.DataFieldType.DataFieldInt)
                {
                    if ((int)values.Get("Active").Value == 1)
                        active = true;
                    else
                        active = false;
                }
                else
                {
                    active = (Boolean)values.Get("Active").Value;
                }

                String login = values.Get("Login").Value.ToString();
                String password = values.Get("Password").Value.ToString();
                String serverPath = values.Get("ServerPath").Value.ToString();

                int connectionOptions = (int)values.Get("ConnectionOptions").Value;

                int options = (int)values.Get("Options").Value;

                ftpServerTextBox.Text = ftpServer.Trim();
                ftpPortTextBox.Text = port.ToString().Trim();
                if (active)
                    activeCheckBox.Checked = true;
                else
                    activeCheckBox.Checked = false;
                loginTextBox.Text = login.Trim();
                passwordTextBox.Text = password.Trim();
                pathTextBox.Text = serverPath.Trim();
                // 0 selects dial-up and 1 selects Ethernet; any other value shows a message and
                // leaves both radio buttons as they were.
                if (connectionOptions == 0)
                    dialupRadioButton.Checked = true;
                else if (connectionOptions == 1)
                    ethernetRadioButton.Checked = true;
                else
                {
                    MessageBox.Show("Unknown options received: " + connectionOptions);
                }

                setOptions(options);
            }
            return true;
        }

        /// <summary>
        /// Each of the five low bits drives one check box, and every box is set or cleared, so
        /// earlier state never lingers. Example: options 5 (binary 101) checks bit1 and bit3 and
        /// clears the other three; bits above 16 are ignored.
        /// </summary>
        private void setOptions(int options)
        {
            if ((options & 1) > 0)
            {
                bit1CheckBox.Checked = true;
            }
            else
            {
                bit1CheckBox.Checked = false;
            }

            if ((options & 2) > 0)
            {
                bit2CheckBox.Checked = true;
            }
            else
            {
                bit2CheckBox.Checked = false;
            }

            if ((options & 4) > 0)
            {
                bit3CheckBox.Checked = true;
            }
            else
            {
                bit3CheckBox.Checked = false;
            }

            if ((options & 8) > 0)
            {
                bit4CheckBox.Checked = true;
            }
            else
            {
                bit4CheckBox.Checked = false;
            }

            if ((options & 16) > 0)
            {
                bit5CheckBox.Checked = true;
            }
            else
            {
                bit5CheckBox.Checked = false;
            }
        }
        private string getIntBinaryString(int n)
        {

            char[] b = new char[32];
            int pos = 31;
            int i = 0;
            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }

            return new string(b);
        }

        /// <summary>
        /// A READ exchange, or any call after the first read, yields null, so the settings are sent
        /// only once per exchange.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, Boolean firstRead)
        {
            if (exchangeType == DataExchangeType.READ)
            {
                return null;
            }
            else if (firstRead)
            {
                DataCollection values = new DataCollection();

                values.Add("FTPServer", ftpServerTextBox.Text);
                // The port is sent as the raw text of the box and is not parsed here.
                values.Add("FTPPort", ftpPortTextBox.Text);
                Boolean active = activeCheckBox.Checked;
                values.Add("Active", active);
                
                String login = loginTextBox.Text;
                String password = passwordTextBox.Text;
                String serverPath = pathTextBox.Text;

                values.Add("Login", loginTextBox.Text);
                values.Add("Password", passwordTextBox.Text);
                values.Add("ServerPath", pathTextBox.Text);
                values.Add("ConnectionOptions", getConnectionOptions());
                values.Add("Options", getOptions());
                // Reserved is always sent as an empty string.
                values.Add("Reserved", "");

                return values;
            }
            else 
                return null;
        }

        /// <summary>
        /// Any state other than Ethernet checked, including neither button checked, is reported as
        /// 0.
        /// </summary>
        private int getConnectionOptions()
        {
            if (ethernetRadioButton.Checked)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Builds a 32-character binary string with the last character as bit 1, then parses it in
        /// base 2. Example: bit1 and bit3 checked set b[31] and b[29], giving binary 101, which is
        /// 5. This mirrors setOptions.
        /// </summary>
        private int getOptions()
        {
            char[] b = new char[32];

            for (int i = 0; i < b.Length; ++i)
            {
                b[i] = '0';
            }

            if (bit1CheckBox.Checked)
                b[31] = '1';

            if (bit2CheckBox.Checked)
                b[30] = '1';

            if (bit3CheckBox.Checked)
                b[29] = '1';

            if (bit4CheckBox.Checked)
                b[28] = '1';

            if (bit5CheckBox.Checked)
                b[27] = '1';

            return Convert.ToInt16(new string(b), 2);
        }
    }
}
