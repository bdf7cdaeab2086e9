/*
 * Drives a wizard page where the user picks the overlay feature layer for a spatial overlay
 * analysis, with options to append results and to use only selected features. ReadFromPropertySet
 * restores a saved layer name and index. OnLoad fills the layer combo with feature layers and
 * reselects the saved entry while m_cancelEvents keeps the change handler quiet. OnLoad,
 * OnActivate and the overlay combo handler each refresh m_OverlayLayer and then call UpdateNext
 * and UpdateSelectedOption, which set whether Next and the selected-features box are enabled.
 * WriteToPropertySet stores the selection under keys prefixed with the page name, and WriteResults
 * publishes the chosen layer and the online-data flag.
 */
using System;
using System.Windows.Forms;
using dalraRa.Common;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using BAInterfaces;

namespace dalraRa.Analysis
{
    [System.Runtime.InteropServices.Guid("17DF5E8A-A0B8-4906-A89B-1929B2F4AD58")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class SpatialOverlaySelectLayersPage : dalraRa.Common.BaseStaticTextImagePage
    {
        /// <summary>
        /// The input layer name and index are only read from and written back to the property set;
        /// nothing on this page changes them.
        /// </summary>
        protected string m_InputLayerName = string.Empty;
        protected int m_InputLayerIndex = -1;
        /// <summary>
        /// An empty overlay name or a negative index means no selection was saved, so OnLoad falls
        /// back to the first combo entry.
        /// </summary>
        protected string m_OverlayLayerName = string.Empty;
        protected int m_OverlayLayerIndex = -1;
        protected IGeoFeatureLayer m_InputLayer;
        protected IGeoFeatureLayer m_OverlayLayer;
        /// <summary>
        /// Starts true so that combo change events raised before OnLoad finishes setting the
        /// selection are ignored; OnLoad clears it once m_OverlayLayer has been assigned.
        /// </summary>
        protected bool m_cancelEvents = true;

        private Label label1;
        private Label label4;
        private Label label5;
        private dalraRa.Controls.Controls.LayersComboboxCtrl cmbOverlayLayer;
        private CheckBox chbAppendData;
        private CheckBox checkBox_SelectFeatures;

        private System.ComponentModel.Container components = null;

        public SpatialOverlaySelectLayersPage()
        {
            dalraRa.Common.Utilities.InitUICulture();
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpatialOverlaySelectLayersPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cmbOverlayLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.chbAppendData = new System.Windows.Forms.CheckBox();
            this.checkBox_SelectFeatures = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // cmbOverlayLayer
            // 
            this.cmbOverlayLayer.BDSOnTop = false;
            this.cmbOverlayLayer.CanOpenFromFile = false;
            this.cmbOverlayLayer.DatasetType = ((dalraRa.Common.DatasetTypes)(4));
            this.cmbOverlayLayer.ExclusionItems = ((System.Collections.Generic.IList<string>)(null));
            this.cmbOverlayLayer.ExpandGroupLayers = true;
            this.cmbOverlayLayer.FileType = 0;
            this.cmbOverlayLayer.Filter = 0;
            this.cmbOverlayLayer.HelpID = 0;
            this.cmbOverlayLayer.LayerComboName = null;
            resources.ApplyResources(this.cmbOverlayLayer, "cmbOverlayLayer");
            this.cmbOverlayLayer.Name = "cmbOverlayLayer";
            this.cmbOverlayLayer.NoneItemText = null;
            this.cmbOverlayLayer.SelectedIndex = -1;
            this.cmbOverlayLayer.SelectedPath = null;
            this.cmbOverlayLayer.ShowNoneValue = false;
            this.cmbOverlayLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbOverlayLayer_OnSelectedDatasetChanged);
            // 
            // chbAppendData
            // 
            resources.ApplyResources(this.chbAppendData, "chbAppendData");
            this.chbAppendData.Name = "chbAppendData";
            // 
            // checkBox_SelectFeatures
            // 
            resources.ApplyResources(this.checkBox_SelectFeatures, "checkBox_SelectFeatures");
            this.checkBox_SelectFeatures.Name = "checkBox_SelectFeatures";
            this.checkBox_SelectFeatures.UseVisualStyleBackColor = true;
            // 
            // SpatialOverlaySelectLayersPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.checkBox_SelectFeatures);
            this.Controls.Add(this.chbAppendData);
            this.Controls.Add(this.cmbOverlayLayer);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Name = "SpatialOverlaySelectLayersPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.cmbOverlayLayer, 0);
            this.Controls.SetChildIndex(this.chbAppendData, 0);
            this.Controls.SetChildIndex(this.checkBox_SelectFeatures, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        [dalraRa.Common.WizardParamProperty(DefaultValue = false)]
        [dalraRa.Common.ResultProperty(LinkedTo = "SO.AppendToLayer")]
        public bool AppendData
        {
            // Reports false whenever the box is hidden, which OnLoad does when background
            // geoprocessing is enabled, so a checked but hidden box never requests appending.
            get { return chbAppendData.Checked && chbAppendData.Visible; }
            set { chbAppendData.Checked = value; }
        }

        [dalraRa.Common.ResultProperty(LinkedTo = "SO.SelectedFeatresOnly")]
        [dalraRa.Common.WizardParamProperty(DefaultValue = false)]
        public bool UseSelectedFeatures
        {
            get { return checkBox_SelectFeatures.Checked; }
            set { checkBox_SelectFeatures.Checked = value; }
        }

        [dalraRa.Common.ResultProperty(LinkedTo = "UseOnlineData")]
        [dalraRa.Common.WizardParamProperty(DefaultValue = null)]
        public bool UseOnlineData
        {
            // Read-only: true only when the user is signed in with an organizational account and
            // online data is preferred, so a saved wizard value cannot override it.
            get { return AGOUtilities.SignedInWithOrganizationalAccount && GlobalProperties.PreferOnlineData; }
        }

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            this.Hint = RMW.GetStr("IDS_SPATOVERLAYSELECTLAYERSPAGE_HINT", this);
        }

        public override bool OnLoad()
        {
            bool result = base.OnLoad();

            bool useOnlineData = AGOUtilities.SignedInWithOrganizationalAccount;

            m_cancelEvents = true;

            chbAppendData.Visible = !Common.UtilitiesDesktop.IsGeoprocessingBackgroundEnabled;

            // init combo of features' matched layers
            cmbOverlayLayer.Application = m_application;
            cmbOverlayLayer.DatasetType = ((dalraRa.Common.DatasetTypes)(DatasetTypes.EN_ALLFEATURE));
            cmbOverlayLayer.Filter = ((dalraRa.Common.GPValueFilter)(GPValueFilter.EN_FilterCategoryFeatureLayer | GPValueFilter.EN_FilterCategoryDefinableFeatureClass));
            cmbOverlayLayer.ExpandGroupLayers = true;
            // Sets the saved index first; if the entry there now has a different name, it selects
            // by name instead. For example, if "Roads" was saved at index 2 but index 2 now holds
            // "Rivers", the combo is moved to "Roads".
            if (m_OverlayLayerName != string.Empty && m_OverlayLayerIndex >= 0)
            {
                cmbOverlayLayer.SelectedIndex = m_OverlayLayerIndex;
                if (cmbOverlayLayer.SelectedName != m_OverlayLayerName)
                    cmbOverlayLayer.SelectedName = m_OverlayLayerName;
            }
            else
            {
                cmbOverlayLayer.SelectedIndex = 0;
            }
            
            // Read directly because the change handler returns early while m_cancelEvents is true;
            // a dataset that is not an IGeoFeatureLayer yields null, which disables Next.
            m_OverlayLayer = cmbOverlayLayer.SelectedDataset as IGeoFeatureLayer;

            m_cancelEvents = false;
            // Passing false avoids a message box on first load when the layer has no features in
            // the extent; later refreshes pass true.
            UpdateNext(false);
            UpdateSelectedOption();

            return result;
        }

        public override bool OnActivate()
        {
            bool result = base.OnActivate();

            // Re-read on every activation so that returning to the page picks up the combo's
            // current selection.
            m_OverlayLayer = cmbOverlayLayer.SelectedDataset as IGeoFeatureLayer;

            UpdateNext(true);
            UpdateSelectedOption();

            return result;
        }

        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;
            // Each property is read in its own try block, so a missing key or failing cast resets
            // only that field to its default (empty name or -1) while the other fields still load.
            try
            {
                m_InputLayerName = propertySet.GetProperty(this.PageName + ".InputLayerName") as string;
            }
            catch
            {
                m_InputLayerName = string.Empty;
            }
            try
            {
                m_InputLayerIndex = (int)propertySet.GetProperty(this.PageName + ".InputLayerIndex");
            }
            catch
            {
                m_InputLayerIndex = -1;
            }
            try
            {
                m_OverlayLayerName = propertySet.GetProperty(this.PageName + ".OverlayLayerName") as string;
            }
            catch
            {
                m_OverlayLayerName = string.Empty;
            }
            try
            {
                m_OverlayLayerIndex = (int)propertySet.GetProperty(this.PageName + ".OverlayLayerIndex");
            }
            catch
            {
                m_OverlayLayerIndex = -1;
            }
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;
            try
            {
                // Takes the combo's current selection so the saved values match what is shown, not
                // what was originally loaded.
                m_OverlayLayerName = cmbOverlayLayer.SelectedName;
                m_OverlayLayerIndex = cmbOverlayLayer.SelectedIndex;

                // save 
                propertySet.SetProperty(this.PageName + ".InputLayerName", m_InputLayerName);
                propertySet.SetProperty(this.PageName + ".InputLayerIndex", m_InputLayerIndex);
                propertySet.SetProperty(this.PageName + ".OverlayLayerName", m_OverlayLayerName);
                propertySet.SetProperty(this.PageName + ".OverlayLayerIndex", m_OverlayLayerIndex);
                propertySet.SetProperty("FSSelectedFieldsLayer", null);

                //for troubleShooting
                propertySet.SetProperty(@"AnalysisMainComponent.AnalysisCategoryPage.CurrentCategoryName", @"Spatial Overlay");
            }
            catch
            {
            }
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            propertySet.SetProperty(@"FindSimilarBDSID", null);

            propertySet.SetProperty(@"UseOnlineData", UseOnlineData);
            // This is the layer from the last refresh and is null when no feature layer is
            // selected.
            propertySet.SetProperty("SO.OverlayLayer", m_OverlayLayer);
        }

        // event handler
        private void cmbOverlayLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            // Skips changes raised while OnLoad is still setting up the combo.
            if (m_cancelEvents)
                return;
            m_OverlayLayer = cmbOverlayLayer.SelectedDataset as IGeoFeatureLayer;
            UpdateNext(true);
            UpdateSelectedOption();
        }

        // event handler
        private void cmbInputLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents)
                return;
            UpdateNext(true);
        }

        /// <summary>
        /// Next starts enabled and is turned off when no overlay layer is chosen, or when no
        /// feature of that layer matches the filter. The filter asks only for the shape field,
        /// which keeps the existence query light.
        /// </summary>
        private void UpdateNext(bool showMessage)
        {
            bool enable = true;

            if (m_OverlayLayer == null)
                enable = false;

            if (m_OverlayLayer != null)
            {
                IBAExtension ext = (IBAExtension)Utilities.GetBAExtension();
                IQueryFilter filter = null;

                // When the extension reports an analysis extent, the query is limited to features
                // that intersect it. With no extension or no extent, a plain filter just checks
                // whether the layer has any features at all.
                if (ext != null)
                {
                    IGeometry env = ext.AnalysisExtent;
                    if (env != null)
                    {
                        filter = new SpatialFilterClass();
                        filter.SubFields = m_OverlayLayer.DisplayFeatureClass.ShapeFieldName;
                        ((ISpatialFilter)filter).Geometry = env;
                        ((ISpatialFilter)filter).GeometryField = m_OverlayLayer.DisplayFeatureClass.ShapeFieldName;
                        ((ISpatialFilter)filter).SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    }
                }

                if (filter == null)
                {
                    filter = new QueryFilterClass();
                    filter.SubFields = m_OverlayLayer.DisplayFeatureClass.ShapeFieldName;
                }

                if (!m_OverlayLayer.FeatureClass.AnyFeatures(filter))
                {
                    enable = false;
                    // The no-features-in-current-extent warning appears only when the caller
                    // requests messages; Next is disabled either way.
                    if (showMessage)
                        MsgUtilities.ShowMessage(((BAManagedWizardImpl)Wizard).Handle, RMW.GetStr("IDS_ERRNOFEATURESINCUREXT", this), MessageBoxIcon.Exclamation);
                }
            }

            // When Wizard is null, the computed state is not applied.
            if (Wizard != null)
                Wizard.EnableNext(enable);
        }

        private void UpdateSelectedOption() {
            if (m_OverlayLayer != null) {
                // Casts the layer to IFeatureSelection and enables the box only when a selection
                // set exists and holds at least one feature. The box is unchecked whenever it is
                // disabled, so UseSelectedFeatures cannot report true for a layer with nothing
                // selected.
                IFeatureSelection fs = (IFeatureSelection)m_OverlayLayer;
                checkBox_SelectFeatures.Enabled = (fs.SelectionSet != null) && (fs.SelectionSet.Count > 0);
                if (!checkBox_SelectFeatures.Enabled)
                    checkBox_SelectFeatures.Checked = false;
            }
            else {
                // With no overlay layer, the box is cleared and disabled so no stale choice
                // carries into the results.
                if (checkBox_SelectFeatures.Checked)
                    checkBox_SelectFeatures.Checked = false;

                checkBox_SelectFeatures.Enabled = false;
            }
        }


        private void onlineDataRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateNext(false);
        }
    }
}
