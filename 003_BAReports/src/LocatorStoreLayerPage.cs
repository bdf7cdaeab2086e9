/*
 * A wizard page where the user picks a point layer of stores, its ID and name fields, and a store
 * filter, then writes those choices into result property sets. Init gives the layer combo the
 * application, calls ControlUtilities.SelectFirstLayer and then runs the layer-changed handler by
 * hand, so the field combos and the points filter control have data before OnLoad restores the
 * filter from the "StoresWay" result. Choosing a layer reloads both field combos, picks default ID
 * and name fields, hands the ID field and layer to the filter control and re-evaluates whether
 * Next is enabled. Changing the ID field only updates the filter control's ID field name.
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
	[GuidAttribute("71BAA7F8-EF0E-42dd-97B7-FCD95C49FD7A"), ComVisible(true)]
	public class LocatorStoreLayerPage : BaseStaticTextImagePage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label5;
		private dalraRa.Controls.Controls.LayersComboboxCtrl ctlStoreLayer;
		private dalraRa.Controls.GPControls.TVCombobox ctlStoreNameField;
		private dalraRa.Controls.GPControls.TVCombobox ctlStoreIDField;
		private dalraRa.Controls.GPControls.GPPointsFilterCtrl gpPointsFilterCtrl1;

		public LocatorStoreLayerPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// These two settings must come after InitializeComponent, which sets ftUnknown and a
			// zero filter; they restrict the combo to point feature layers.
			ctlStoreLayer.DatasetType = DatasetTypes.ftFeatureClass;
			ctlStoreLayer.Filter = dalraRa.Controls.Controls.LayersComboboxCtrl.enumFilter.fPointLayers;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocatorStoreLayerPage));
			this.label1 = new System.Windows.Forms.Label();
			this.ctlStoreLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
			this.label2 = new System.Windows.Forms.Label();
			this.ctlStoreNameField = new dalraRa.Controls.GPControls.TVCombobox();
			this.label3 = new System.Windows.Forms.Label();
			this.ctlStoreIDField = new dalraRa.Controls.GPControls.TVCombobox();
			this.label5 = new System.Windows.Forms.Label();
			this.gpPointsFilterCtrl1 = new dalraRa.Controls.GPControls.GPPointsFilterCtrl();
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
			// ctlStoreLayer
			// 
			this.ctlStoreLayer.BDSOnTop = false;
			this.ctlStoreLayer.CanOpenFromFile = false;
			this.ctlStoreLayer.DatasetType = dalraRa.Common.DatasetTypes.ftUnknown;
			this.ctlStoreLayer.ExclusionItems = null;
			this.ctlStoreLayer.ExpandGroupLayers = true;
			this.ctlStoreLayer.FileType = 0;
			this.ctlStoreLayer.Filter = 0;
			this.ctlStoreLayer.HelpID = 0;
			this.ctlStoreLayer.LayerComboName = null;
			resources.ApplyResources(this.ctlStoreLayer, "ctlStoreLayer");
			this.ctlStoreLayer.Name = "ctlStoreLayer";
			this.ctlStoreLayer.NoneItemText = null;
			this.ctlStoreLayer.SelectedIndex = -1;
			this.ctlStoreLayer.SelectedName = "";
			this.ctlStoreLayer.SelectedPath = null;
			this.ctlStoreLayer.ShowNoneValue = false;
			this.ctlStoreLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.ctlStoreLayer_OnSelectedDatasetChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// ctlStoreNameField
			// 
			this.ctlStoreNameField.CausesValidation = false;
			resources.ApplyResources(this.ctlStoreNameField, "ctlStoreNameField");
			this.ctlStoreNameField.Fields = null;
			this.ctlStoreNameField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FIELD_ALL;
			this.ctlStoreNameField.Name = "ctlStoreNameField";
			this.ctlStoreNameField.NoneFieldPresent = false;
			this.ctlStoreNameField.SelectedFieldName = "";
			this.ctlStoreNameField.SelectedIndex = -1;
			this.ctlStoreNameField.SelectedName = "";
			this.ctlStoreNameField.ShowBDSSummarizations = false;
			this.ctlStoreNameField.ShowSummarizations = false;
			this.ctlStoreNameField.Variables = null;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// ctlStoreIDField
			// 
			this.ctlStoreIDField.CausesValidation = false;
			resources.ApplyResources(this.ctlStoreIDField, "ctlStoreIDField");
			this.ctlStoreIDField.Fields = null;
			this.ctlStoreIDField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.FIELD_ALL;
			this.ctlStoreIDField.Name = "ctlStoreIDField";
			this.ctlStoreIDField.NoneFieldPresent = false;
			this.ctlStoreIDField.SelectedFieldName = "";
			this.ctlStoreIDField.SelectedIndex = -1;
			this.ctlStoreIDField.SelectedName = "";
			this.ctlStoreIDField.ShowBDSSummarizations = false;
			this.ctlStoreIDField.ShowSummarizations = false;
			this.ctlStoreIDField.Variables = null;
			this.ctlStoreIDField.OnSelectedFieldChanged += new dalraRa.Controls.GPControls.TVCombobox.SelectedFieldChanged(this.ctlStoreIDField_OnSelectedFieldChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// gpPointsFilterCtrl1
			// 
			this.gpPointsFilterCtrl1.IDFieldName = "";
			this.gpPointsFilterCtrl1.Layer = null;
			resources.ApplyResources(this.gpPointsFilterCtrl1, "gpPointsFilterCtrl1");
			this.gpPointsFilterCtrl1.Name = "gpPointsFilterCtrl1";
			this.gpPointsFilterCtrl1.Result = "";
			// 
			// LocatorStoreLayerPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.ctlStoreIDField);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.ctlStoreNameField);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ctlStoreLayer);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.gpPointsFilterCtrl1);
			this.Name = "LocatorStoreLayerPage";
			this.Controls.SetChildIndex(this.gpPointsFilterCtrl1, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.ctlStoreLayer, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.ctlStoreNameField, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.ctlStoreIDField, 0);
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region esriBA WizardParams properties

		[WizardParamProperty]
		public string StoreLayerName
		{
			set
			{
				this.ctlStoreLayer.SelectedName = value;
			}
			get
			{
				return this.ctlStoreLayer.SelectedName;
			}
		}

		[WizardParamProperty]
		public string StoreIDFldName
		{
			set
			{
				// A null or empty value is ignored, so the combo keeps its current selection
				// instead of being cleared.
				if (value != null && value != string.Empty)
				{
					this.ctlStoreIDField.SelectedFieldName  = value;
				}
			}
			get
			{
				return this.ctlStoreIDField.SelectedFieldName;
			}
		}

		[WizardParamProperty]
		public string StoreNameFldName
		{
			set
			{
				if (value != null && value != string.Empty)
				{
					this.ctlStoreNameField.SelectedFieldName = value;
				}
			}
			get
			{
				return this.ctlStoreNameField.SelectedFieldName;
			}
		}

		/// <summary>
		/// The filter param declares dependencies on the layer and on both field params.
		/// </summary>
		[WizardParamProperty(Dependencies=new string[]{"StoreLayerName","StoreIDFldName", "StoreNameFldName"})]
		public string StoreFilter
		{
			get
			{
				return this.gpPointsFilterCtrl1.Result;
			}
			set
			{
				if (value != null && value != string.Empty)
				{
					this.gpPointsFilterCtrl1.Result = value;
				}
			}
		}

		#endregion

		public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
		{
			base.Init (application, wizardParams, resultProperties);
			this.ctlStoreLayer.Application = this.m_application;
			dalraRa.Controls.ControlUtilities.SelectFirstLayer(this.ctlStoreLayer, this.m_application);
			// The handler is called directly so the field combos, the filter control and the Next
			// state match the layer selected now, whether or not selecting it raised the event.
			this.ctlStoreLayer_OnSelectedDatasetChanged(this, new EventArgs());
		}

		public override bool OnLoad()
		{
			bool ret = base.OnLoad ();

			// Any exception while reading or casting the stored filter is swallowed, so a missing
			// or non-string "StoresWay" leaves the filter unchanged.
			try
			{
				this.StoreFilter = (string)this.m_resultProperties.GetProperty("StoresWay");
			}
			catch{}

			this.UpdateEnabledStatus();
			return ret;
		}
		/// <summary>
		/// Both WriteResults overloads write the same five keys; this one writes to the given set
		/// and the other to m_resultProperties. "StoresLayer" holds the selected dataset object,
		/// not its name.
		/// </summary>
		protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet ps)
		{
			base.WriteResults(ps);
			ps.SetProperty("StoresLayer", this.ctlStoreLayer.SelectedDataset);
			ps.SetProperty("StoresIDField", this.StoreIDFldName);
			ps.SetProperty("StoresNameField", this.StoreNameFldName);
			ps.SetProperty("StoresWay", this.StoreFilter);
			ps.SetProperty("StoresIDValue", this.gpPointsFilterCtrl1.IDValue);
		}
		protected override void WriteResults()
		{
			base.WriteResults();
			this.m_resultProperties.SetProperty("StoresLayer", this.ctlStoreLayer.SelectedDataset);
			this.m_resultProperties.SetProperty("StoresIDField", this.StoreIDFldName);
			this.m_resultProperties.SetProperty("StoresNameField", this.StoreNameFldName);
			this.m_resultProperties.SetProperty("StoresWay", this.StoreFilter);
			this.m_resultProperties.SetProperty("StoresIDValue", this.gpPointsFilterCtrl1.IDValue);
		}

		/// <summary>
		/// Next is enabled only when the layer list and both field lists are non-empty. Before a
		/// Wizard is attached, the method does nothing.
		/// </summary>
		protected virtual void UpdateEnabledStatus()
		{
			if (this.Wizard == null)
			{
				return;
			}
			bool enable = true;

			if (ctlStoreLayer.ListCount == 0)
				enable = false;
			if (ctlStoreIDField.FieldsCount == 0)
				enable = false;
			if (ctlStoreNameField.FieldsCount == 0)
				enable = false;
			
			Wizard.EnableNext(enable);				

		}

		private void ctlStoreLayer_OnSelectedDatasetChanged(object sender, EventArgs e)
		{
			// The as-cast yields null when no dataset is selected or it lacks ITableFields, so
			// both field combos then receive null fields.
			this.ctlStoreIDField.Fields = ctlStoreLayer.SelectedDataset as ITableFields;
			this.ctlStoreNameField.Fields = ctlStoreLayer.SelectedDataset as ITableFields;
			ControlUtilities.SelectIDField(this.ctlStoreIDField);
			ControlUtilities.SelectNameField(this.ctlStoreNameField);
			// This must follow SelectIDField so the filter control uses the ID field just chosen
			// for the new layer.
			this.gpPointsFilterCtrl1.IDFieldName = this.ctlStoreIDField.SelectedFieldName;
			this.gpPointsFilterCtrl1.Layer = ctlStoreLayer.SelectedDataset as IFeatureLayer;

			this.UpdateEnabledStatus();
		}

		private void ctlStoreIDField_OnSelectedFieldChanged(object sender, EventArgs e)
		{
			this.gpPointsFilterCtrl1.IDFieldName = this.ctlStoreIDField.SelectedFieldName;
		}
	}
}
