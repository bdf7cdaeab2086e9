namespace dalraRa.Reports
{
    partial class BenchmarkSelectTAImproved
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkSelectTAImproved));
            this.label1 = new System.Windows.Forms.Label();
            this.btAddOther = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbInputLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.label3 = new System.Windows.Forms.Label();
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.multiSelector = new dalraRa.Controls.MultiSelector();
            this.chkUseOnlineData = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btAddOther
            // 
            resources.ApplyResources(this.btAddOther, "btAddOther");
            this.btAddOther.Name = "btAddOther";
            this.btAddOther.UseVisualStyleBackColor = true;
            this.btAddOther.Click += new System.EventHandler(this.btAddOther_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmbInputLayer
            // 
            this.cmbInputLayer.BDSOnTop = false;
            this.cmbInputLayer.CanOpenFromFile = false;
            this.cmbInputLayer.DatasetType = ((dalraRa.Common.DatasetTypes)(4));
            this.cmbInputLayer.ExclusionItems = null;
            this.cmbInputLayer.ExpandGroupLayers = true;
            this.cmbInputLayer.FileType = 0;
            this.cmbInputLayer.Filter = 0;
            this.cmbInputLayer.HelpID = 0;
            this.cmbInputLayer.LayerComboName = null;
            resources.ApplyResources(this.cmbInputLayer, "cmbInputLayer");
            this.cmbInputLayer.Name = "cmbInputLayer";
            this.cmbInputLayer.NoneItemText = null;
            this.cmbInputLayer.SelectedIndex = -1;
            this.cmbInputLayer.SelectedPath = null;
            this.cmbInputLayer.ShowNoneValue = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // elementHost
            // 
            resources.ApplyResources(this.elementHost, "elementHost");
            this.elementHost.Name = "elementHost";
            this.elementHost.Child = this.multiSelector;
            // 
            // chkUseOnlineData
            // 
            resources.ApplyResources(this.chkUseOnlineData, "chkUseOnlineData");
            this.chkUseOnlineData.Name = "chkUseOnlineData";
            this.chkUseOnlineData.UseVisualStyleBackColor = true;
            // 
            // BenchmarkSelectTAImproved
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkUseOnlineData);
            this.Controls.Add(this.elementHost);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbInputLayer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btAddOther);
            this.Controls.Add(this.label1);
            this.Name = "BenchmarkSelectTAImproved";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btAddOther;
        private System.Windows.Forms.Label label2;
        private dalraRa.Controls.Controls.LayersComboboxCtrl cmbInputLayer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Integration.ElementHost elementHost;
        private dalraRa.Controls.MultiSelector multiSelector;
        private System.Windows.Forms.CheckBox chkUseOnlineData;
    }
}
