/*
 * Edits one Ethernet service entry: a service picked from a four-item drop-down, a local port, a
 * remote host and port, TCP/IP or UDP, and two flags packed into one settings code. Changing the
 * service clears the fields through cleanForm and then shows the inputs that fit that service.
 * SetValues unpacks a DataCollection into the controls and GetValues packs them back. setSettings
 * and getSettingsInt are inverse mappings between the two check boxes and the settings code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using TypesLib;

namespace ComponentsLib.DesignUserControls {
    public class EthernetServiceSettingsUC : SuperUserCtrl {
        private ComboBox servIDComboBox;
        private NumericUpDown localPortNumericUpDown;
        private TextBox remoteHostTextBox;
        private NumericUpDown remotePortNumericUpDown;
        private CheckBox activeCheckBox;
        private CheckBox rs232CheckBox;
        private Label label2;
        private Label label3;
        private Label remoteHostLabel;
        private Label label5;
        private Label label6;
        private RadioButton tcpIPRadioButton;
        private RadioButton udpRadioButton;
        private Label label7;
        private IContainer components = null;

        public EthernetServiceSettingsUC() {
            InitializeComponent();

            xmlName = this.Name;
            // Selecting index 0 fires servIDComboBox_SelectedIndexChanged, which
            // InitializeComponent wires up. The form therefore starts cleared and laid out for the
            // first service, so this line must follow InitializeComponent.
            servIDComboBox.SelectedIndex = 0;
        }

        public override void DeleteAllClicked() {
        }

        public override bool SetValues( DataCollection values, DataExchangeType dataExchangeType, bool firstWrite ) {
            if( values != null ) {
                // These casts unbox, so each entry must hold a boxed int or an
                // InvalidCastException is thrown.
                int servID = (int)values.Get( "ServiceID" ).Value;
                int localPort = (int)values.Get( "LocalPort" ).Value;
                string remoteHost = values.Get( "RemoteHost" ).Value.ToString();
                int remotePort = (int)values.Get( "RemotePort" ).Value;
                int protocol = (int)values.Get( "Protocol" ).Value;
                int settings = (int)values.Get( "Settings" ).Value;

                // The service is chosen first because a change of index runs the change handler,
                // and its cleanForm call would wipe any fields already set. An index past the item
                // count falls back to 0.
                if( servID < servIDComboBox.Items.Count )
                    servIDComboBox.SelectedIndex = servID;
                else
                    servIDComboBox.SelectedIndex = 0;
                this.setSettings( settings );
                localPortNumericUpDown.Value = localPort;
                remoteHostTextBox.Text = remoteHost;
                remotePortNumericUpDown.Value = remotePort;
                // 0 checks TCP/IP and 1 checks UDP; any other value leaves the radio buttons as
                // they were.
                if( protocol == 0 )
                    tcpIPRadioButton.Checked = true;
                else if( protocol == 1 )
                    udpRadioButton.Checked = true;
            }

            return true;
        }

        /// <summary>
        /// Unpacks a settings code into the active and RS232 check boxes. An unknown code is
        /// reported in a message box and clears both boxes.
        /// </summary>
        private void setSettings( int settings ) {
            switch( settings ) {
                case (int)EthernetSettingsCode.EthernetSettings_NoActive_NoRS232:
                    activeCheckBox.Checked = false;
                    rs232CheckBox.Checked = false;
                    break;
                case (int)EthernetSettingsCode.EthernetSettings_Active_NoRS232:
                    activeCheckBox.Checked = true;
                    rs232CheckBox.Checked = false;
                    break;
                case (int)EthernetSettingsCode.EthernetSettings_NoActive_RS232:
                    activeCheckBox.Checked = false;
                    rs232CheckBox.Checked = true;
                    break;
                case (int)EthernetSettingsCode.EthernetSettings_Active_RS232:
                    activeCheckBox.Checked = true;
                    rs232CheckBox.Checked = true;
                    break;
                default:
                    MessageBox.Show( "Unknown settings configuration: " + settings );
                    activeCheckBox.Checked = false;
                    rs232CheckBox.Checked = false;
                    break;
            }
        }

        public override DataCollection GetValues( DataExchangeType exchangeType, bool firstRead ) {
            // An online-start exchange sends only the selected service index under "start"; any
            // other exchange sends the full record. Both return data only on the first read.
            if( exchangeType == DataExchangeType.DATA_EXCHANGE_ONLINE_START ) {
                if( firstRead ) {
                    DataCollection dc = new DataCollection();
                    dc.Add( "start", servIDComboBox.SelectedIndex );
                    return dc;
                }
                else return null;
            }
            else {
                if( firstRead ) {
                    DataCollection dc = new DataCollection();
                    dc.Add( "ServiceID", servIDComboBox.SelectedIndex );
                    // Hidden inputs are still read, so after a service change a hidden port is
                    // sent as the 0 that cleanForm left.
                    dc.Add( "LocalPort", (int)localPortNumericUpDown.Value );
                    string remoteHost = remoteHostTextBox.Text;
                    // An empty host is sent as a zero-filled dotted address, so the field is never
                    // blank.
                    if( remoteHost.Length == 0 ) remoteHost = "000.000.000.000";
                    dc.Add( "RemoteHost", remoteHost );
                    dc.Add( "RemotePort", (int)remotePortNumericUpDown.Value );
                    dc.Add( "Protocol", this.getProtocolInt() );
                    dc.Add( "Settings", this.getSettingsInt() );
                    dc.Add( "Reserved", "" );
                    return dc;
                }
                else return null;
            }
        }

        private int getProtocolInt() {
            // When neither button is checked, as after cleanForm, TCP/IP is reported.
            if( tcpIPRadioButton.Checked ) return (int)EthernetProtocol.EthernetProtocol_TCP_IP;
            else if( udpRadioButton.Checked ) return (int)EthernetProtocol.EthernetProtocol_UDP;
            else return (int)EthernetProtocol.EthernetProtocol_TCP_IP;
        }

        private int getSettingsInt() {
            // Both boxes checked gives the combined code. Otherwise RS232 alone is checked before
            // active alone, and neither box checked gives the no-active, no-RS232 code.
            if( activeCheckBox.Checked && rs232CheckBox.Checked ) {
                return (int)EthernetSettingsCode.EthernetSettings_Active_RS232;
            }
            else if( rs232CheckBox.Checked ) {
                return (int)EthernetSettingsCode.EthernetSettings_NoActive_RS232;
            }
            else if( activeCheckBox.Checked )
                return (int)EthernetSettingsCode.EthernetSettings_Active_NoRS232;
            else
                return (int)EthernetSettingsCode.EthernetSettings_NoActive_NoRS232;
        }

        /// <summary>
        /// Clears the form, then picks a layout. Index 0, unless its text matches the literal
        /// checked here, shows the local port plus UDP and RS232. Otherwise indices 0 to 2 show the
        /// remote host and port and hide the local port. Index 3 hides only the remote host and its
        /// label, so the port inputs keep whatever visibility the previous layout set. UDP and
        /// RS232 stay hidden in every layout except the first.
        /// </summary>
        private void servIDComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
            cleanForm();
            if( servIDComboBox.SelectedIndex == 0 && !servIDComboBox.Text.Equals( "Prot. Kasa-PC" ) ) {
                udpRadioButton.Visible = true;
                rs232CheckBox.Visible = true;
                remoteHostTextBox.Visible = false;
                remoteHostLabel.Visible = false;
                label5.Visible = false;
                remotePortNumericUpDown.Visible = false;
                localPortNumericUpDown.Visible = true;
                label3.Visible = true;
            }
            else {
                if( servIDComboBox.SelectedIndex == 0 || servIDComboBox.SelectedIndex == 1 || servIDComboBox.SelectedIndex == 2 ) {
                    localPortNumericUpDown.Visible = false;
                    label3.Visible = false;
                    remoteHostTextBox.Visible = true;
                    remoteHostLabel.Visible = true;
                    label5.Visible = true;
                    remotePortNumericUpDown.Visible = true;
                }
                else {
                    remoteHostTextBox.Visible = false;
                    remoteHostLabel.Visible = false;
                }
                udpRadioButton.Visible = false;
                rs232CheckBox.Visible = false;
            }
        }

        private void cleanForm() {
            // Resets values only, not visibility; 0 lies inside both ports' 0 to 65535 range.
            localPortNumericUpDown.Value = 0;
            remotePortNumericUpDown.Value = 0;
            remoteHostTextBox.Text = "";
            activeCheckBox.Checked = false;
            rs232CheckBox.Checked = false;

            tcpIPRadioButton.Checked = false;
            udpRadioButton.Checked = false;
        }

        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( EthernetServiceSettingsUC ) );
            this.servIDComboBox = new ComboBox();
            this.localPortNumericUpDown = new NumericUpDown();
            this.remoteHostTextBox = new TextBox();
            this.remotePortNumericUpDown = new NumericUpDown();
            this.activeCheckBox = new CheckBox();
            this.rs232CheckBox = new CheckBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.remoteHostLabel = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.tcpIPRadioButton = new RadioButton();
            this.udpRadioButton = new RadioButton();
            this.label7 = new Label();
            ( (ISupportInitialize)( this.localPortNumericUpDown ) ).BeginInit();
            ( (ISupportInitialize)( this.remotePortNumericUpDown ) ).BeginInit();
            this.SuspendLayout();
            // 
            // servIDComboBox
            // 
            resources.ApplyResources( this.servIDComboBox, "servIDComboBox" );
            this.servIDComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.servIDComboBox.FormattingEnabled = true;
            this.servIDComboBox.Items.AddRange( new object[] {
                resources.GetString( "servIDComboBox.Items" ),
                resources.GetString( "servIDComboBox.Items1" ),
                resources.GetString( "servIDComboBox.Items2" ),
                resources.GetString( "servIDComboBox.Items3" ) } );
            this.servIDComboBox.Name = "servIDComboBox";
            this.servIDComboBox.SelectedIndexChanged += new EventHandler( this.servIDComboBox_SelectedIndexChanged );
            // 
            // localPortNumericUpDown
            // 
            resources.ApplyResources( this.localPortNumericUpDown, "localPortNumericUpDown" );
            this.localPortNumericUpDown.Maximum = new decimal( new int[] { 65535, 0, 0, 0 } );
            this.localPortNumericUpDown.Name = "localPortNumericUpDown";
            // 
            // remoteHostTextBox
            // 
            resources.ApplyResources( this.remoteHostTextBox, "remoteHostTextBox" );
            this.remoteHostTextBox.Name = "remoteHostTextBox";
            // 
            // remotePortNumericUpDown
            // 
            resources.ApplyResources( this.remotePortNumericUpDown, "remotePortNumericUpDown" );
            this.remotePortNumericUpDown.Maximum = new decimal( new int[] { 65535, 0, 0, 0 } );
            this.remotePortNumericUpDown.Name = "remotePortNumericUpDown";
            // 
            // activeCheckBox
            // 
            resources.ApplyResources( this.activeCheckBox, "activeCheckBox" );
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.UseVisualStyleBackColor = true;
            // 
            // rs232CheckBox
            // 
            resources.ApplyResources( this.rs232CheckBox, "rs232CheckBox" );
            this.rs232CheckBox.Name = "rs232CheckBox";
            this.rs232CheckBox.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.Name = "label3";
            // 
            // remoteHostLabel
            // 
            resources.ApplyResources( this.remoteHostLabel, "remoteHostLabel" );
            this.remoteHostLabel.Name = "remoteHostLabel";
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources( this.label6, "label6" );
            this.label6.Name = "label6";
            // 
            // tcpIPRadioButton
            // 
            resources.ApplyResources( this.tcpIPRadioButton, "tcpIPRadioButton" );
            this.tcpIPRadioButton.Name = "tcpIPRadioButton";
            this.tcpIPRadioButton.TabStop = true;
            this.tcpIPRadioButton.UseVisualStyleBackColor = true;
            // 
            // udpRadioButton
            // 
            resources.ApplyResources( this.udpRadioButton, "udpRadioButton" );
            this.udpRadioButton.Name = "udpRadioButton";
            this.udpRadioButton.TabStop = true;
            this.udpRadioButton.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources( this.label7, "label7" );
            this.label7.Name = "label7";
            // 
            // EthernetServiceSettingsUC
            // 
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.label7 );
            this.Controls.Add( this.udpRadioButton );
            this.Controls.Add( this.tcpIPRadioButton );
            this.Controls.Add( this.label6 );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.remoteHostLabel );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.rs232CheckBox );
            this.Controls.Add( this.activeCheckBox );
            this.Controls.Add( this.remotePortNumericUpDown );
            this.Controls.Add( this.remoteHostTextBox );
            this.Controls.Add( this.localPortNumericUpDown );
            this.Controls.Add( this.servIDComboBox );
            this.Name = "EthernetServiceSettingsUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex( this.servIDComboBox, 0 );
            this.Controls.SetChildIndex( this.localPortNumericUpDown, 0 );
            this.Controls.SetChildIndex( this.remoteHostTextBox, 0 );
            this.Controls.SetChildIndex( this.remotePortNumericUpDown, 0 );
            this.Controls.SetChildIndex( this.activeCheckBox, 0 );
            this.Controls.SetChildIndex( this.rs232CheckBox, 0 );
            this.Controls.SetChildIndex( this.label2, 0 );
            this.Controls.SetChildIndex( this.label3, 0 );
            this.Controls.SetChildIndex( this.remoteHostLabel, 0 );
            this.Controls.SetChildIndex( this.label5, 0 );
            this.Controls.SetChildIndex( this.label6, 0 );
            this.Controls.SetChildIndex( this.tcpIPRadioButton, 0 );
            this.Controls.SetChildIndex( this.udpRadioButton, 0 );
            this.Controls.SetChildIndex( this.label7, 0 );
            ( (ISupportInitialize)( this.localPortNumericUpDown ) ).EndInit();
            ( (ISupportInitialize)( this.remotePortNumericUpDown ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
