using System;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// The device's basic system settings (A#17 and A#08): the print contrast of its printing
    /// mechanisms, in percent. A#17 devices have two mechanisms, A#08 devices one, so for A#08 the
    /// second contrast is hidden and not exchanged.
    /// </summary>
    public partial class SystemSettingsUC : SuperUserCtrl
    {
        private bool twoMechanisms;

        public SystemSettingsUC()
        {
            InitializeComponent();
            xmlName = Name;

            twoMechanisms = GlobalSettings.packetId.Equals("A#17");
            labelContrast2.Visible = twoMechanisms;
            numericUpDownContrast2.Visible = twoMechanisms;
        }

        /// <summary>
        /// Only the first read yields data.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (!firstRead)
                return null;

            DataCollection dc = new DataCollection();
            dc.Add("Contrast1", Convert.ToInt32(numericUpDownContrast1.Value));
            if (twoMechanisms)
                dc.Add("Contrast2", Convert.ToInt32(numericUpDownContrast2.Value));
            return dc;
        }

        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (values != null)
            {
                // The control throws if a value lies outside its Minimum..Maximum range.
                numericUpDownContrast1.Value = Convert.ToInt32(values.Get("Contrast1").Value);
                if (values.ContainsKey("Contrast2"))
                    numericUpDownContrast2.Value = Convert.ToInt32(values.Get("Contrast2").Value);
            }

            return true;
        }
    }
}
