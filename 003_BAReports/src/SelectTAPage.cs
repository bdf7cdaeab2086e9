/*
 * Implements a wizard page where the user picks a feature layer of trade areas, its store ID and
 * description fields, an optional weight field, and whether to use only the selected features.
 * Values from the wizard parameters arrive through the WizardParamProperty setters. They are held
 * in the m_*FromWizardParams fields and applied in OnLoad once the layer combo is bound to the
 * application. The getters read the live controls instead. The layer's selection count decides
 * whether the "use selected" box can be ticked, and Next stays disabled while no dataset is
 * chosen. WriteResults copies the final choices into m_resultProperties.
 */
using System;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Reports
{
    /// <summary>
    /// Select the trade areas:
    /// Let the user select among all the loaded tradeareas. 
    /// Uses selected: specifies whether to use only the selected trade areas or all.
    /// ---------------------------------------------------------------------------------
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("E8959D95-C840-41ff-BFFA-449B6AC76B2C")]
    public class SelectTAPage : BaseStaticTextImagePage
    {
        #region class members
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox cbUseSel;
        private LayersComboboxCtrl cmbTALayer;
        private TVCombobox cmbStoreIDField;
        private CheckBox cbUseWeight;
        private TVCombobox tvTADescField;
        private TVCombobox tvWeightField;

        /// <summary>
        /// Current trade area layer, refreshed in OnLoad and whenever the layer combo changes; it
        /// is null when the chosen dataset is not a feature layer, and UpdateControls reads it.
        /// </summary>
        private IFeatureLayer m_TALayer;

        #region WizardParamProperties

        /// <summary>
        /// The setter only stores the name; OnLoad applies it after the combo knows the
        /// application, while the getter always reports what the combo currently shows.
        /// </summary>
        [WizardParamProperty()]
        public string TradeAreaLayerName 
        {
            get
            {
                return this.cmbTALayer.SelectedName;
            }
            set
            {
                m_taLayerNameFromWizardParams = value;
            }
        }

        [WizardParamProperty(DefaultValue="STORE_ID")]
        public string StoreIDField
        {
            get
            {
                return this.cmbStoreIDField.SelectedFieldName;
            }
            set
            {
                // An empty value or "STORE_ID" leaves the stored field null, so OnLoad lets
                // ControlUtilities.SelectStoreIDField pick the field instead of forcing a name;
                // for example "SID" is kept, "STORE_ID" is not.
                if ((!String.IsNullOrEmpty(value))&&(value != "STORE_ID"))
                {
                    m_storeIDFieldFromWizardParams = value;
                }
            }
        }

        [WizardParamProperty(DefaultValue="AREA_DESC")]
        public string AreaDescriptionField
        {
            get
            {
                return tvTADescField.SelectedFieldName;
            }
            set
            {
                m_areaDescFieldFromWizardParams = value;
            }
        }

        [WizardParamProperty(DefaultValue="SALES")]
        public string WeightField
        {
            get
            {
                // With weighting switched off the page reports an empty string rather than the
                // field still shown in the combo.
                if (cbUseWeight.Checked)
                    return this.tvWeightField.SelectedFieldName;
                else
                    return "";
            }
            set
            {
                m_weightFieldFromWizardParams = value;
            }
        }

        [WizardParamProperty()]
        public string UseSelected
        {
            get
            {
                // Yields "True" or "False"; a disabled box (no selected features) always gives
                // "False" even if it was left checked.
                return ((cbUseSel.Enabled) && (cbUseSel.Checked)).ToString();
            }
            set
            {
                bool result;
                // Text that is not a boolean, such as "yes" or null, is taken as false.
                if (!bool.TryParse(value, out result))
                    result = false;
                m_useSelectedFromWizardParams = result;
            }
        }

        /// <summary>
        /// Pending values from the wizard parameters; a null store ID field means auto-select.
        /// </summary>
        bool  m_useSelectedFromWizardParams;
        string m_taLayerNameFromWizardParams = "";
        string m_storeIDFieldFromWizardParams;
        string m_areaDescFieldFromWizardParams = "AREA_DESC";
        string m_weightFieldFromWizardParams = "SALES";

        #endregion //WizardParamProperties


        #endregion

        public SelectTAPage()
        {
            // Runs before InitializeComponent, so the culture setup happens before the resources
            // are applied there.
            Utilities.InitUICulture();
            InitializeComponent();
        }

        #region Initialization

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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTAPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbUseSel = new System.Windows.Forms.CheckBox();
            this.cmbTALayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.cmbStoreIDField = new dalraRa.Controls.GPControls.TVCombobox();
            this.cbUseWeight = new System.Windows.Forms.CheckBox();
            this.tvTADescField = new dalraRa.Controls.GPControls.TVCombobox();
            this.tvWeightField = new dalraRa.Controls.GPControls.TVCombobox();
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
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbUseSel
            // 
            resources.ApplyResources(this.cbUseSel, "cbUseSel");
            this.cbUseSel.Name = "cbUseSel";
            // 
            // cmbTALayer
            // 
            this.cmbTALayer.CanOpenFromFile = false;
            this.cmbTALayer.DatasetType = dalraRa.Common.DatasetTypes.esriDT_Table;
            this.cmbTALayer.ExclusionItems = null;
            this.cmbTALayer.ExpandGroupLayers = true;
            this.cmbTALayer.FileType = dalraRa.Common.OpenFileTypes.Geodatabase;
            this.cmbTALayer.Filter = dalraRa.Common.LayersComboFilter.Layername;
            this.cmbTALayer.HelpID = 0;
            this.cmbTALayer.LayerComboName = null;
            resources.ApplyResources(this.cmbTALayer, "cmbTALayer");
            this.cmbTALayer.Name = "cmbTALayer";
            this.cmbTALayer.NoneItemText = null;
            this.cmbTALayer.SelectedIndex = -1;
            this.cmbTALayer.SelectedName = "";
            this.cmbTALayer.SelectedPath = null;
            this.cmbTALayer.ShowNoneValue = false;
            this.cmbTALayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbTALayer_OnSelectedDatasetChanged);
            // 
            // cmbStoreIDField
            // 
            resources.ApplyResources(this.cmbStoreIDField, "cmbStoreIDField");
            this.cmbStoreIDField.Fields = null;
            this.cmbStoreIDField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.esriBATFF_STRING_OR_NUMERIC;
            this.cmbStoreIDField.Name = "cmbStoreIDField";
            this.cmbStoreIDField.NoneFieldPresent = false;
            this.cmbStoreIDField.SelectedFieldName = "";
            this.cmbStoreIDField.SelectedIndex = -1;
            this.cmbStoreIDField.SelectedName = "";
            this.cmbStoreIDField.ShowBDSSummarizations = false;
            this.cmbStoreIDField.ShowSummarizations = false;
            // 
            // cbUseWeight
            // 
            resources.ApplyResources(this.cbUseWeight, "cbUseWeight");
            this.cbUseWeight.Name = "cbUseWeight";
            this.cbUseWeight.CheckedChanged += new System.EventHandler(this.cbUseWeight_CheckedChanged);
            // 
            // tvTADescField
            // 
            resources.ApplyResources(this.tvTADescField, "tvTADescField");
            this.tvTADescField.Fields = null;
            this.tvTADescField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.esriBATFF_STRING_OR_NUMERIC;
            this.tvTADescField.Name = "tvTADescField";
            this.tvTADescField.NoneFieldPresent = false;
            this.tvTADescField.SelectedFieldName = "";
            this.tvTADescField.SelectedIndex = -1;
            this.tvTADescField.SelectedName = "";
            this.tvTADescField.ShowBDSSummarizations = false;
            this.tvTADescField.ShowSummarizations = false;
            // 
            // tvWeightField
            // 
            resources.ApplyResources(this.tvWeightField, "tvWeightField");
            this.tvWeightField.Fields = null;
            this.tvWeightField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.esriBATFF_STRING_OR_NUMERIC;
            this.tvWeightField.Name = "tvWeightField";
            this.tvWeightField.NoneFieldPresent = false;
            this.tvWeightField.SelectedFieldName = "";
            this.tvWeightField.SelectedIndex = -1;
            this.tvWeightField.SelectedName = "";
            this.tvWeightField.ShowBDSSummarizations = false;
            this.tvWeightField.ShowSummarizations = false;
            // 
            // SelectTAPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tvWeightField);
            this.Controls.Add(this.tvTADescField);
            this.Controls.Add(this.cbUseWeight);
            this.Controls.Add(this.cmbStoreIDField);
            this.Controls.Add(this.cmbTALayer);
            this.Controls.Add(this.cbUseSel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "SelectTAPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.cbUseSel, 0);
            this.Controls.SetChildIndex(this.cmbTALayer, 0);
            this.Controls.SetChildIndex(this.cmbStoreIDField, 0);
            this.Controls.SetChildIndex(this.cbUseWeight, 0);
            this.Controls.SetChildIndex(this.tvTADescField, 0);
            this.Controls.SetChildIndex(this.tvWeightField, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        public override bool OnLoad()
        {
            bool result;

            result = base.OnLoad();

            // The combo needs the application before it can list the map's layers, so this
            // precedes any selection.
            this.cmbTALayer.Application = m_application;
            // Replaces the designer's table settings so that only standard feature class layers
            // are listed.
            this.cmbTALayer.DatasetType = dalraRa.Common.DatasetTypes.esriDT_FeatureClass;
            cmbTALayer.Filter = dalraRa.Common.LayersComboFilter.Layername | dalraRa.Common.LayersComboFilter.StandardType;
            this.cmbTALayer.ExpandGroupLayers = true;
            // Starts from the first entry, then applies the layer name passed in by the wizard
            // parameters.
            this.cmbTALayer.SelectedIndex = 0;
            this.cmbTALayer.SelectedName = m_taLayerNameFromWizardParams;
            // Only a layer implementing IGeoFeatureLayer is kept here; anything else leaves
            // m_TALayer null and disables the field combos below.
            m_TALayer = cmbTALayer.SelectedDataset as ESRI.ArcGIS.Carto.IGeoFeatureLayer;
            if (m_TALayer != null)
            {                
                this.cmbStoreIDField.Fields = m_TALayer as ITableFields;

                if (m_storeIDFieldFromWizardParams != null)
                {
                    // Sets the requested name and reads it back. If the layer lacks that field,
                    // the combo shows a different name, so it falls back to index 0; e.g. "SID" on
                    // a layer without SID gives the first field.
                    cmbStoreIDField.SelectedFieldName = m_storeIDFieldFromWizardParams;
                    if (cmbStoreIDField.SelectedFieldName != m_storeIDFieldFromWizardParams)
                    {
                        cmbStoreIDField.SelectedIndex = 0;
                    }
                }
                else
                {
                    dalraRa.Controls.ControlUtilities.SelectStoreIDField(cmbStoreIDField);
                }

                tvTADescField.Fields = m_TALayer as ITableFields;
                // Same read-back check as for the store ID: a missing description field falls back
                // to the first field.
                tvTADescField.SelectedFieldName = m_areaDescFieldFromWizardParams;
                if (tvTADescField.SelectedFieldName != m_areaDescFieldFromWizardParams)
                {
                    tvTADescField.SelectedIndex = 0;
                }

                tvWeightField.Fields = m_TALayer as ITableFields;
                tvWeightField.SelectedFieldName = m_weightFieldFromWizardParams;
                if (tvWeightField.SelectedFieldName != m_weightFieldFromWizardParams)
                {
                    tvWeightField.SelectedIndex = 0;
                }
                // Weighting is ticked only when a non-empty weight name was given and the layer
                // really has it; the default "SALES" on a layer without SALES leaves it off.
                cbUseWeight.Checked = !String.IsNullOrEmpty(m_weightFieldFromWizardParams) && tvWeightField.SelectedFieldName == m_weightFieldFromWizardParams;
            }
            else
            {
                cmbStoreIDField.Enabled = false;
                tvTADescField.Enabled = false;
                tvWeightField.Enabled = false;
            }
            // Keeps the weight combo disabled whenever weighting is off, including the case where
            // a layer was found.
            if (!cbUseWeight.Checked)
                tvWeightField.Enabled = false;

            // Must run before the next line, because it sets cbUseSel.Enabled, which decides
            // whether the stored flag may be restored.
            UpdateControls();


            // The stored "use selected" flag is honoured only when the layer has selected
            // features.
            cbUseSel.Checked = cbUseSel.Enabled && m_useSelectedFromWizardParams;

            UpdateEnabledStatus(true);
            return result;
        }

        #endregion

        /// <summary>
        /// Adds nothing to the base activation.
        /// </summary>
        public override bool OnActivate()
        {
            return base.OnActivate();
        }

        protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            base.WriteToPropertySet(propertySet);
        }
   

        //Override the BaseStaticTextImagePage.WriteResults() to set the properties
        //of this page before saving settings
        protected override void WriteResults()
        {
            // Base results are written first, then this page's keys are added to the same property
            // set.
            base.WriteResults();

            //Write data to the property set
            m_resultProperties.SetProperty("TradeAreaLayer", cmbTALayer.SelectedDataset);
            // These keys take each combo's SelectedName, while the matching properties above read
            // SelectedFieldName.
            m_resultProperties.SetProperty("StoreIDField",   cmbStoreIDField.SelectedName);
            m_resultProperties.SetProperty("TADescription",   tvTADescField.SelectedName);
            m_resultProperties.SetProperty("WeightField",   cbUseWeight.Checked ? tvWeightField.SelectedName : "");
            // Round-trips through the string property; bool.Parse always receives "True" or
            // "False" here.
            m_resultProperties.SetProperty("UseSelected",   bool.Parse(this.UseSelected));
        }

        private void cmbTALayer_OnSelectedDatasetChanged(object sender, System.EventArgs e)
        {
            // Unlike OnLoad, any IFeatureLayer is accepted after the user changes the layer.
            m_TALayer = cmbTALayer.SelectedDataset as ESRI.ArcGIS.Carto.IFeatureLayer;

            if (m_TALayer == null)
            {
                this.cmbStoreIDField.Enabled = false;
                this.tvTADescField.Enabled = false;
                this.tvWeightField.Enabled = false;
            }
            else
            {
                cmbStoreIDField.Enabled = true;
                tvTADescField.Enabled = true;
                // The weight combo follows the weighting checkbox instead of being enabled
                // unconditionally.
                tvWeightField.Enabled = cbUseWeight.Checked;
                cmbStoreIDField.Fields = m_TALayer as ITableFields;
                tvTADescField.Fields = m_TALayer as ITableFields;
                tvWeightField.Fields = m_TALayer as ITableFields;

                // A new layer gets an automatically chosen store ID field; the wizard parameter
                // value is not reapplied.
                dalraRa.Controls.ControlUtilities.SelectStoreIDField(cmbStoreIDField);
            }
            if (!cbUseWeight.Checked)
                tvWeightField.Enabled = false;

            UpdateControls();
            UpdateEnabledStatus(true);
        }

        private void cbUseWeight_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only toggles the combo; the chosen weight field is kept, and WeightField and
            // WriteResults ignore it while unchecked.
            if (cbUseWeight.Checked)
            {
                tvWeightField.Enabled = true;
            }
            else
            {
                tvWeightField.Enabled = false;
            }
        }

        private void UpdateControls()
        {
            try
            {
                // A null layer, or one without IFeatureSelection, makes this line throw, and the
                // catch below treats that like an empty selection.
                ISelectionSet pSelSet = (m_TALayer as IFeatureSelection).SelectionSet;
                // With no selected features the box is disabled and unticked, so UseSelected
                // reports "False".
                if (pSelSet.Count == 0)
                {
                    this.cbUseSel.Enabled = false;
                    this.cbUseSel.Checked = false;
                }
                else
                {
                    // Enabling does not tick the box; its checked state is left to OnLoad or the
                    // user.
                    this.cbUseSel.Enabled = true;
                }
            }
            catch
            {
                this.cbUseSel.Enabled = false;
                this.cbUseSel.Checked = false;
            }
        }
        private void UpdateEnabledStatus(bool enableNext)
        {
            // Next is never enabled while no dataset is chosen, even when the caller passes true.
            if (this.cmbTALayer.SelectedDataset == null) enableNext = false;

            this.Wizard.EnableNext(enableNext);
        }


    }
}
