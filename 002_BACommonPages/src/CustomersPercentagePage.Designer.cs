namespace dalraRa.CommonPages
{
    partial class CustomersPercentagePage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomersPercentagePage));
            this.ringPercentageControl = new dalraRa.Controls.Controls.RingRadiusesCtrl();
            this.label1 = new System.Windows.Forms.Label();
            this.lblPercentagePrompt = new System.Windows.Forms.Label();
            this.chkUseCentroids = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ringPercentageControl
            // 
            this.ringPercentageControl.FirstDefValue = "1";
            this.ringPercentageControl.HelpID = 0;
            resources.ApplyResources(this.ringPercentageControl, "ringPercentageControl");
            this.ringPercentageControl.Name = "ringPercentageControl";
            this.ringPercentageControl.Radii = ((System.Collections.ArrayList)(resources.GetObject("ringPercentageControl.Radii")));
            this.ringPercentageControl.RadioButtonsIndent = 0;
            this.ringPercentageControl.RingsInputStyle = 3;
            this.ringPercentageControl.SecondDefValue = "3";
            this.ringPercentageControl.ThirdDefValue = "5";
            this.ringPercentageControl.UsePercentageUnits = false;
            this.ringPercentageControl.OnRadiusSetChanged += new dalraRa.Controls.Controls.RingRadiusesCtrl.RadiusSetChanged(this.ringPercentageControl_OnRadiusSetChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblPercentagePrompt
            // 
            resources.ApplyResources(this.lblPercentagePrompt, "lblPercentagePrompt");
            this.lblPercentagePrompt.Name = "lblPercentagePrompt";
            // 
            // chkUseCentroids
            // 
            resources.ApplyResources(this.chkUseCentroids, "chkUseCentroids");
            this.chkUseCentroids.Name = "chkUseCentroids";
            // 
            // CustomersPercentagePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkUseCentroids);
            this.Controls.Add(this.lblPercentagePrompt);
            this.Controls.Add(this.ringPercentageControl);
            this.Controls.Add(this.label1);
            this.Name = "CustomersPercentagePage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.ringPercentageControl, 0);
            this.Controls.SetChildIndex(this.lblPercentagePrompt, 0);
            this.Controls.SetChildIndex(this.chkUseCentroids, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private dalraRa.Controls.Controls.RingRadiusesCtrl ringPercentageControl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblPercentagePrompt;
        private System.Windows.Forms.CheckBox chkUseCentroids;

    }
}
