/*
 * A wizard page chooses between a single map and a map series; for a series the user also picks a
 * polygon boundary layer, an ID field and the HideInactiveTAs option. Page state lives in the m_
 * fields. ReadFromPropertySet fills them, falling back to a default for each one that fails.
 * OnLoad pushes them into the controls. WriteToPropertySet and WriteResults copy them back from
 * the controls, then write PageName-prefixed persistence keys or unprefixed result keys
 * respectively. OnNext refuses a series whose ID field has duplicate values. The radio and layer
 * handlers keep the series controls, the checkbox and the Next button enabled in step.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using dalraRa.CommonPages;
using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
	[GuidAttribute("7d253b5e-852b-464c-9307-a7a1c99bd215"), ComVisible(true)]
	public class MapSeriesPage : BaseDynamicTextImagePage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbCreateSingleMap;
		private System.Windows.Forms.RadioButton rbCreateMapSeries;
		private System.Windows.Forms.Label label2;
		private LayersComboboxCtrl cmbBoundaryLayer;
		private System.Windows.Forms.Label label3;
		private TVCombobox cmbIDField;
		private System.Windows.Forms.CheckBox chkHideInactiveTAs;
		private System.ComponentModel.Container components = null;

		protected bool m_createMapSeries;
		/// <summary>
		/// The currently selected boundary layer, refreshed by the layer handler, OnLoad,
		/// WriteToPropertySet and WriteResults; OnNext dereferences it when a series is chosen.
		/// </summary>
		protected ESRI.ArcGIS.Carto.IFeatureLayer m_boundaryLayer = null;
		protected string m_boundaryLayerName = "";
		/// <summary>
		/// A value of -1 means no saved selection; OnLoad uses the index only together with a
		/// matching saved name.
		/// </summary>
		protected int m_boundaryLayerIndex = -1;
		protected string m_idFieldName = "";
		/// <summary>
		/// Defaults to true, and ReadFromPropertySet also falls back to true when the key cannot be
		/// read.
		/// </summary>
		protected bool m_hideInactiveTAs = true;

		public MapSeriesPage()
		{
			dalraRa.Common.Utilities.InitUICulture();
			//
			// Required for Windows Form Designer support
			//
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
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapSeriesPage));
			this.label2 = new System.Windows.Forms.Label();
			this.cmbBoundaryLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
			this.chkHideInactiveTAs = new System.Windows.Forms.CheckBox();
			this.cmbIDField = new dalraRa.Controls.GPControls.TVCombobox();
			this.rbCreateMapSeries = new System.Windows.Forms.RadioButton();
			this.rbCreateSingleMap = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cmbBoundaryLayer
			// 
			this.cmbBoundaryLayer.BDSOnTop = false;
			this.cmbBoundaryLayer.CanOpenFromFile = false;
			this.cmbBoundaryLayer.DatasetType = dalraRa.Common.DatasetTypes.ftUnknown;
			this.cmbBoundaryLayer.ExclusionItems = null;
			this.cmbBoundaryLayer.ExpandGroupLayers = true;
			this.cmbBoundaryLayer.FileType = 0;
			this.cmbBoundaryLayer.Filter = 0;
			this.cmbBoundaryLayer.HelpID = 0;
			this.cmbBoundaryLayer.LayerComboName = null;
			resources.ApplyResources(this.cmbBoundaryLayer, "cmbBoundaryLayer");
			this.cmbBoundaryLayer.Name = "cmbBoundaryLayer";
			this.cmbBoundaryLayer.NoneItemText = null;
			this.cmbBoundaryLayer.SelectedIndex = -1;
			this.cmbBoundaryLayer.SelectedPath = null;
			this.cmbBoundaryLayer.ShowNoneValue = false;
			this.cmbBoundaryLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbBoundaryLayer_OnSelectedDatasetChanged);
			// 
			// chkHideInactiveTAs
			// 
			resources.ApplyResources(this.chkHideInactiveTAs, "chkHideInactiveTAs");
			this.chkHideInactiveTAs.Name = "chkHideInactiveTAs";
			// 
			// cmbIDField
			// 
			resources.ApplyResources(this.cmbIDField, "cmbIDField");
			this.cmbIDField.Fields = null;
			this.cmbIDField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FIELD_ALL;
			this.cmbIDField.Name = "cmbIDField";
			this.cmbIDField.NoneFieldPresent = false;
			this.cmbIDField.SelectedFieldName = "";
			this.cmbIDField.SelectedIndex = -1;
			this.cmbIDField.SelectedName = "";
			this.cmbIDField.ShowBDSSummarizations = false;
			this.cmbIDField.ShowSummarizations = false;
			// 
			// rbCreateMapSeries
			// 
			resources.ApplyResources(this.rbCreateMapSeries, "rbCreateMapSeries");
			this.rbCreateMapSeries.Name = "rbCreateMapSeries";
			this.rbCreateMapSeries.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// rbCreateSingleMap
			// 
			resources.ApplyResources(this.rbCreateSingleMap, "rbCreateSingleMap");
			this.rbCreateSingleMap.Name = "rbCreateSingleMap";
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
			// MapSeriesPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.label3);
			this.Controls.Add(this.rbCreateMapSeries);
			this.Controls.Add(this.cmbIDField);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.rbCreateSingleMap);
			this.Controls.Add(this.chkHideInactiveTAs);
			this.Controls.Add(this.cmbBoundaryLayer);
			this.Controls.Add(this.label2);
			this.Name = "MapSeriesPage";
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.cmbBoundaryLayer, 0);
			this.Controls.SetChildIndex(this.chkHideInactiveTAs, 0);
			this.Controls.SetChildIndex(this.rbCreateSingleMap, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.cmbIDField, 0);
			this.Controls.SetChildIndex(this.rbCreateMapSeries, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.ResumeLayout(false);
		}
		#endregion
		public override bool OnLoad()
		{
			bool ret = base.OnLoad ();

			if (m_createMapSeries)
			{
				rbCreateMapSeries.Checked = true;
			}
			else
			{
				rbCreateSingleMap.Checked = true;
			}

			// The combo is configured here rather than in the constructor because m_application is
			// only available after Init.
			cmbBoundaryLayer.Application = m_application;
			cmbBoundaryLayer.DatasetType = DatasetTypes.ftFeatureClass;
			cmbBoundaryLayer.Filter = dalraRa.Controls.Controls.LayersComboboxCtrl.enumFilter.fPolygonLayers;
			cmbBoundaryLayer.ExpandGroupLayers = true;

			// The saved index is kept only if the layer now at that index still has the saved
			// name. For example, if name X was saved at index 2 but index 2 now holds another
			// layer, index 0 is selected instead.
			if ((m_boundaryLayerName != null) && (m_boundaryLayerName != String.Empty) &&
				(m_boundaryLayerIndex >= 0))
			{
				cmbBoundaryLayer.SelectedIndex = m_boundaryLayerIndex;
				if (cmbBoundaryLayer.SelectedName != m_boundaryLayerName)
				{
					cmbBoundaryLayer.SelectedIndex = 0;
				}
			}
			else
			{
				// Without a saved name and index, ControlUtilities.SelectFirstLayer is asked for a
				// layer of type ltTrades.
				ControlUtilities.SelectFirstLayer(cmbBoundaryLayer, m_application, 
					dalraRa.Common.MetadataValues.LayerTypes.ltTrades);
			}

			m_boundaryLayer = cmbBoundaryLayer.SelectedDataset as IFeatureLayer;

			cmbIDField.Fields = m_boundaryLayer as ITableFields;

			if (m_boundaryLayer != null)
			{
				// When no ID field was saved, the boundary layer's metadata LinkField supplies the
				// default.
				if ((m_idFieldName == null) || (m_idFieldName == String.Empty))
				{
					MetadataValues mdValues = new MetadataValues(m_boundaryLayer);
					if ((m_idFieldName == null) || (m_idFieldName == String.Empty))
					{
						m_idFieldName = mdValues.LinkField;
					}
				}
			}

			// A known field name is selected by name; an empty one falls back to the first entry.
			if (m_idFieldName != String.Empty)
			{
				cmbIDField.SelectedFieldName = m_idFieldName;
			}
			else
			{
				cmbIDField.SelectedIndex = 0;
			}
			chkHideInactiveTAs.Checked = m_hideInactiveTAs;

			// Called with null arguments so the enabled states and Next reflect the restored radio
			// and layer, even if no CheckedChanged event fired.
			radioButton_CheckedChanged(this, null);

			return ret;
		}

		public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
		{
			base.Init (application, wizardParams, resultProperties);
			AssignHintsAndImagesToRadioButtons();
		}

		#region Persistence

		/// <summary>
		/// Each key is read on its own, and any failure (missing key or wrong type) substitutes a
		/// default: false, an empty name, index -1, an empty field and true. Keys take the form
		/// PageName + ".IdField".
		/// </summary>
		protected override void ReadFromPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if (propertySet == null)
			{
				return;
			}
			try
			{
				m_createMapSeries = (bool)propertySet.GetProperty(PageName + ".CreateMapSeries");
			}
			catch
			{
				m_createMapSeries = false;
			}
			try
			{
				m_boundaryLayerName = (string)propertySet.GetProperty(PageName + ".BoundaryLayerName");
			}
			catch
			{
				m_boundaryLayerName = String.Empty;
			}
			try
			{
				m_boundaryLayerIndex = (int)propertySet.GetProperty(PageName + ".BoundaryLayerIndex");
			}
			catch
			{
				m_boundaryLayerIndex = -1;
			}
			try
			{
				m_idFieldName = (string)propertySet.GetProperty(PageName + ".IdField");
			}
			catch
			{
				m_idFieldName = String.Empty;
			}
			try
			{
				m_hideInactiveTAs = (bool)propertySet.GetProperty(PageName + ".HideInactiveTAs");
			}
			catch
			{
				m_hideInactiveTAs = true;
			}
		}

		/// <summary>
		/// The fields are refreshed from the controls first, so the five prefixed keys that
		/// ReadFromPropertySet reads back match the current UI.
		/// </summary>
		protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if (propertySet == null)
			{
				return;
			}

			m_createMapSeries = rbCreateMapSeries.Checked;
			m_boundaryLayer = cmbBoundaryLayer.SelectedDataset as IFeatureLayer;
			m_boundaryLayerName = cmbBoundaryLayer.SelectedName;
			m_boundaryLayerIndex = cmbBoundaryLayer.SelectedIndex;
			m_idFieldName = cmbIDField.SelectedFieldName;
			m_hideInactiveTAs = chkHideInactiveTAs.Checked;

			propertySet.SetProperty(PageName + ".CreateMapSeries", m_createMapSeries);
			propertySet.SetProperty(PageName + ".BoundaryLayerName", m_boundaryLayerName);
			propertySet.SetProperty(PageName + ".BoundaryLayerIndex", m_boundaryLayerIndex);
			propertySet.SetProperty(PageName + ".IdField", m_idFieldName);
			propertySet.SetProperty(PageName + ".HideInactiveTAs", m_hideInactiveTAs);
		}

		#endregion

		/// <summary>
		/// This does the same refresh from the controls, but writes unprefixed result keys and
		/// stores the layer object itself instead of its name and index.
		/// </summary>
		protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if (propertySet == null)
			{
				return;
			}

			m_createMapSeries = rbCreateMapSeries.Checked;
			m_boundaryLayer = cmbBoundaryLayer.SelectedDataset as IFeatureLayer;
			m_boundaryLayerName = cmbBoundaryLayer.SelectedName;
			m_boundaryLayerIndex = cmbBoundaryLayer.SelectedIndex;
			m_idFieldName = cmbIDField.SelectedFieldName;
			m_hideInactiveTAs = chkHideInactiveTAs.Checked;

			propertySet.SetProperty("CreateMapSeries", m_createMapSeries);
			propertySet.SetProperty("BoundaryLayer", m_boundaryLayer);
			propertySet.SetProperty("IdFieldName", m_idFieldName);
			propertySet.SetProperty("HideInactiveTAs", m_hideInactiveTAs);
		}

		/// <summary>
		/// The uniqueness check runs only after base.OnNext succeeds and only for a series. It
		/// reads m_createMapSeries, m_boundaryLayer and m_idFieldName, which WriteToPropertySet and
		/// WriteResults refresh from the controls; the radio handler does not. On duplicates a
		/// message is shown and the wizard stays on this page.
		/// </summary>
		public override bool OnNext()
		{
			if (base.OnNext ())
			{
				if (m_createMapSeries)
				{
					ESRI.ArcGIS.Geodatabase.ITable tbl = m_boundaryLayer.FeatureClass as ESRI.ArcGIS.Geodatabase.ITable;
					int ind = tbl.FindField(m_idFieldName);
					if (!dalraRa.Common.DBUtilities.IsFieldUnique2(tbl, ind))
					{
						dalraRa.Common.Utilities.ShowMessage(dalraRa.Common.RMW.GetStr("IDS_IDFIELD_HAS_DUPLICATES", this));
						return false;
					}
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// The ID field list is reloaded from the new layer, and the checkbox is enabled only for a
		/// visible layer. A saved field name is reselected; otherwise
		/// ControlUtilities.SelectNameField picks one. Next then depends only on the ID combo
		/// having a selection, without regard to which radio is checked.
		/// </summary>
		private void cmbBoundaryLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
		{
			m_boundaryLayer = cmbBoundaryLayer.SelectedDataset as IFeatureLayer;
			cmbIDField.Fields = m_boundaryLayer as ITableFields;
			chkHideInactiveTAs.Enabled = ((m_boundaryLayer != null) && m_boundaryLayer.Visible);

			if ((m_idFieldName != null) && (m_idFieldName != String.Empty))
			{
				cmbIDField.SelectedFieldName = m_idFieldName;
			}
			else
			{
				ControlUtilities.SelectNameField(cmbIDField);
			}
			Wizard.EnableNext(cmbIDField.SelectedIndex != -1);
		}

		/// <summary>
		/// The layer and ID combos are enabled only for a series. Next is always allowed for a
		/// single map; for a series it needs an ID field, so a series with SelectedIndex -1
		/// disables Next. The checkbox also needs a non-null, visible boundary layer.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			cmbIDField.Enabled = rbCreateMapSeries.Checked;
			cmbBoundaryLayer.Enabled = rbCreateMapSeries.Checked;
			Wizard.EnableNext(!rbCreateMapSeries.Checked || (cmbIDField.SelectedIndex != -1));
			chkHideInactiveTAs.Enabled = ((rbCreateMapSeries.Checked && ((m_boundaryLayer != null) && m_boundaryLayer.Visible)));
		}

		/// <summary>
		/// Two embedded bitmaps are loaded, and each radio button is paired with a localized hint
		/// and an image through SubmitRadioButtonToImage; Init calls this once after base.Init.
		/// </summary>
		private void AssignHintsAndImagesToRadioButtons()
		{
			System.Drawing.Bitmap bmp = null;

			bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Map_Layout_Report.bmp"));
			this.SubmitRadioButtonToImage(this.rbCreateSingleMap, "", RMW.GetStr("IDS_MAP_LAYOUT_SINGLE_HINT", this), bmp);

			bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Map_Layout_Report_Series.bmp"));
			this.SubmitRadioButtonToImage(this.rbCreateMapSeries, "", RMW.GetStr("IDS_MAP_LAYOUT_SERIES_HINT", this), bmp);
		}
	}
}
