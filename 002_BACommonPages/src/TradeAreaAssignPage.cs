/*
 * Runs a wizard page where the user picks a trade area layer and its store ID field, then chooses
 * whether trade area assignments go into a new field or an existing field of the customers layer
 * taken from earlier page results. ReadFromPropertySet restores saved names into fields, and
 * OnLoad applies them to the combos, seeding the store ID field from the layer's metadata defaults
 * when none was saved. The event handlers validate the new field name, warn when the chosen store
 * ID field is not a metadata default, and route through UpdateEnabledStatus to enable or disable
 * Next. WriteToPropertySet saves the choices under PageName-prefixed keys, and WriteResults
 * publishes the layer, its ID field and an XML-serialized field parameter for later steps.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;

using dalraRa.Common;



namespace dalraRa.CommonPages
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("483BD771-0416-4005-B46C-E58801765A56")]

	public class TradeAreaAssignPage : dalraRa.CommonPages.BaseDynamicTextImagePage
		//-------------------------------------------------------------------------
		//   Class:    TradeAreaAssignPage
		//   Base:     BaseDynamicTextImagePage
		//   Interfaces:
		//-------------------------------------------------------------------------
	{
		/// <summary>
		/// The designer already subscribes storeLayerCombo_OnSelectedDatasetChanged, so the
		/// metadata handler added below runs second on the same event and reads the m_TALayer that
		/// the first handler has just set.
		/// </summary>
		public  TradeAreaAssignPage()
		{
			dalraRa.Common.Utilities.InitUICulture();
			// This call is required by the Windows Form Designer.
			InitializeComponent();


			this.cmbStoreIDField.OnSelectedIndexChanged += new dalraRa.Controls.GPControls.TVCombobox.SelectedIndexChanged(cmbStoreIDField_OnSelectedIndexChanged);
			this.cmbTALayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(cmbTALayer_OnSelectedDatasetChanged);
			//StoreIDFieldEP
			m_warningProviderForStoreIDField = new ErrorProvider(this);
			try
			{
				// If the icon resource cannot be loaded, the exception is swallowed and the
				// provider keeps its default icon.
				m_warningProviderForStoreIDField.Icon = new System.Drawing.Icon(this.GetType().Assembly.GetManifestResourceStream("dalraRa.CommonPages.res.warningEP.Icon.ico"));
			}
			catch { }
			// The warning icon stays steady, which sets it apart from errorProvider1's validation
			// errors on the new-field box.
			m_warningProviderForStoreIDField.BlinkStyle = ErrorBlinkStyle.NeverBlink;
		}

		#region Private members

		/// <summary>
		/// Stored boxed in the property set and cast back in ReadFromPropertySet, so renaming or
		/// reordering members changes what saved settings restore to.
		/// </summary>
		enum RadioChecked { NEWFIELD, EXISTINGFIELD }

		const string			PNcustomerUniqueField		= ".customerUniqueField";
		const string			PNnewField					= ".newField";
		const string			PNexistingField				= ".existingField";
		const string			PNradioChecked				= ".radioChecked";

		private ESRI.ArcGIS.Carto.IFeatureLayer m_TALayer;
		private ESRI.ArcGIS.Carto.IFeatureLayer m_customerLayer;
		/// <summary>
		/// Restored from ".StoreLayer" and reapplied to the layer combo in OnLoad.
		/// </summary>
		private string			m_TALayerName;
		private string			m_storeUniqueField;
		private string			m_newField;
		private string			m_existingField;
		/// <summary>
		/// WriteResults reads this field, not the radio buttons, so the current radio choice
		/// reaches the results only after WriteToPropertySet has copied it here.
		/// </summary>
		private RadioChecked	m_radioChecked;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private dalraRa.Controls.GPControls.TVCombobox cmbStoreIDField;
		private dalraRa.Controls.Controls.LayersComboboxCtrl cmbTALayer;
		private System.Windows.Forms.TextBox tbNewField;
		private System.Windows.Forms.RadioButton optNewField;
		private System.Windows.Forms.RadioButton optExistingField;
		private dalraRa.Controls.GPControls.TVCombobox cmbExistingField;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.ComponentModel.IContainer components;
		private string			m_fieldName;
		/// <summary>
		/// An empty value means AssignHintsAndImagesToRadioButtons builds the hint from resource
		/// strings instead.
		/// </summary>
		private string			newFieldHint		= String.Empty;
		private string			existingFieldHint	= String.Empty;

		#endregion Private members

		#region Dispose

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

		#endregion Dispose

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeAreaAssignPage));
            this.cmbStoreIDField = new dalraRa.Controls.GPControls.TVCombobox();
            this.cmbTALayer = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbNewField = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.optNewField = new System.Windows.Forms.RadioButton();
            this.optExistingField = new System.Windows.Forms.RadioButton();
            this.cmbExistingField = new dalraRa.Controls.GPControls.TVCombobox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbStoreIDField
            // 
            this.cmbStoreIDField.CausesValidation = false;
            resources.ApplyResources(this.cmbStoreIDField, "cmbStoreIDField");
            this.cmbStoreIDField.Fields = null;
            this.cmbStoreIDField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvComboFilterStringAndNumeric;
            this.cmbStoreIDField.Name = "cmbStoreIDField";
            this.cmbStoreIDField.NoneFieldPresent = false;
            this.cmbStoreIDField.SelectedFieldName = "";
            this.cmbStoreIDField.SelectedIndex = -1;
            this.cmbStoreIDField.SelectedName = "";
            this.cmbStoreIDField.ShowBDSSummarizations = false;
            this.cmbStoreIDField.ShowSummarizations = false;
            // 
            // cmbTALayer
            // 
            this.cmbTALayer.BDSOnTop = false;
            this.cmbTALayer.CanOpenFromFile = false;
            this.cmbTALayer.DatasetType = dalraRa.Common.DatasetTypes.POINT;
            this.cmbTALayer.ExclusionItems = null;
            this.cmbTALayer.ExpandGroupLayers = true;
            this.cmbTALayer.FileType = dalraRa.Common.LayerAndTableChooserDlgFileTypes.anyType;
            this.cmbTALayer.Filter = default(dalraRa.Controls.Controls.LayersComboboxCtrl.FilterType);
            this.cmbTALayer.HelpID = 0;
            this.cmbTALayer.LayerComboName = null;
            resources.ApplyResources(this.cmbTALayer, "cmbTALayer");
            this.cmbTALayer.Name = "cmbTALayer";
            this.cmbTALayer.NoneItemText = null;
            this.cmbTALayer.SelectedIndex = -1;
            this.cmbTALayer.SelectedPath = null;
            this.cmbTALayer.ShowNoneValue = false;
            this.cmbTALayer.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(storeLayerCombo_OnSelectedDatasetChanged);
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
            // tbNewField
            // 
            resources.ApplyResources(this.tbNewField, "tbNewField");
            this.tbNewField.Name = "tbNewField";
            this.tbNewField.TextChanged += new System.EventHandler(this.tbNewField_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // optNewField
            // 
            resources.ApplyResources(this.optNewField, "optNewField");
            this.optNewField.Name = "optNewField";
            this.optNewField.CheckedChanged += new System.EventHandler(this.newFieldRadio_CheckedChanged);
            // 
            // optExistingField
            // 
            this.optExistingField.Checked = true;
            resources.ApplyResources(this.optExistingField, "optExistingField");
            this.optExistingField.Name = "optExistingField";
            this.optExistingField.TabStop = true;
            this.optExistingField.CheckedChanged += new System.EventHandler(this.optExistingField_CheckedChanged);
            // 
            // cmbExistingField
            // 
            this.cmbExistingField.CausesValidation = false;
            resources.ApplyResources(this.cmbExistingField, "cmbExistingField");
            this.cmbExistingField.Fields = null;
            this.cmbExistingField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvComboFilterStringAndNumeric;
            this.cmbExistingField.Name = "cmbExistingField";
            this.cmbExistingField.NoneFieldPresent = false;
            this.cmbExistingField.SelectedFieldName = "";
            this.cmbExistingField.SelectedIndex = -1;
            this.cmbExistingField.SelectedName = "";
            this.cmbExistingField.ShowBDSSummarizations = false;
            this.cmbExistingField.ShowSummarizations = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // TradeAreaAssignPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tbNewField);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.optNewField);
            this.Controls.Add(this.optExistingField);
            this.Controls.Add(this.cmbExistingField);
            this.Controls.Add(this.cmbTALayer);
            this.Controls.Add(this.cmbStoreIDField);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "TradeAreaAssignPage";
            this.Controls.SetChildIndex(this.groupBox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.cmbStoreIDField, 0);
            this.Controls.SetChildIndex(this.cmbTALayer, 0);
            this.Controls.SetChildIndex(this.cmbExistingField, 0);
            this.Controls.SetChildIndex(this.optExistingField, 0);
            this.Controls.SetChildIndex(this.optNewField, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.tbNewField, 0);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion Component Designer generated code

		#region Overriden class methods

		public override bool OnLoad()
		{
			bool success = base.OnLoad();

			cmbTALayer.Application	= m_application;
			cmbTALayer.DatasetType	= dalraRa.Common.DatasetTypes.POINT;
			cmbTALayer.Filter		= dalraRa.Controls.Controls.LayersComboboxCtrl.FilterType.POLYGONFEATURELAYER;
			cmbTALayer.ExpandGroupLayers = true;
			if (m_TALayerName != string.Empty)
				cmbTALayer.SelectedName = m_TALayerName;

			// The cast is to IGeoFeatureLayer here, while the event handlers cast to
			// IFeatureLayer, so a selection lacking IGeoFeatureLayer is treated as no layer at
			// load time.
			m_TALayer = cmbTALayer.SelectedDataset as ESRI.ArcGIS.Carto.IGeoFeatureLayer;
			if(m_TALayer != null)
			{
				cmbStoreIDField.Fields = m_TALayer as ESRI.ArcGIS.Geodatabase.ITableFields;
				
				// Called directly so the metadata defaults and variants are loaded before the
				// saved field is applied; it does nothing if the selected path matches the one
				// already processed.
				cmbTALayer_OnSelectedDatasetChanged(this.cmbTALayer, System.EventArgs.Empty);
                // A saved field wins, and the metadata default is used only when nothing was
                // saved.
                if (string.IsNullOrEmpty(m_storeUniqueField) && !string.IsNullOrEmpty(m_defaultStoreIDField))
                    m_storeUniqueField = m_defaultStoreIDField;
				cmbStoreIDField.SelectedFieldName = m_storeUniqueField;
                // If the combo did not take the name, for example because the field does not exist
                // in this layer, the first field is selected instead.
                if (cmbStoreIDField.SelectedFieldName != m_storeUniqueField)
                    cmbStoreIDField.SelectedIndex = 0;
            }
			else
				cmbStoreIDField.Enabled = false;

			// The customers layer comes from an earlier page's results; without it the
			// existing-field combo gets no fields and new names cannot be validated.
			m_customerLayer = GetResultProperty("CustomersLayer") as ESRI.ArcGIS.Carto.IFeatureLayer;
			if (m_customerLayer != null)
			{
				cmbExistingField.Fields = m_customerLayer as ESRI.ArcGIS.Geodatabase.ITableFields;
			}

			if (m_radioChecked == RadioChecked.NEWFIELD)
				optNewField.Checked = true;
			else
				optExistingField.Checked = true;

			// Setting Checked to its current value raises no CheckedChanged, so validation and the
			// Next state are run explicitly here.
			newFieldRadio_CheckedChanged(null, null);

			return success;
		}

		public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
		{
			base.Init(application, wizardParams, resultProperties);
			// Hints are read only here, so HintUseNewField and HintUseExistingField must be set
			// before Init to affect the radio buttons.
			AssignHintsAndImagesToRadioButtons();
		}

		protected override void ReadFromPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if(propertySet == null)
				return;

			// Each key is read on its own, and a missing or mistyped value falls back to an empty
			// string or to EXISTINGFIELD; these literal keys must match those in
			// WriteToPropertySet.
			try { m_TALayerName			= (string)propertySet.GetProperty (PageName + ".StoreLayer");		}	catch	{ m_TALayerName			= "";								}
			try { m_storeUniqueField	= (string)propertySet.GetProperty (PageName + ".StoreUniqueFields");}	catch	{ m_storeUniqueField	= "";								}
			try { m_newField			= (string)propertySet.GetProperty (PageName + PNnewField);			}	catch	{ m_newField			= "";								}
			try { m_existingField		= (string)propertySet.GetProperty (PageName + PNexistingField);		}	catch	{ m_existingField		= "";				 				}
			try { m_radioChecked		= (RadioChecked)propertySet.GetProperty (PageName + PNradioChecked); }	catch	{ m_radioChecked		= RadioChecked.EXISTINGFIELD;		}
		}

		protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if (propertySet == null)
				return;
			// Exceptions in this block are swallowed, while those from the field and radio writes
			// below propagate to the caller.
			try
			{
				m_TALayerName		= cmbTALayer.SelectedName;
				m_storeUniqueField	= cmbStoreIDField.SelectedFieldName;;
				propertySet.SetProperty(PageName + ".StoreLayer",			m_TALayerName);
				propertySet.SetProperty(PageName + ".StoreUniqueFields",	m_storeUniqueField);
				// Resets the append log ID to an empty string whenever this page saves its
				// settings.
				propertySet.SetProperty(BAInterfaces.BAResultProperties.APPEND_LOG_ID, "");
			}
			catch { }

			
			m_existingField	= cmbExistingField.SelectedFieldName;
			m_newField		= tbNewField.Text;
			propertySet.SetProperty(PageName + PNexistingField, m_existingField);
			propertySet.SetProperty(PageName + PNnewField,		m_newField);
			
			// If neither button is checked, the previous m_radioChecked is written unchanged.
			if (optExistingField.Checked)
				m_radioChecked = RadioChecked.EXISTINGFIELD;
			else if (optNewField.Checked)
				m_radioChecked = RadioChecked.NEWFIELD;
			propertySet.SetProperty(PageName + PNradioChecked,	m_radioChecked);
		}

		protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if (propertySet == null)
				return;
			
			m_TALayer			= cmbTALayer.SelectedDataset as ESRI.ArcGIS.Carto.IFeatureLayer;
			m_storeUniqueField	= cmbStoreIDField.SelectedFieldName;;

			// The layer object itself is stored, not its name.
			propertySet.SetProperty("TradeAreaLayer",			m_TALayer);
			propertySet.SetProperty("TradeAreaLayerIDField",	m_storeUniqueField);

			if (m_radioChecked == RadioChecked.NEWFIELD)
				m_fieldName = tbNewField.Text;
			else
				m_fieldName = cmbExistingField.SelectedFieldName;

			// For example, new field "TA_ID" gives ("TA_ID", true), and existing field "STORE"
			// gives ("STORE", false).
			FieldNameWithCreationFlagParameter param = new FieldNameWithCreationFlagParameter(m_fieldName, m_radioChecked == RadioChecked.NEWFIELD);
			string s = XMLUtilities.SerializeToXml(param, typeof(FieldNameWithCreationFlagParameter));
			propertySet.SetProperty("AssignField", s);
		}

		#endregion Overriden class methods

		#region Event handlers

		#region cmbTALayer
		private void cmbTALayer_OnSelectedDatasetChanged(object sender, EventArgs e)
		{
            // m_prevSelectedTADatasetPath starts null, so metadata is read on the first change and
            // then only when the path really changes.
            if (cmbTALayer.SelectedPath == m_prevSelectedTADatasetPath)
                return;
            try
            {
                // No metadata, a missing property, or a value that is not an object array all end
                // in the catch, which clears the defaults.
                ESRI.ArcGIS.Geodatabase.IMetadata metadata = UtilitiesDesktop.GetMetadata(m_TALayer);
                ESRI.ArcGIS.esriSystem.IPropertySet properties = metadata.Metadata;
                string propName = "Esri/BusinessAnalyst/StoreIDField";
                string[] values = (properties.GetProperty(propName) as object[])
                                    .Cast<string>().ToArray();
                if (values != null)
                {
                    m_storeIDFieldVariants = new System.Collections.Generic.HashSet<string>(values);
                    // The first entry becomes the default; metadata {"STORE_ID", "ID"} gives
                    // default "STORE_ID" and both names as accepted variants.
                    if (values != null && values.Length > 0)
                        m_defaultStoreIDField = values[0];
                }
            }
            catch
            {
                m_defaultStoreIDField = null;
                m_storeIDFieldVariants = new System.Collections.Generic.HashSet<string>();
            }
            // Re-checks the current store ID field against the new variants so a stale warning is
            // cleared or a new one shown.
            cmbStoreIDField_OnSelectedIndexChanged();
            m_prevSelectedTADatasetPath = cmbTALayer.SelectedPath;
		}


		/// <summary>
		/// With no layer, the ID combo is disabled; otherwise its fields are rebound and
		/// ControlUtilities.SelectStoreIDField picks the initial field.
		/// </summary>
		private void storeLayerCombo_OnSelectedDatasetChanged(object sender, EventArgs e)
		{
			m_TALayer = cmbTALayer.SelectedDataset as ESRI.ArcGIS.Carto.IFeatureLayer;
			if (m_TALayer == null)
			{
				cmbStoreIDField.Enabled = false;
				return ;
			}

			cmbStoreIDField.Enabled = true;
			cmbStoreIDField.Fields = m_TALayer as ESRI.ArcGIS.Geodatabase.ITableFields;

			dalraRa.Controls.ControlUtilities.SelectStoreIDField(cmbStoreIDField);
		}
		#endregion cmbTALayer


		#region newFieldRadio
		private void newFieldRadio_CheckedChanged(object sender, EventArgs e)
		{
			// Choosing the new-field option revalidates the typed name; leaving it clears that
			// error and lets UpdateEnabledStatus apply its remaining checks.
			if (optNewField.Checked)
				tbNewField_TextChanged(null, null);
			else
			{
				errorProvider1.SetError(tbNewField, string.Empty);
				UpdateEnabledStatus(true);
			}
		}

		private void tbNewField_TextChanged(object sender, EventArgs e)
		{
			// An empty name, or no customers feature class to check against, both show the "empty"
			// error and disable Next.
			if (tbNewField.Text.Length > 0 && m_customerLayer != null && (m_customerLayer.FeatureClass != null))
			{
				ESRI.ArcGIS.Geodatabase.IFields fields = m_customerLayer.FeatureClass.Fields;
				
				// A negative index means no field of that name exists yet; an existing name shows
				// the "exists" error instead.
				if (fields.FindField(tbNewField.Text) < 0)
				{
					ESRI.ArcGIS.Geodatabase.IFieldChecker fieldChecker	= new ESRI.ArcGIS.Geodatabase.FieldCheckerClass();
					fieldChecker.InputWorkspace		= ((ESRI.ArcGIS.Geodatabase.IDataset)m_customerLayer.FeatureClass).Workspace;
					fieldChecker.ValidateWorkspace	= ((ESRI.ArcGIS.Geodatabase.IDataset)m_customerLayer.FeatureClass).Workspace;

					// clone fields and add new field to its end
					ESRI.ArcGIS.Geodatabase.IFields fieldsToValidate = (ESRI.ArcGIS.Geodatabase.IFields)((ESRI.ArcGIS.esriSystem.IClone)fields).Clone();
					ESRI.ArcGIS.Geodatabase.IFieldEdit fd = new ESRI.ArcGIS.Geodatabase.FieldClass() as ESRI.ArcGIS.Geodatabase.IFieldEdit;
					fd.Name   = tbNewField.Text;
					fd.Type   = ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeString;
					// Only the name matters to this check, so a one-character string field is
					// enough.
					fd.Length = 1;
					
					((ESRI.ArcGIS.Geodatabase.IFieldsEdit)fieldsToValidate).AddField(fd);
																				
					// Check new field
					ESRI.ArcGIS.Geodatabase.IEnumFieldError enumFieldError;
					ESRI.ArcGIS.Geodatabase.IFields outputFields;
					fieldChecker.ValidateField(fieldsToValidate.FindField(tbNewField.Text), fieldsToValidate, out enumFieldError, out outputFields);
					bool fieldNameIsValid = false;
					// fieldNameIsValid becomes true when the checker reports at least one error,
					// and that branch shows the invalid-name message.
					if (enumFieldError != null)
						fieldNameIsValid = (enumFieldError.Next() != null);
					if (fieldNameIsValid)
					{
						errorProvider1.SetError(tbNewField, RMW.GetStr("IDS_ERR_ASSIGN_FIELD_INVALID", typeof(TradeAreaAssignPage)));
						UpdateEnabledStatus(false);
					}
					else
					{
						errorProvider1.SetError(tbNewField, string.Empty);
						UpdateEnabledStatus(true);
					}
				}
				else
				{
					errorProvider1.SetError(tbNewField, RMW.GetStr("IDS_ERR_ASSIGN_FIELD_EXISTS", typeof(TradeAreaAssignPage)));
					UpdateEnabledStatus(false);
				}
			}
			else
			{
				errorProvider1.SetError(tbNewField, RMW.GetStr("IDS_ERR_ASSIGN_FIELD_EMPTY", typeof(TradeAreaAssignPage)));
				UpdateEnabledStatus(false);
			}
		}
		#endregion newFieldRadio


		#region optExistingField
		private void optExistingField_CheckedChanged(object sender, System.EventArgs e)
		{

		}
		#endregion

		#endregion Event handlers

		#region Private methods

		/// <summary>
		/// Starts from the caller's verdict; no selected trade area layer always disables Next.
		/// </summary>
		private void UpdateEnabledStatus(bool enableNext)
		{
			if (cmbTALayer.SelectedDataset == null)
				enableNext = false;
			else
				enableNext &= true;

			if (optNewField.Checked)
			{
				cmbExistingField.Enabled = false;
				tbNewField.Enabled	= true;
			}
			else
			{
				cmbExistingField.Enabled = true;
				tbNewField.Enabled	= false;
				// In existing-field mode Next also needs at least one field in the combo; for
				// example, a valid layer with zero customer fields gives false.
				enableNext	&=	(cmbExistingField.FieldsCount > 0);
			}
			
			Wizard.EnableNext(enableNext);
		}

		private void AssignHintsAndImagesToRadioButtons()
		{
			// The same wizard image is submitted with both radio buttons.
			System.Drawing.Bitmap bmp = UtilitiesDesktop.GetWizardPageImage(this);
			string hint = string.Empty;

			// The default hint joins the common page hint and the mode hint with one space.
			if (string.IsNullOrEmpty(this.HintUseNewField))
				hint = RMW.GetStr("IDS_COMMON_TRADE_AREA_ASSIGN_PAGE_HINT", this) + ' ' + RMW.GetStr("IDS_IN_A_NEW_FIELD_HINT", this);
			else
				hint = this.HintUseNewField;
			SubmitRadioButtonToImage(optNewField, "", hint, bmp);

			if (string.IsNullOrEmpty(this.HintUseExistingField))
				hint = RMW.GetStr("IDS_COMMON_TRADE_AREA_ASSIGN_PAGE_HINT", this) + ' ' + RMW.GetStr("IDS_IN_AN_EXISTING_FIELD_OVERWRITE_HINT", this);
			else
				hint = this.HintUseExistingField;
			SubmitRadioButtonToImage(optExistingField, "", hint, bmp);
		}

		#endregion Private methods

		#region Public properties
		public string HintUseNewField
		{
			get	{ return newFieldHint; }
			set	{ newFieldHint = value; }
		}

		public string HintUseExistingField
		{
			get	{ return existingFieldHint; }
			set	{ existingFieldHint = value; }
		}
		#endregion Public properties

        private string m_prevSelectedTADatasetPath;
        /// <summary>
        /// Filled from layer metadata and used by OnLoad only when no store ID field was saved.
        /// </summary>
        private string m_defaultStoreIDField = null;
        /// <summary>
        /// Store ID field names accepted without a warning; null or empty means no warning is ever
        /// shown.
        /// </summary>
        private System.Collections.Generic.HashSet<string> m_storeIDFieldVariants;
        ErrorProvider m_warningProviderForStoreIDField;

        private void cmbStoreIDField_OnSelectedIndexChanged()
        {
            // Cleared first, so every early return leaves no warning.
            m_warningProviderForStoreIDField.SetError(cmbStoreIDField, null);
            if (string.IsNullOrEmpty(cmbStoreIDField.SelectedFieldName) 
                || m_storeIDFieldVariants == null || m_storeIDFieldVariants.Count == 0
                || m_storeIDFieldVariants.Contains(cmbStoreIDField.SelectedFieldName))
                return;
            //
            string strFormat = m_storeIDFieldVariants.Count > 1 
                ? RMW.GetStr("IDS_WARN_SELECTED_STORE_ID_FIELD_IS_NOT_ONE_OF_DEFAILT_ONES", this)
                : RMW.GetStr("IDS_WARN_SELECTED_STORE_ID_FIELD_DIFFER_FROM_DEFAILT_ONE", this);
            m_warningProviderForStoreIDField.SetError(cmbStoreIDField,
                string.Format(strFormat, string.Join(", ", m_storeIDFieldVariants)));
        }

    }
}
