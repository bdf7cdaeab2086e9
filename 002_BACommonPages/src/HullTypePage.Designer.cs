namespace dalraRa.CommonPages
{
    partial class HullTypePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HullTypePage));
            this.optSplines = new System.Windows.Forms.RadioButton();
            this.optSimple = new System.Windows.Forms.RadioButton();
            this.optComplex = new System.Windows.Forms.RadioButton();
            this.optDetailed = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkDonut = new System.Windows.Forms.CheckBox();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.bitmapPicBox = new System.Windows.Forms.PictureBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // optSplines
            // 
            resources.ApplyResources(this.optSplines, "optSplines");
            this.optSplines.Name = "optSplines";
            this.optSplines.CheckedChanged += new System.EventHandler(this.opt_CheckedChanged);
            // 
            // optSimple
            // 
            this.optSimple.Checked = true;
            resources.ApplyResources(this.optSimple, "optSimple");
            this.optSimple.Name = "optSimple";
            this.optSimple.TabStop = true;
            this.optSimple.CheckedChanged += new System.EventHandler(this.opt_CheckedChanged);
            // 
            // optComplex
            // 
            resources.ApplyResources(this.optComplex, "optComplex");
            this.optComplex.Name = "optComplex";
            this.optComplex.CheckedChanged += new System.EventHandler(this.opt_CheckedChanged);
            // 
            // optDetailed
            // 
            resources.ApplyResources(this.optDetailed, "optDetailed");
            this.optDetailed.Name = "optDetailed";
            this.optDetailed.CheckedChanged += new System.EventHandler(this.opt_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.chkDonut);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // chkDonut
            // 
            resources.ApplyResources(this.chkDonut, "chkDonut");
            this.chkDonut.Name = "chkDonut";
            this.chkDonut.CheckedChanged += new System.EventHandler(this.opt_CheckedChanged);
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.bitmapPicBox);
            this.groupBox.Controls.Add(this.hintLabel);
            this.groupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // bitmapPicBox
            // 
            resources.ApplyResources(this.bitmapPicBox, "bitmapPicBox");
            this.bitmapPicBox.Name = "bitmapPicBox";
            this.bitmapPicBox.TabStop = false;
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            this.hintLabel.Name = "hintLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // HullTypePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.optSplines);
            this.Controls.Add(this.optSimple);
            this.Controls.Add(this.optComplex);
            this.Controls.Add(this.optDetailed);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel1);
            this.Name = "HullTypePage";
            this.panel1.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.RadioButton optSplines;
        private System.Windows.Forms.RadioButton optSimple;
        private System.Windows.Forms.RadioButton optComplex;
        private System.Windows.Forms.RadioButton optDetailed;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkDonut;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.PictureBox bitmapPicBox;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Label label1;
    }
}
