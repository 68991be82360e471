namespace ComponentsLib.DesignUserControls.ReportUCs
{
    partial class ReportCriteriaUC
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportCriteriaUC));
            this.radioButtonDates = new System.Windows.Forms.RadioButton();
            this.groupBoxDates = new System.Windows.Forms.GroupBox();
            this.labelDateStart = new System.Windows.Forms.Label();
            this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.labelDateStop = new System.Windows.Forms.Label();
            this.dateTimePickerStop = new System.Windows.Forms.DateTimePicker();
            this.radioButtonNumbers = new System.Windows.Forms.RadioButton();
            this.groupBoxNumbers = new System.Windows.Forms.GroupBox();
            this.labelNumberStart = new System.Windows.Forms.Label();
            this.numericUpDownStart = new System.Windows.Forms.NumericUpDown();
            this.labelNumberStop = new System.Windows.Forms.Label();
            this.numericUpDownStop = new System.Windows.Forms.NumericUpDown();
            this.groupBoxType = new System.Windows.Forms.GroupBox();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.groupBoxSequence = new System.Windows.Forms.GroupBox();
            this.checkBoxSequence = new System.Windows.Forms.CheckBox();
            this.groupBoxDates.SuspendLayout();
            this.groupBoxNumbers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStop)).BeginInit();
            this.groupBoxType.SuspendLayout();
            this.groupBoxSequence.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonDates
            // 
            resources.ApplyResources(this.radioButtonDates, "radioButtonDates");
            this.radioButtonDates.Checked = true;
            this.radioButtonDates.Name = "radioButtonDates";
            this.radioButtonDates.TabStop = true;
            // 
            // groupBoxDates
            // 
            resources.ApplyResources(this.groupBoxDates, "groupBoxDates");
            this.groupBoxDates.Controls.Add(this.dateTimePickerStop);
            this.groupBoxDates.Controls.Add(this.labelDateStop);
            this.groupBoxDates.Controls.Add(this.dateTimePickerStart);
            this.groupBoxDates.Controls.Add(this.labelDateStart);
            this.groupBoxDates.Name = "groupBoxDates";
            this.groupBoxDates.TabStop = false;
            // 
            // labelDateStart
            // 
            resources.ApplyResources(this.labelDateStart, "labelDateStart");
            this.labelDateStart.Name = "labelDateStart";
            // 
            // dateTimePickerStart
            // 
            resources.ApplyResources(this.dateTimePickerStart, "dateTimePickerStart");
            this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerStart.Name = "dateTimePickerStart";
            // 
            // labelDateStop
            // 
            resources.ApplyResources(this.labelDateStop, "labelDateStop");
            this.labelDateStop.Name = "labelDateStop";
            // 
            // dateTimePickerStop
            // 
            resources.ApplyResources(this.dateTimePickerStop, "dateTimePickerStop");
            this.dateTimePickerStop.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerStop.Name = "dateTimePickerStop";
            // 
            // radioButtonNumbers
            // 
            resources.ApplyResources(this.radioButtonNumbers, "radioButtonNumbers");
            this.radioButtonNumbers.Name = "radioButtonNumbers";
            // 
            // groupBoxNumbers
            // 
            resources.ApplyResources(this.groupBoxNumbers, "groupBoxNumbers");
            this.groupBoxNumbers.Controls.Add(this.numericUpDownStop);
            this.groupBoxNumbers.Controls.Add(this.labelNumberStop);
            this.groupBoxNumbers.Controls.Add(this.numericUpDownStart);
            this.groupBoxNumbers.Controls.Add(this.labelNumberStart);
            this.groupBoxNumbers.Name = "groupBoxNumbers";
            this.groupBoxNumbers.TabStop = false;
            // 
            // labelNumberStart
            // 
            resources.ApplyResources(this.labelNumberStart, "labelNumberStart");
            this.labelNumberStart.Name = "labelNumberStart";
            // 
            // numericUpDownStart
            // 
            resources.ApplyResources(this.numericUpDownStart, "numericUpDownStart");
            this.numericUpDownStart.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.numericUpDownStart.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownStart.Name = "numericUpDownStart";
            this.numericUpDownStart.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // labelNumberStop
            // 
            resources.ApplyResources(this.labelNumberStop, "labelNumberStop");
            this.labelNumberStop.Name = "labelNumberStop";
            // 
            // numericUpDownStop
            // 
            resources.ApplyResources(this.numericUpDownStop, "numericUpDownStop");
            this.numericUpDownStop.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.numericUpDownStop.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownStop.Name = "numericUpDownStop";
            this.numericUpDownStop.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // groupBoxType
            // 
            resources.ApplyResources(this.groupBoxType, "groupBoxType");
            this.groupBoxType.Controls.Add(this.comboBoxType);
            this.groupBoxType.Name = "groupBoxType";
            this.groupBoxType.TabStop = false;
            // 
            // comboBoxType
            // 
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.Items.AddRange(new object[] {
            resources.GetString("comboBoxType.Items"),
            resources.GetString("comboBoxType.Items1")});
            this.comboBoxType.Name = "comboBoxType";
            // 
            // groupBoxSequence
            // 
            resources.ApplyResources(this.groupBoxSequence, "groupBoxSequence");
            this.groupBoxSequence.Controls.Add(this.checkBoxSequence);
            this.groupBoxSequence.Name = "groupBoxSequence";
            this.groupBoxSequence.TabStop = false;
            // 
            // checkBoxSequence
            // 
            resources.ApplyResources(this.checkBoxSequence, "checkBoxSequence");
            this.checkBoxSequence.Checked = true;
            this.checkBoxSequence.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSequence.Name = "checkBoxSequence";
            // 
            // ReportCriteriaUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBoxSequence);
            this.Controls.Add(this.groupBoxType);
            this.Controls.Add(this.groupBoxNumbers);
            this.Controls.Add(this.radioButtonNumbers);
            this.Controls.Add(this.groupBoxDates);
            this.Controls.Add(this.radioButtonDates);
            this.Name = "ReportCriteriaUC";
            this.groupBoxDates.ResumeLayout(false);
            this.groupBoxDates.PerformLayout();
            this.groupBoxNumbers.ResumeLayout(false);
            this.groupBoxNumbers.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStop)).EndInit();
            this.groupBoxType.ResumeLayout(false);
            this.groupBoxSequence.ResumeLayout(false);
            this.groupBoxSequence.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton radioButtonDates;
        private System.Windows.Forms.GroupBox groupBoxDates;
        private System.Windows.Forms.Label labelDateStart;
        private System.Windows.Forms.DateTimePicker dateTimePickerStart;
        private System.Windows.Forms.Label labelDateStop;
        private System.Windows.Forms.DateTimePicker dateTimePickerStop;
        private System.Windows.Forms.RadioButton radioButtonNumbers;
        private System.Windows.Forms.GroupBox groupBoxNumbers;
        private System.Windows.Forms.Label labelNumberStart;
        private System.Windows.Forms.NumericUpDown numericUpDownStart;
        private System.Windows.Forms.Label labelNumberStop;
        private System.Windows.Forms.NumericUpDown numericUpDownStop;
        private System.Windows.Forms.GroupBox groupBoxType;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.GroupBox groupBoxSequence;
        private System.Windows.Forms.CheckBox checkBoxSequence;
    }
}
