/*
 * Drives one wizard page where the user picks the potential-sites layer and a master site for a
 * find-similar analysis. The user chooses either point sites, which need a search radius and
 * units, or polygonal sites. The master site can come from that same layer or from a separately
 * chosen layer. Init sets up bitmaps, hints and combo filters, and ReadFromPropertySet and the
 * property setters park saved values in m_ fields. OnLoad then pushes those values into the
 * controls while m_init suppresses validation. OnActivate and every control event route to
 * CheckControlsState, which enables controls, validates input, reloads the master-site list and
 * enables Next. WriteToPropertySet stores page settings under page-prefixed keys, and WriteResults
 * publishes the FindSimilar* keys.
 */
using dalraRa.Analysis.res;
using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BAInterfaces;

namespace dalraRa.Analysis
{
    [ComVisible(true)]
    [Guid("324112E2-F635-4d37-B490-45832A6E011B")]
    public class FindSimilarMasterPage : BaseWizardPage
    {
        private Label label1;
        private Label label2;
        private GPFindSimilarMasterSiteCtrl cbMaster;
        private ErrorProvider errorProvider1;
        private IContainer components;
        /// <summary>
        /// True while OnLoad fills the controls, so CheckControlsState and the units handler return
        /// at once instead of validating half-filled state. It is set back to false only after that
        /// fill completes.
        /// </summary>
        private bool m_init = false;
        /// <summary>
        /// Saved master site ID, or -1 when none was read. CheckControlsState applies it to
        /// cbMaster once, and only if it is above 0, the first time the master-site layer changes.
        /// It then resets it to -1 so later layer changes do not reapply it.
        /// </summary>
        private int m_masterSiteID;
        /// <summary>
        /// Saved radius, 0 when absent. OnLoad shows it in tbRadius, so a missing value appears as
        /// "0", which CheckControlsState rejects as not positive when a point layer is active.
        /// </summary>
        private double m_radius;
        private int m_units;
        /// <summary>
        /// Pending layer names from the setters or saved state; an empty or null name makes OnLoad
        /// select the first item instead.
        /// </summary>
        private string m_pointLayerName = "";
        private string m_polygonalLayerName = "";
        private RadioButton usePointSitesRbt;
        private RadioButton usePolygonalSitesRbt;
        private LayersComboboxCtrl cbPolygonalLayers;
        private Panel pointSitesPanel;
        private TextBox tbRadius;
        private ComboBox unitsCombo;
        private Label label3;
        private LayersComboboxCtrl cbPointLayers;
        private CheckBox useDifferentMSLayerChk;
        private LayersComboboxCtrl cbDifferentMSLayers;
        private GroupBox groupBox;
        private PictureBox bitmapPicBox;
        private Label hintLabel;
        /// <summary>
        /// Pending site-type choice applied to the radio buttons in OnLoad; the UsePointSites
        /// getter reads the radio button, not this field.
        /// </summary>
        private bool m_usePointSites;
        /// <summary>
        /// Read under "FSBDSLayerName" and written back unchanged under the same key.
        /// </summary>
        private string m_bdsLayerName = "";
        private bool m_useDifferentMSLayer;
        private string m_anotherMSLayerName = "";
        /// <summary>
        /// Master-site layer last loaded into cbMaster, compared by reference so the site list is
        /// rebuilt only when the layer actually changes.
        /// </summary>
        private IDataset m_previousMSLayer;

        public FindSimilarMasterPage()
        {
            Utilities.InitUICulture();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dalraRa.Analysis.FindSimilarMasterPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbMaster = new dalraRa.Controls.GPControls.GPFindSimilarMasterSiteCtrl();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.usePointSitesRbt = new System.Windows.Forms.RadioButton();
            this.usePolygonalSitesRbt = new System.Windows.Forms.RadioButton();
            this.cbPolygonalLayers = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.pointSitesPanel = new System.Windows.Forms.Panel();
            this.tbRadius = new System.Windows.Forms.TextBox();
            this.unitsCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbPointLayers = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.useDifferentMSLayerChk = new System.Windows.Forms.CheckBox();
            this.cbDifferentMSLayers = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.bitmapPicBox = new System.Windows.Forms.PictureBox();
            this.hintLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.pointSitesPanel.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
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
            // cbMaster
            // 
            resources.ApplyResources(this.cbMaster, "cbMaster");
            this.cbMaster.Name = "cbMaster";
            this.cbMaster.SelectedId = 0;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // usePointSitesRbt
            // 
            resources.ApplyResources(this.usePointSitesRbt, "usePointSitesRbt");
            this.usePointSitesRbt.Name = "usePointSitesRbt";
            this.usePointSitesRbt.TabStop = true;
            this.usePointSitesRbt.UseVisualStyleBackColor = true;
            this.usePointSitesRbt.CheckedChanged += new System.EventHandler(this.usePointSitesRbt_CheckedChanged);
            // 
            // usePolygonalSitesRbt
            // 
            resources.ApplyResources(this.usePolygonalSitesRbt, "usePolygonalSitesRbt");
            this.usePolygonalSitesRbt.Name = "usePolygonalSitesRbt";
            this.usePolygonalSitesRbt.TabStop = true;
            this.usePolygonalSitesRbt.UseVisualStyleBackColor = true;
            this.usePolygonalSitesRbt.CheckedChanged += new System.EventHandler(this.usePolygonalSitesRbt_CheckedChanged);
            // 
            // cbPolygonalLayers
            // 
            this.cbPolygonalLayers.BDSOnTop = false;
            this.cbPolygonalLayers.CanOpenFromFile = false;
            this.cbPolygonalLayers.DatasetType = dalraRa.Common.DatasetTypes.ShapeFile;
            this.cbPolygonalLayers.ExclusionItems = null;
            this.cbPolygonalLayers.ExpandGroupLayers = true;
            this.cbPolygonalLayers.FileType = dalraRa.Common.CBLFileType.FileShapefiles;
            this.cbPolygonalLayers.Filter = dalraRa.Common.Filters.PointLayers;
            this.cbPolygonalLayers.HelpID = 0;
            this.cbPolygonalLayers.LayerComboName = null;
            resources.ApplyResources(this.cbPolygonalLayers, "cbPolygonalLayers");
            this.cbPolygonalLayers.Name = "cbPolygonalLayers";
            this.cbPolygonalLayers.NoneItemText = null;
            this.cbPolygonalLayers.SelectedIndex = -1;
            this.cbPolygonalLayers.SelectedPath = null;
            this.cbPolygonalLayers.ShowNoneValue = false;
            this.cbPolygonalLayers.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cbPolygonalLayers_OnSelectedDatasetChanged);
            // 
            // pointSitesPanel
            // 
            this.pointSitesPanel.Controls.Add(this.tbRadius);
            this.pointSitesPanel.Controls.Add(this.unitsCombo);
            this.pointSitesPanel.Controls.Add(this.label3);
            this.pointSitesPanel.Controls.Add(this.cbPointLayers);
            resources.ApplyResources(this.pointSitesPanel, "pointSitesPanel");
            this.pointSitesPanel.Name = "pointSitesPanel";
            // 
            // tbRadius
            // 
            resources.ApplyResources(this.tbRadius, "tbRadius");
            this.tbRadius.Name = "tbRadius";
            this.tbRadius.TextChanged += new System.EventHandler(this.tbRadius_TextChanged);
            // 
            // unitsCombo
            // 
            this.unitsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.unitsCombo, "unitsCombo");
            this.unitsCombo.Name = "unitsCombo";
            this.unitsCombo.SelectedIndexChanged += new System.EventHandler(this.unitsCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbPointLayers
            // 
            this.cbPointLayers.BDSOnTop = false;
            this.cbPointLayers.CanOpenFromFile = false;
            this.cbPointLayers.DatasetType = dalraRa.Common.DatasetTypes.ShapeFile;
            this.cbPointLayers.ExclusionItems = null;
            this.cbPointLayers.ExpandGroupLayers = true;
            this.cbPointLayers.FileType = dalraRa.Common.CBLFileType.FileShapefiles;
            this.cbPointLayers.Filter = dalraRa.Common.Filters.PointLayers;
            this.cbPointLayers.HelpID = 0;
            this.cbPointLayers.LayerComboName = null;
            resources.ApplyResources(this.cbPointLayers, "cbPointLayers");
            this.cbPointLayers.Name = "cbPointLayers";
            this.cbPointLayers.NoneItemText = null;
            this.cbPointLayers.SelectedIndex = -1;
            this.cbPointLayers.SelectedPath = null;
            this.cbPointLayers.ShowNoneValue = false;
            this.cbPointLayers.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cbPointLayers_OnSelectedDatasetChanged);
            // 
            // useDifferentMSLayerChk
            // 
            resources.ApplyResources(this.useDifferentMSLayerChk, "useDifferentMSLayerChk");
            this.useDifferentMSLayerChk.Name = "useDifferentMSLayerChk";
            this.useDifferentMSLayerChk.UseVisualStyleBackColor = true;
            this.useDifferentMSLayerChk.CheckedChanged += new System.EventHandler(this.useDifferentMSLayerChk_CheckedChanged);
            // 
            // cbDifferentMSLayers
            // 
            this.cbDifferentMSLayers.BDSOnTop = false;
            this.cbDifferentMSLayers.CanOpenFromFile = false;
            this.cbDifferentMSLayers.DatasetType = dalraRa.Common.DatasetTypes.ShapeFile;
            this.cbDifferentMSLayers.ExclusionItems = null;
            this.cbDifferentMSLayers.ExpandGroupLayers = true;
            this.cbDifferentMSLayers.FileType = dalraRa.Common.CBLFileType.FileShapefiles;
            this.cbDifferentMSLayers.Filter = dalraRa.Common.Filters.PointLayers;
            this.cbDifferentMSLayers.HelpID = 0;
            this.cbDifferentMSLayers.LayerComboName = null;
            resources.ApplyResources(this.cbDifferentMSLayers, "cbDifferentMSLayers");
            this.cbDifferentMSLayers.Name = "cbDifferentMSLayers";
            this.cbDifferentMSLayers.NoneItemText = null;
            this.cbDifferentMSLayers.SelectedIndex = -1;
            this.cbDifferentMSLayers.SelectedPath = null;
            this.cbDifferentMSLayers.ShowNoneValue = false;
            this.cbDifferentMSLayers.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cbDifferentMSLayers_OnSelectedDatasetChanged);
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.bitmapPicBox);
            this.groupBox.Controls.Add(this.hintLabel);
            this.groupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // bitmapPicBox
            // 
            resources.ApplyResources(this.bitmapPicBox, "bitmapPicBox");
            this.bitmapPicBox.Name = "bitmapPicBox";
            this.bitmapPicBox.TabStop = false;
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            this.hintLabel.Name = "hintLabel";
            // 
            // FindSimilarMasterPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.useDifferentMSLayerChk);
            this.Controls.Add(this.pointSitesPanel);
            this.Controls.Add(this.usePolygonalSitesRbt);
            this.Controls.Add(this.usePointSitesRbt);
            this.Controls.Add(this.cbMaster);
            this.Controls.Add(this.cbDifferentMSLayers);
            this.Controls.Add(this.cbPolygonalLayers);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "FindSimilarMasterPage";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.pointSitesPanel.ResumeLayout(false);
            this.pointSitesPanel.PerformLayout();
            this.groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Names of embedded bitmap resources; they must match the manifest resource names exactly
        /// or the Bitmap constructor in Init fails.
        /// </summary>
        private const string c_Bitmap_Point_Layers_Resource_ID = "dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp";
        private const string c_Bitmap_Polygon_Layers_Resource_ID = "dalraRa.Analysis.res.Analysis_Find_Similar_Drive_Times.bmp";

        /// <summary>
        /// Both arrays hold two entries: index 0 for point sites and index 1 for polygonal sites,
        /// chosen in CheckControlsState.
        /// </summary>
        private Bitmap[] m_bitmaps;
        private string[] m_hints;
        private bool m_useOnlineData = false;
        #endregion Component Designer generated code

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            // Base initialization runs first; the combos below take m_application from the base
            // page.
            base.Init(application, wizardParams, resultProperties);

            m_bitmaps = new Bitmap[2];
            m_bitmaps[0] = new Bitmap(GetType().Assembly.GetManifestResourceStream(c_Bitmap_Point_Layers_Resource_ID));
            m_bitmaps[1] = new Bitmap(GetType().Assembly.GetManifestResourceStream(c_Bitmap_Polygon_Layers_Resource_ID));

            m_hints = new string[2];
            m_hints[0] = RMW.GetStr("IDS_FS_POINT_LAYERS_HINT", this);
            m_hints[1] = RMW.GetStr("IDS_FS_POLYGON_LAYERS_HINT", this);

            // These settings replace the designer's ShapeFile type and PointLayers filter; the
            // point combo lists business data source tables and non-standalone tables.
            cbPointLayers.Application = m_application;
            cbPointLayers.DatasetType = DatasetTypes.BusinessDataSource;
            cbPointLayers.Filter = Filters.BDSTablesAndNonStandAloneTables;
            cbPointLayers.ExpandGroupLayers = true;

            // The polygonal combo keeps the business data source type but switches to the
            // polygonal-layer filter.
            cbPolygonalLayers.Application = m_application;
            cbPolygonalLayers.DatasetType = DatasetTypes.BusinessDataSource;
            cbPolygonalLayers.Filter = Filters.PolygonalLayers;
            cbPolygonalLayers.ExpandGroupLayers = true;
        }

        public override bool OnLoad()
        {
            bool retVal = base.OnLoad();

            // Set before any control is filled because assigning SelectedName, Checked or Text
            // raises events whose handlers call CheckControlsState.
            m_init = true;

            #region try
            try
            {
                // If we are adding FS service, exclude the service with the same name from
                // the select layers list to avoid geoprocessing schema lock errors
                try
                {
                    // Exclusions are applied only when an existing item is being edited, and only
                    // to the polygonal and different-master-site combos. Any exception while
                    // reading these properties is swallowed and leaves no exclusions.
                    ItemActions mainWay = (ItemActions)m_resultProperties.GetProperty("MainWay");
                    if (mainWay == ItemActions.Manage)
                    {
                        DatasetActions action = (DatasetActions)m_resultProperties.GetProperty("ManageAction");
                        if (action == DatasetActions.EditDataset)
                        {
                            IBAFolderItem folderItem = m_resultProperties.GetProperty("Item") as IBAFolderItem;
                            if (folderItem != null)
                            {
                                IList<string> exclusionList = new List<string>();
                                exclusionList.Add(folderItem.Name);
                                cbPolygonalLayers.ExclusionItems = exclusionList;
                                cbDifferentMSLayers.ExclusionItems = exclusionList;
                            }
                        }
                    }
                }
                catch { }

                cbDifferentMSLayers.Application = m_application;
                cbDifferentMSLayers.DatasetType = DatasetTypes.BusinessDataSource;

                // The master-site combo uses the same filter as the potential-sites combo of the
                // chosen site type, so it lists the same kind of layer.
                if (m_usePointSites)
                    cbDifferentMSLayers.Filter = Filters.BDSTablesAndNonStandAloneTables;
                else
                    cbDifferentMSLayers.Filter = Filters.PolygonalLayers;
                cbDifferentMSLayers.ExpandGroupLayers = true;

                // A saved name is selected when present; otherwise the first item is selected.
                if (m_pointLayerName != "" && m_pointLayerName != null)
                    cbPointLayers.SelectedName = m_pointLayerName;
                else
                    cbPointLayers.SelectedIndex = 0;

                if (m_polygonalLayerName != "" && m_polygonalLayerName != null)
                    cbPolygonalLayers.SelectedName = m_polygonalLayerName;
                else
                    cbPolygonalLayers.SelectedIndex = 0;

                // Both buttons are set explicitly so exactly one reflects the pending choice.
                usePointSitesRbt.Checked = m_usePointSites;
                usePolygonalSitesRbt.Checked = !m_usePointSites;

                useDifferentMSLayerChk.Checked = m_useDifferentMSLayer;
                if (m_anotherMSLayerName != "" && m_anotherMSLayerName != null)
                    cbDifferentMSLayers.SelectedName = m_anotherMSLayerName;
                else
                    cbDifferentMSLayers.SelectedIndex = 0;

                // The units list is bound here, and the combo starts at the wizard's default
                // units.
                unitsCombo.DataSource = Utilities.DISTANCE_UNITS_WITH_NAMES;
                unitsCombo.DisplayMember = "Name";
                unitsCombo.ValueMember = "Value";
                unitsCombo.SelectedValue = (int)WizardUtilities.GetDefaultUnits();

                tbRadius.Text = m_radius.ToString();
            }
            catch
            {
                // On any failure the page disables its main controls and Next and returns while
                // m_init is still true, so CheckControlsState returns early from then on.
                DisableAll();
                return retVal;
            }
            #endregion try
            m_init = false;

            // Online data is turned off whenever the user is not signed in with an organizational
            // account.
            if (!AGOUtilities.SignedInWithOrganizationalAccount)
                m_useOnlineData = false;

            // With an organizational sign-in but no available dataset, Next stays disabled.
            if (!DatasetUtilities.IsDatasetAvailable && AGOUtilities.SignedInWithOrganizationalAccount)
                Wizard.EnableNext(false);

            return retVal;
        }

        public override bool OnActivate()
        {
            bool retVal = base.OnActivate();

            // Clearing the cached layer makes CheckControlsState reload cbMaster from whichever
            // master-site layer is selected on activation.
            m_previousMSLayer = null;
            CheckControlsState();

            return retVal;
        }

        /// <summary>
        /// The getters read the live controls while the setters only store pending values that
        /// OnLoad applies. A value set before OnLoad is therefore not what the getter returns.
        /// </summary>
        [WizardParamProperty]
        public string PointSitesLayerName
        {
            get { return cbPointLayers.SelectedName; }
            set { m_pointLayerName = value; }
        }

        [WizardParamProperty]
        public string PolygonalSitesLayerName
        {
            get { return cbPolygonalLayers.SelectedName; }
            set { m_polygonalLayerName = value; }
        }

        [WizardParamProperty(DefaultValue = true)]
        public bool UsePointSites
        {
            get { return usePointSitesRbt.Checked; }
            set { m_usePointSites = value; }
        }

        [WizardParamProperty]
        public bool UseDifferentMSLayer
        {
            get { return useDifferentMSLayerChk.Checked; }
            set { m_useDifferentMSLayer = value; }
        }

        [WizardParamProperty]
        public string DifferentMSLayerName
        {
            get { return cbDifferentMSLayers.SelectedName; }
            set { m_anotherMSLayerName = value; }
        }

        [WizardParamProperty(CustomName = "UseOnlineData")]
        [ResultProperty(LinkedTo = "UseOnlineData")]
        public bool? UseOnlineData
        {
            get { return m_useOnlineData; }
            set
            {
                // A null value falls back to DatasetUtilities.UseOnlineData.
                m_useOnlineData = value ?? DatasetUtilities.UseOnlineData;
            }
        }

        /// <summary>
        /// Each key is read in its own try block, so a missing or mistyped entry resets only that
        /// field: names to "", radius to 0 and master ID to -1. Page keys are prefixed, so page
        /// name "P1" gives "P1.FSFieldsLayerName".
        /// </summary>
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null) return;

            try
            {
                // This key is written from whichever potential-sites layer is selected, point or
                // polygonal, but is read back into the point layer name.
                m_pointLayerName = (string)propertySet.GetProperty(PageName + ".FSFieldsLayerName");
            }
            catch
            {
                m_pointLayerName = "";
            }

            try
            {
                m_bdsLayerName = (string)propertySet.GetProperty("FSBDSLayerName");
            }
            catch
            {
                m_bdsLayerName = "";
            }
            try
            {
                m_radius = (double)propertySet.GetProperty(PageName + ".FSSitesRadiuses");
            }
            catch
            {
                m_radius = 0d;
            }
            // Distance units come from the wizard helper, which receives both property sets and
            // the page name.
            m_units = (int)WizardUtilities.GetDistanceUnits(m_wizardParams, m_resultProperties, PageName);

            try
            {
                m_masterSiteID = (int)propertySet.GetProperty(PageName + ".MasterSiteID");
            }
            catch
            {
                m_masterSiteID = -1;
            }
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            try
            {
                if (propertySet == null) return;

                // The stored name is that of the selected potential-sites layer. If that layer is
                // not an IFeatureLayer, the Name access throws, and the outer catch silently skips
                // all remaining keys.
                propertySet.SetProperty(PageName + ".FSFieldsLayerName", (GetSelectedPotentialSitesLayer() as IFeatureLayer).Name);
                propertySet.SetProperty("FSSelectedFieldsLayer", GetSelectedPotentialSitesLayer());
                propertySet.SetProperty("FSBDSLayerName", m_bdsLayerName);

                // Radius and units are written only when both controls are enabled, which
                // CheckControlsState does only for point feature layers. Text that does not parse
                // is written as 1.
                if (unitsCombo.Enabled && tbRadius.Enabled)
                {
                    double retVal = 1;
                    try
                    {
                        retVal = Convert.ToDouble(tbRadius.Text);
                    }
                    catch { }
                    propertySet.SetProperty(PageName + ".FSSitesRadiuses", retVal);
                    propertySet.SetProperty(PageName + ".DistanceUnits", (esriUnits)unitsCombo.SelectedValue);
                }
                // The master site is stored by ID here, while WriteResults publishes
                // cbMaster.SelectedName.
                propertySet.SetProperty(PageName + ".MasterSiteID", cbMaster.SelectedId);
            }
            catch
            {
            }
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            try
            {
                if (propertySet == null) return;

                propertySet.SetProperty("FindSimilarSitesLayer", GetSelectedPotentialSitesLayer());
                // No business data source ID is published; the key is always set to null.
                propertySet.SetProperty("FindSimilarBDSID", null);

                if (unitsCombo.Enabled && tbRadius.Enabled)
                {
                    double retVal = 1;
                    try
                    {
                        retVal = Convert.ToDouble(tbRadius.Text);
                    }
                    catch { }
                    propertySet.SetProperty("FindSimilarSitesRadiuses", retVal);
                    propertySet.SetProperty("FindSimilarUnits", (esriUnits)unitsCombo.SelectedValue);
                }
                // This is the different master-site layer when the checkbox is ticked, otherwise
                // the potential-sites layer itself.
                propertySet.SetProperty("FindSimilarMSLayer", GetSelectedMSLayer());
                propertySet.SetProperty("FindSimilarMasterSiteFeatureID", cbMaster.SelectedName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recomputes the whole page state on every change: control enablement, image and hint,
        /// radius validation, master-site reload, boundary count, and finally the Next button. It
        /// returns immediately while m_init is set.
        /// </summary>
        private void CheckControlsState()
        {
            if (m_init)
                return;

            bool usePointSites = usePointSitesRbt.Checked;
            pointSitesPanel.Enabled = usePointSites;
            cbPointLayers.Enabled = usePointSites;
            cbPolygonalLayers.Enabled = !usePointSites;

            if (usePointSites)
            {
                // The filter is swapped only when the site type changes, and the combo is then
                // pointed at the active potential-sites layer by name so the default master-site
                // layer matches.
                if (cbDifferentMSLayers.Filter != Filters.BDSTablesAndNonStandAloneTables)
                {
                    cbDifferentMSLayers.Filter = Filters.BDSTablesAndNonStandAloneTables;
                    cbDifferentMSLayers.SelectedName = cbPointLayers.SelectedName;
                }
                bitmapPicBox.Image = m_bitmaps[0];
                hintLabel.Text = m_hints[0];
            }
            else
            {
                if (cbDifferentMSLayers.Filter != Filters.PolygonalLayers)
                {
                    cbDifferentMSLayers.Filter = Filters.PolygonalLayers;
                    cbDifferentMSLayers.SelectedName = cbPolygonalLayers.SelectedName;
                }
                bitmapPicBox.Image = m_bitmaps[1];
                hintLabel.Text = m_hints[1];
            }
            // The different-layer combo is usable only while its checkbox is ticked.
            cbDifferentMSLayers.Enabled = useDifferentMSLayerChk.Checked;
            
            IDataset selectedFsDS = GetSelectedPotentialSitesLayer();

            // Without a potential-sites layer, everything is disabled and validation stops here.
            if (selectedFsDS == null)
            {
                DisableAll();
                Wizard.EnableNext(false);
                return;
            }

            bool nextEnabled = true;
            nextEnabled = nextEnabled && (selectedFsDS != null);

            if (nextEnabled && selectedFsDS != null
                && (selectedFsDS as IFeatureLayer).FeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
            {

                tbRadius.Enabled = true;
                unitsCombo.Enabled = true;

                double retVal;
                bool supported;

                retVal = 1;
                supported = true;
                try
                {
                    retVal = Convert.ToDouble(tbRadius.Text);
                }
                catch
                {
                    supported = false;
                    nextEnabled = false;
                    errorProvider1.SetError(tbRadius, RMW.GetStr("IDS_VALUE_SHOULD_BE_NUMERIC", this));
                }
                if (supported)
                {
                    if (retVal <= 0)
                    {
                        nextEnabled = false;
                        errorProvider1.SetError(tbRadius, RMW.GetStr("IDS_VALUE_SHOULD_BE_POSITIVE", this));
                    }
                    else
                        errorProvider1.SetError(tbRadius, "");
                }

                // Next also needs a units entry with a value above -1.
                nextEnabled = nextEnabled && (int)unitsCombo.SelectedValue > -1;
            }
            else
            {
                tbRadius.Enabled = false;
                unitsCombo.Enabled = false;
                errorProvider1.SetError(tbRadius, "");
            }
            IDataset selectedMSDS = GetSelectedMSLayer();

            // The master-site list is rebuilt only when the selected layer differs by reference
            // from the last one loaded. cbMaster is enabled only if that layer yields at least one
            // site.
            if (selectedMSDS != m_previousMSLayer)
            {
                cbMaster.SitesLayer = selectedMSDS as IFeatureLayer;
                m_previousMSLayer = selectedMSDS;

                if (m_masterSiteID > 0)
                {
                    cbMaster.SelectedId = m_masterSiteID;
                    m_masterSiteID = -1;
                }

                cbMaster.Enabled = cbMaster.Count > 0;
            }

            // Next requires at least one master site and a selected one (SelectedId not -1).
            nextEnabled = nextEnabled && (cbMaster.Count > 0);
            nextEnabled = nextEnabled && (cbMaster.SelectedId != -1);

            // Three sites are required when master sites come from the potential-sites layer, and
            // two when they come from a separate layer. The count is checked on the
            // potential-sites layer and formatted into the message, so the message names 3 or 2.
            int sitesCount = 3;
            if (selectedMSDS != null && selectedMSDS != selectedFsDS)
                sitesCount = 2;
            bool enoughBoundaries = DatasetUtilities.CheckBoundariesInExtent(selectedFsDS, false, null, true, sitesCount);

            if (!enoughBoundaries)
            {
                string tooFewSitesMessage = dalraRa.Analysis.res.localization.IDS_NUMBER_OF_PS;
                tooFewSitesMessage = string.Format(tooFewSitesMessage, sitesCount);

                nextEnabled = false;
                // The error is placed on whichever potential-sites combo is active and cleared on
                // the other, so no stale marker remains after the site type is switched.
                if (usePointSitesRbt.Checked)
                {
                    errorProvider1.SetError(cbPointLayers, tooFewSitesMessage);
                    errorProvider1.SetError(cbPolygonalLayers, "");
                }
                else
                {
                    errorProvider1.SetError(cbPolygonalLayers, tooFewSitesMessage);
                    errorProvider1.SetError(cbPointLayers, "");
                }
            }
            else
            {
                errorProvider1.SetError(cbPointLayers, "");
                errorProvider1.SetError(cbPolygonalLayers, "");
            }
            Wizard.EnableNext(nextEnabled);
        }

        /// <summary>
        /// Picks the potential-sites combo that matches the radio-button choice.
        /// </summary>
        private IDataset GetSelectedPotentialSitesLayer()
        {
            if (usePointSitesRbt.Checked)
                return cbPointLayers.SelectedDataset;
            else
                return cbPolygonalLayers.SelectedDataset;
        }

        /// <summary>
        /// Falls back to the potential-sites layer, so both can be the same dataset;
        /// CheckControlsState compares them to choose the site count.
        /// </summary>
        private IDataset GetSelectedMSLayer()
        {
            if (useDifferentMSLayerChk.Checked)
                return cbDifferentMSLayers.SelectedDataset;
            else
                return GetSelectedPotentialSitesLayer();
        }

        /// <summary>
        /// Leaves the enabled state of the polygonal and different-master-site combos unchanged.
        /// </summary>
        private void DisableAll()
        {
            cbPointLayers.Enabled = false;
            tbRadius.Enabled = false;
            unitsCombo.Enabled = false;
            cbMaster.Enabled = false;

            Wizard.EnableNext(false);
        }

        private void ctlRadius_ValueChanged(object sender, EventArgs e)
        {
            if (m_init)
                return;

            CheckControlsState();
        }

        /// <summary>
        /// Checks m_init itself; the other handlers rely on the same check inside
        /// CheckControlsState.
        /// </summary>
        private void unitsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_init)
                return;

            CheckControlsState();
        }

        private void tbRadius_TextChanged(object sender, EventArgs e)
        {
            // Fires on every keystroke, so the radius is revalidated and Next updated as the user
            // types.
            CheckControlsState();
        }

        private void usePointSitesRbt_CheckedChanged(object sender, EventArgs e)
        {
            CheckControlsState();
        }

        private void usePolygonalSitesRbt_CheckedChanged(object sender, EventArgs e)
        {
            CheckControlsState();
        }

        private void useDifferentMSLayerChk_CheckedChanged(object sender, EventArgs e)
        {
            CheckControlsState();
        }

        private void cbPointLayers_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            CheckControlsState();
        }

        private void cbPolygonalLayers_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            CheckControlsState();
        }

        private void cbDifferentMSLayers_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            CheckControlsState();
        }
    }
}
