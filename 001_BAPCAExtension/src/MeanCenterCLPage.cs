/*
 * A COM-visible wizard page lets the user choose between one mean store center and several
 * clusters of centers, set a cluster count, and pick an optional point layer of constant mean
 * points. ReadFromPropertySet restores saved choices into fields, and OnLoad then pushes those
 * fields into the controls. WriteToPropertySet saves control state under keys prefixed with
 * PageName. WriteResults publishes the cluster choice, count and chosen layer under unprefixed
 * keys. The radio-button handlers enable or disable the cluster-count group and swap the page hint
 * and image.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Analysis;
using dalraRa.CommonPages;
using dalraRa.Common;
using dalraRa.Controls.Controls;

namespace dalraRa.Analysis
{
    [ComVisible(true)]
    [Guid("14DCA44C-B08F-400d-B9CF-AFB2FDFDF660")]
    public class MeanCenterCLPage : CLPage
    {
        #region Member variables

        private GroupBox groupBox1;
        private Label label2;
        private NumericUpDown numClustersCount;

        private RadioButton rdBtn_OneMeanStoreCenter;
        private RadioButton rdBtn_MultipleMeanStoreCenter;
        private LayersComboboxCtrl constantMeanPointsLayerCB;
        private System.Windows.Forms.Label label3;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Restored from the property set, where true means multiple clusters; OnLoad copies it
        /// into the multiple-centers radio button.
        /// </summary>
        private bool m_makeClusters;
        /// <summary>
        /// Updated on every dataset change in the layer combo; null when the selection is not an
        /// IGeoFeatureLayer. WriteResults publishes this object rather than the layer name.
        /// </summary>
        private IGeoFeatureLayer m_constMeanPoints;
        /// <summary>
        /// Starts at 10, matching the designer value; ReadFromPropertySet resets it to 10 before
        /// looking for a stored count.
        /// </summary>
        private int m_clustersCount = 10;
        private string m_constantMeanPointsLayerName = string.Empty;
        /// <summary>
        /// -1 means no stored selection; OnLoad restores the layer only when this is at least 0 and
        /// a name is stored as well.
        /// </summary>
        private int m_constantMeanPointsLayerIdx = -1;

        #endregion

        #region Constructors

        public MeanCenterCLPage()
        {
            InitializeComponent();

            // The one-center image matches the one-center radio button, which the designer checks
            // by default.
            Image = (Image)UtilitiesDesktop.GetWizardPageImage(this, "dalraRa.Analysis.res.Analysis_Mean_Store_Center.bmp");
        }

        #endregion

        #region Public Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Cluster count is limited to the range 2 through Int32.MaxValue and starts at 10.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeanCenterCLPage));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numClustersCount = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.constantMeanPointsLayerCB = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.rdBtn_OneMeanStoreCenter = new System.Windows.Forms.RadioButton();
            this.rdBtn_MultipleMeanStoreCenter = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numClustersCount)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numClustersCount);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // numClustersCount
            // 
            resources.ApplyResources(this.numClustersCount, "numClustersCount");
            this.numClustersCount.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.numClustersCount.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numClustersCount.Name = "numClustersCount";
            this.numClustersCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // constantMeanPointsLayerCB
            // 
            this.constantMeanPointsLayerCB.BDSOnTop = false;
            this.constantMeanPointsLayerCB.CanOpenFromFile = true;
            this.constantMeanPointsLayerCB.DatasetType = dalraRa.Common.DatasetTypes.dalraRaDTPoint;
            this.constantMeanPointsLayerCB.ExclusionItems = null;
            this.constantMeanPointsLayerCB.ExpandGroupLayers = true;
            this.constantMeanPointsLayerCB.FileType = 0;
            this.constantMeanPointsLayerCB.Filter = 0;
            this.constantMeanPointsLayerCB.HelpID = 0;
            this.constantMeanPointsLayerCB.LayerComboName = null;
            resources.ApplyResources(this.constantMeanPointsLayerCB, "constantMeanPointsLayerCB");
            this.constantMeanPointsLayerCB.Name = "constantMeanPointsLayerCB";
            this.constantMeanPointsLayerCB.NoneItemText = WizardUtilities.NoneStringLowercased;
            this.constantMeanPointsLayerCB.SelectedIndex = -1;
            this.constantMeanPointsLayerCB.SelectedPath = null;
            this.constantMeanPointsLayerCB.ShowNoneValue = true;
            this.constantMeanPointsLayerCB.OnSelectedDatasetChanged += new LayersComboboxCtrl.SelectedDatasetChanged(this.constantMeanPointsLayerCB_OnSelectedDatasetChanged);
            // 
            // rdBtn_OneMeanStoreCenter
            // 
            resources.ApplyResources(this.rdBtn_OneMeanStoreCenter, "rdBtn_OneMeanStoreCenter");
            this.rdBtn_OneMeanStoreCenter.Checked = true;
            this.rdBtn_OneMeanStoreCenter.Name = "rdBtn_OneMeanStoreCenter";
            this.rdBtn_OneMeanStoreCenter.TabStop = true;
            this.rdBtn_OneMeanStoreCenter.UseVisualStyleBackColor = true;
            this.rdBtn_OneMeanStoreCenter.CheckedChanged += new System.EventHandler(this.rdBtn_OneMeanStoreCenter_CheckedChanged);
            // 
            // rdBtn_MultipleMeanStoreCenter
            // 
            resources.ApplyResources(this.rdBtn_MultipleMeanStoreCenter, "rdBtn_MultipleMeanStoreCenter");
            this.rdBtn_MultipleMeanStoreCenter.Name = "rdBtn_MultipleMeanStoreCenter";
            this.rdBtn_MultipleMeanStoreCenter.TabStop = true;
            this.rdBtn_MultipleMeanStoreCenter.UseVisualStyleBackColor = true;
            this.rdBtn_MultipleMeanStoreCenter.CheckedChanged += new System.EventHandler(this.rdBtn_MultipleMeanStoreCenter_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // MeanCenterCLPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label3);
            this.Controls.Add(this.constantMeanPointsLayerCB);
            this.Controls.Add(this.rdBtn_MultipleMeanStoreCenter);
            this.Controls.Add(this.rdBtn_OneMeanStoreCenter);
            this.Controls.Add(this.groupBox1);
            this.Name = "MeanCenterCLPage";
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.rdBtn_OneMeanStoreCenter, 0);
            this.Controls.SetChildIndex(this.rdBtn_MultipleMeanStoreCenter, 0);
            this.Controls.SetChildIndex(this.constantMeanPointsLayerCB, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numClustersCount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Overrides

        public override bool OnLoad()
        {
            bool ret = base.OnLoad();
            // Application, point dataset type and filter are re-applied on every load, before the
            // stored selection is restored.
            constantMeanPointsLayerCB.Application = m_application;
            constantMeanPointsLayerCB.DatasetType = dalraRa.Common.DatasetTypes.dalraRaDTPoint;
            constantMeanPointsLayerCB.Filter = 17;

            if (!String.IsNullOrEmpty(m_constantMeanPointsLayerName) && m_constantMeanPointsLayerIdx >= 0)
            {
                // Selects by the stored index first; if the layer list has changed so that this
                // index now holds another name, selection falls back to the stored name.
                constantMeanPointsLayerCB.SelectedIndex = m_constantMeanPointsLayerIdx;
                if (constantMeanPointsLayerCB.SelectedName != m_constantMeanPointsLayerName)
                {
                    constantMeanPointsLayerCB.SelectedName = m_constantMeanPointsLayerName;
                }
            }

            numClustersCount.Value = m_clustersCount;
            // When false, this leaves the one-center radio as it is, which is checked by default.
            rdBtn_MultipleMeanStoreCenter.Checked = m_makeClusters;

            return ret;
        }


        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            base.ReadFromPropertySet(propertySet);
            // The base class reads first even for null; with null the fields keep their current
            // values.
            if (propertySet == null) { return; }

            try
            {
                // A missing key or a value of the wrong type throws, and the catch falls back to
                // false.
                m_makeClusters = (bool)propertySet.GetProperty(PageName + ".MakeClusters");
            }
            catch
            {
                m_makeClusters = false;
            }

            m_clustersCount = 10;
            try
            {
                int ccount = (int)propertySet.GetProperty(PageName + ".ClustersCount");
                // Zero or negative stored counts are ignored; for example, a stored 0 leaves the
                // count at 10.
                if (ccount > 0)
                    m_clustersCount = ccount;
            }
            catch { }

            try
            {
                m_constantMeanPointsLayerName = (string)propertySet.GetProperty(PageName + ".ConstantMeanPointsLayerName");
            }
            catch { m_constantMeanPointsLayerName = ""; }
            try
            {
                m_constantMeanPointsLayerIdx = (int)propertySet.GetProperty(PageName + ".ConstantMeanPointsLayerIdx");
            }
            catch { m_constantMeanPointsLayerIdx = -1; }
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            base.WriteToPropertySet(propertySet);
            if (propertySet == null) { return; }

            // The PageName prefix keeps these keys apart from other pages' keys in the same set;
            // ReadFromPropertySet reads the same four keys.
            propertySet.SetProperty(PageName + ".MakeClusters", rdBtn_MultipleMeanStoreCenter.Checked);
            propertySet.SetProperty(PageName + ".ClustersCount", (int)numClustersCount.Value);

            propertySet.SetProperty(PageName + ".ConstantMeanPointsLayerName", constantMeanPointsLayerCB.SelectedName);
            // Both name and index are stored so that OnLoad can check the index against the name.
            propertySet.SetProperty(PageName + ".ConstantMeanPointsLayerIdx", constantMeanPointsLayerCB.SelectedIndex);
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            base.WriteResults(propertySet);
            if (propertySet == null) { return; }

            // Results use plain keys, and the layer is passed as the cached layer object.
            propertySet.SetProperty("MakeClusters", rdBtn_MultipleMeanStoreCenter.Checked);
            propertySet.SetProperty("ClustersCount", (int)numClustersCount.Value);
            propertySet.SetProperty("ConstantMeanPointsLayer", m_constMeanPoints);
        }

        #endregion


        #region Private Methods

        private void rdBtn_OneMeanStoreCenter_CheckedChanged(object sender, EventArgs e)
        {
            Hint = RMW.GetStr("IDS_DEFINE_ONE_MEAN_STORE_CENTER_HINT", this);
            // The handler runs on both checking and unchecking; the hint and group state are set
            // either way, and only the image change depends on Checked.
            groupBox1.Enabled = false;

            if (rdBtn_OneMeanStoreCenter.Checked)
            {
                Image = (Image)UtilitiesDesktop.GetWizardPageImage(this,
                    "dalraRa.Analysis.res.Analysis_Mean_Store_Center.bmp");
            }
        }

        private void rdBtn_MultipleMeanStoreCenter_CheckedChanged(object sender, EventArgs e)
        {
            Hint = RMW.GetStr("IDS_DEFINE_MULTIPLE_MEAN_STORE_CENTERS_HINT", this);
            groupBox1.Enabled = true;

            if (rdBtn_MultipleMeanStoreCenter.Checked)
            {
                Image = (Image)UtilitiesDesktop.GetWizardPageImage(this,
                    "dalraRa.Analysis.res.Analysis_Mean_Store_Center_Clusters.bmp");
            }
        }

        private void constantMeanPointsLayerCB_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            // The as cast yields null for any selection that is not an IGeoFeatureLayer.
            m_constMeanPoints = constantMeanPointsLayerCB.SelectedDataset as IGeoFeatureLayer;
        }

        #endregion

    }
}
