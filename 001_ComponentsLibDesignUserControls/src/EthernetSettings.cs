/*
 * Edits four network parameters (address, mask, gateway and DNS) as free text. It passes them
 * unchanged to and from a DataCollection, with no format check.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TypesLib;

namespace ComponentsLib.DesignUserControls {
    public class EthernetSettings : SuperUserCtrl {
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox addressTextBox;
        private TextBox maskTextBox;
        private TextBox gateTextBox;
        private TextBox dnsTextBox;
        private IContainer components = null;

        public EthernetSettings() {
            InitializeComponent();
            xmlName = this.Name;
        }

        /// <summary>
        /// Clears all four boxes, so the next GetValues sends empty strings.
        /// </summary>
        public override void DeleteAllClicked() {
            addressTextBox.Text = "";
            maskTextBox.Text = "";
            gateTextBox.Text = "";
            dnsTextBox.Text = "";
        }

        public override bool SetValues( DataCollection values, DataExchangeType dataExchangeType, bool firstWrite ) {
            if( values != null ) {
                // Every key is read, so the incoming collection is expected to carry all four.
                String address = values.Get( "Address" ).Value.ToString();
                String mask = values.Get( "Mask" ).Value.ToString();
                String gate = values.Get( "Gate" ).Value.ToString();
                String dns = values.Get( "DNS" ).Value.ToString();

                addressTextBox.Text = address;
                maskTextBox.Text = mask;
                gateTextBox.Text = gate;
                dnsTextBox.Text = dns;
            }

            return true;
        }

        public override DataCollection GetValues( DataExchangeType exchangeType, bool firstRead ) {
            // Only the first read returns data: the four texts plus an empty Reserved entry. Later
            // reads return null.
            if( firstRead ) {
                DataCollection dc = new DataCollection();
                dc.Add( "Address", addressTextBox.Text );
                dc.Add( "Mask", maskTextBox.Text );
                dc.Add( "Gate", gateTextBox.Text );
                dc.Add( "DNS", dnsTextBox.Text );
                dc.Add( "Reserved", "" );
                return dc;
            }
            else return null;
        }

        /// <summary>
        /// The designer container is disposed only on an explicit Dispose; the base class then
        /// releases the control.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( EthernetSettings ) );
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.addressTextBox = new TextBox();
            this.maskTextBox = new TextBox();
            this.gateTextBox = new TextBox();
            this.dnsTextBox = new TextBox();
            this.SuspendLayout();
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
            // label4
            // 
            resources.ApplyResources( this.label4, "label4" );
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.Name = "label5";
            // 
            // addressTextBox
            // 
            resources.ApplyResources( this.addressTextBox, "addressTextBox" );
            this.addressTextBox.Name = "addressTextBox";
            // 
            // maskTextBox
            // 
            resources.ApplyResources( this.maskTextBox, "maskTextBox" );
            this.maskTextBox.Name = "maskTextBox";
            // 
            // gateTextBox
            // 
            resources.ApplyResources( this.gateTextBox, "gateTextBox" );
            this.gateTextBox.Name = "gateTextBox";
            // 
            // dnsTextBox
            // 
            resources.ApplyResources( this.dnsTextBox, "dnsTextBox" );
            this.dnsTextBox.Name = "dnsTextBox";
            // 
            // EthernetSettings
            // 
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.dnsTextBox );
            this.Controls.Add( this.gateTextBox );
            this.Controls.Add( this.maskTextBox );
            this.Controls.Add( this.addressTextBox );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.label2 );
            this.Name = "EthernetSettings";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex( this.label2, 0 );
            this.Controls.SetChildIndex( this.label3, 0 );
            this.Controls.SetChildIndex( this.label4, 0 );
            this.Controls.SetChildIndex( this.label5, 0 );
            this.Controls.SetChildIndex( this.addressTextBox, 0 );
            this.Controls.SetChildIndex( this.maskTextBox, 0 );
            this.Controls.SetChildIndex( this.gateTextBox, 0 );
            this.Controls.SetChildIndex( this.dnsTextBox, 0 );
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
