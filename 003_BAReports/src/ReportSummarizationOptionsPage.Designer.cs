namespace dalraRa.Reports
{
    partial class ReportSummarizationOptionsPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportSummarizationOptionsPage));
            this.businessLayerPanel = new System.Windows.Forms.Panel();
            this.cmbBusinessLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.labelBusLayer = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_radioButtonIndividual = new System.Windows.Forms.RadioButton();
            this.m_radioButtonWholeLayer = new System.Windows.Forms.RadioButton();
            this.m_radioButtonBoth = new System.Windows.Forms.RadioButton();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.businessLayerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // businessLayerPanel
            // 
            this.businessLayerPanel.Controls.Add(this.cmbBusinessLayer);
            this.businessLayerPanel.Controls.Add(this.labelBusLayer);
            resources.ApplyResources(this.businessLayerPanel, "businessLayerPanel");
            this.businessLayerPanel.Name = "businessLayerPanel";
            // 
            // cmbBusinessLayer
            // 
            this.cmbBusinessLayer.BDSOnTop = false;
            this.cmbBusinessLayer.CanOpenFromFile = false;
            this.cmbBusinessLayer.DatasetType = dalraRa.Common.DatasetTypes.AgLayerAll;
            this.cmbBusinessLayer.ExclusionItems = null;
            this.cmbBusinessLayer.ExpandGroupLayers = true;
            this.cmbBusinessLayer.FileType = dalraRa.Common.FileType.Undefined;
            this.cmbBusinessLayer.Filter = dalraRa.Common.LayerFilter.None;
            this.cmbBusinessLayer.HelpID = 0;
            this.cmbBusinessLayer.LayerComboName = null;
            resources.ApplyResources(this.cmbBusinessLayer, "cmbBusinessLayer");
            this.cmbBusinessLayer.Name = "cmbBusinessLayer";
            this.cmbBusinessLayer.NoneItemText = null;
            this.cmbBusinessLayer.SelectedIndex = -1;
            this.cmbBusinessLayer.SelectedPath = null;
            this.cmbBusinessLayer.ShowNoneValue = false;
            // 
            // labelBusLayer
            // 
            resources.ApplyResources(this.labelBusLayer, "labelBusLayer");
            this.labelBusLayer.Name = "labelBusLayer";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_radioButtonIndividual
            // 
            resources.ApplyResources(this.m_radioButtonIndividual, "m_radioButtonIndividual");
            this.m_radioButtonIndividual.Name = "m_radioButtonIndividual";
            this.m_radioButtonIndividual.UseVisualStyleBackColor = true;
            this.m_radioButtonIndividual.CheckedChanged += new System.EventHandler(this.m_radioButton_CheckedChanged);
            // 
            // m_radioButtonWholeLayer
            // 
            resources.ApplyResources(this.m_radioButtonWholeLayer, "m_radioButtonWholeLayer");
            this.m_radioButtonWholeLayer.Name = "m_radioButtonWholeLayer";
            this.m_radioButtonWholeLayer.UseVisualStyleBackColor = true;
            this.m_radioButtonWholeLayer.CheckedChanged += new System.EventHandler(this.m_radioButton_CheckedChanged);
            // 
            // m_radioButtonBoth
            // 
            resources.ApplyResources(this.m_radioButtonBoth, "m_radioButtonBoth");
            this.m_radioButtonBoth.Name = "m_radioButtonBoth";
            this.m_radioButtonBoth.UseVisualStyleBackColor = true;
            this.m_radioButtonBoth.CheckedChanged += new System.EventHandler(this.m_radioButton_CheckedChanged);
            // 
            // ReportSummarizationOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_radioButtonBoth);
            this.Controls.Add(this.m_radioButtonWholeLayer);
            this.Controls.Add(this.m_radioButtonIndividual);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.businessLayerPanel);
            this.Name = "ReportSummarizationOptionsPage";
            this.Controls.SetChildIndex(this.groupBox, 0);
            this.Controls.SetChildIndex(this.businessLayerPanel, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.m_radioButtonIndividual, 0);
            this.Controls.SetChildIndex(this.m_radioButtonWholeLayer, 0);
            this.Controls.SetChildIndex(this.m_radioButtonBoth, 0);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.businessLayerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Panel businessLayerPanel;
        private System.Windows.Forms.Label labelBusLayer;
        private dalraRa.Controls.Controls.LayersComboboxCtrl cmbBusinessLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton m_radioButtonIndividual;
        private System.Windows.Forms.RadioButton m_radioButtonWholeLayer;
        private System.Windows.Forms.RadioButton m_radioButtonBoth;
    }
}
