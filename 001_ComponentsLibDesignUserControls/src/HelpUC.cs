namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// The quick-start page shown at every start and whenever no database is open. It exchanges
    /// no data with the device.
    /// </summary>
    public partial class HelpUC : SuperUserCtrl
    {
        public HelpUC()
        {
            InitializeComponent();
            xmlName = Name;
        }

        /// <summary>
        /// Ticks "don't show at startup", for when the program settings already say so.
        /// </summary>
        public void markCheckbox()
        {
            checkBoxDontShow.Checked = true;
        }
    }
}
