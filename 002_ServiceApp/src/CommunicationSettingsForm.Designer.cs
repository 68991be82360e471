namespace ServiceApp
{
    partial class CommunicationSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationSettingsForm));
            this.ethPanel = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.hostTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.portNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.rsPanel = new System.Windows.Forms.Panel();
            this.checkBoxFlowControll = new System.Windows.Forms.CheckBox();
            this.portNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.speedComboBox = new System.Windows.Forms.ComboBox();
            this.serialSpeedLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.hubPanel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.linkTextBox = new System.Windows.Forms.TextBox();
            this.channelTextBox = new System.Windows.Forms.TextBox();
            this.linkIDNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.hubProfileComboBox = new System.Windows.Forms.ComboBox();
            this.masterModeCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.applyButton = new System.Windows.Forms.Button();
            this.ethPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.portNumericUpDown)).BeginInit();
            this.rsPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.hubPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.linkIDNumericUpDown)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ethPanel
            // 
            resources.ApplyResources(this.ethPanel, "ethPanel");
            this.ethPanel.Controls.Add(this.label6);
            this.ethPanel.Controls.Add(this.hostTextBox);
            this.ethPanel.Controls.Add(this.label5);
            this.ethPanel.Controls.Add(this.portNumericUpDown);
            this.ethPanel.Name = "ethPanel";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // hostTextBox
            // 
            resources.ApplyResources(this.hostTextBox, "hostTextBox");
            this.hostTextBox.Name = "hostTextBox";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // portNumericUpDown
            // 
            resources.ApplyResources(this.portNumericUpDown, "portNumericUpDown");
            this.portNumericUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.portNumericUpDown.Name = "portNumericUpDown";
            this.portNumericUpDown.Value = new decimal(new int[] { 5001, 0, 0, 0 });
            // 
            // rsPanel
            // 
            resources.ApplyResources(this.rsPanel, "rsPanel");
            this.rsPanel.Controls.Add(this.checkBoxFlowControll);
            this.rsPanel.Controls.Add(this.portNameTextBox);
            this.rsPanel.Controls.Add(this.label1);
            this.rsPanel.Controls.Add(this.speedComboBox);
            this.rsPanel.Controls.Add(this.serialSpeedLabel);
            this.rsPanel.Name = "rsPanel";
            // 
            // checkBoxFlowControll
            // 
            resources.ApplyResources(this.checkBoxFlowControll, "checkBoxFlowControll");
            this.checkBoxFlowControll.Name = "checkBoxFlowControll";
            this.checkBoxFlowControll.UseVisualStyleBackColor = true;
            // 
            // portNameTextBox
            // 
            resources.ApplyResources(this.portNameTextBox, "portNameTextBox");
            this.portNameTextBox.Name = "portNameTextBox";
            this.portNameTextBox.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // speedComboBox
            // 
            resources.ApplyResources(this.speedComboBox, "speedComboBox");
            this.speedComboBox.FormattingEnabled = true;
            this.speedComboBox.Items.AddRange(new object[] {
            resources.GetString("speedComboBox.Items"),
            resources.GetString("speedComboBox.Items1"),
            resources.GetString("speedComboBox.Items2"),
            resources.GetString("speedComboBox.Items3"),
            resources.GetString("speedComboBox.Items4"),
            resources.GetString("speedComboBox.Items5"),
            resources.GetString("speedComboBox.Items6"),
            resources.GetString("speedComboBox.Items7")});
            this.speedComboBox.Name = "speedComboBox";
            // 
            // serialSpeedLabel
            // 
            resources.ApplyResources(this.serialSpeedLabel, "serialSpeedLabel");
            this.serialSpeedLabel.Name = "serialSpeedLabel";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.ethPanel);
            this.flowLayoutPanel1.Controls.Add(this.rsPanel);
            this.flowLayoutPanel1.Controls.Add(this.hubPanel);
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // hubPanel
            // 
            resources.ApplyResources(this.hubPanel, "hubPanel");
            this.hubPanel.Controls.Add(this.label4);
            this.hubPanel.Controls.Add(this.label3);
            this.hubPanel.Controls.Add(this.label2);
            this.hubPanel.Controls.Add(this.linkTextBox);
            this.hubPanel.Controls.Add(this.channelTextBox);
            this.hubPanel.Controls.Add(this.linkIDNumericUpDown);
            this.hubPanel.Controls.Add(this.hubProfileComboBox);
            this.hubPanel.Controls.Add(this.masterModeCheckBox);
            this.hubPanel.Name = "hubPanel";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // linkTextBox
            // 
            resources.ApplyResources(this.linkTextBox, "linkTextBox");
            this.linkTextBox.Name = "linkTextBox";
            // 
            // channelTextBox
            // 
            resources.ApplyResources(this.channelTextBox, "channelTextBox");
            this.channelTextBox.Name = "channelTextBox";
            // 
            // linkIDNumericUpDown
            // 
            resources.ApplyResources(this.linkIDNumericUpDown, "linkIDNumericUpDown");
            this.linkIDNumericUpDown.Name = "linkIDNumericUpDown";
            // 
            // hubProfileComboBox
            // 
            resources.ApplyResources(this.hubProfileComboBox, "hubProfileComboBox");
            this.hubProfileComboBox.FormattingEnabled = true;
            this.hubProfileComboBox.Items.AddRange(new object[] {
            resources.GetString("hubProfileComboBox.Items"),
            resources.GetString("hubProfileComboBox.Items1"),
            resources.GetString("hubProfileComboBox.Items2"),
            resources.GetString("hubProfileComboBox.Items3"),
            resources.GetString("hubProfileComboBox.Items4"),
            resources.GetString("hubProfileComboBox.Items5"),
            resources.GetString("hubProfileComboBox.Items6"),
            resources.GetString("hubProfileComboBox.Items7"),
            resources.GetString("hubProfileComboBox.Items8")});
            this.hubProfileComboBox.Name = "hubProfileComboBox";
            this.hubProfileComboBox.SelectedIndexChanged += new System.EventHandler(this.hubProfileComboBox_SelectedIndexChanged);
            // 
            // masterModeCheckBox
            // 
            resources.ApplyResources(this.masterModeCheckBox, "masterModeCheckBox");
            this.masterModeCheckBox.Checked = true;
            this.masterModeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.masterModeCheckBox.Name = "masterModeCheckBox";
            this.masterModeCheckBox.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.applyButton);
            this.panel1.Name = "panel1";
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // CommunicationSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommunicationSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ethPanel.ResumeLayout(false);
            this.ethPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.portNumericUpDown)).EndInit();
            this.rsPanel.ResumeLayout(false);
            this.rsPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.hubPanel.ResumeLayout(false);
            this.hubPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.linkIDNumericUpDown)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel ethPanel;
        private System.Windows.Forms.Panel rsPanel;
        private System.Windows.Forms.ComboBox speedComboBox;
        private System.Windows.Forms.Label serialSpeedLabel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel hubPanel;
        private System.Windows.Forms.ComboBox hubProfileComboBox;
        private System.Windows.Forms.CheckBox masterModeCheckBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox portNameTextBox;
        private System.Windows.Forms.NumericUpDown linkIDNumericUpDown;
        private System.Windows.Forms.TextBox linkTextBox;
        private System.Windows.Forms.TextBox channelTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown portNumericUpDown;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox hostTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkBoxFlowControll;
    }
}
