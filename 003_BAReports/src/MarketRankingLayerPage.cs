/*
 * A wizard page where the user picks a polygon feature layer to rank, a string field that holds
 * feature names, and whether to use the selected features or all features. ReadFromPropertySet
 * restores the saved choices and sets m_init. OnLoad copies them into the controls and clears
 * m_init, and until then the event handlers and UpdatePrivateMembers do nothing. After loading,
 * each control change sets m_fluentChanges, and layer or field changes re-check whether Next may
 * be enabled. WriteToPropertySet saves page-prefixed keys for a later reload, and WriteResults
 * publishes the unprefixed Rank* keys that MarketRankingSelectingPage.ReadGlobalParam reads.
 */
using System;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
	/// <summary>
	/// Required - we need this to find what extension this page belongs to
	/// </summary>
	[System.Runtime.InteropServices.Guid("1976113B-FD70-4a7c-8440-1A7BEF1B33F5")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class MarketRankingLayerPage : Common.BaseStaticTextImagePage
	{
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbUseSelected;
        private dalraRa.Controls.GPControls.TVCombobox ctlNameField;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cbUseAllFeat;
        /// <summary>
        /// The designer sets this picker to tables, but OnLoad switches it to feature layers with a
        /// polygon filter.
        /// </summary>
        private dalraRa.Controls.Controls.AdvancedLayersControl ctlRankLayer;
        private System.ComponentModel.Container components = null;

        public MarketRankingLayerPage()
		{
            Common.Utilities.InitUICulture();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarketRankingLayerPage));
            this.label1 = new System.Windows.Forms.Label();
            this.cbUseSelected = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbUseAllFeat = new System.Windows.Forms.CheckBox();
            this.ctlRankLayer = new dalraRa.Controls.Controls.AdvancedLayersControl();
            this.ctlNameField = new dalraRa.Controls.GPControls.TVCombobox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbUseSelected
            // 
            resources.ApplyResources(this.cbUseSelected, "cbUseSelected");
            this.cbUseSelected.Name = "cbUseSelected";
            this.cbUseSelected.CheckedChanged += new System.EventHandler(this.cbUseSelected_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbUseAllFeat
            // 
            resources.ApplyResources(this.cbUseAllFeat, "cbUseAllFeat");
            this.cbUseAllFeat.Name = "cbUseAllFeat";
            this.cbUseAllFeat.CheckedChanged += new System.EventHandler(this.cbUseAllFeat_CheckedChanged);
            // 
            // ctlRankLayer
            // 
            this.ctlRankLayer.CanOpenFromFile = false;
            this.ctlRankLayer.CheckedFilterPart = 2048;
            this.ctlRankLayer.DatasetType = Common.DatasetTypes.tbTables;
            this.ctlRankLayer.ExpandGroupLayers = true;
            this.ctlRankLayer.FileType = 0;
            this.ctlRankLayer.Filter = 0;
            resources.ApplyResources(this.ctlRankLayer, "ctlRankLayer");
            this.ctlRankLayer.HelpID = 0;
            this.ctlRankLayer.Name = "ctlRankLayer";
            this.ctlRankLayer.NoneItemText = null;
            this.ctlRankLayer.NoneValue = false;
            this.ctlRankLayer.SelectedIndex = -1;
            this.ctlRankLayer.SelectedName = "";
            this.ctlRankLayer.ShowNoneValue = false;
            this.ctlRankLayer.UncheckedFilterPart = 0;
            this.ctlRankLayer.UseBDSLayersOnly = false;
            this.ctlRankLayer.UseCheckboxFilter = false;
            this.ctlRankLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.ctlRankLayer_OnSelectedDatasetChanged);
            // 
            // ctlNameField
            // 
            this.ctlNameField.CausesValidation = false;
            resources.ApplyResources(this.ctlNameField, "ctlNameField");
            this.ctlNameField.Fields = null;
            this.ctlNameField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvFilterString;
            this.ctlNameField.Name = "ctlNameField";
            this.ctlNameField.NoneFieldPresent = false;
            this.ctlNameField.SelectedFieldName = "";
            this.ctlNameField.SelectedIndex = -1;
            this.ctlNameField.SelectedName = "";
            this.ctlNameField.ShowBDSSummarizations = false;
            this.ctlNameField.ShowSummarizations = false;
            this.ctlNameField.Variables = null;
            this.ctlNameField.OnSelectedFieldChanged += new dalraRa.Controls.GPControls.TVCombobox.SelectedFieldChanged(this.ctlNameField_OnSelectedFieldChanged);
            // 
            // MarketRankingLayerPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.ctlRankLayer);
            this.Controls.Add(this.cbUseAllFeat);
            this.Controls.Add(this.ctlNameField);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbUseSelected);
            this.Controls.Add(this.label1);
            this.Name = "MarketRankingLayerPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.cbUseSelected, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.ctlNameField, 0);
            this.Controls.SetChildIndex(this.cbUseAllFeat, 0);
            this.Controls.SetChildIndex(this.ctlRankLayer, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

		#region Overridden Properties
        #endregion

        #region Overridden Methods		

        /// <summary>
        /// Fills the controls from restored values. The field choice tries the saved name field
        /// first, then the layer's metadata name field, then a field similar to "NAME". If anything
        /// throws, Next is disabled and the method still returns true, so the page shows in a
        /// disabled state.
        /// </summary>
        public override bool OnLoad()
        {
            try
            {
                bool res = base.OnLoad();

                this.ctlRankLayer.Application = this.m_application;
                this.ctlRankLayer.DatasetType = Common.DatasetTypes.tbFeatureLayers;
                this.ctlRankLayer.ExpandGroupLayers = true;
                this.ctlRankLayer.Filter = dalraRa.Controls.Controls.BaseCheckboxFilterLayerCombobox.LayerFilter.LF_POLYGON;
                ctlRankLayer.UseBDSLayersOnly = m_useBDSLayersOnly;
                // An empty saved name leaves the picker on its own default selection.
                if (this.m_rankLayerName != string.Empty)
                {
                    this.ctlRankLayer.SelectedName = m_rankLayerName;
                }
                this.ctlNameField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvFilterString;
                this.ctlNameField.NoneFieldPresent = false;
                // The field list must be bound before a field is chosen; the "as" cast yields null
                // when no layer is selected.
                this.ctlNameField.Fields = this.ctlRankLayer.SelectedDataset as ITableFields;
                if (this.m_nameFieldName != string.Empty)
                {
                    this.ctlNameField.SelectedFieldName = m_nameFieldName;
                }
                else
                {
                    // Metadata lookup failures are swallowed, so the name field just stays
                    // unselected instead of aborting the load.
                    try
                    {
                        if (this.ctlRankLayer.SelectedDataset != null)
                        {
                            Common.MetadataValues mv = new Common.MetadataValues(this.ctlRankLayer.SelectedDataset as IFeatureLayer);
                            string s = mv.NameField;
                            if ((s != null) && (s != ""))
                            {
                                this.ctlNameField.SelectedFieldName = s;
                            }
                            // A metadata field is applied by both field name and display name;
                            // without one, the control searches for a field similar to "NAME".
                            if ((s == "") || (s == null))
                            {
                                this.ctlNameField.SelectSimilarFieldName("NAME", true, false);
                            }
                            else
                            {
                                ctlNameField.SelectedName = s;
                            }
                        }
                    }
                    catch { }
                }


                // A null dataset gives null here; a dataset without IFeatureSelection throws and
                // lands in the outer catch.
                ESRI.ArcGIS.Carto.IFeatureSelection featureSelection = (ESRI.ArcGIS.Carto.IFeatureSelection)this.ctlRankLayer.SelectedDataset;
                if (featureSelection != null)
                {
                    // Use-selected is enabled only when the layer has at least one selected
                    // feature, e.g. a selection count of 0 leaves it disabled.
                    this.cbUseSelected.Enabled = featureSelection.SelectionSet != null && featureSelection.SelectionSet.Count > 0;
                    this.cbUseSelected.Checked = this.m_useSelectedFeatures;
                    // cbUseSelected is set while the handlers are still muted. cbUseAllFeat is set
                    // after m_init is cleared, so if that assignment changes the box, its handler
                    // sets m_fluentChanges.
                    m_init = false;
                    this.cbUseAllFeat.Enabled = !(this.ctlRankLayer.SelectedDataset == null);
                    this.cbUseAllFeat.Checked = this.m_useAllFeat;
                }
                else
                {
                    // With no layer, the name field, use-selected and Next are all disabled.
                    m_init = false;
                    this.cbUseSelected.Enabled = false;
                    this.ctlNameField.Enabled = false;
                    Wizard.EnableNext(false);
                }

                return res;
            }
            catch
            {
                m_init = false;
                this.cbUseSelected.Enabled = false;
                this.ctlNameField.Enabled = false;
                Wizard.EnableNext(false);
                return true;
            }
        }

        /// <summary>
        /// m_init is set before the null check, so handlers stay muted until OnLoad even without
        /// saved values. Each key is read separately, and a missing or wrongly typed value falls
        /// back to empty or false.
        /// </summary>
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            m_init = true;

            if (propertySet == null)
                return;

            try { m_rankLayerName = (string)propertySet.GetProperty(this.PageName + ".RankLayerName"); }
            catch { m_rankLayerName = string.Empty; }

            try { m_useSelectedFeatures = (bool)propertySet.GetProperty(PageName + ".UseSelectedFeatures"); }
            catch { m_useSelectedFeatures = false; }

            try { m_nameFieldName = (string)propertySet.GetProperty(this.PageName + ".NameFieldName"); }
            catch
            {
                m_nameFieldName = string.Empty;
            }

            try { m_useAllFeat = (bool)propertySet.GetProperty(PageName + ".UseAllFeat"); }
            catch { m_useAllFeat = false; }

            try { m_useBDSLayersOnly = (bool)propertySet.GetProperty(PageName + ".UseBDSLayersOnly"); }
            catch { m_useBDSLayersOnly = false; }
        }

        /// <summary>
        /// UpdatePrivateMembers pulls the current control values first; while m_init is still true
        /// it does nothing and the restored values are written back unchanged.
        /// </summary>
        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            UpdatePrivateMembers();

            // The layer object itself goes under the unprefixed key "RankLayer", next to its name.
            propertySet.SetProperty("RankLayer", this.ctlRankLayer.SelectedDataset);
            propertySet.SetProperty(this.PageName + ".RankLayerName", this.m_rankLayerName);

            propertySet.SetProperty(PageName + ".UseSelectedFeatures", m_useSelectedFeatures);

            propertySet.SetProperty(this.PageName + ".NameFieldName", this.m_nameFieldName);

            propertySet.SetProperty(PageName + ".UseAllFeat", m_useAllFeat);

            propertySet.SetProperty(PageName + ".UseBDSLayersOnly", m_useBDSLayersOnly);
        }

        /// <summary>
        /// Publishes the fields as last synced; it does not call UpdatePrivateMembers itself.
        /// </summary>
        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            propertySet.SetProperty("RankLayer", this.ctlRankLayer.SelectedDataset);
            propertySet.SetProperty("RankUseSelected", this.m_useSelectedFeatures);
            propertySet.SetProperty("RankNameField", this.m_nameFieldName);
            propertySet.SetProperty("RankIsUseAllFeat", this.m_useAllFeat);
        }

        /// <summary>
        /// The setter ignores the assigned value. It copies the "RankUpdateFeatures" result
        /// property instead, or true when that property is missing or not a bool.
        /// </summary>
        [dalraRa.Common.WizardParamProperty(DefaultValue = false)]
        [dalraRa.Common.ResultProperty(LinkedTo = "RankUpdateFeatures")]
        public bool FluentChanges
        {
            get
            {
                return this.m_fluentChanges;
            }
            set
            {
                bool layersChanged = true;
                try
                {
                    layersChanged = (bool)GetResultProperty("RankUpdateFeatures");
                }
                catch
                {
                }
                m_fluentChanges = layersChanged;
            }
        }

        #endregion

        #region Overridable Class Members

        /// <summary>
        /// Next requires only a non-empty layer name; the name field is not checked. An empty
        /// SelectedName disables Next.
        /// </summary>
        private void CheckControlState()
        {
            if (m_init) return;

            this.UpdatePrivateMembers();

            bool enableNext = true;

            enableNext &= (m_rankLayerName != null) && (m_rankLayerName != "");

            this.Wizard.EnableNext(enableNext);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Copies the control states into the fields. It is skipped during initialisation so
        /// control defaults cannot overwrite restored values.
        /// </summary>
        private void UpdatePrivateMembers()
        {
            if (m_init)	return;

            this.m_rankLayerName = this.ctlRankLayer.SelectedName;
            this.m_useSelectedFeatures = this.cbUseSelected.Checked;
            this.m_nameFieldName = this.ctlNameField.SelectedFieldName;
            this.m_useAllFeat = this.cbUseAllFeat.Checked;
            this.m_useBDSLayersOnly = ctlRankLayer.UseBDSLayersOnly;
        }

        #region Event Handlers

        /// <summary>
        /// Resets use-selected to disabled and unchecked before inspecting the new layer. It then
        /// rebinds the name field and picks a field by the same metadata-then-"NAME" rule as
        /// OnLoad.
        /// </summary>
        private void ctlRankLayer_OnSelectedDatasetChanged(object sender, System.EventArgs e)
        {
            if (m_init) return;
            IFeatureSelection fs = (ESRI.ArcGIS.Carto.IFeatureSelection)this.ctlRankLayer.SelectedDataset;

            this.cbUseSelected.Enabled = false;
            this.cbUseSelected.Checked = false;
            // Any layer change marks the results as needing an update.
            m_fluentChanges = true;
            try
            {
                if (fs != null)
                {
                    this.cbUseSelected.Enabled = fs.SelectionSet != null && fs.SelectionSet.Count > 0;
                    this.ctlNameField.Fields = this.ctlRankLayer.SelectedDataset as ITableFields;
                    Common.MetadataValues mv = new Common.MetadataValues(this.ctlRankLayer.SelectedDataset as IFeatureLayer);

                    var nameField = mv.NameField;
                    if ((nameField != null) && (nameField != ""))
                    {
                        ctlNameField.SelectedFieldName = nameField;
                    }
                    if ((nameField == "") || (nameField == null))
                    {
                        ctlNameField.SelectSimilarFieldName("NAME", true, false);
                    }
                    else
                    {
                        ctlNameField.SelectedName = nameField;
                    }
                }

            }
            catch
            {
            }
            // Runs even if the field lookup threw, so the Next state always follows the picker.
            CheckControlState();
        }

        /// <summary>
        /// Checkbox toggles only mark a change; they do not affect Next.
        /// </summary>
        private void cbUseSelected_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_init) return;
            m_fluentChanges = true;
        }

        private void cbUseAllFeat_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_init) return;
            m_fluentChanges = true;
        }
	
		/// <summary>
		/// A field change re-evaluates Next, though only the layer name decides it.
		/// </summary>
		private void ctlNameField_OnSelectedFieldChanged(object sender, System.EventArgs e)
		{
			if (m_init)	return;

			CheckControlState();
		}

        #endregion

        /// <summary>
        /// True from ReadFromPropertySet until OnLoad clears it; mutes all handlers and
        /// UpdatePrivateMembers.
        /// </summary>
        private bool m_init;
        private string m_rankLayerName = string.Empty;
        private bool m_useSelectedFeatures;
        private string m_nameFieldName = string.Empty;
        private bool m_useAllFeat;
        /// <summary>
        /// Set by any user change after loading, or copied from "RankUpdateFeatures" by the
        /// FluentChanges setter.
        /// </summary>
        private bool m_fluentChanges = false;
        private bool m_useBDSLayersOnly = false;
        #endregion
    }
}
