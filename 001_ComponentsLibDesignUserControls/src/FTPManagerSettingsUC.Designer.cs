namespace ComponentsLib.DesignUserControls
{
    partial class FTPManagerSettingsUC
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTPManagerSettingsUC));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ftpServerTextBox = new System.Windows.Forms.TextBox();
            this.ftpPortTextBox = new System.Windows.Forms.TextBox();
            this.loginTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.activeCheckBox = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.dialupRadioButton = new System.Windows.Forms.RadioButton();
            this.ethernetRadioButton = new System.Windows.Forms.RadioButton();
            this.bit1CheckBox = new System.Windows.Forms.CheckBox();
            this.bit2CheckBox = new System.Windows.Forms.CheckBox();
            this.bit3CheckBox = new System.Windows.Forms.CheckBox();
            this.bit4CheckBox = new System.Windows.Forms.CheckBox();
            this.bit5CheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // ftpServerTextBox
            // 
            resources.ApplyResources(this.ftpServerTextBox, "ftpServerTextBox");
            this.ftpServerTextBox.Name = "ftpServerTextBox";
            // 
            // ftpPortTextBox
            // 
            resources.ApplyResources(this.ftpPortTextBox, "ftpPortTextBox");
            this.ftpPortTextBox.Name = "ftpPortTextBox";
            // 
            // loginTextBox
            // 
            resources.ApplyResources(this.loginTextBox, "loginTextBox");
            this.loginTextBox.Name = "loginTextBox";
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Name = "passwordTextBox";
            // 
            // pathTextBox
            // 
            resources.ApplyResources(this.pathTextBox, "pathTextBox");
            this.pathTextBox.Name = "pathTextBox";
            // 
            // activeCheckBox
            // 
            resources.ApplyResources(this.activeCheckBox, "activeCheckBox");
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // dialupRadioButton
            // 
            resources.ApplyResources(this.dialupRadioButton, "dialupRadioButton");
            this.dialupRadioButton.Name = "dialupRadioButton";
            this.dialupRadioButton.TabStop = true;
            this.dialupRadioButton.UseVisualStyleBackColor = true;
            // 
            // ethernetRadioButton
            // 
            resources.ApplyResources(this.ethernetRadioButton, "ethernetRadioButton");
            this.ethernetRadioButton.Name = "ethernetRadioButton";
            this.ethernetRadioButton.TabStop = true;
            this.ethernetRadioButton.UseVisualStyleBackColor = true;
            // 
            // bit1CheckBox
            // 
            resources.ApplyResources(this.bit1CheckBox, "bit1CheckBox");
            this.bit1CheckBox.Name = "bit1CheckBox";
            this.bit1CheckBox.UseVisualStyleBackColor = true;
            // 
            // bit2CheckBox
            // 
            resources.ApplyResources(this.bit2CheckBox, "bit2CheckBox");
            this.bit2CheckBox.Name = "bit2CheckBox";
            this.bit2CheckBox.UseVisualStyleBackColor = true;
            // 
            // bit3CheckBox
            // 
            resources.ApplyResources(this.bit3CheckBox, "bit3CheckBox");
            this.bit3CheckBox.Name = "bit3CheckBox";
            this.bit3CheckBox.UseVisualStyleBackColor = true;
            // 
            // bit4CheckBox
            // 
            resources.ApplyResources(this.bit4CheckBox, "bit4CheckBox");
            this.bit4CheckBox.Name = "bit4CheckBox";
            this.bit4CheckBox.UseVisualStyleBackColor = true;
            // 
            // bit5CheckBox
            // 
            resources.ApplyResources(this.bit5CheckBox, "bit5CheckBox");
            this.bit5CheckBox.Name = "bit5CheckBox";
            this.bit5CheckBox.UseVisualStyleBackColor = true;
            // 
            // FTPManagerSettingsUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.bit5CheckBox);
            this.Controls.Add(this.bit4CheckBox);
            this.Controls.Add(this.bit3CheckBox);
            this.Controls.Add(this.bit2CheckBox);
            this.Controls.Add(this.bit1CheckBox);
            this.Controls.Add(this.ethernetRadioButton);
            this.Controls.Add(this.pathTextBox);
            this.Controls.Add(this.dialupRadioButton);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.activeCheckBox);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.loginTextBox);
            this.Controls.Add(this.ftpPortTextBox);
            this.Controls.Add(this.ftpServerTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Name = "FTPManagerSettingsUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.ftpServerTextBox, 0);
            this.Controls.SetChildIndex(this.ftpPortTextBox, 0);
            this.Controls.SetChildIndex(this.loginTextBox, 0);
            this.Controls.SetChildIndex(this.passwordTextBox, 0);
            this.Controls.SetChildIndex(this.activeCheckBox, 0);
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.dialupRadioButton, 0);
            this.Controls.SetChildIndex(this.pathTextBox, 0);
            this.Controls.SetChildIndex(this.ethernetRadioButton, 0);
            this.Controls.SetChildIndex(this.bit1CheckBox, 0);
            this.Controls.SetChildIndex(this.bit2CheckBox, 0);
            this.Controls.SetChildIndex(this.bit3CheckBox, 0);
            this.Controls.SetChildIndex(this.bit4CheckBox, 0);
            this.Controls.SetChildIndex(this.bit5CheckBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox ftpServerTextBox;
        private System.Windows.Forms.TextBox ftpPortTextBox;
        private System.Windows.Forms.TextBox loginTextBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.CheckBox activeCheckBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton dialupRadioButton;
        private System.Windows.Forms.RadioButton ethernetRadioButton;
        private System.Windows.Forms.CheckBox bit1CheckBox;
        private System.Windows.Forms.CheckBox bit2CheckBox;
        private System.Windows.Forms.CheckBox bit3CheckBox;
        private System.Windows.Forms.CheckBox bit4CheckBox;
        private System.Windows.Forms.CheckBox bit5CheckBox;
    }
}
