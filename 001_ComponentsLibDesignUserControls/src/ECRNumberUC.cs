/*
 * Edits one ECR number with a spinner and moves it between the spinner and a DataCollection entry
 * named EcrID. The encoding depends on GlobalSettings.packetId. For the P#00 packet id the value
 * travels as an int. For any other id it travels as one character: a digit for 0 to 9, and a
 * letter counting up from A for 10 and above.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TypesLib;


namespace ComponentsLib.DesignUserControls {
    public class ECRNumberUC : SuperUserCtrl {
        private Label label2;
        private NumericUpDown numericUpDown1;
        private IContainer components = null;

        public ECRNumberUC() {
            InitializeComponent();
            xmlName = this.Name;
            // The upper bound is raised from the designer's 41 to 999 only when one specific
            // device name is selected.
            if(GlobalSettings.selectedDeviceName.Equals("Vega Taxi Online 3.0"))
                numericUpDown1.Maximum = 999;
        }

        public override DataCollection GetValues( DataExchangeType exchangeType, bool firstRead ) {
            char resEcrChar = '0';
            int resEcrID = 0;

            DataCollection dc = new DataCollection();
            if( firstRead ) {
                if( GlobalSettings.packetId.Equals( "P#00" ) ) {
                    resEcrID = Convert.ToInt32( numericUpDown1.Value );
                }
                else {
                    if( numericUpDown1.Value < 10 ) {
                        // For the single-character encoding, 7 becomes '7' (48 + 7) and 12 becomes
                        // 'C' (65 + 12 - 10).
                        resEcrChar = (char)(48 + numericUpDown1.Value);
                    }
                    else {
                        resEcrChar = (char)(65 + numericUpDown1.Value - 10);
                    }
                }

                if( GlobalSettings.packetId.Equals( "P#00" ) ) dc.Add( "EcrID", resEcrID );
                else dc.Add( "EcrID", resEcrChar );

                return dc;
            }
            else {
                // Only the first read yields data; any later read returns null.
                return null;
            }
        }

        public override bool SetValues( DataCollection values, DataExchangeType dataExchangeType, bool firstWrite ) {
            if( values != null ) {
                if( GlobalSettings.packetId.Equals( "P#00" ) ) {
                    int value = Int32.Parse( values.Get( "EcrID" ).Value.ToString() );
                    numericUpDown1.Value = value;
                }
                else if( values.Get( "EcrID" ).Value.ToString() != "" ) {
                    // Decodes the first non-space character back to a number: 'C' is 67, so 67 -
                    // 65 + 10 gives 12, and '7' is 55, so 55 - 48 gives 7.
                    char resE = values.Get( "EcrID" ).Value.ToString().Trim()[0];
                    int resInt = 0;

                    if( resE >= 65 ) {
                        resInt = resE - 65 + 10;
                    }
                    else {
                        resInt = resE - 48;
                    }

                    numericUpDown1.Value = resInt;
                }
            }

            return true;
        }

        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( ECRNumberUC ) );
            this.label2 = new Label();
            this.numericUpDown1 = new NumericUpDown();
            ( (ISupportInitialize)( this.numericUpDown1 ) ).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // numericUpDown1
            // 
            resources.ApplyResources( this.numericUpDown1, "numericUpDown1" );
            this.numericUpDown1.Maximum = new decimal( new int[] { 41, 0, 0, 0 } );
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Tag = " ";
            this.numericUpDown1.Value = new decimal( new int[] { 1, 0, 0, 0 } );
            // 
            // ECRNumberUC
            // 
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.numericUpDown1 );
            this.Controls.Add( this.label2 );
            this.Name = "ECRNumberUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex( this.label2, 0 );
            this.Controls.SetChildIndex( this.numericUpDown1, 0 );
            ( (ISupportInitialize)( this.numericUpDown1 ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
