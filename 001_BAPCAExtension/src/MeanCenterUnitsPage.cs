/*
 * A wizard page for the mean store center analysis: the user picks a point store layer, its ID
 * field, a distance method and units. Properties marked WizardParamProperty or
 * SharedResultProperty expose the backing fields to the wizard. OnLoad restores the controls from
 * those fields while m_cancelEvents suppresses the change handlers. The handlers then copy the
 * user's choices back into the fields. A method change swaps the units list between time-only
 * units and distance units.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.GpFunctions;
using dalraRa.CommonPages;
using dalraRa.Controls.GPControls;
using dalraRa.Controls.Controls;

using BACommonInterfacesLib;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geometry;

using BAInterfaces;

namespace dalraRa.Analysis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("B2777167-A524-423D-AE85-C41D702614B2")]
    public class MeanCenterUnitsPage : BaseStaticTextImagePage
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmbUnits;
		private dalraRa.Controls.GPControls.TVCombobox cmbStoreIDField;
		private dalraRa.Controls.Controls.LayersComboboxCtrl cmbStoreLayer;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private DistanceCalculateMethodCtrl methodCtrl;
        private Label label4;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True only during OnLoad, so that programmatic selections do not overwrite the fields or
		/// toggle Next.
		/// </summary>
		bool m_cancelEvents = false;
        protected IGeoFeatureLayer m_storeLayer = null;
        protected string m_storesLayerName = "";
        protected int m_storesLayerIndex = -1;
        protected string m_storesIDField = "";
        protected string m_nameFieldName = "";
        protected string m_storesIDValue = "";
        /// <summary>
        /// Street distance by default, although the designer sets DRIVE_TIME on the control; OnLoad
        /// applies this field to the control.
        /// </summary>
        protected esriDistanceCalcType m_calculateMethod = esriDistanceCalcType.STREET_DISTANCE;
	
        /// <summary>
        /// Holds an esriUnits value as an int, miles by default.
        /// </summary>
        protected int m_selectedUnit = (int)ESRI.ArcGIS.esriSystem.esriUnits.esriMiles;

		public MeanCenterUnitsPage()
		{
            Utilities.InitUICulture();

			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeanCenterUnitsPage));
			this.label2 = new System.Windows.Forms.Label();
			this.cmbUnits = new System.Windows.Forms.ComboBox();
			this.cmbStoreIDField = new dalraRa.Controls.GPControls.TVCombobox();
			this.cmbStoreLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
			this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.methodCtrl = new dalraRa.Controls.Controls.DistanceCalculateMethodCtrl();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmbUnits
            // 
            resources.ApplyResources(this.cmbUnits, "cmbUnits");
            this.cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUnits.Name = "cmbUnits";
            this.cmbUnits.SelectedIndexChanged += new System.EventHandler(this.cmbUnits_SelectedIndexChanged);
            // 
            // cmbStoreIDField
            // 
            this.cmbStoreIDField.CausesValidation = false;
            resources.ApplyResources(this.cmbStoreIDField, "cmbStoreIDField");
            this.cmbStoreIDField.Fields = null;
            this.cmbStoreIDField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvfIDFiledOnly;
            this.cmbStoreIDField.Name = "cmbStoreIDField";
            this.cmbStoreIDField.NoneFieldPresent = false;
            this.cmbStoreIDField.SelectedFieldName = "";
            this.cmbStoreIDField.SelectedIndex = -1;
            this.cmbStoreIDField.SelectedName = "";
            this.cmbStoreIDField.ShowBDSSummarizations = false;
            this.cmbStoreIDField.ShowSummarizations = false;
            this.cmbStoreIDField.OnSelectedFieldChanged += new dalraRa.Controls.GPControls.TVCombobox.SelectedFieldChanged(this.cmbStoreIDField_OnSelectedFieldChanged);
            // 
            // cmbStoreLayer
            // 
            this.cmbStoreLayer.CanOpenFromFile = false;
            this.cmbStoreLayer.DatasetType = dalraRa.Common.DatasetTypes.esrigpPoints;
            this.cmbStoreLayer.ExclusionItems = null;
            this.cmbStoreLayer.ExpandGroupLayers = true;
            this.cmbStoreLayer.FileType = L_UI.eFileType.None;
            this.cmbStoreLayer.Filter = 0;
            this.cmbStoreLayer.HelpID = ((uint)(0u));
            this.cmbStoreLayer.LayerComboName = null;
            resources.ApplyResources(this.cmbStoreLayer, "cmbStoreLayer");
            this.cmbStoreLayer.Name = "cmbStoreLayer";
            this.cmbStoreLayer.NoneItemText = null;
            this.cmbStoreLayer.SelectedIndex = -1;
            this.cmbStoreLayer.SelectedName = "";
            this.cmbStoreLayer.SelectedPath = null;
            this.cmbStoreLayer.ShowNoneValue = false;
            this.cmbStoreLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbStoreLayer_OnSelectedDatasetChanged);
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
            // methodCtrl
            // 
            this.methodCtrl.CalculateMethod = BACommonInterfacesLib.esriDistanceCalcType.DRIVE_TIME;
            resources.ApplyResources(this.methodCtrl, "methodCtrl");
            this.methodCtrl.Name = "methodCtrl";
            this.methodCtrl.MethodChange += new dalraRa.Controls.Controls.DistanceCalculateMethodCtrl.MethodChangeEventHandler(this.methodCtrl_MethodChange);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // MeanCenterUnitsPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label4);
            this.Controls.Add(this.methodCtrl);
            this.Controls.Add(this.cmbStoreIDField);
            this.Controls.Add(this.cmbStoreLayer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbUnits);
            this.Name = "MeanCenterUnitsPage";
            this.Controls.SetChildIndex(this.cmbUnits, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.cmbStoreLayer, 0);
            this.Controls.SetChildIndex(this.cmbStoreIDField, 0);
            this.Controls.SetChildIndex(this.methodCtrl, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Always a one-element array with the report template folder name; new hides the base
        /// member.
        /// </summary>
        [SharedResultProperty(LinkedTo = "SelectedReportTemplates")]
        new public string[] SelectedTemplates
        {
            get
            {
                string[] tempFolder = { GPNewStore.REPORT_TEMPLATE_FOLDER_NAME };
                return tempFolder;
            }
        }

        /// <summary>
        /// Index and name are saved together: OnLoad selects by index first and falls back to the
        /// name when the list order has changed.
        /// </summary>
        [WizardParamProperty]
        public int StoresLayerIndex
        {
            get { return m_storesLayerIndex; }
            set { m_storesLayerIndex = value; }
        }

        [WizardParamProperty]
        public string StoresLayerName
        {
            get { return m_storesLayerName; }
            set { m_storesLayerName = value; }
        }


        [SharedResultProperty(LinkedTo = "StoresLayer")]
        [WizardParamProperty]
        public IGeoFeatureLayer StoresLayer
        {
            get { return m_storeLayer; }
            set { m_storeLayer = value; }
        }

        [SharedResultProperty(LinkedTo = "MeanStoreIDField")]
        [WizardParamProperty]
        public string StoresIDField
        {
            get { return m_storesIDField; }
            set { m_storesIDField = value; }
        }

        [WizardParamProperty]
        public string StoresIDValue
        {
            get { return m_storesIDValue; }
            set { m_storesIDValue = value; }
        }

        [SharedResultProperty(LinkedTo = "DistanceUnits")]
        [WizardParamProperty]
        public int OutSelectedUnit
        {
            get { return m_selectedUnit; }
            set { m_selectedUnit = value; }
        }

        /// <summary>
        /// Exposes the method enum as an int; the setter casts the value back to
        /// esriDistanceCalcType.
        /// </summary>
        [SharedResultProperty(LinkedTo = "DistanceCalculateMethod")]
        [WizardParamProperty]
        public int DistanceCalcalateMethod
        {
            get { return (int)m_calculateMethod; }
            set { m_calculateMethod = (esriDistanceCalcType)value; }
        }

        [SharedResultProperty(LinkedTo = "OutputToReport")]
        public bool CreateReport
        {
            // Always reports true; assigned values are ignored.
            get { return true; }
            set { }
        }


		#region overrided base class methods
		/// <summary>
		/// The base result is ignored and the page always reports success.
		/// </summary>
		public override bool OnLoad()
		{
			base.OnLoad();

			m_cancelEvents = true;

            cmbUnits.DataSource = Utilities.DRIVE_TIME_UNITS;
            cmbUnits.DisplayMember = "Name";
            cmbUnits.ValueMember = "Value";
            methodCtrl.CalculateMethod = m_calculateMethod;
            cmbUnits.SelectedValue = m_selectedUnit;

			cmbStoreLayer.Application = this.m_application;
            cmbStoreLayer.DatasetType = DatasetTypes.esrigpPoint;
            cmbStoreLayer.Filter = dalraRa.Controls.Controls.LayersComboboxCtrl.LayerComboFilters.flEditable | dalraRa.Controls.Controls.LayersComboboxCtrl.LayerComboFilters.flCompatible;
            cmbStoreLayer.ExpandGroupLayers = true;

			cmbStoreIDField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvfIDFiledOnly;
			cmbStoreIDField.NoneFieldPresent = false;

            // A saved layer is restored only when both a name and a non-negative index exist;
            // otherwise the first site point layer is chosen.
            if (m_storesLayerName != null && m_storesLayerName != "" && m_storesLayerIndex >= 0)
            {
                cmbStoreLayer.SelectedIndex = m_storesLayerIndex;
                if (cmbStoreLayer.SelectedName != m_storesLayerName)
                    cmbStoreLayer.SelectedName = m_storesLayerName;
            }
            else
                ControlUtilities.SelectFirstLayer(cmbStoreLayer, this.m_application, MetadataValues.LayerTypes.SITE_POINT_LAYER);

            // Null when nothing is selected or the dataset is not a geo feature layer; the field
            // setup below is then skipped.
            m_storeLayer = cmbStoreLayer.SelectedDataset as IGeoFeatureLayer;

			if (m_storeLayer != null)
			{
				cmbStoreIDField.Fields = m_storeLayer as ITableFields;
                MetadataValues mv = new MetadataValues(m_storeLayer);

                // A failing display-name lookup leaves m_nameFieldName as it was.
                try
                {
                    m_nameFieldName = m_storeLayer.DisplayFeatureClass.Fields.get_Field(mv.FindDisplayNameField()).Name;
                }
                catch { }

                // The metadata ID field is used only when no ID field was saved.
                if (m_storesIDField == null || m_storesIDField == "")
                    m_storesIDField = mv.IDField;
			}

            if (m_storesIDField != "")
                cmbStoreIDField.SelectedFieldName = m_storesIDField;

            // When neither the saved nor the metadata field was selected, the first entry is
            // taken.
            if (cmbStoreIDField.SelectedFieldName == "")
				cmbStoreIDField.SelectedIndex = 0;

            // Reads back what the control actually shows, so the field matches the visible
            // selection.
            m_storesIDField = cmbStoreIDField.SelectedFieldName;

			m_cancelEvents = false;

            // When no drive-time solver can be built, the method control is limited to
            // straight-line distance.
            methodCtrl.StraightLineOnly = !BAServiceAreaSolversFactory.CanBuildDriveTime(null);

			return true;
		}
		
		#endregion

		#region Control Events Handling

		private void cmbUnits_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(m_cancelEvents) return;

			// Values that are not an int, such as a selection during rebinding, are ignored.
			if(cmbUnits.SelectedValue is int)
				m_selectedUnit = (int)cmbUnits.SelectedValue;

            UpdateEnabledStateOfNextButton();

		}

        private void UpdateEnabledStateOfNextButton()
        {
            // Only called from unit changes, so Next depends solely on a unit being selected.
            this.Wizard.EnableNext((cmbUnits.SelectedItem == null) ? false : true);
        }

        private void cmbStoreLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents)
                return;

            // Saves index and name for the next OnLoad, then rebuilds the ID field list for the
            // new layer.
            m_storeLayer = cmbStoreLayer.SelectedDataset as IGeoFeatureLayer;
            m_storesLayerIndex = cmbStoreLayer.SelectedIndex;
            m_storesLayerName = cmbStoreLayer.SelectedName;

            cmbStoreIDField.Fields = m_storeLayer as ITableFields;
            // The metadata ID field then overrides this choice when it is non-empty, and the final
            // value is read back from the control.
            ControlUtilities.SelectIDField(cmbStoreIDField);

            MetadataValues mv = new MetadataValues(m_storeLayer);
            m_storesIDField = mv.IDField;

            if (m_storesIDField != "")
                cmbStoreIDField.SelectedFieldName = m_storesIDField;

            m_storesIDField = cmbStoreIDField.SelectedFieldName;

            try
            {
                m_nameFieldName = m_storeLayer.DisplayFeatureClass.Fields.get_Field(mv.FindDisplayNameField()).Name;
            }
            catch { }
        }
		#endregion

        /// <summary>
        /// Not guarded by m_cancelEvents, so it also reacts to changes made during OnLoad. Drive
        /// time offers time-only units, and the other methods offer distance units.
        /// </summary>
        private void methodCtrl_MethodChange(object sender, EventArgs e)
        {
            if (methodCtrl.CalculateMethod == esriDistanceCalcType.DRIVE_TIME)
                cmbUnits.DataSource = Utilities.DRIVE_TIME_UNITS_TIME_ONLY;
            else
                cmbUnits.DataSource = Utilities.DISTANCE_UNITS_WITH_NAMES;

            // After the list is replaced, the first unit is selected when the SelectedText is
            // blank.
            if (String.IsNullOrWhiteSpace(cmbUnits.SelectedText))
                if (cmbUnits.Items.Count > 0)
                    cmbUnits.SelectedItem = cmbUnits.Items[0];

            this.m_calculateMethod = methodCtrl.CalculateMethod;
        }

        /// <summary>
        /// Changes made while OnLoad is filling the control are ignored.
        /// </summary>
        private void cmbStoreIDField_OnSelectedFieldChanged(object sender, EventArgs e)
        {
            if(m_cancelEvents)
            {
                return;
            }
            
            m_storesIDField = cmbStoreIDField.SelectedFieldName;
        }

	}
}
