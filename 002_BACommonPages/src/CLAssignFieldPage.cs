/*
 * Runs a wizard page where the user picks a customer layer and chooses how customers are tied to
 * locations: by an existing ID field, by closest location, or by trade area. The user can also
 * limit customers to a cutoff distance in chosen units. ReadFromPropertySet loads page-prefixed
 * keys into the protected fields, OnLoad pushes those fields into the controls, and
 * WriteToPropertySet copies the controls back under the same keys. WriteResults publishes
 * unprefixed keys instead. OnLoad and the control events feed UpdateSelectedOption and
 * UpdateEnabledStatus, which decide what is enabled and whether Next is allowed. OnNext offers to
 * build an attribute index on the chosen field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using BAExceptions;
using BAInterfaces;
using BAShared;
using BAShared.BAControls;
using dalraRa.Common;
using dalraRa.Common.GP;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using dalraRa.Events;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace dalraRa.CommonPages
{
	/// <summary>
	/// COM-visible page class; with ClassInterfaceType.None no class interface is generated, so COM
	/// callers reach it only through the interfaces it implements.
	/// </summary>
	[Guid("D586D7E5-3D63-44b0-8793-F1928231CC0C")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CLAssignFieldPage
		: BaseDynamicTextImagePage
	{
		#region Controls

		private System.Windows.Forms.Label label1;
		private dalraRa.Controls.Controls.LayersComboboxCtrl cmbCustLayer;
		private System.Windows.Forms.CheckBox chkUseSelectedOnly;
		private System.Windows.Forms.CheckBox chkCutoff;
		private System.Windows.Forms.TextBox tbCutoffDistance;
		private System.Windows.Forms.Label lblCuttoffDistance;
		private dalraRa.Controls.GPControls.TVCombobox cmbAssignField;
		private System.Windows.Forms.ComboBox cmbUnits;
		private System.Windows.Forms.Label lblDistanceUnits;
		private System.Windows.Forms.GroupBox storeAssignmentGroup;
		private System.Windows.Forms.RadioButton existingFieldOption;
		private System.Windows.Forms.RadioButton tradeAreaOption;
		private System.Windows.Forms.RadioButton closestLocationOption;
		private System.Windows.Forms.ErrorProvider m_errorProvider;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Page state

		/// <summary>
		/// Layer currently chosen in cmbCustLayer; null when nothing is selected or the selection
		/// is not an IGeoFeatureLayer, which switches off the selection checkbox and the read-only
		/// check.
		/// </summary>
		protected IGeoFeatureLayer m_custLayer;
		protected bool m_useSelected;
		protected bool m_cutoffCustomers;
		protected string m_custLayerName = "";
		/// <summary>
		/// Saved combo position; -1 means nothing was saved, and OnLoad then selects the first
		/// analysis layer instead of restoring.
		/// </summary>
		protected int m_custLayerIndex = -1;
		protected string m_assighField = "";
		protected string m_cutoffDistance = "";
		/// <summary>
		/// Default units apply only until ReadFromPropertySet replaces them with the value from
		/// WizardUtilities.GetDistanceUnits.
		/// </summary>
		protected esriUnits m_units = esriUnits.esriMiles;
		protected Common.AssignTypes m_assignType = Common.AssignTypes.ExistingField;

		#endregion

		#region Custom footer hints

		/// <summary>
		/// One entry per AssignTypes value; an empty string means
		/// AssignHintsAndImagesToRadioButtons falls back to the resource hint.
		/// </summary>
		private Dictionary<Common.AssignTypes, string> hints = new Dictionary<Common.AssignTypes, string>(3);

		#endregion

		#region Constructor & Dispose

		public CLAssignFieldPage()
			: base()
		{
			// Required for Windows Form Designer support
			m_assighField = "";
			// Sets the UI culture before InitializeComponent so the resources applied there load
			// in that culture.
			Utilities.InitUICulture();
			InitializeComponent();

			this.Caption = "";
			// All three keys are added here, so callers must set custom hints through the Hints
			// indexer, because Add would throw on a duplicate key. Custom hints only take effect
			// if they are set before Init runs.
			Hints.Add(Common.AssignTypes.ExistingField, string.Empty);
			Hints.Add(Common.AssignTypes.ClosestLocation, string.Empty);
			Hints.Add(Common.AssignTypes.TradeAreaBased, string.Empty);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CLAssignFieldPage));
			this.label1 = new System.Windows.Forms.Label();
			this.cmbCustLayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
			this.chkUseSelectedOnly = new System.Windows.Forms.CheckBox();
			this.chkCutoff = new System.Windows.Forms.CheckBox();
			this.lblCuttoffDistance = new System.Windows.Forms.Label();
			this.tbCutoffDistance = new System.Windows.Forms.TextBox();
			this.cmbAssignField = new dalraRa.Controls.GPControls.TVCombobox();
			this.lblDistanceUnits = new System.Windows.Forms.Label();
			this.cmbUnits = new System.Windows.Forms.ComboBox();
			this.storeAssignmentGroup = new System.Windows.Forms.GroupBox();
			this.tradeAreaOption = new System.Windows.Forms.RadioButton();
			this.closestLocationOption = new System.Windows.Forms.RadioButton();
			this.existingFieldOption = new System.Windows.Forms.RadioButton();
			this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.storeAssignmentGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cmbCustLayer
			// 
			this.cmbCustLayer.BDSOnTop = false;
			this.cmbCustLayer.CanOpenFromFile = false;
			this.cmbCustLayer.DatasetType = dalraRa.Common.DatasetTypes.esriFeatureLayer;
			this.cmbCustLayer.ExclusionItems = null;
			this.cmbCustLayer.ExpandGroupLayers = true;
			this.cmbCustLayer.FileType = dalraRa.Common.FileTypes.NotSet;
			this.cmbCustLayer.Filter = 0;
			this.cmbCustLayer.HelpID = 0;
			this.cmbCustLayer.LayerComboName = null;
			resources.ApplyResources(this.cmbCustLayer, "cmbCustLayer");
			this.cmbCustLayer.Name = "cmbCustLayer";
			this.cmbCustLayer.NoneItemText = null;
			this.cmbCustLayer.SelectedIndex = -1;
			this.cmbCustLayer.SelectedPath = null;
			this.cmbCustLayer.ShowNoneValue = false;
			this.cmbCustLayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbCustLayer_OnSelectedDatasetChanged);
			// 
			// chkUseSelectedOnly
			// 
			resources.ApplyResources(this.chkUseSelectedOnly, "chkUseSelectedOnly");
			this.chkUseSelectedOnly.Name = "chkUseSelectedOnly";
			// 
			// chkCutoff
			// 
			resources.ApplyResources(this.chkCutoff, "chkCutoff");
			this.chkCutoff.Name = "chkCutoff";
			this.chkCutoff.CheckedChanged += new System.EventHandler(this.chkCutoff_CheckedChanged);
			// 
			// lblCuttoffDistance
			// 
			resources.ApplyResources(this.lblCuttoffDistance, "lblCuttoffDistance");
			this.lblCuttoffDistance.Name = "lblCuttoffDistance";
			// 
			// tbCutoffDistance
			// 
			resources.ApplyResources(this.tbCutoffDistance, "tbCutoffDistance");
			this.tbCutoffDistance.Name = "tbCutoffDistance";
			this.tbCutoffDistance.TextChanged += new System.EventHandler(this.tbCutoffDistance_TextChanged);
			// 
			// cmbAssignField
			// 
			resources.ApplyResources(this.cmbAssignField, "cmbAssignField");
			this.cmbAssignField.Fields = null;
			this.cmbAssignField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvStringFields;
			this.cmbAssignField.Name = "cmbAssignField";
			this.cmbAssignField.NoneFieldPresent = false;
			this.cmbAssignField.SelectedFieldName = "";
			this.cmbAssignField.SelectedIndex = -1;
			this.cmbAssignField.SelectedName = "";
			this.cmbAssignField.ShowBDSSummarizations = false;
			this.cmbAssignField.ShowSummarizations = false;
			// 
			// lblDistanceUnits
			// 
			resources.ApplyResources(this.lblDistanceUnits, "lblDistanceUnits");
			this.lblDistanceUnits.Name = "lblDistanceUnits";
			// 
			// cmbUnits
			// 
			this.cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbUnits, "cmbUnits");
			this.cmbUnits.Name = "cmbUnits";
			// 
			// storeAssignmentGroup
			// 
			this.storeAssignmentGroup.Controls.Add(this.tradeAreaOption);
			this.storeAssignmentGroup.Controls.Add(this.closestLocationOption);
			this.storeAssignmentGroup.Controls.Add(this.existingFieldOption);
			this.storeAssignmentGroup.Controls.Add(this.cmbAssignField);
			this.storeAssignmentGroup.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			resources.ApplyResources(this.storeAssignmentGroup, "storeAssignmentGroup");
			this.storeAssignmentGroup.Name = "storeAssignmentGroup";
			this.storeAssignmentGroup.TabStop = false;
			// 
			// tradeAreaOption
			// 
			resources.ApplyResources(this.tradeAreaOption, "tradeAreaOption");
			this.tradeAreaOption.Name = "tradeAreaOption";
			this.tradeAreaOption.CheckedChanged += new System.EventHandler(this.tradeAreaOption_CheckedChanged);
			// 
			// closestLocationOption
			// 
			resources.ApplyResources(this.closestLocationOption, "closestLocationOption");
			this.closestLocationOption.Name = "closestLocationOption";
			this.closestLocationOption.CheckedChanged += new System.EventHandler(this.closestLocationOption_CheckedChanged);
			// 
			// existingFieldOption
			// 
			this.existingFieldOption.Checked = true;
			resources.ApplyResources(this.existingFieldOption, "existingFieldOption");
			this.existingFieldOption.Name = "existingFieldOption";
			this.existingFieldOption.TabStop = true;
			this.existingFieldOption.CheckedChanged += new System.EventHandler(this.existingFieldOption_CheckedChanged);
			// 
			// m_errorProvider
			// 
			this.m_errorProvider.ContainerControl = this;
			// 
			// CLAssignFieldPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmbUnits);
			this.Controls.Add(this.lblDistanceUnits);
			this.Controls.Add(this.cmbCustLayer);
			this.Controls.Add(this.chkUseSelectedOnly);
			this.Controls.Add(this.chkCutoff);
			this.Controls.Add(this.tbCutoffDistance);
			this.Controls.Add(this.lblCuttoffDistance);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.storeAssignmentGroup);
			this.Name = "CLAssignFieldPage";
			this.Controls.SetChildIndex(this.storeAssignmentGroup, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.lblCuttoffDistance, 0);
			this.Controls.SetChildIndex(this.tbCutoffDistance, 0);
			this.Controls.SetChildIndex(this.chkCutoff, 0);
			this.Controls.SetChildIndex(this.chkUseSelectedOnly, 0);
			this.Controls.SetChildIndex(this.cmbCustLayer, 0);
			this.Controls.SetChildIndex(this.lblDistanceUnits, 0);
			this.Controls.SetChildIndex(this.cmbUnits, 0);
			this.storeAssignmentGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region IAWWizardPage Member

		/// <summary>
		/// Applies the restored page fields to the controls, in an order where each step relies on
		/// the one before it: layer list, then selected layer, then fields, then options, then
		/// enabled state.
		/// </summary>
		public override bool OnLoad()
		{
			bool retVal = base.OnLoad();

			cmbCustLayer.Application = m_application;
			cmbCustLayer.DatasetType = DatasetTypes.esriFeatureClass;
			try
			{
				// The Filter value depends on the current option name; if the result property is
				// missing or is not a string, the catch falls back to the same value as the else
				// branch.
				if ("Desire Lines" == (string)GetResultProperty("CurrentOptionName"))
				{
					cmbCustLayer.Filter = 21;
				}
				else
				{
					cmbCustLayer.Filter = 17;
				}
			}
			catch
			{
				cmbCustLayer.Filter = 17;
			}

			cmbCustLayer.ExpandGroupLayers = true;

			// Add the customer layer of the multi-layer item so that it is available in the list.
			try
			{
				// Any failure in this block, including a missing Item result, leaves the combo
				// without the extra layer and is swallowed silently.
				IBAMultiLayerItem item = GetResultProperty("Item") as IBAMultiLayerItem;
				IFeatureLayer laFeat = DBUtilities.OpenLayerFile(item.MainLayerPath) as IFeatureLayer;
				MetadataValues val = new MetadataValues(laFeat);
				IFeatureClass cust = DBUtilitiesDesktop.OpenFeatureClass(val.CustomerLayerPath);
				laFeat = new FeatureLayerClass();
				laFeat.FeatureClass = cust;
				laFeat.Name = val.CustomerLayerName;
				cmbCustLayer.AddLayer(laFeat as ILayer);

				// A successful add replaces any restored name with the added layer's name, so the
				// name check below then targets that layer.
				m_custLayerName = laFeat.Name;
			}
			catch
			{
			}
		
			// If the item at the saved index has a different name (for example after the list
			// changed), the layer is selected by name instead.
			if (m_custLayerName != null && m_custLayerName != "" && m_custLayerIndex >= 0)
			{
				cmbCustLayer.SelectedIndex = m_custLayerIndex;

				if (cmbCustLayer.SelectedName != m_custLayerName)
				{
					cmbCustLayer.SelectedName = m_custLayerName;
				}
			}
			else
			{
				ControlUtilities.SelectFirstLayer(cmbCustLayer, m_application, MetadataValues.LayerTypes.esriAnalysisLayer);
			}

			cmbAssignField.FieldsFilter = tvComboBoxFieldsFilters.tvStringFields;
			cmbAssignField.NoneFieldPresent = false;

			// This updates customer fields.
			m_custLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;
			// Binding the fields must come after the layer is resolved, or the field combo would
			// list the previous layer's fields.
			cmbAssignField.Fields = m_custLayer as ITableFields;

			// With no saved field, the link field from the layer's metadata is used as the
			// default.
			if (m_assighField == "" || m_assighField == null)
			{
				if (m_custLayer != null)
				{
					MetadataValues val = new MetadataValues(m_custLayer as IFeatureLayer);
					if (m_assighField == "" || m_assighField == null)
					{
						m_assighField = val.LinkField;
					}
				}
			}
			if (m_assighField != "")
			{
				cmbAssignField.SelectedFieldName = m_assighField;
			}
			else
			{
				// Without a field name, the first string field in the list is selected.
				cmbAssignField.SelectedIndex = 0;
			}

			// Runs before the checkbox is restored so that its Enabled state reflects the layer's
			// current selection; the saved value is applied only when the layer has selected
			// features.
			UpdateSelectedOption();

			if (chkUseSelectedOnly.Enabled)
			{
				chkUseSelectedOnly.Checked = m_useSelected;
			}
			chkCutoff.Checked = m_cutoffCustomers;
			tbCutoffDistance.Text = m_cutoffDistance;

			// The units list is bound from name/value pairs, so SelectedValue takes the integer
			// value of the esriUnits enum.
			cmbUnits.DataSource = Utilities.DISTANCE_UNITS_WITH_NAMES;
			cmbUnits.DisplayMember = "Name";
			cmbUnits.ValueMember = "Value";
			cmbUnits.SelectedValue = (int)m_units;

			// Setting a radio button raises its CheckedChanged handler, and for the existing-field
			// option that also runs UpdateEnabledStatus.
			switch (m_assignType)
			{
				case Common.AssignTypes.ExistingField:
					{
						existingFieldOption.Checked = true;
						break;
					}
				case Common.AssignTypes.ClosestLocation:
					{
						closestLocationOption.Checked = true;
						break;
					}
				case Common.AssignTypes.TradeAreaBased:
					{
						tradeAreaOption.Checked = true;
						break;
					}
			}

			// Runs last so that Next reflects every restored value.
			UpdateEnabledStatus();

			return retVal;
		}

		public override bool OnNext()
		{
			// The base result is returned whatever the user answers in the index prompt.
			bool bRetVal = base.OnNext();
			ValidateLinkField();

			return bRetVal;
		}

		#endregion

		#region BaseDynamicTextImagePage Member

		/// <summary>
		/// Each key is read on its own, so a missing or wrongly typed value resets only that field.
		/// For example, with PageName "P" the layer name is read from "P.CustomerLayerName".
		/// </summary>
		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;

			try
			{
				m_custLayerName = (string)propertySet.GetProperty(this.PageName + ".CustomerLayerName");
			}
			catch
			{
				m_custLayerName = "";
			}

			try
			{
				m_custLayerIndex = (int)propertySet.GetProperty(this.PageName + ".CustomerLayerIndex");
			}
			catch
			{
				m_custLayerIndex = -1;
			}

			try
			{
				m_assighField = (string)propertySet.GetProperty(this.PageName + ".AssignIDField");
			}
			catch
			{
				m_assighField = "";
			}

			try
			{
				m_useSelected = (bool)propertySet.GetProperty(this.PageName + ".UseSelectedCustomers");
			}
			catch
			{
				m_useSelected = false;
			}

			try
			{
				m_cutoffCustomers = (bool)propertySet.GetProperty(this.PageName + ".CutoffCustomers");
			}
			catch
			{
				m_cutoffCustomers = false;
			}

			try
			{
				m_cutoffDistance = (string)propertySet.GetProperty(this.PageName + ".CutoffDistance");
			}
			catch
			{
				// A missing key gives "1" here, while a fresh page starts with an empty string.
				m_cutoffDistance = "1";
			}

			try
			{
				m_assignType = (Common.AssignTypes)propertySet.GetProperty(this.PageName + ".AssignType");
			}
			catch
			{
				m_assignType = Common.AssignTypes.ExistingField;
			}

			// Units come from a helper over the wizard and result properties, not from the
			// ".DistanceUnits" key written by WriteToPropertySet.
			m_units = WizardUtilities.GetDistanceUnits(m_wizardParams, m_resultProperties, this.PageName);
		}

		/// <summary>
		/// Writes the UI results to the wizards result property set.
		/// This is used when the user goes to a previous page.
		/// so that the next time the user get to this page the options 
		/// remain in the same state they where in the page.
		/// </summary>
		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;

			// The controls are copied into the fields first so that a later OnLoad restores
			// exactly what was on screen.
			m_custLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;
			m_custLayerName = cmbCustLayer.SelectedName;
			m_custLayerIndex = cmbCustLayer.SelectedIndex;
			m_assighField = cmbAssignField.SelectedFieldName;
			m_useSelected = chkUseSelectedOnly.Checked;
			m_cutoffCustomers = chkCutoff.Checked;
			m_cutoffDistance = tbCutoffDistance.Text;
			m_units = (esriUnits)cmbUnits.SelectedValue;

			// If neither of the first two options is checked, the code falls through to
			// TradeAreaBased.
			if (existingFieldOption.Checked == true)
			{
				m_assignType = Common.AssignTypes.ExistingField;
			}
			else if (closestLocationOption.Checked == true)
			{
				m_assignType = Common.AssignTypes.ClosestLocation;
			}
			else
			{
				m_assignType = Common.AssignTypes.TradeAreaBased;
			}

			propertySet.SetProperty(this.PageName + ".CustomerLayerName", m_custLayerName);
			propertySet.SetProperty(this.PageName + ".CustomerLayerIndex", m_custLayerIndex);
			propertySet.SetProperty(this.PageName + ".AssignIDField", m_assighField);
			propertySet.SetProperty(this.PageName + ".UseSelectedCustomers", m_useSelected);
			propertySet.SetProperty(this.PageName + ".CutoffCustomers", m_cutoffCustomers);
			propertySet.SetProperty(this.PageName + ".CutoffDistance", m_cutoffDistance);
			// Units are stored as the enum's integer value in string form, for example "9" for an
			// esriUnits value of 9.
			propertySet.SetProperty(this.PageName + ".DistanceUnits", ((int)m_units).ToString());
			propertySet.SetProperty(this.PageName + ".AssignType", m_assignType);

			// Backward compatibility for Command line version
			try
			{
				m_resultProperties.SetProperty("MeasureUnits", ((int)m_units).ToString());
			}
			catch { }
		}

		/// <summary>
		/// Writes the results to the wizards result property set.
		/// This is used when the user finish the wizard page.
		/// </summary>
		protected override void WriteResults(IPropertySet propertySet)
		{
			// Publishes unprefixed result keys for the tool, after refreshing the fields from the
			// controls just as WriteToPropertySet does.
			if (propertySet == null)
				return;

			m_custLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;
			m_custLayerName = cmbCustLayer.SelectedName;
			m_custLayerIndex = cmbCustLayer.SelectedIndex;
			m_assighField = cmbAssignField.SelectedFieldName;
			m_useSelected = chkUseSelectedOnly.Checked;
			m_cutoffCustomers = chkCutoff.Checked;
			m_cutoffDistance = tbCutoffDistance.Text;
			m_units = (esriUnits)cmbUnits.SelectedValue;

			if (existingFieldOption.Checked == true)
			{
				m_assignType = Common.AssignTypes.ExistingField;
			}
			else if (closestLocationOption.Checked == true)
			{
				m_assignType = Common.AssignTypes.ClosestLocation;
			}
			else
			{
				m_assignType = Common.AssignTypes.TradeAreaBased;
			}

			propertySet.SetProperty("CustomersLayer", m_custLayer);
			// The field is wrapped with a creation flag of false and stored as XML, not as a plain
			// string.
			FieldNameWithCreationFlagParameter param = 
				new FieldNameWithCreationFlagParameter(m_assighField, false);
			string xml = XMLUtilities.SerializeToXml(param, 
				typeof(FieldNameWithCreationFlagParameter));
			propertySet.SetProperty("AssignField", xml);
			propertySet.SetProperty("UseSelectedCustomers", m_useSelected);
			propertySet.SetProperty("CutoffCustomers", m_cutoffCustomers);
			propertySet.SetProperty("AssignPageSelected", m_assignType);

			CutoffDistance cutoffDistance = null;
			// Parsing is culture-dependent; UpdateEnabledStatus keeps Next disabled while the text
			// fails to parse or is negative. An unchecked cutoff stores a default CutoffDistance.
			if (m_cutoffCustomers)
			{
				cutoffDistance = new CutoffDistance(m_units, double.Parse(m_cutoffDistance));
			}
			else
			{
				cutoffDistance = new CutoffDistance();
			}
			propertySet.SetProperty("CutoffDistance", cutoffDistance);
		}

		/// <summary>
		/// The purpose of the Init method is to get a reference to the hook object 
		/// and the property set used to communicate with the AWGPTool object.
		/// </summary>
		public override void Init(object application, IPropertySet wizardParams,
			IPropertySet resultProperties)
		{
			base.Init(application, wizardParams, resultProperties);

			// The hints are bound here, so any custom Hints entries must be set before Init is
			// called.
			AssignHintsAndImagesToRadioButtons();
		}

		#endregion

		#region Public properties

		public Dictionary<Common.AssignTypes, string> Hints
		{
			get { return hints; }
		}

		#endregion

		#region Private event handlers

		private void chkCutoff_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnabledStatus();
		}

		private void tbCutoffDistance_TextChanged(object sender, System.EventArgs e)
		{
			UpdateEnabledStatus();
		}

		/// <summary>
		/// Rebinds the field combo to the new layer and keeps the saved field if there is one;
		/// otherwise ControlUtilities picks a link field.
		/// </summary>
		private void cmbCustLayer_OnSelectedDatasetChanged(object sender, System.EventArgs e)
		{
			m_custLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;

			// Update the link fields.
			cmbAssignField.Fields = m_custLayer as ITableFields;
			UpdateSelectedOption();
			if (m_assighField != null && m_assighField != "")
			{
				cmbAssignField.SelectedFieldName = m_assighField;
			}
			else
			{
				ControlUtilities.SelectLinkField(cmbAssignField);
			}

			// UpdateEnabledStatus below sets the same Enabled value again from
			// existingFieldOption.
			if (!existingFieldOption.Checked)
				cmbAssignField.Enabled = false;

			// restore the default status.
			UpdateEnabledStatus();
		}

		private void existingFieldOption_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnabledStatus();
		}

		private void closestLocationOption_CheckedChanged(object sender, System.EventArgs e)
		{
			// do nothing.
		}

		private void tradeAreaOption_CheckedChanged(object sender, System.EventArgs e)
		{
			// do nothing.
		}
		#endregion

		#region Private Helpers

		/// <summary>
		/// Computes whether Next is allowed. At least one layer must be listed; when the cutoff is
		/// checked, the distance must parse to a value of zero or more. For example "5" passes,
		/// while "-2" and "abc" fail. A read-only customer layer also fails unless the
		/// existing-field option is checked.
		/// </summary>
		protected void UpdateEnabledStatus()
		{
			bool bRetVal = (cmbCustLayer.ListCount > 0);

			if (chkCutoff.Checked)
			{
				lblCuttoffDistance.Enabled = true;
				tbCutoffDistance.Enabled = true;
				lblDistanceUnits.Enabled = true;
				cmbUnits.Enabled = true;
				try
				{
					double d = Double.Parse(tbCutoffDistance.Text);
					bRetVal &= (d >= 0);
				}
				catch
				{
					bRetVal = false;
				}
			}
			else
			{
				lblCuttoffDistance.Enabled = false;
				tbCutoffDistance.Enabled = false;
				lblDistanceUnits.Enabled = false;
				cmbUnits.Enabled = false;
			}

			cmbAssignField.Enabled = existingFieldOption.Checked;

			// Cleared on every call so that an error shown for an earlier layer does not stay on
			// the combo.
			m_errorProvider.Clear();
			if (m_custLayer != null)
			{
				IFeatureClass customerFeatureClass = m_custLayer.FeatureClass;
				string customerFC = ((IDataset)customerFeatureClass).Name;
				IWorkspace wsC = (customerFeatureClass as IDataset).Workspace;
				string dir = wsC.PathName;
				// True when the file or directory at the path carries the ReadOnly attribute.
				Predicate<string> checkFileAttributes = delegate(string file)
				{
					return (System.IO.File.GetAttributes(file) & FileAttributes.ReadOnly)
						== FileAttributes.ReadOnly;
				};
				bool isReadOnly = false;
				// Read-only status is tested in a different way for each workspace factory class
				// ID, and unknown factories count as writable.
				switch (((IUID)wsC.WorkspaceFactory.GetClassID()).Value.ToString())
				{
					case "{71FE75F0-EA0C-4406-873E-B7D53748AE7E}":
						{
							// Only top-level files are scanned, and any single read-only file
							// marks the workspace read-only.
							foreach (string f in Directory.GetFiles(dir, "*", SearchOption.TopDirectoryOnly))
							{
								if (checkFileAttributes(f))
								{
									isReadOnly = true;
									break;
								}
							}
							break;
						}
					case "{34DAE34F-DBE2-409C-8F85-DDBB46138011}":
						{
							isReadOnly = true;
							break;
						}
					case "{DD48C96A-D92A-11D1-AA81-00C04FA33A15}":
						{
							isReadOnly = checkFileAttributes(dir);
							break;
						}
					case "{A06ADB96-D95C-11D1-AA81-00C04FA33A15}":
						{
							// Checks the .dbf file named after the feature class in the workspace
							// directory.
							isReadOnly = checkFileAttributes(Path.Combine(dir, customerFC + ".dbf"));
							break;
						}
					default:
						{
							break;
						}
				}

				// The existing-field option is exempt from this check.
				if (isReadOnly && !existingFieldOption.Checked)
				{
					string msg = RMW.GetStr("IDS_CUSTOMERS_READONLY", this);
					msg = String.Format(msg, m_custLayer.Name);
					m_errorProvider.SetError(cmbCustLayer, msg);
					bRetVal = false;
				}
			}

			// Wizard can be null before the page is attached, and then only the control states are
			// updated.
			if (Wizard != null)
			{
				Wizard.EnableNext(bRetVal);
			}
		}

		/// <summary>
		/// The selection checkbox stays enabled only while the layer has selected features; without
		/// a layer it is also unchecked. The closest-location and trade-area options require a
		/// point layer.
		/// </summary>
		protected void UpdateSelectedOption()
		{
			if (m_custLayer != null)
			{
				IFeatureSelection fs = (IFeatureSelection)m_custLayer;
				chkUseSelectedOnly.Enabled = fs.SelectionSet != null && fs.SelectionSet.Count > 0;
			}
			else
			{
				if (chkUseSelectedOnly.Checked)
					chkUseSelectedOnly.Checked = false;

				chkUseSelectedOnly.Enabled = false;
			}

			// Reads the combo directly rather than m_custLayer, so the result matches the current
			// selection even if the field has not been refreshed yet.
			IGeoFeatureLayer selectedLayer = cmbCustLayer.SelectedDataset as IGeoFeatureLayer;
			bool enabled = selectedLayer != null && selectedLayer.FeatureClass.ShapeType.Equals(esriGeometryType.esriGeometryPoint);
			closestLocationOption.Enabled = enabled;
			tradeAreaOption.Enabled = enabled;
		}

		private void AssignHintsAndImagesToRadioButtons()
		{
			// The same page image is shared by all three radio buttons.
			Bitmap img = UtilitiesDesktop.GetWizardPageImage(this);

			// Custom hints take precedence over the default ones.
			string hint = string.Empty;

			hint = Hints[Common.AssignTypes.ExistingField];
			if (string.IsNullOrEmpty(hint))
			{
				hint = RMW.GetStr("IDS_CLASSIGNFIELDPAGEEXISTFIELD_HINT", this);
			}
			SubmitRadioButtonToImage(existingFieldOption, 
                                    "",
                                     hint, img);

			hint = Hints[Common.AssignTypes.ClosestLocation];
			if (string.IsNullOrEmpty(hint))
			{
				hint = RMW.GetStr("IDS_CLASSIGNFIELDPAGECLOSESTSTORE_HINT", this);
			}
			SubmitRadioButtonToImage(closestLocationOption,
                                    "",
                                     hint, img);

			hint = Hints[Common.AssignTypes.TradeAreaBased];
			if (string.IsNullOrEmpty(hint))
			{
				hint = RMW.GetStr("IDS_CLASSIGNFIELDPAGETA_HINT", this);
			}
			SubmitRadioButtonToImage(tradeAreaOption, 
                                    "",
                                     hint, img); 
		}

		/// <summary>
		/// If the chosen field on the selected layer's feature class has no attribute index, asks
		/// the user whether to create one and warns if building it fails; an empty field or a
		/// missing layer skips the check.
		/// </summary>
		private void ValidateLinkField()
		{
			IFeatureLayer custLayer = cmbCustLayer.SelectedDataset as IFeatureLayer;
			if (custLayer != null)
			{
				IFeatureClass custFeatureClass = custLayer.FeatureClass;
				if (custFeatureClass != null)
				{
					string linkField = cmbAssignField.SelectedFieldName;
					if (!string.IsNullOrEmpty(linkField))
					{
						if (!GPFunctionUtilities.AttributeIndexExists(custFeatureClass as ITable, linkField))
						{
							// 6 is the Win32 IDYES result, so the index is built only when the
							// user answers Yes.
							if (BAShared.BAControls.Win32.MessageBox(Handle, 
								string.Format(RMW.GetStr("IDS_ATTRIBUTE_INDEX_DOESNT_EXIST", this), linkField),
								RMW.GetStr("IDS_BA", this),
								(int)BAShared.BAControls.Win32.MessageBoxFlags.YesNo) == 6)
							{
								if (!GPFunctionUtilities.CreateAttributeIndex(custFeatureClass as ITable, linkField))
								{
									BAShared.BAControls.Win32.MessageBox(Handle,
										RMW.GetStr("IDS_FAILED_TO_BUILD_ATTRIBUTE_INDEX", this),
										RMW.GetStr("IDS_BA", this),
										(int)BAShared.BAControls.Win32.MessageBoxFlags.Ok | (int)BAShared.BAControls.Win32.MessageBoxFlags.Warning);
								}
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
