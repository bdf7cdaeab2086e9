namespace dalraRa.Analysis
{
    partial class SelectTablePage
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTablePage));
            this.tradeAreaLayerCombobox = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.label1 = new System.Windows.Forms.Label();
            this.dataLayerCombobox = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.label2 = new System.Windows.Forms.Label();
            this.advancedPanel = new System.Windows.Forms.Panel();
            this.m_numericUpDownEigenvectorsCount = new System.Windows.Forms.NumericUpDown();
            this.m_numericUpDownCorrelation = new System.Windows.Forms.NumericUpDown();
            this.labelEigensNum = new System.Windows.Forms.Label();
            this.labelTolerance = new System.Windows.Forms.Label();
            this.labelCorrelation = new System.Windows.Forms.Label();
            this.m_numericUpDownTolerance = new System.Windows.Forms.NumericUpDown();
            this.advancedCheckBox = new System.Windows.Forms.CheckBox();
            this.checkBox_SelectFeatures = new System.Windows.Forms.CheckBox();
            this.m_toolTipGroups = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.advancedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownEigenvectorsCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownCorrelation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownTolerance)).BeginInit();
            this.SuspendLayout();
            // 
            // tradeAreaLayerCombobox
            // 
            this.tradeAreaLayerCombobox.BDSOnTop = false;
            this.tradeAreaLayerCombobox.CanOpenFromFile = false;
            this.tradeAreaLayerCombobox.DatasetType = ((dalraRa.Common.DatasetTypes)((dalraRa.Common.DatasetTypes.Raster | dalraRa.Common.DatasetTypes.FeatureLayer)));
            this.tradeAreaLayerCombobox.ExclusionItems = null;
            this.tradeAreaLayerCombobox.ExpandGroupLayers = true;
            this.tradeAreaLayerCombobox.FileType = 0;
            this.tradeAreaLayerCombobox.Filter = 0;
            this.tradeAreaLayerCombobox.HelpID = 0;
            this.tradeAreaLayerCombobox.LayerComboName = null;
            resources.ApplyResources(this.tradeAreaLayerCombobox, "tradeAreaLayerCombobox");
            this.tradeAreaLayerCombobox.Name = "tradeAreaLayerCombobox";
            this.tradeAreaLayerCombobox.NoneItemText = null;
            this.tradeAreaLayerCombobox.SelectedIndex = -1;
            this.tradeAreaLayerCombobox.SelectedPath = null;
            this.tradeAreaLayerCombobox.ShowNoneValue = false;
            this.tradeAreaLayerCombobox.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.m_layersComboboxCtrl_OnSelectedDatasetChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataLayerCombobox
            // 
            this.dataLayerCombobox.BDSOnTop = false;
            this.dataLayerCombobox.CanOpenFromFile = false;
            this.dataLayerCombobox.DatasetType = dalraRa.Common.DatasetTypes.Table;
            this.dataLayerCombobox.ExclusionItems = null;
            this.dataLayerCombobox.ExpandGroupLayers = true;
            this.dataLayerCombobox.FileType = 0;
            this.dataLayerCombobox.Filter = 0;
            this.dataLayerCombobox.HelpID = 0;
            this.dataLayerCombobox.LayerComboName = null;
            resources.ApplyResources(this.dataLayerCombobox, "dataLayerCombobox");
            this.dataLayerCombobox.Name = "dataLayerCombobox";
            this.dataLayerCombobox.NoneItemText = null;
            this.dataLayerCombobox.SelectedIndex = -1;
            this.dataLayerCombobox.SelectedPath = null;
            this.dataLayerCombobox.ShowNoneValue = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // advancedPanel
            // 
            this.advancedPanel.Controls.Add(this.m_numericUpDownEigenvectorsCount);
            this.advancedPanel.Controls.Add(this.m_numericUpDownCorrelation);
            this.advancedPanel.Controls.Add(this.labelEigensNum);
            this.advancedPanel.Controls.Add(this.labelTolerance);
            this.advancedPanel.Controls.Add(this.labelCorrelation);
            this.advancedPanel.Controls.Add(this.m_numericUpDownTolerance);
            resources.ApplyResources(this.advancedPanel, "advancedPanel");
            this.advancedPanel.Name = "advancedPanel";
            // 
            // m_numericUpDownEigenvectorsCount
            // 
            resources.ApplyResources(this.m_numericUpDownEigenvectorsCount, "m_numericUpDownEigenvectorsCount");
            this.m_numericUpDownEigenvectorsCount.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.m_numericUpDownEigenvectorsCount.Name = "m_numericUpDownEigenvectorsCount";
            this.m_numericUpDownEigenvectorsCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // m_numericUpDownCorrelation
            // 
            this.m_numericUpDownCorrelation.DecimalPlaces = 5;
            this.m_numericUpDownCorrelation.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            resources.ApplyResources(this.m_numericUpDownCorrelation, "m_numericUpDownCorrelation");
            this.m_numericUpDownCorrelation.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownCorrelation.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.m_numericUpDownCorrelation.Name = "m_numericUpDownCorrelation";
            this.m_numericUpDownCorrelation.Value = new decimal(new int[] {
            9,
            0,
            0,
            65536});
            // 
            // labelEigensNum
            // 
            resources.ApplyResources(this.labelEigensNum, "labelEigensNum");
            this.labelEigensNum.Name = "labelEigensNum";
            // 
            // labelTolerance
            // 
            resources.ApplyResources(this.labelTolerance, "labelTolerance");
            this.labelTolerance.Name = "labelTolerance";
            // 
            // labelCorrelation
            // 
            resources.ApplyResources(this.labelCorrelation, "labelCorrelation");
            this.labelCorrelation.Name = "labelCorrelation";
            this.m_toolTipGroups.SetToolTip(this.labelCorrelation, resources.GetString("labelCorrelation.ToolTip"));
            // 
            // m_numericUpDownTolerance
            // 
            this.m_numericUpDownTolerance.DecimalPlaces = 5;
            this.m_numericUpDownTolerance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            resources.ApplyResources(this.m_numericUpDownTolerance, "m_numericUpDownTolerance");
            this.m_numericUpDownTolerance.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.m_numericUpDownTolerance.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.m_numericUpDownTolerance.Name = "m_numericUpDownTolerance";
            this.m_numericUpDownTolerance.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // advancedCheckBox
            // 
            resources.ApplyResources(this.advancedCheckBox, "advancedCheckBox");
            this.advancedCheckBox.Name = "advancedCheckBox";
            this.advancedCheckBox.UseVisualStyleBackColor = true;
            this.advancedCheckBox.CheckedChanged += new System.EventHandler(this.advancedCheckBox_CheckedChanged);
            // 
            // checkBox_SelectFeatures
            // 
            resources.ApplyResources(this.checkBox_SelectFeatures, "checkBox_SelectFeatures");
            this.checkBox_SelectFeatures.Name = "checkBox_SelectFeatures";
            this.checkBox_SelectFeatures.UseVisualStyleBackColor = true;
            // 
            // m_toolTipGroups
            // 
            this.m_toolTipGroups.ToolTipTitle = "Advanced parameters";
            // 
            // SelectTablePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox_SelectFeatures);
            this.Controls.Add(this.advancedCheckBox);
            this.Controls.Add(this.advancedPanel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dataLayerCombobox);
            this.Controls.Add(this.tradeAreaLayerCombobox);
            this.Controls.Add(this.label1);
            this.Name = "SelectTablePage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.tradeAreaLayerCombobox, 0);
            this.Controls.SetChildIndex(this.dataLayerCombobox, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.advancedPanel, 0);
            this.Controls.SetChildIndex(this.advancedCheckBox, 0);
            this.Controls.SetChildIndex(this.checkBox_SelectFeatures, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.advancedPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownEigenvectorsCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownCorrelation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownTolerance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private dalraRa.Controls.Controls.LayersComboboxCtrl tradeAreaLayerCombobox;
        private System.Windows.Forms.Label label1;
        private dalraRa.Controls.Controls.LayersComboboxCtrl dataLayerCombobox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel advancedPanel;
        private System.Windows.Forms.NumericUpDown m_numericUpDownEigenvectorsCount;
        private System.Windows.Forms.NumericUpDown m_numericUpDownCorrelation;
        private System.Windows.Forms.Label labelEigensNum;
        private System.Windows.Forms.Label labelTolerance;
        private System.Windows.Forms.Label labelCorrelation;
        private System.Windows.Forms.NumericUpDown m_numericUpDownTolerance;
        private System.Windows.Forms.CheckBox advancedCheckBox;
        private System.Windows.Forms.CheckBox checkBox_SelectFeatures;
        private System.Windows.Forms.ToolTip m_toolTipGroups;
    }
}
