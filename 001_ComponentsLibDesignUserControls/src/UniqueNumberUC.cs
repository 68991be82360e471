/*
 * Displays one identifier in a user control. A label whose settings come from resources sits
 * beside a second label, which SetValues fills with the trimmed "UniqueID" entry of a
 * DataCollection.
 */
using System.ComponentModel;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public class UniqueNumberUC : SuperUserCtrl
    {
        #region Constructors
        public UniqueNumberUC()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so xmlName takes the "UniqueNumberUC" name set there
            // rather than an empty or default name.
            xmlName = Name;
        }
        #endregion
        #region Public Methods
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            // With null values the label keeps its current text. True is returned either way, and
            // dataExchangeType and firstWrite are not read.
            if (values != null)
            {
                uniqueLabel.Text = values.Get("UniqueID").Value.ToString().Trim();
            }
            return true;
        }
        #endregion
        #region Protected Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Private Methods
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UniqueNumberUC));
            this.label1 = new Label();
            this.uniqueLabel = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uniqueLabel
            // 
            resources.ApplyResources(this.uniqueLabel, "uniqueLabel");
            this.uniqueLabel.Name = "uniqueLabel";
            // 
            // UniqueNumberUC
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uniqueLabel);
            this.Controls.Add(this.label1);
            this.Name = "UniqueNumberUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.uniqueLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #region Fields
        private Label label1;
        private Label uniqueLabel;
        private IContainer components = null;
        #endregion

    }
}
