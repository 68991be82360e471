/*
 * Dialog that edits a CommunicationSettings object in place, showing only the panel for the
 * connection type stored under TYPE. LoadSettings must run before the form is shown: it stores the
 * object, picks the visible panel and fills its controls. OnShown then sizes the window to fit the
 * panels left visible. The apply button writes the controls back into the same object, sets
 * DialogResult to OK and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ServiceApp
{
    public partial class CommunicationSettingsForm : Form
    {
        /// <summary>
        /// Null until LoadSettings runs, and applyButton_Click dereferences it.
        /// </summary>
        CommunicationSettings settings;

        public CommunicationSettingsForm()
        {
            this.InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Sizing waits until the form is shown so that it uses the panel visibility chosen by
            // LoadSettings.
            this.updateFormSize();

        }

        public void LoadSettings(CommunicationSettings settings)
        {
            Properties.Settings properties = Properties.Settings.Default;
            this.settings = settings;
            switch (settings.getValue(CommunicationSettings.TYPE))
            {
                case CommunicationSettings.TYPE_SERIAL_PORT:
                    rsPanel.Visible = true;
                    ethPanel.Visible = false;
                    hubPanel.Visible = false;
                    this.speedComboBox.Text = settings.getValue(CommunicationSettings.BAUD_RATE);
                    this.portNameTextBox.Text = settings.getValue(CommunicationSettings.PORT);
                    // "Checked" matches the CheckState.ToString() text that applyButton_Click
                    // stores, and also the serial default value.
                    if (settings.getValue(CommunicationSettings.FLOW) == "Checked")
                        this.checkBoxFlowControll.Checked = true;
                    else
                        this.checkBoxFlowControll.Checked = false;
                    break;
                case CommunicationSettings.TYPE_ETHERNET:
                    rsPanel.Visible = false;
                    ethPanel.Visible = true;
                    hubPanel.Visible = false;
                    this.hostTextBox.Text = settings.getValue(CommunicationSettings.HOST);
                    // decimal.Parse throws on the empty string that getValue returns for a missing
                    // PORT. The Value setter throws if the number is outside 0 to 65535.
                    this.portNumericUpDown.Value = decimal.Parse(settings.getValue(CommunicationSettings.PORT));
                    break;
                case CommunicationSettings.TYPE_HUB:
                    this.rsPanel.Visible = false;
                    this.ethPanel.Visible = false;
                    this.hubPanel.Visible = true;
                    // If this text matches a list item, the combo box selects it and the
                    // SelectedIndexChanged handler overwrites the channel, link and ID fields. The
                    // three assignments after this line restore the stored values.
                    this.hubProfileComboBox.Text = settings.getValue(CommunicationSettings.PROFILE);
                    this.channelTextBox.Text = settings.getValue(CommunicationSettings.CHANNEL);
                    this.linkIDNumericUpDown.Value = decimal.Parse(settings.getValue(CommunicationSettings.ID));
                    this.linkTextBox.Text = settings.getValue(CommunicationSettings.LINK);
                    break;

            }
        }

        public CommunicationSettings Settings
        {
            get { return this.settings; }
        }

        private void hubProfileComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Profile index n gives channel and link names numbered n+1 and a link ID of n+1. For
            // example, index 2 gives "NSerwis-Kasy 3 channel" and ID 3.
            this.channelTextBox.Text = String.Format("NSerwis-Kasy {0} channel", hubProfileComboBox.SelectedIndex + 1);
            this.linkTextBox.Text = String.Format("NSerwis-Kasy {0} link", hubProfileComboBox.SelectedIndex + 1);
            this.linkIDNumericUpDown.Value = hubProfileComboBox.SelectedIndex + 1;
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            // Only the fields of the stored type are written back. TYPE, the serial PORT and the
            // master-mode box are not changed here.
            switch (settings.getValue(CommunicationSettings.TYPE))
            {
                case CommunicationSettings.TYPE_SERIAL_PORT:
                    settings.setValue(CommunicationSettings.BAUD_RATE, this.speedComboBox.Text);
                    settings.setValue(CommunicationSettings.FLOW, checkBoxFlowControll.CheckState.ToString());
                    break;
                case CommunicationSettings.TYPE_ETHERNET:
                    settings.setValue(CommunicationSettings.HOST, this.hostTextBox.Text);
                    settings.setValue(CommunicationSettings.PORT, this.portNumericUpDown.Value.ToString());
                    // The Ethernet host and port are also copied into the application settings,
                    // which setEthernetDefaults reads for devices other than "Next".
                    Properties.Settings.Default.IP = hostTextBox.Text;
                    string selected = TypesLib.GlobalSettings.selectedDeviceName;
                    Properties.Settings.Default.Port = this.portNumericUpDown.Value.ToString();
                    break;
                case CommunicationSettings.TYPE_HUB:
                    settings.setValue(CommunicationSettings.PROFILE, this.hubProfileComboBox.Text);
                    settings.setValue(CommunicationSettings.CHANNEL, this.channelTextBox.Text);
                    settings.setValue(CommunicationSettings.ID, this.linkIDNumericUpDown.Value.ToString());
                    settings.setValue(CommunicationSettings.LINK, this.linkTextBox.Text);
                    break;

            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void updateFormSize()
        {
            int height = 0;
            if (this.rsPanel.Visible)
                height = this.rsPanel.Height + this.flowLayoutPanel1.Margin.Top + this.flowLayoutPanel1.Margin.Bottom;
            if (this.ethPanel.Visible)
                height += this.ethPanel.Height + this.flowLayoutPanel1.Margin.Top + this.flowLayoutPanel1.Margin.Bottom;
            if (this.hubPanel.Visible)
                height += this.hubPanel.Height + this.flowLayoutPanel1.Margin.Top + this.flowLayoutPanel1.Margin.Bottom;
            height += this.panel1.Height + this.flowLayoutPanel1.Margin.Top + this.flowLayoutPanel1.Margin.Bottom;
            // Each visible panel adds its height plus flowLayoutPanel1's top and bottom margin.
            // For example, a 100-pixel serial panel, a 40-pixel button panel and margins of 3 give
            // 100+6+40+6 = 152.
            this.ClientSize = new Size(panel1.Width, height);

        }

    }
}
