/*
 * A wizard page on which the user picks a store layer, an integer ID field, and whether to analyse
 * all stores, the selected stores or one store. OnLoad restores choices that ReadFromPropertySet
 * loaded earlier, tries to add the store layer recorded in the metadata of the "Item" result, and
 * then selects a layer and an ID field. OnActivate and the event handlers reload the single-store
 * ID and name combos through UpdateIDCombo and then recompute which options and the Next button
 * are enabled. The shared m_cancelEvents flag stops handlers from reacting while controls are
 * being changed by code. WriteToPropertySet saves page state under keys prefixed with PageName,
 * and WriteResults publishes the layer, ID field, mode, chosen ID and name field under plain keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Xml.Serialization;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using BAInterfaces;

using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;

namespace dalraRa.CommonPages
{
    /// <summary>
    /// The Guid attribute gives the class a fixed COM identity, and ClassInterfaceType.None means
    /// COM clients reach it only through the interfaces it implements.
    /// </summary>
    [Guid("D7576562-7DA2-419c-986B-E92D4D41D6ED")]
    [ClassInterface(ClassInterfaceType.None)]
    public class StoreLayerPage : BaseStaticTextImagePage
    {
        #region Designer part
        private Label label2;
        private Label label1;
        private Label label3;
        private Panel panel1;
        private RadioButton optAllStores;
        private RadioButton optSelectedStores;
        private RadioButton optSingleStore;
        private RadioButton optByName;
        private RadioButton optbyID;
        private LayersComboboxCtrl cmbStoreLayer;
        private TVCombobox cmbStoreIDField;
        private ErrorProvider warningProvider;
        /// <summary>
        /// Shows the "no stores in extent" error beside optSelectedStores; UpdateEnabledStatus
        /// clears it on every run before it rechecks.
        /// </summary>
        private ErrorProvider m_errorProvider;
        /// <summary>
        /// Lists the ID values of the features that pass CreateQueryFilter; its Values count
        /// decides whether Single store and Next can be enabled.
        /// </summary>
        private FilterValuesCombobox cmbStoreSingleID;
        /// <summary>
        /// Filled from cmbStoreSingleID.Values through GetNamesCollection rather than by loading
        /// features itself.
        /// </summary>
        private FilterValuesCombobox cmbStoreName;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; OnLoad later overrides the layer combo's DatasetType, Filter and
        /// ExpandGroupLayers and the ID field combo's filter settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoreLayerPage));
            this.optSingleStore = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.optAllStores = new System.Windows.Forms.RadioButton();
            this.optSelectedStores = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cmbStoreName = new dalraRa.Controls.Controls.FilterValuesCombobox();
            this.cmbStoreSingleID = new dalraRa.Controls.Controls.FilterValuesCombobox();
            this.optbyID = new System.Windows.Forms.RadioButton();
            this.optByName = new System.Windows.Forms.RadioButton();
            this.cmbStoreLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.cmbStoreIDField = new dalraRa.Controls.GPControls.TVCombobox();
            this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // optSingleStore
            // 
            resources.ApplyResources(this.optSingleStore, "optSingleStore");
            this.optSingleStore.Name = "optSingleStore";
            this.optSingleStore.CheckedChanged += new System.EventHandler(this.optSingleStore_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // optAllStores
            // 
            this.optAllStores.Checked = true;
            resources.ApplyResources(this.optAllStores, "optAllStores");
            this.optAllStores.Name = "optAllStores";
            this.optAllStores.TabStop = true;
            this.optAllStores.CheckedChanged += new System.EventHandler(this.optAllStores_CheckedChanged);
            // 
            // optSelectedStores
            // 
            resources.ApplyResources(this.optSelectedStores, "optSelectedStores");
            this.optSelectedStores.Name = "optSelectedStores";
            this.optSelectedStores.CheckedChanged += new System.EventHandler(this.optSelectedStores_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cmbStoreName);
            this.panel1.Controls.Add(this.cmbStoreSingleID);
            this.panel1.Controls.Add(this.optbyID);
            this.panel1.Controls.Add(this.optByName);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // cmbStoreName
            // 
            this.cmbStoreName.BreakIfNonUnique = false;
            this.cmbStoreName.CaseSensitiveFiltering = false;
            resources.ApplyResources(this.cmbStoreName, "cmbStoreName");
            this.cmbStoreName.FeatureClass = null;
            this.cmbStoreName.FeaturesEnum = null;
            this.cmbStoreName.FieldName = "";
            this.cmbStoreName.Filter = null;
            this.cmbStoreName.FilterValue = "";
            this.cmbStoreName.Name = "cmbStoreName";
            this.cmbStoreName.SelectedIndex = -1;
            this.cmbStoreName.SelectedValue = "";
            this.cmbStoreName.SelectionSet = null;
            this.cmbStoreName.ShowProgress = true;
            this.cmbStoreName.Values = null;
            this.cmbStoreName.CreateTagObj += new dalraRa.Controls.Controls.FilterValuesCombobox.CreateTagObject(this.CreateNameTagObject);
            this.cmbStoreName.OnSelectedValueChanged += new FilterValuesCombobox.SelectedValueChanged(this.cmbStoreName_SelectedIndexChanged);
            // 
            // cmbStoreSingleID
            // 
            this.cmbStoreSingleID.BreakIfNonUnique = false;
            this.cmbStoreSingleID.CaseSensitiveFiltering = false;
            resources.ApplyResources(this.cmbStoreSingleID, "cmbStoreSingleID");
            this.cmbStoreSingleID.FeatureClass = null;
            this.cmbStoreSingleID.FeaturesEnum = null;
            this.cmbStoreSingleID.FieldName = "";
            this.cmbStoreSingleID.Filter = null;
            this.cmbStoreSingleID.FilterValue = "";
            this.cmbStoreSingleID.Name = "cmbStoreSingleID";
            this.cmbStoreSingleID.SelectedIndex = -1;
            this.cmbStoreSingleID.SelectedValue = "";
            this.cmbStoreSingleID.SelectionSet = null;
            this.cmbStoreSingleID.ShowProgress = true;
            this.cmbStoreSingleID.Values = null;
            this.cmbStoreSingleID.CreateTagObj += new dalraRa.Controls.Controls.FilterValuesCombobox.CreateTagObject(this.CreateIDTagObject);
            this.cmbStoreSingleID.OnSelectedValueChanged += new FilterValuesCombobox.SelectedValueChanged(this.cmbStoreSingleID_SelectedIndexChanged);
            // 
            // optbyID
            // 
            this.optbyID.Checked = true;
            resources.ApplyResources(this.optbyID, "optbyID");
            this.optbyID.Name = "optbyID";
            this.optbyID.TabStop = true;
            // 
            // optByName
            // 
            resources.ApplyResources(this.optByName, "optByName");
            this.optByName.Name = "optByName";
            // 
            // cmbStoreLayer
            // 
            this.cmbStoreLayer.BDSOnTop = false;
            this.cmbStoreLayer.CanOpenFromFile = false;
            this.cmbStoreLayer.DatasetType = DatasetTypes.PointOrPolygon;
            this.cmbStoreLayer.ExclusionItems = null;
            this.cmbStoreLayer.ExpandGroupLayers = true;
            this.cmbStoreLayer.FileType = 0;
            this.cmbStoreLayer.Filter = 0;
            this.cmbStoreLayer.HelpID = 0;
            this.cmbStoreLayer.LayerComboName = null;
            resources.ApplyResources(this.cmbStoreLayer, "cmbStoreLayer");
            this.cmbStoreLayer.Name = "cmbStoreLayer";
            this.cmbStoreLayer.NoneItemText = null;
            this.cmbStoreLayer.SelectedIndex = -1;
            this.cmbStoreLayer.SelectedPath = null;
            this.cmbStoreLayer.ShowNoneValue = false;
            this.cmbStoreLayer.OnSelectedDatasetChanged += new LayersComboboxCtrl.SelectedDatasetChanged(this.cmbStoreLayer_OnSelectedDatasetChanged);
            // 
            // cmbStoreIDField
            // 
            this.cmbStoreIDField.CausesValidation = false;
            resources.ApplyResources(this.cmbStoreIDField, "cmbStoreIDField");
            this.cmbStoreIDField.Fields = null;
            this.cmbStoreIDField.FieldsFilter = tvComboBoxFieldsFilters.tvAllIntegerFields;
            this.cmbStoreIDField.Name = "cmbStoreIDField";
            this.cmbStoreIDField.NoneFieldPresent = false;
            this.cmbStoreIDField.SelectedFieldName = "";
            this.cmbStoreIDField.SelectedIndex = -1;
            this.cmbStoreIDField.SelectedName = "";
            this.cmbStoreIDField.ShowBDSSummarizations = false;
            this.cmbStoreIDField.ShowSummarizations = false;
            this.cmbStoreIDField.OnSelectedFieldChanged += new TVCombobox.SelectedFieldChanged(this.cmbStoreIDField_OnSelectedFieldChanged);
            // 
            // warningProvider
            // 
            this.warningProvider.ContainerControl = this;
            resources.ApplyResources(this.warningProvider, "warningProvider");
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // StoreLayerPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbStoreIDField);
            this.Controls.Add(this.cmbStoreLayer);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.optAllStores);
            this.Controls.Add(this.optSelectedStores);
            this.Controls.Add(this.optSingleStore);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "StoreLayerPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.optSingleStore, 0);
            this.Controls.SetChildIndex(this.optSelectedStores, 0);
            this.Controls.SetChildIndex(this.optAllStores, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.cmbStoreLayer, 0);
            this.Controls.SetChildIndex(this.cmbStoreIDField, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #region Members

        /// <summary>
        /// Null when the selected dataset is not an IGeoFeatureLayer; the layer object itself is
        /// what WriteResults publishes.
        /// </summary>
        protected IGeoFeatureLayer m_storeLayer;
        /// <summary>
        /// Holds one of "All_Sites", "Selected_Sites" or "Single_Site"; OnLoad ignores any other
        /// value and leaves the radio buttons as they are.
        /// </summary>
        protected string m_StoresWay = "All_Sites";
        protected string m_storesLayerName = "";
        /// <summary>
        /// -1 means no saved index, and OnLoad then falls back to SelectFirstLayer even when a
        /// saved name exists.
        /// </summary>
        protected int m_storesLayerIndex = -1;
        protected string m_storesIDField = "";
        /// <summary>
        /// Name of the display-name field from the layer metadata; it keeps its previous value when
        /// that lookup throws.
        /// </summary>
        protected string m_nameFieldName = "";
        protected string m_storesIDValue = "";
        /// <summary>
        /// Re-entrancy guard: while true, the guarded handlers and UpdateEnabledStatus return at
        /// once, so changes made by code do not cascade.
        /// </summary>
        protected bool m_cancelEvents;
        #endregion Members

        #region Construction
        public StoreLayerPage()
        {
            // Runs before InitializeComponent, whose ApplyResources calls read the localized
            // resources.
            Utilities.InitUICulture();

            InitializeComponent();

            Hint = RMW.GetStr("IDS_SELECTSTORELAYER_HINT", this);
        }
        #endregion Construction
        #region Public Methods

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
        }
        public override bool OnLoad()
        {
            bool bRes = base.OnLoad();

            // Keeps the layer and field change handlers from running while this method sets the
            // combos below.
            m_cancelEvents = true;

            cmbStoreLayer.Application = m_application;
            cmbStoreLayer.DatasetType = DatasetTypes.Point;
            cmbStoreLayer.Filter = 17;
            cmbStoreLayer.ExpandGroupLayers = true;

            cmbStoreIDField.FieldsFilter = tvComboBoxFieldsFilters.tvAllIntegerFields;
            cmbStoreIDField.NoneFieldPresent = false;
            //fill with MetadataValue if possible
            try
            {
                // Any failure here (no "Item" result, a layer file that cannot be opened, or
                // missing metadata) is swallowed and nothing is added.
                IBAMultiLayerItem multiItem = GetResultProperty("Item") as IBAMultiLayerItem;
                IFeatureLayer multiLayer = DBUtilities.OpenLayerFile(multiItem.MainLayerPath) as IFeatureLayer;
                MetadataValues mv = new MetadataValues(multiLayer);
                IFeatureClass storeLayer = DBUtilitiesDesktop.OpenFeatureClass(mv.StoreLayerPath);
                IFeatureLayer layer = new FeatureLayerClass();
                layer.FeatureClass = storeLayer;
                layer.Name = mv.StoreLayerName;
                cmbStoreLayer.AddLayer(layer);
                m_storesLayerName = layer.Name;
            }
            catch
            {
            }
            // The saved index is applied first and the saved name second, so if another layer now
            // sits at that index, the selection moves to the saved name.
            if (m_storesLayerName != null && m_storesLayerName != "" && m_storesLayerIndex >= 0)
            {
                cmbStoreLayer.SelectedIndex = m_storesLayerIndex;
                if (cmbStoreLayer.SelectedName != m_storesLayerName)
                    cmbStoreLayer.SelectedName = m_storesLayerName;
            }
            else
                ControlUtilities.SelectFirstLayer(cmbStoreLayer, m_application, dalraRa.Common.MetadataValues.LayerTypes.Target);

            m_storeLayer = cmbStoreLayer.SelectedDataset as IGeoFeatureLayer;
            if (m_storeLayer != null)
            {
                // The ID field combo then lists the integer fields of this layer.
                cmbStoreIDField.Fields = m_storeLayer as ITableFields;

                MetadataValues mv = new MetadataValues(m_storeLayer as IFeatureLayer);
                try
                {
                    // FindDisplayNameField returns an index into the display feature class fields;
                    // a bad index throws and is ignored.
                    m_nameFieldName = m_storeLayer.DisplayFeatureClass.Fields.get_Field(mv.FindDisplayNameField()).Name;
                }
                catch
                {
                }

                // A saved ID field takes priority over the one named in the layer metadata.
                if (m_storesIDField == null || m_storesIDField == "")
                    m_storesIDField = mv.IDField;
            }
            cmbStoreIDField.SelectedFieldName = m_storesIDField;
            // When the combo reports no selection, the first listed field is chosen and copied
            // back into m_storesIDField.
            if (cmbStoreIDField.SelectedFieldName == "")
            {
                cmbStoreIDField.SelectedIndex = 0;
                m_storesIDField = cmbStoreIDField.SelectedFieldName;
            }

            switch (m_StoresWay)
            {
                case "All_Sites":
                    optAllStores.Checked = true;
                    break;
                case "Selected_Sites":
                    optSelectedStores.Checked = true;
                    break;
                case "Single_Site":
                    optSingleStore.Checked = true;
                    break;
                default:
                    break;
            }
            // Released only after every control has been set, so the handlers skipped above are
            // not replayed.
            m_cancelEvents = false;
            return bRes;
        }
        public override bool OnActivate()
        {
            bool bRes = base.OnActivate();

            // Passing false reloads only when the field, feature class or filter has changed, for
            // example after the analysis extent changes between visits to the page.
            UpdateIDCombo(false);
            UpdateEnabledStatus();

            return bRes;
        }
        #endregion Public Methods
        #region Protected Methods
        /// <summary>
        /// Each key is read on its own; a missing key or one of the wrong type falls back to its
        /// default without affecting the others.
        /// </summary>
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            try
            {
                m_StoresWay = (string)propertySet.GetProperty(PageName + ".StoresWay");
            }
            catch
            {
                m_StoresWay = "All_Sites";
            }

            try
            {
                m_storesLayerIndex = (int)propertySet.GetProperty(PageName + ".StoresLayerIndex");
            }
            catch
            {
                m_storesLayerIndex = -1;
            }
            try
            {
                m_storesLayerName = (string)propertySet.GetProperty(PageName + ".StoresLayerName");
            }
            catch
            {
                m_storesLayerName = "";
            }
            try
            {
                m_storesIDField = (string)propertySet.GetProperty(PageName + ".StoresIDField");
            }
            catch
            {
                m_storesIDField = "";
            }
            try
            {
                m_storesIDValue = (string)propertySet.GetProperty(PageName + ".StoresIDValue");
            }
            catch
            {
                m_storesIDValue = "";
            }
        }
        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            try
            {
                // If no radio button is checked, m_StoresWay keeps its previous value.
                if (optAllStores.Checked)
                    m_StoresWay = "All_Sites";
                else if (optSelectedStores.Checked)
                    m_StoresWay = "Selected_Sites";
                else if (optSingleStore.Checked)
                    m_StoresWay = "Single_Site";
                m_storesLayerIndex = cmbStoreLayer.SelectedIndex;
                m_storesLayerName = cmbStoreLayer.SelectedName;
                m_storesIDField = cmbStoreIDField.SelectedFieldName;
                // The single ID is saved whatever the mode.
                m_storesIDValue = cmbStoreSingleID.SelectedValue;

                // Keys match those read by ReadFromPropertySet; an exception partway through
                // leaves the remaining keys unwritten.
                propertySet.SetProperty(PageName + ".StoresWay", m_StoresWay);
                propertySet.SetProperty(PageName + ".StoresLayerIndex", m_storesLayerIndex);
                propertySet.SetProperty(PageName + ".StoresLayerName", m_storesLayerName);
                propertySet.SetProperty(PageName + ".StoresIDField", m_storesIDField);
                propertySet.SetProperty(PageName + ".StoresIDValue", m_storesIDValue);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The mode comes from m_StoresWay as last read or written, not from the radio buttons;
        /// exceptions from SetProperty are not caught here.
        /// </summary>
        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            m_storesIDField = cmbStoreIDField.SelectedFieldName;
            m_storesIDValue = cmbStoreSingleID.SelectedValue;

            propertySet.SetProperty("StoresLayer", m_storeLayer);
            propertySet.SetProperty("StoresIDField", m_storesIDField);
            propertySet.SetProperty("StoresWay", m_StoresWay);
            propertySet.SetProperty("StoresIDValue", m_storesIDValue);
            propertySet.SetProperty("StoresNameField", m_nameFieldName);
        }
        #endregion Protected Methods
        #region Events handlers
        /// <summary>
        /// Not guarded by m_cancelEvents itself; UpdateEnabledStatus checks the flag, but
        /// UpdateIDCombo does not.
        /// </summary>
        private void optSingleStore_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStatus();
            UpdateIDCombo(false);
        }
        private void cmbStoreLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents)
                return;
            // Set so that the field change caused by SelectIDField does not reload the ID list
            // before the name field is known.
            m_cancelEvents = true;
            try
            {
                m_storeLayer = cmbStoreLayer.SelectedDataset as IGeoFeatureLayer;

                cmbStoreIDField.Fields = m_storeLayer as ITableFields;
                // The combo keeps the field chosen by SelectIDField, while m_storesIDField below
                // is set from metadata; WriteResults reads the combo.
                ControlUtilities.SelectIDField(cmbStoreIDField);

                MetadataValues mv = new MetadataValues(m_storeLayer as IFeatureLayer);
                m_storesIDField = mv.IDField;
                // Throws when m_storeLayer is null, which skips this step; finally still releases
                // the flag.
                m_nameFieldName = m_storeLayer.DisplayFeatureClass.Fields.get_Field(mv.FindDisplayNameField()).Name;
            }
            catch
            {
            }
            finally
            {
                m_cancelEvents = false;
            }

            // Forced, because a new layer needs fresh lists even when the field name and filter
            // compare equal. The flag is cleared first because UpdateIDCombo sets and clears it
            // itself.
            UpdateIDCombo(true);
            UpdateEnabledStatus();
        }
        /// <summary>
        /// Reloads the ID and name lists for the newly chosen field unless code is changing the
        /// combos.
        /// </summary>
        private void cmbStoreIDField_OnSelectedFieldChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents)
                return;
            UpdateIDCombo(false);
        }
        private void optAllStores_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStatus();
        }
        private void optSelectedStores_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStatus();
        }
        private void cmbStoreSingleID_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents)
                return;
            // Setting cmbStoreName.SelectedValue raises its handler, which returns early because
            // the flag is set.
            m_cancelEvents = true;
            try
            {
                // The ID item carries the matching store name built by CreateIDTagObject; a null
                // selection throws here and is ignored.
                string sNameValue = ((StoreIDFeatureItem)cmbStoreSingleID.SelectedItem).Name;
                cmbStoreName.SelectedValue = sNameValue;
            }
            catch
            {
            }
            finally
            {
                m_cancelEvents = false;
                // Records that the store was picked by ID; the flag is already cleared, but
                // optbyID has no handler.
                optbyID.Checked = true;
            }
        }
        private void cmbStoreName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents)
                return;
            m_cancelEvents = true;
            try
            {
                // The reverse lookup: the name item holds the matching ID built by
                // CreateNameTagObject.
                string sIDValue = ((StoreNameFeatureItem)cmbStoreName.SelectedItem).ID;
                cmbStoreSingleID.SelectedValue = sIDValue;
            }
            catch
            {
            }
            finally
            {
                optByName.Checked = true;
                m_cancelEvents = false;
            }
        }
        #endregion Events handlers
        #region Helper
        /// <summary>
        /// Builds the query for the single-store lists: an intersects filter on the analysis
        /// extent, projected to the layer's spatial reference, when the extension has an extent,
        /// and otherwise a plain QueryFilter. It throws when m_storeLayer is null.
        /// </summary>
        private IQueryFilter CreateQueryFilter()
        {
            IQueryFilter qf = null;
            IBAExtension bae = Utilities.GetBAExtension(m_application) as IBAExtension;
            IGeometry anxGeometry = null;
            if (bae != null)
                anxGeometry = bae.AnalysisExtent;
            if (anxGeometry == null)
                qf = new QueryFilter();
            else
            {
                IGeoDataset geoDs = m_storeLayer as IGeoDataset;
                anxGeometry.Project(geoDs.SpatialReference);

                ISpatialFilter spFilter = new SpatialFilter();
                spFilter.Geometry = anxGeometry;
                spFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                spFilter.GeometryField = m_storeLayer.DisplayFeatureClass.ShapeFieldName;
                qf = spFilter;
            }


            // Limits the fetched columns to the shape, ID and name fields, which are all the
            // tag-object callbacks read.
            qf.SubFields = m_storeLayer.DisplayFeatureClass.ShapeFieldName;
            qf.AddField(cmbStoreIDField.SelectedFieldName);
            qf.AddField(m_nameFieldName);
            return qf;
        }
        /// <summary>
        /// Clears and reloads both single-store combos when the ID field, feature class or filter
        /// differs from what cmbStoreSingleID was loaded with, or when forced. The flag stays set
        /// throughout, so events raised by Clear or LoadFeatures do not trigger the mirroring
        /// handlers.
        /// </summary>
        private void UpdateIDCombo(bool forceUpdate)
        {
            try
            {
                m_cancelEvents = true;

                IQueryFilter spFilter = CreateQueryFilter();

                // IClone.IsEqual compares the filters by value, so a new filter object with the
                // same extent and fields does not cause a reload.
                if ((cmbStoreSingleID.FieldName != cmbStoreIDField.SelectedFieldName) ||
                    (cmbStoreSingleID.FeatureClass != m_storeLayer.DisplayFeatureClass) ||
                    !(spFilter as IClone).IsEqual(cmbStoreSingleID.Filter as IClone) ||
                    forceUpdate)
                {

                    cmbStoreSingleID.Clear();
                    cmbStoreName.Clear();

                    if (m_storeLayer == null)
                        return;
                    cmbStoreSingleID.Filter = spFilter;
                    cmbStoreSingleID.FieldName = cmbStoreIDField.SelectedFieldName;
                    cmbStoreSingleID.FeatureClass = m_storeLayer.DisplayFeatureClass;
                    cmbStoreSingleID.LoadFeatures();

                    // The name combo reuses the ID combo's loaded items instead of querying again,
                    // so it shows no progress.
                    cmbStoreName.ShowProgress = false;
                    cmbStoreName.Values = GetNamesCollection(cmbStoreSingleID.Values);
                }
            }
            catch
            {
            }
            finally
            {
                m_cancelEvents = false;
            }
        }
        /// <summary>
        /// Keeps the options consistent: Selected is allowed only when the layer has a non-empty
        /// selection, and Single only when the ID list has entries. A checked option that becomes
        /// disabled falls back to All. Next is enabled only if the ID list is non-empty and, in
        /// Selected mode, CheckBoundariesInExtent passes.
        /// </summary>
        private void UpdateEnabledStatus()
        {
            if (m_cancelEvents)
                return;
            m_cancelEvents = true;
            try
            {
                m_errorProvider.Clear();
                if (m_storeLayer != null)
                {
                    IFeatureSelection selection = m_storeLayer as IFeatureSelection;
                    if (selection != null)
                    {
                        if (selection.SelectionSet == null || selection.SelectionSet.Count <= 0)
                        {
                            if (optSelectedStores.Checked)
                                optAllStores.Checked = true;
                            optSelectedStores.Enabled = false;
                        }
                        else
                            optSelectedStores.Enabled = true;
                    }
                }
                else
                {
                    if (optSelectedStores.Checked)
                        optAllStores.Checked = true;
                    optSelectedStores.Enabled = false;
                }

                // If Values is null, Count() throws and the catch leaves the remaining controls
                // and Next as they were.
                if (cmbStoreSingleID.Values.Count() <= 0)
                {
                    if (optSingleStore.Checked)
                        optAllStores.Checked = true;
                    optSingleStore.Enabled = false;
                }
                else
                    optSingleStore.Enabled = true;

                if (optSingleStore.Checked)
                {
                    optbyID.Enabled = true;
                    cmbStoreSingleID.Enabled = true;
                    // Name selection is enabled only when names were built; the name controls are
                    // not disabled again in this branch.
                    if (cmbStoreName.Values.Count() > 0)
                    {
                        optByName.Enabled = true;
                        cmbStoreName.Enabled = true;
                    }
                }
                else
                {
                    optbyID.Enabled = false;
                    cmbStoreSingleID.Enabled = false;
                    optByName.Enabled = false;
                    cmbStoreName.Enabled = false;
                }

                bool bEnableNext = true;
                // For example, a layer with no features inside the analysis extent gives zero IDs:
                // a message is shown, All is disabled and Next stays off.
                if (cmbStoreSingleID.Values.Count() == 0)
                {
                    ResourceManager rm = new ResourceManager("dalraRa.CommonPages.res.localization", Assembly.GetExecutingAssembly());
                    MsgUtilities.ShowMessage(Handle, rm.GetString("IDS_NO_STORES_IN_EXTENT") + "\n" + rm.GetString("IDS_SELECT_ANOTHER_STORE"), 48);
                    optAllStores.Enabled = false;
                    bEnableNext = false;
                }
                else if (optSelectedStores.Checked)
                {
                    if (!DatasetUtilities.CheckBoundariesInExtent((IDataset)m_storeLayer, true, null, true))
                    {
                        bEnableNext = false;
                        ResourceManager rm = new ResourceManager("dalraRa.CommonPages.res.localization", Assembly.GetExecutingAssembly());
                        m_errorProvider.SetIconAlignment(optSelectedStores, ErrorIconAlignment.MiddleLeft);
                        m_errorProvider.SetError(optSelectedStores, rm.GetString("IDS_NO_STORES_IN_EXTENT"));
                    }
                }
                else
                {
                    // Turns All back on once the extent contains stores, undoing the disable
                    // above.
                    optAllStores.Enabled = true;
                    bEnableNext &= true;
                }
                // This repeats the count check, so Next stays off whenever the ID list is empty,
                // whichever branch ran.
                bEnableNext &= (cmbStoreSingleID.Values.Count() > 0);
                if (Wizard != null)
                    Wizard.EnableNext(bEnableNext);
            }
            catch
            {
            }
            finally
            {
                m_cancelEvents = false;
            }
        }
        /// <summary>
        /// Called by cmbStoreSingleID for each loaded feature, with param expected to be that
        /// combo; its FieldName gives the ID field. Fields that are not found give empty strings;
        /// for example, ID 17 with name "North" yields ID "17", Name "North".
        /// </summary>
        public object CreateIDTagObject(IFeature feature, object param)
        {
            FilterValuesCombobox fltr = param as FilterValuesCombobox;
            int idIndex = feature.Fields.FindField(fltr.FieldName);
            int nameIndex = feature.Fields.FindField(m_nameFieldName);
            string sValue = (idIndex != -1) ? feature.get_Value(idIndex).ToString() : string.Empty;
            string sName = (nameIndex != -1) ? feature.get_Value(nameIndex).ToString() : string.Empty;
            StoreIDFeatureItem sfi = new StoreIDFeatureItem();
            sfi.ID = sValue;
            sfi.Name = sName;
            return sfi;
        }
        /// <summary>
        /// The same as CreateIDTagObject, except that it returns a StoreNameFeatureItem, the type
        /// that cmbStoreName_SelectedIndexChanged casts to.
        /// </summary>
        public object CreateNameTagObject(IFeature feature, object param)
        {
            FilterValuesCombobox fltr = param as FilterValuesCombobox;
            int idIndex = feature.Fields.FindField(fltr.FieldName);
            int nameIndex = feature.Fields.FindField(m_nameFieldName);
            string sValue = (idIndex != -1) ? feature.get_Value(idIndex).ToString() : string.Empty;
            string sName = (nameIndex != -1) ? feature.get_Value(nameIndex).ToString() : string.Empty;
            StoreNameFeatureItem sfi = new StoreNameFeatureItem();
            sfi.ID = sValue;
            sfi.Name = sName;
            return sfi;
        }
        /// <summary>
        /// Converts items lazily, so coll is re-read on each enumeration, and an item that is not a
        /// StoreIDFeatureItem throws InvalidCastException at that point.
        /// </summary>
        public IEnumerable<object> GetNamesCollection(IEnumerable<object> coll)
        {
            foreach (StoreIDFeatureItem sfi in coll)
            {
                StoreNameFeatureItem sni = new StoreNameFeatureItem() { ID = sfi.ID, Name = sfi.Name };
                yield return sni;
            }
        }
        #endregion Helper
    }
}
