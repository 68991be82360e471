namespace ComponentsLib.DesignUserControls {
    partial class TaxRatesUC {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaxRatesUC));
      this.ptuGCustomTextBox = new System.Windows.Forms.TextBox();
      this.ptuFCustomTextBox = new System.Windows.Forms.TextBox();
      this.ptuECustomTextBox = new System.Windows.Forms.TextBox();
      this.ptuDCustomTextBox = new System.Windows.Forms.TextBox();
      this.ptuCCustomTextBox = new System.Windows.Forms.TextBox();
      this.ptuBCustomTextBox = new System.Windows.Forms.TextBox();
      this.ptuACustomTextBox = new System.Windows.Forms.TextBox();
      this.labelG = new System.Windows.Forms.Label();
      this.labelA = new System.Windows.Forms.Label();
      this.labelF = new System.Windows.Forms.Label();
      this.labelD = new System.Windows.Forms.Label();
      this.labelE = new System.Windows.Forms.Label();
      this.labelC = new System.Windows.Forms.Label();
      this.labelB = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.label11 = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.labelEp = new System.Windows.Forms.Label();
      this.labelFp = new System.Windows.Forms.Label();
      this.labelGp = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label17 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // ptuGCustomTextBox
      // 
      resources.ApplyResources(this.ptuGCustomTextBox, "ptuGCustomTextBox");
      this.ptuGCustomTextBox.Name = "ptuGCustomTextBox";
      this.ptuGCustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuGCustomTextBox_KeyPress);
      // 
      // ptuFCustomTextBox
      // 
      resources.ApplyResources(this.ptuFCustomTextBox, "ptuFCustomTextBox");
      this.ptuFCustomTextBox.Name = "ptuFCustomTextBox";
      this.ptuFCustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuFCustomTextBox_KeyPress);
      // 
      // ptuECustomTextBox
      // 
      resources.ApplyResources(this.ptuECustomTextBox, "ptuECustomTextBox");
      this.ptuECustomTextBox.Name = "ptuECustomTextBox";
      this.ptuECustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuECustomTextBox_KeyPress);
      // 
      // ptuDCustomTextBox
      // 
      resources.ApplyResources(this.ptuDCustomTextBox, "ptuDCustomTextBox");
      this.ptuDCustomTextBox.Name = "ptuDCustomTextBox";
      this.ptuDCustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuDCustomTextBox_KeyPress);
      // 
      // ptuCCustomTextBox
      // 
      resources.ApplyResources(this.ptuCCustomTextBox, "ptuCCustomTextBox");
      this.ptuCCustomTextBox.Name = "ptuCCustomTextBox";
      this.ptuCCustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuCCustomTextBox_KeyPress);
      // 
      // ptuBCustomTextBox
      // 
      resources.ApplyResources(this.ptuBCustomTextBox, "ptuBCustomTextBox");
      this.ptuBCustomTextBox.Name = "ptuBCustomTextBox";
      this.ptuBCustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuBCustomTextBox_KeyPress);
      // 
      // ptuACustomTextBox
      // 
      resources.ApplyResources(this.ptuACustomTextBox, "ptuACustomTextBox");
      this.ptuACustomTextBox.Name = "ptuACustomTextBox";
      this.ptuACustomTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ptuACustomTextBox_KeyPress);
      // 
      // labelG
      // 
      resources.ApplyResources(this.labelG, "labelG");
      this.labelG.Name = "labelG";
      // 
      // labelA
      // 
      resources.ApplyResources(this.labelA, "labelA");
      this.labelA.Name = "labelA";
      // 
      // labelF
      // 
      resources.ApplyResources(this.labelF, "labelF");
      this.labelF.Name = "labelF";
      // 
      // labelD
      // 
      resources.ApplyResources(this.labelD, "labelD");
      this.labelD.Name = "labelD";
            // 
            // labelE
            // 
            resources.ApplyResources(this.labelE, "labelE");
            this.labelE.Name = "labelE";
            // 
            // labelC
            // 
            resources.ApplyResources(this.labelC, "labelC");
            this.labelC.Name = "labelC";
            // 
            // labelB
            // 
            resources.ApplyResources(this.labelB, "labelB");
            this.labelB.Name = "labelB";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // labelEp
            // 
            resources.ApplyResources(this.labelEp, "labelEp");
            this.labelEp.Name = "labelEp";
            // 
            // labelFp
            // 
            resources.ApplyResources(this.labelFp, "labelFp");
            this.labelFp.Name = "labelFp";
            // 
            // labelGp
            // 
            resources.ApplyResources(this.labelGp, "labelGp");
            this.labelGp.Name = "labelGp";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // TaxRatesUC
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label17);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.labelGp);
      this.Controls.Add(this.labelFp);
      this.Controls.Add(this.labelEp);
      this.Controls.Add(this.label12);
      this.Controls.Add(this.label11);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.labelG);
      this.Controls.Add(this.labelA);
      this.Controls.Add(this.labelF);
      this.Controls.Add(this.labelD);
      this.Controls.Add(this.labelE);
      this.Controls.Add(this.labelC);
      this.Controls.Add(this.labelB);
      this.Controls.Add(this.ptuGCustomTextBox);
      this.Controls.Add(this.ptuFCustomTextBox);
      this.Controls.Add(this.ptuECustomTextBox);
      this.Controls.Add(this.ptuDCustomTextBox);
      this.Controls.Add(this.ptuCCustomTextBox);
      this.Controls.Add(this.ptuBCustomTextBox);
      this.Controls.Add(this.ptuACustomTextBox);
      this.Name = "TaxRatesUC";
      this.X = 15;
      this.Y = 15;
      this.Controls.SetChildIndex(this.ptuACustomTextBox, 0);
      this.Controls.SetChildIndex(this.ptuBCustomTextBox, 0);
      this.Controls.SetChildIndex(this.ptuCCustomTextBox, 0);
      this.Controls.SetChildIndex(this.ptuDCustomTextBox, 0);
      this.Controls.SetChildIndex(this.ptuECustomTextBox, 0);
      this.Controls.SetChildIndex(this.ptuFCustomTextBox, 0);
      this.Controls.SetChildIndex(this.ptuGCustomTextBox, 0);
      this.Controls.SetChildIndex(this.labelB, 0);
      this.Controls.SetChildIndex(this.labelC, 0);
      this.Controls.SetChildIndex(this.labelE, 0);
      this.Controls.SetChildIndex(this.labelD, 0);
      this.Controls.SetChildIndex(this.labelF, 0);
      this.Controls.SetChildIndex(this.labelA, 0);
      this.Controls.SetChildIndex(this.labelG, 0);
      this.Controls.SetChildIndex(this.label9, 0);
      this.Controls.SetChildIndex(this.label10, 0);
      this.Controls.SetChildIndex(this.label11, 0);
      this.Controls.SetChildIndex(this.label12, 0);
      this.Controls.SetChildIndex(this.labelEp, 0);
      this.Controls.SetChildIndex(this.labelFp, 0);
      this.Controls.SetChildIndex(this.labelGp, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.label17, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox ptuGCustomTextBox;
        private System.Windows.Forms.TextBox ptuFCustomTextBox;
        private System.Windows.Forms.TextBox ptuECustomTextBox;
        private System.Windows.Forms.TextBox ptuDCustomTextBox;
        private System.Windows.Forms.TextBox ptuCCustomTextBox;
        private System.Windows.Forms.TextBox ptuBCustomTextBox;
        private System.Windows.Forms.TextBox ptuACustomTextBox;

        private System.Windows.Forms.Label labelG;
        private System.Windows.Forms.Label labelA;
        private System.Windows.Forms.Label labelF;
        private System.Windows.Forms.Label labelD;
        private System.Windows.Forms.Label labelE;
        private System.Windows.Forms.Label labelC;
        private System.Windows.Forms.Label labelB;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelEp;
        private System.Windows.Forms.Label labelFp;
        private System.Windows.Forms.Label labelGp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label2;
    }
}
