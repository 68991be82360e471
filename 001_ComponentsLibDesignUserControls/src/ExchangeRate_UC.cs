/*
 * Edits one exchange rate. The DataCollection holds it under EURExchangeRate as an integer scaled
 * by 10000, and the text box shows it with four decimals. SetValues divides the stored number down
 * for display, and GetValues turns the typed text back into the scaled integer.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using TypesLib;

namespace ComponentsLib.DesignUserControls {
    public class ExchangeRate_UC : SuperUserCtrl {
        private TextBox rateTextBox;
        private Label label2;
        private Label label1;
        private IContainer components = null;

        public ExchangeRate_UC() {
            InitializeComponent();
            xmlName = this.Name;
        }

        public override bool SetValues( DataCollection values, DataExchangeType dataExchangeType, bool firstWrite ) {
            decimal res = 0;
            if( values != null ) {
                string value = values.Get( "EURExchangeRate" ).Value.ToString();
                // Text that fails to parse with the current culture leaves res at 0, so the box
                // shows 0.0000. For example, 12345 becomes 1.2345.
                if (value.Length > 0) decimal.TryParse(value, out res);
                res /= 10000;

                this.rateTextBox.Text = res.ToString( "0.0000" );
            }
            return true;
        }

        public override DataCollection GetValues( DataExchangeType exchangeType, bool firstRead ) {
            decimal res = 0;
            if( firstRead ) {
                DataCollection dc = new DataCollection();

                if( this.rateTextBox.Text.Length > 0 ) {
                    NumberStyles style = NumberStyles.Number;
                    CultureInfo provider = CultureInfo.InvariantCulture;
                    string temp = this.rateTextBox.Text;
                    // Forces exactly four fractional digits after a comma, truncating rather than
                    // rounding: 1.234567 becomes 1,2345, 1.5 becomes 1,5000, and 3 becomes 3,0000.
                    temp = temp.Replace(".", ",");
                    int comma = temp.IndexOf( "," );
                    if( comma != -1 ) {
                        int lenght = temp.Length - comma - 1;
                        if( lenght > 4 ) {
                            temp = temp.Substring( 0, comma + 5 );
                        }
                        else {
                            for( int i = 0; i < 4 - lenght; i++ ) {
                                temp += "0";
                            }
                        }
                    }
                    else {
                        temp += ",0000";
                    }

                    // Under the invariant culture the comma is a group separator that
                    // NumberStyles.Number accepts. So 1,2345 parses as 12345, the scaled form that
                    // SetValues expects. A zero or unparsable result returns null.
                    decimal.TryParse( temp, style, provider, out res );
                    if( res == 0 )
                        return null;

                    string value = res.ToString();
                    // A scaled value longer than ten characters keeps only its last ten
                    // characters.
                    if (value.Length > 10)
                    {
                        decimal.TryParse(res.ToString().Substring(value.Length - 10, 10), style, provider, out res);
                    }
                }
                
                // Empty text skips the parsing above and sends 0. If Add throws OverflowException,
                // a resource message is shown and null is returned.
                try
                {
                    dc.Add("EURExchangeRate", res);
                    return dc;
                }
                catch (System.OverflowException ex)
                {
                    System.Console.Write(ex);
                    MessageBox.Show( Properties.Resources.OverflowExchange );
                    return null;
                }
            }
            else {
                return null;
            }
        }

        public override void DeleteAllClicked() {
            this.rateTextBox.Text = "";
        }

        public override bool ShouldPerformDropTable() {
            return true;
        }

        private void maskedTextBox1_MaskInputRejected( object sender, MaskInputRejectedEventArgs e ) {
        }

        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( ExchangeRate_UC ) );
            this.rateTextBox = new TextBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // rateTextBox
            // 
            resources.ApplyResources( this.rateTextBox, "rateTextBox" );
            this.rateTextBox.Name = "rateTextBox";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // ExchangeRate_UC
            // 
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.rateTextBox );
            this.Name = "ExchangeRate_UC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex( this.rateTextBox, 0 );
            this.Controls.SetChildIndex( this.label2, 0 );
            this.Controls.SetChildIndex( this.label1, 0 );
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
