namespace dalraRa.CommonPages
{
    partial class CLPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CLPage));
            this.label1 = new System.Windows.Forms.Label();
            this.cmbCustLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.chkUseSelectedOnly = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cmbCustLayer
            // 
            this.cmbCustLayer.BDSOnTop = false;
            this.cmbCustLayer.CanOpenFromFile = false;
            this.cmbCustLayer.DatasetType = dalraRa.Common.DatasetTypes.GeoFeatureLayer;
            ((dalraRa.Controls.SourceGroup)(this.cmbCustLayer)).ExclusionItems = null;
            this.cmbCustLayer.ExpandGroupLayers = true;
            this.cmbCustLayer.FileType = dalraRa.Controls.Controls.LayersComboboxCtrl.FileTypes.Esri;
            this.cmbCustLayer.Filter = dalraRa.Common.MetadataValues.LayerTypes.Unknown;
            this.cmbCustLayer.HelpID = 0;
            this.cmbCustLayer.LayerComboName = null;
            resources.ApplyResources(this.cmbCustLayer, "cmbCustLayer");
            this.cmbCustLayer.Name = "cmbCustLayer";
            ((dalraRa.Controls.SourceGroup)(this.cmbCustLayer)).NoneItemText = null;
            ((dalraRa.Controls.SourceGroup)(this.cmbCustLayer)).SelectedIndex = -1;
            ((dalraRa.Controls.SourceGroup)(this.cmbCustLayer)).SelectedPath = null;
            ((dalraRa.Controls.SourceGroup)(this.cmbCustLayer)).ShowNoneValue = false;
            this.cmbCustLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbCustLayer_OnSelectedDatasetChanged);
            // 
            // chkUseSelectedOnly
            // 
            resources.ApplyResources(this.chkUseSelectedOnly, "chkUseSelectedOnly");
            this.chkUseSelectedOnly.Name = "chkUseSelectedOnly";
            // 
            // CLPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbCustLayer);
            this.Controls.Add(this.chkUseSelectedOnly);
            this.Controls.Add(this.label1);
            this.Name = "CLPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.chkUseSelectedOnly, 0);
            this.Controls.SetChildIndex(this.cmbCustLayer, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label label1;
        private dalraRa.Controls.Controls.LayersComboboxCtrl cmbCustLayer;
        private System.Windows.Forms.CheckBox chkUseSelectedOnly;

    }
}
