namespace ComponentsLib.DesignUserControls
{
    partial class FTPManagerOptions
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTPManagerOptions));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.stopTimeUC = new TimeUC();
            this.startTimeUC = new TimeUC();
            this.label10 = new System.Windows.Forms.Label();
            this.scheduleConnectEveryNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.retryIntervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.retryCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.bit5CheckBox = new System.Windows.Forms.CheckBox();
            this.bit4CheckBox = new System.Windows.Forms.CheckBox();
            this.bit3CheckBox = new System.Windows.Forms.CheckBox();
            this.bit2CheckBox = new System.Windows.Forms.CheckBox();
            this.bit1CheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.reportOptionsTriStateTreeView = new My.Examples.UserControls.TriStateTreeView();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.dbSendTriStateTreeView = new My.Examples.UserControls.TriStateTreeView();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scheduleConnectEveryNumericUpDown)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.retryIntervalNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.retryCountNumericUpDown)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.stopTimeUC);
            this.groupBox1.Controls.Add(this.startTimeUC);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.scheduleConnectEveryNumericUpDown);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // stopTimeUC
            // 
            resources.ApplyResources(this.stopTimeUC, "stopTimeUC");
            this.stopTimeUC.ConnectionWithField = "";
            this.stopTimeUC.Description = "";
            this.stopTimeUC.ExcludeWhenSending = false;
            this.stopTimeUC.InDesignMode = false;
            this.stopTimeUC.IsMasterDataSource = false;
            this.stopTimeUC.Name = "stopTimeUC";
            this.stopTimeUC.PacketsForDataExchange = null;
            this.stopTimeUC.PropertiesObject = null;
            this.stopTimeUC.X = 92;
            this.stopTimeUC.Y = 50;
            // 
            // startTimeUC
            // 
            resources.ApplyResources(this.startTimeUC, "startTimeUC");
            this.startTimeUC.ConnectionWithField = "";
            this.startTimeUC.Description = "";
            this.startTimeUC.ExcludeWhenSending = false;
            this.startTimeUC.InDesignMode = false;
            this.startTimeUC.IsMasterDataSource = false;
            this.startTimeUC.Name = "startTimeUC";
            this.startTimeUC.PacketsForDataExchange = null;
            this.startTimeUC.PropertiesObject = null;
            this.startTimeUC.X = 92;
            this.startTimeUC.Y = 19;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // scheduleConnectEveryNumericUpDown
            // 
            resources.ApplyResources(this.scheduleConnectEveryNumericUpDown, "scheduleConnectEveryNumericUpDown");
            this.scheduleConnectEveryNumericUpDown.Name = "scheduleConnectEveryNumericUpDown";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.retryIntervalNumericUpDown);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.retryCountNumericUpDown);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.bit5CheckBox);
            this.groupBox2.Controls.Add(this.bit4CheckBox);
            this.groupBox2.Controls.Add(this.bit3CheckBox);
            this.groupBox2.Controls.Add(this.bit2CheckBox);
            this.groupBox2.Controls.Add(this.bit1CheckBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // retryIntervalNumericUpDown
            // 
            resources.ApplyResources(this.retryIntervalNumericUpDown, "retryIntervalNumericUpDown");
            this.retryIntervalNumericUpDown.Name = "retryIntervalNumericUpDown";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // retryCountNumericUpDown
            // 
            resources.ApplyResources(this.retryCountNumericUpDown, "retryCountNumericUpDown");
            this.retryCountNumericUpDown.Name = "retryCountNumericUpDown";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // bit5CheckBox
            // 
            resources.ApplyResources(this.bit5CheckBox, "bit5CheckBox");
            this.bit5CheckBox.Name = "bit5CheckBox";
            this.bit5CheckBox.UseVisualStyleBackColor = true;
            this.bit5CheckBox.CheckedChanged += new System.EventHandler(this.bit5CheckBox_CheckedChanged);
            // 
            // bit4CheckBox
            // 
            resources.ApplyResources(this.bit4CheckBox, "bit4CheckBox");
            this.bit4CheckBox.Name = "bit4CheckBox";
            this.bit4CheckBox.UseVisualStyleBackColor = true;
            this.bit4CheckBox.CheckedChanged += new System.EventHandler(this.bit4CheckBox_CheckedChanged);
            // 
            // bit3CheckBox
            // 
            resources.ApplyResources(this.bit3CheckBox, "bit3CheckBox");
            this.bit3CheckBox.Name = "bit3CheckBox";
            this.bit3CheckBox.UseVisualStyleBackColor = true;
            this.bit3CheckBox.CheckedChanged += new System.EventHandler(this.bit3CheckBox_CheckedChanged);
            // 
            // bit2CheckBox
            // 
            resources.ApplyResources(this.bit2CheckBox, "bit2CheckBox");
            this.bit2CheckBox.Name = "bit2CheckBox";
            this.bit2CheckBox.UseVisualStyleBackColor = true;
            this.bit2CheckBox.CheckedChanged += new System.EventHandler(this.bit2CheckBox_CheckedChanged);
            // 
            // bit1CheckBox
            // 
            resources.ApplyResources(this.bit1CheckBox, "bit1CheckBox");
            this.bit1CheckBox.Name = "bit1CheckBox";
            this.bit1CheckBox.UseVisualStyleBackColor = true;
            this.bit1CheckBox.CheckedChanged += new System.EventHandler(this.bit1CheckBox_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.reportOptionsTriStateTreeView);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // reportOptionsTriStateTreeView
            // 
            resources.ApplyResources(this.reportOptionsTriStateTreeView, "reportOptionsTriStateTreeView");
            this.reportOptionsTriStateTreeView.CheckBoxes = true;
            this.reportOptionsTriStateTreeView.Name = "reportOptionsTriStateTreeView";
            this.reportOptionsTriStateTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.reportOptionsTriStateTreeView_AfterCheck);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.dbSendTriStateTreeView);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // dbSendTriStateTreeView
            // 
            resources.ApplyResources(this.dbSendTriStateTreeView, "dbSendTriStateTreeView");
            this.dbSendTriStateTreeView.CheckBoxes = true;
            this.dbSendTriStateTreeView.Name = "dbSendTriStateTreeView";
            this.dbSendTriStateTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.dbSendTriStateTreeView_AfterCheck);
            // 
            // FTPManagerOptions
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "FTPManagerOptions";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.groupBox4, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scheduleConnectEveryNumericUpDown)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.retryIntervalNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.retryCountNumericUpDown)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown scheduleConnectEveryNumericUpDown;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox bit5CheckBox;
        private System.Windows.Forms.CheckBox bit4CheckBox;
        private System.Windows.Forms.CheckBox bit3CheckBox;
        private System.Windows.Forms.CheckBox bit2CheckBox;
        private System.Windows.Forms.CheckBox bit1CheckBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown retryIntervalNumericUpDown;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown retryCountNumericUpDown;
        private System.Windows.Forms.Label label11;
        private TimeUC stopTimeUC;
        private TimeUC startTimeUC;
        private System.Windows.Forms.GroupBox groupBox3;
        private My.Examples.UserControls.TriStateTreeView reportOptionsTriStateTreeView;
        private System.Windows.Forms.GroupBox groupBox4;
        private My.Examples.UserControls.TriStateTreeView dbSendTriStateTreeView;
    }
}
