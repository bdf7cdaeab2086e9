/*
 * Wizard page that lets the user optionally pick a point store layer and its store ID field, and
 * choose drive time units. Init fills the layer list and the units list. OnLoad then restores the
 * checkbox from the saved page state and applies any field and units values that arrived as wizard
 * parameters before those lists existed. The checkbox gates the group of store controls.
 * WriteResults turns the choices into result properties, including a UseCentroid flag that is
 * false only when the store option is both enabled and checked.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls;
using dalraRa.Controls.Controls;

namespace dalraRa.Reports
{
	 [ComVisible(true), Guid("1496D875-2795-41da-BA71-800CF363FD89")]
	public class StoreLayerAndDTUnitsPage : BaseStaticTextImagePage
	{
		private Label label3;
		private ComboBox cmbDTUnits;
		private CheckBox checkBox1;
		private GroupBox groupBox1;
		private LayersComboboxCtrl cmbStore;
		private dalraRa.Controls.GPControls.TVCombobox cmbStoreID;
		private Label label1;
		private Label label2;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private ESRI.ArcGIS.Carto.IFeatureLayer m_StoreLayer;
		private bool m_useStore;
		/// <summary>
		/// Holds a store ID field name received through AssStoreIDField until OnLoad can apply it,
		/// because cmbStoreID only gets its field list once a layer is known.
		/// </summary>
		private string m_storeIDFieldFromWizardParams;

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
			base.Dispose(disposing);
		}

		public StoreLayerAndDTUnitsPage()
		{
			Utilities.InitUICulture();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Returns empty whenever the checkbox is disabled, which OnLoad does when no layers are
		/// listed; WriteResults relies on this to write a null StoreLayer.
		/// </summary>
		[WizardParamProperty]
		public string StoreLayerName
		{
			get
			{
				if (!checkBox1.Enabled) return string.Empty;
				return cmbStore.SelectedName;
			}
			set
			{
				cmbStore.SelectedName = value;
			}
		}
		[WizardParamProperty]
		public string AssStoreIDField
		{
			get
			{
				if (!checkBox1.Enabled) return "";
				return cmbStoreID.SelectedFieldName;
			}
			set
			{
				// Null or empty values are ignored, so an earlier name is kept; with no name at
				// all, OnLoad falls back to choosing a field automatically.
				if (!string.IsNullOrEmpty(value))
				m_storeIDFieldFromWizardParams = value;
			}
		}

		[WizardParamProperty]
		public string DriveTimeUnits
		{
			// Requires Init to have run, since Init fills the units list and selects its first
			// entry.
			get{return cmbDTUnits.SelectedItem.ToString();}
			// The value is stored rather than applied because the units list is only filled in
			// Init; OnLoad selects it afterwards.
			set{ m_dtUnitsFromWizardParams = value; 	}
		}
		private string m_dtUnitsFromWizardParams = "";
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoreLayerAndDTUnitsPage));
			this.label3 = new System.Windows.Forms.Label();
			this.cmbDTUnits = new System.Windows.Forms.ComboBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbStoreID = new dalraRa.Controls.GPControls.TVCombobox();
			this.cmbStore = new dalraRa.Controls.Controls.LayersComboboxCtrl();
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// hintLabel
			// 
			resources.ApplyResources(this.hintLabel, "hintLabel");
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// cmbDTUnits
			// 
			this.cmbDTUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbDTUnits, "cmbDTUnits");
			this.cmbDTUnits.Name = "cmbDTUnits";
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cmbStoreID);
			this.groupBox1.Controls.Add(this.cmbStore);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cmbStoreID
			// 
			resources.ApplyResources(this.cmbStoreID, "cmbStoreID");
			this.cmbStoreID.Fields = null;
			this.cmbStoreID.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvcfStoreID;
			this.cmbStoreID.Name = "cmbStoreID";
			this.cmbStoreID.NoneFieldPresent = false;
			this.cmbStoreID.SelectedFieldName = "";
			this.cmbStoreID.SelectedIndex = -1;
			this.cmbStoreID.SelectedName = "";
			this.cmbStoreID.ShowBDSSummarizations = false;
			this.cmbStoreID.ShowSummarizations = false;
			this.cmbStoreID.Variables = null;
			// 
			// cmbStore
			// 
			this.cmbStore.BDSOnTop = false;
			this.cmbStore.CanOpenFromFile = false;
			this.cmbStore.DatasetType = dalraRa.Common.DatasetTypes.Polygon;
			this.cmbStore.ExclusionItems = null;
			this.cmbStore.ExpandGroupLayers = true;
			this.cmbStore.FileType = dalraRa.Controls.ControlsFileTypes.ftNone;
			this.cmbStore.Filter = FilterFlags.feaNone;
			this.cmbStore.HelpID = 0;
			this.cmbStore.LayerComboName = null;
			resources.ApplyResources(this.cmbStore, "cmbStore");
			this.cmbStore.Name = "cmbStore";
			this.cmbStore.NoneItemText = null;
			this.cmbStore.SelectedIndex = -1;
			this.cmbStore.SelectedName = "";
			this.cmbStore.SelectedPath = null;
			this.cmbStore.ShowNoneValue = false;
			this.cmbStore.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbStore_OnSelectedDatasetChanged);
			// 
			// StoreLayerAndDTUnitsPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.cmbDTUnits);
			this.Controls.Add(this.label3);
			this.Name = "StoreLayerAndDTUnitsPage";
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.cmbDTUnits, 0);
			this.Controls.SetChildIndex(this.checkBox1, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region IBA9WIzardPage Members
		public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
		{
			base.Init (application, wizardParams, resultProperties);
			cmbStore.Application = m_application;
			// Replaces the polygon type and no-filter settings from the designer before a layer is
			// chosen below.
			cmbStore.DatasetType = Common.DatasetTypes.Point;
			int storeLayerSelectedIndex = cmbStore.SelectedIndex;
			cmbStore.Filter = FilterFlags.feaSelected;
			cmbStore.ExpandGroupLayers = true;
			// An index of either 0 or -1 leads to automatically selecting the first store layer; a
			// higher index, read before the filter change, is put back.
			if (storeLayerSelectedIndex < 1)
			{
				ControlUtilities.SelectFirstLayer(cmbStore, m_application, Common.MetadataValues.LayerTypes.ltStoreLayerName);
			}
			else
				cmbStore.SelectedIndex = storeLayerSelectedIndex;
			for (int i=0; i<Utilities.DRIVE_TIME_UNITS.Length;i++)
			{
				cmbDTUnits.Items.Add(Utilities.DRIVE_TIME_UNITS[i].Name);
			}
			// Guarantees a selection, so DriveTimeUnits has a value even when no units parameter
			// was supplied.
			cmbDTUnits.SelectedIndex = 0;
		}
		public override bool OnLoad()
		{
			bool rv = base.OnLoad ();
			// When the value changes, setting Checked fires checkBox1_CheckedChanged, which
			// enables the group and picks an ID field; a field name from the wizard parameters,
			// applied below, then replaces that pick.
			checkBox1.Checked = m_useStore;
			if (cmbStore.DatasetsList.Count == 0 )
			{
				checkBox1.Enabled = false;
				checkBox1.Checked = false;
			}
			m_StoreLayer = cmbStore.SelectedDataset as IGeoFeatureLayer;
			if (m_StoreLayer != null)
			{
				cmbStoreID.Fields = m_StoreLayer as ESRI.ArcGIS.Geodatabase.ITableFields;
				// if StoreIDField parameter was set use it, else auto-select the first appropriate field
				if (!String.IsNullOrEmpty(m_storeIDFieldFromWizardParams))
				{
					cmbStoreID.SelectedName = m_storeIDFieldFromWizardParams;
				}
				else
				{
					ControlUtilities.SelectStoreIDField(cmbStoreID);
				}
			}
			else
				cmbStoreID.Enabled = false;
			if (!String.IsNullOrEmpty(m_dtUnitsFromWizardParams))
			{
				cmbDTUnits.SelectedItem = m_dtUnitsFromWizardParams;
			}
			return rv;
		}

		public override IEnumerable<IFeatureLayer> GetLayersWithoutSpatialIndex()
		{
			// Yields at most one layer, and none when the store option is unchecked.
			if (checkBox1.Checked)
			{
				IFeatureLayer layer = this.cmbStore.SelectedDataset as IFeatureLayer;
				if (layer != null && IsSpatialIndexRequired(layer))
					yield return layer;
			}
		}

		protected override void WriteResults()
		{
			base.WriteResults ();
			if(StoreLayerName == string.Empty) m_resultProperties.SetProperty("StoreLayer", null); 
			else m_resultProperties.SetProperty("StoreLayer",cmbStore.SelectedDataset);
			// Written whatever the checkbox state, carrying whatever cmbStoreID currently shows.
			m_resultProperties.SetProperty("StoreIDField2", cmbStoreID.SelectedName);
			m_resultProperties.SetProperty("DriveTimeUnits",this.DriveTimeUnits);
			// Example: when no layers are listed the checkbox is disabled, so UseCentroid becomes
			// true even if the option had been saved as checked.
			if (checkBox1.Enabled && checkBox1.Checked)
				m_resultProperties.SetProperty("UseCentroid",false);
			else
				m_resultProperties.SetProperty("UseCentroid",true);
		}
		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			base.ReadFromPropertySet(propertySet);
			if (propertySet == null)
				return;
			try
			{
				// A missing key or a non-bool value lands in the catch and turns the option off.
				m_useStore = (bool) propertySet.GetProperty(PageName + "UseStoreLayer");
			}
			catch{
				m_useStore = false;
				}
		}
		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			base.WriteToPropertySet(propertySet);
			if (propertySet == null)
				return;
			// Refreshes m_useStore from the control so the saved state matches what the user left
			// on the page.
			m_useStore = checkBox1.Checked;
			propertySet.SetProperty(PageName + "UseStoreLayer", m_useStore);
		}
		#endregion


		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			if (checkBox1.Checked)
			{
				groupBox1.Enabled = true;
				ControlUtilities.SelectStoreIDField(cmbStoreID);
			}
			else
			{
				groupBox1.Enabled = false;
			}
		}

		private void cmbStore_OnSelectedDatasetChanged(object sender, EventArgs e)
		{
			// Each change of layer rebinds the field list and reruns the automatic ID field
			// choice, replacing any field picked for the previous layer.
			m_StoreLayer = cmbStore.SelectedDataset as IFeatureLayer;
			if (m_StoreLayer == null)
			{
				cmbStoreID.Enabled = false;
				return;

			}
			cmbStoreID.Enabled = true;
			cmbStoreID.Fields = m_StoreLayer as ESRI.ArcGIS.Geodatabase.ITableFields;
			ControlUtilities.SelectStoreIDField(cmbStoreID);
		}


	}
}
