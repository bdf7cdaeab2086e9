/*
 * A wizard page lets the user pick where a value goes: into a new field on the customers feature
 * layer, or into one of that layer's existing fields. OnLoad takes the layer from the
 * "CustomersLayer" result property, fills the field combo, restores the saved text and radio
 * choice, then runs the radio handler to set which control is enabled and whether Next is allowed.
 * While the new-field option is active, each text change checks the typed name against the layer's
 * workspace rules and shows any problem through the error provider. ReadFromPropertySet and
 * WriteToPropertySet keep the page's choices under keys built from PageName. WriteResults
 * serializes the chosen name and a "create new" flag to XML under "AssignField".
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System.Runtime.InteropServices;
using dalraRa.Common;
using dalraRa.Controls.GPControls;

namespace dalraRa.CommonPages
{
  /// <summary>
  /// Summary description for NewFieldPage.
  /// </summary>
  /// 
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.Guid("27F24AD8-A4A0-44c0-9855-B9B46105AE6A")]
  public class NewFieldPage : BaseDynamicTextImagePage
  {
    #region Storage Constants

    /// <summary>
    /// Suffixes added to PageName to build this page's keys in the wizard property set, e.g.
    /// PageName + ".newField".
    /// </summary>
    private const string PNcustomerLayerCombo = ".customerLayer";
    private const string PNcustomerLayerName = ".customerLayerName";
    private const string PNcustomerUniqueField = ".customerUniqueField";
    private const string PNnewField = ".newField";
    private const string PNexistingField = ".existingField";
    private const string PNradioChecked = ".radioChecked";

    #endregion

    /// <summary>
    /// Set in OnLoad. When it is null the combo gets no fields, and any text in the new-field box
    /// gets the empty-name error.
    /// </summary>
    private IFeatureLayer m_customerLayer = null;
    private string   m_customerLayerName = null;
    /// <summary>
    /// Saved new-field text. OnLoad puts it back into the box, and WriteToPropertySet refreshes it
    /// from the box.
    /// </summary>
    private string   m_newField = null;
    private string   m_existingField = null;
    /// <summary>
    /// Starts as NEWFIELD, but ReadFromPropertySet falls back to EXISTINGFIELD when the stored key
    /// is missing or can't be cast.
    /// </summary>
    private RadioChecked m_radioChecked = RadioChecked.NEWFIELD;

    /// <summary>
    /// Name chosen in WriteResults, taken from whichever control matches m_radioChecked.
    /// </summary>
    private string m_fieldName = null;

    /// <summary>
    /// Optional caller-supplied hints. When left empty, AssignHintsAndImagesToRadioButtons uses
    /// resource strings instead.
    /// </summary>
    private string newFieldHint = string.Empty;
    private string existingFieldHint = string.Empty;

    private Label label3;
    private System.Windows.Forms.TextBox newFieldBox;
    private System.Windows.Forms.RadioButton existingFieldRadio;
    private System.Windows.Forms.RadioButton newFieldRadio;
    private TVCombobox existingField;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.ComponentModel.IContainer components;


    public NewFieldPage()
    {
      Common.Utilities.InitUICulture();
      InitializeComponent();
    }

    #region Wizard Page Overrides
    /// <summary>
    /// The choice is stored in the property set as this enum, so a stored 0 reads back as NEWFIELD
    /// and a stored 1 as EXISTINGFIELD.
    /// </summary>
    enum RadioChecked
    {
      NEWFIELD = 0,
      EXISTINGFIELD = 1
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

    #region Wizard Designer generated code
    /// <summary> 
    /// Required method for Wizard Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewFieldPage));
      this.existingField = new dalraRa.Controls.GPControls.TVCombobox();
      this.existingFieldRadio = new System.Windows.Forms.RadioButton();
      this.newFieldBox = new System.Windows.Forms.TextBox();
      this.newFieldRadio = new System.Windows.Forms.RadioButton();
      this.label3 = new System.Windows.Forms.Label();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // existingField
      // 
      this.existingField.CausesValidation = false;
      resources.ApplyResources(this.existingField, "existingField");
      this.existingField.Fields = null;
      this.existingField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvfltNone;
      this.existingField.Name = "existingField";
      this.existingField.NoneFieldPresent = false;
      this.existingField.SelectedFieldName = "";
      this.existingField.SelectedIndex = -1;
      this.existingField.SelectedName = "";
      this.existingField.ShowBDSSummarizations = false;
      this.existingField.ShowSummarizations = false;
      // 
      // existingFieldRadio
      // 
      this.existingFieldRadio.Checked = true;
      resources.ApplyResources(this.existingFieldRadio, "existingFieldRadio");
      this.existingFieldRadio.Name = "existingFieldRadio";
      this.existingFieldRadio.TabStop = true;
      this.existingFieldRadio.CheckedChanged += new System.EventHandler(this.existingFieldRadio_CheckedChanged);
      // 
      // newFieldBox
      // 
      resources.ApplyResources(this.newFieldBox, "newFieldBox");
      this.newFieldBox.Name = "newFieldBox";
      this.newFieldBox.TextChanged += new System.EventHandler(this.newFieldBox_TextChanged);
      // 
      // newFieldRadio
      // 
      resources.ApplyResources(this.newFieldRadio, "newFieldRadio");
      this.newFieldRadio.Name = "newFieldRadio";
      this.newFieldRadio.CheckedChanged += new System.EventHandler(this.newFieldRadio_CheckedChanged);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      resources.ApplyResources(this.errorProvider1, "errorProvider1");
      // 
      // NewFieldPage
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.newFieldBox);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.newFieldRadio);
      this.Controls.Add(this.existingFieldRadio);
      this.Controls.Add(this.existingField);
      this.Name = "NewFieldPage";
      this.Controls.SetChildIndex(this.existingField, 0);
      this.Controls.SetChildIndex(this.existingFieldRadio, 0);
      this.Controls.SetChildIndex(this.newFieldRadio, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.newFieldBox, 0);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// called when the wizard runs the page
    /// </summary>
    /// <returns></returns>
    public override bool OnLoad()
    {
      bool bRetVal = base.OnLoad();

      m_customerLayer = GetResultProperty("CustomersLayer") as IFeatureLayer;
      m_customerLayerName = m_customerLayer != null ? m_customerLayer.Name : null;

      // Lists all fields of the layer, with no "none" entry.
      existingField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvfltNone;	
      existingField.NoneFieldPresent = false;

      if (m_customerLayer != null)
        existingField.Fields = m_customerLayer as ITableFields;

      existingField.SelectedFieldName = m_existingField;
      newFieldBox.Text = m_newField;

      // Validates a restored name right away, so its error icon and the Next state are correct
      // before the user types.
      if (m_newField != null && m_newField != "")
        newFieldBox_TextChanged(this, new EventArgs());

      // Any value other than NEWFIELD selects the existing-field option.
      switch (m_radioChecked)
      { 
        case RadioChecked.NEWFIELD:
          newFieldRadio.Checked = true;
          break;

        default:
          existingFieldRadio.Checked = true;
          break;
      }

      // Setting Checked raises CheckedChanged only when the value actually changes, and
      // newFieldRadio's handler does nothing. Calling this directly syncs the enabled controls and
      // Next in every case.
      existingFieldRadio_CheckedChanged(this, new EventArgs());

      return bRetVal;
    }

    public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
    {
      base.Init (application, wizardParams, resultProperties);

      // Hints are taken here, so HintUseNewField and HintUseExistingField must be set before Init
      // to take effect.
      AssignHintsAndImagesToRadioButtons();
    }

    protected override void ReadFromPropertySet(IPropertySet propertySet)
    {
      if (propertySet == null)
        return;

      // Each key is read in its own try, so a missing key resets only that value: text fields
      // become "" and the choice becomes EXISTINGFIELD.
      try 
      {
        m_newField = (string)propertySet.GetProperty(PageName + PNnewField);
      }
      catch 
      {
        m_newField = "";
      }

      try 
      {
        m_existingField = (string)propertySet.GetProperty(PageName + PNexistingField);
      }
      catch 
      {
        m_existingField = "";
      }

      try 
      { 
        m_radioChecked = (RadioChecked)propertySet.GetProperty(PageName + PNradioChecked);
      }
      catch 
      {
        m_radioChecked = RadioChecked.EXISTINGFIELD;
      }
    }

    protected override void WriteToPropertySet(IPropertySet propertySet)
    {
      if (propertySet == null)
        return;

      try 
      {
        // Takes the current control values into the fields before storing them, so a later OnLoad
        // restores what the user left.
        m_existingField = existingField.SelectedFieldName;
        m_newField = newFieldBox.Text;

        propertySet.SetProperty(PageName + PNexistingField, m_existingField);
        propertySet.SetProperty(PageName + PNnewField, m_newField);

        // If neither radio is checked, the previous m_radioChecked is kept.
        if (existingFieldRadio.Checked)
          m_radioChecked = RadioChecked.EXISTINGFIELD;
        else if (newFieldRadio.Checked)
          m_radioChecked = RadioChecked.NEWFIELD;

        propertySet.SetProperty(PageName + PNradioChecked, m_radioChecked);
      }
      catch 
      {
      }
    }

    /// <summary>
    /// Reads m_radioChecked rather than the radio buttons, so the result follows the last value set
    /// by WriteToPropertySet or ReadFromPropertySet.
    /// </summary>
    protected override void WriteResults(IPropertySet propertySet)
    {
      if (propertySet == null)
        return;

      if (m_radioChecked == RadioChecked.NEWFIELD)
        m_fieldName = newFieldBox.Text;
      else
        m_fieldName = existingField.SelectedFieldName;

      // For example, typing "Total" in new-field mode gives ("Total", true); picking an existing
      // field gives (its name, false).
      Common.FieldNameWithCreationFlagParameter param = new Common.FieldNameWithCreationFlagParameter(m_fieldName, (m_radioChecked == RadioChecked.NEWFIELD));
      string sParam = Common.XMLUtilities.SerializeToXml(param, typeof(Common.FieldNameWithCreationFlagParameter));

      propertySet.SetProperty("AssignField", sParam);
    }

    protected void UpdateEnabledStatus()
    {
      // Validation only matters in new-field mode, because existing-field mode always enables
      // Next.
      if (existingFieldRadio.Checked == false)
      {
        newFieldBox_TextChanged(null, null);
      }
    }

    #endregion


    #region Control Event Handlers

    private void existingFieldRadio_CheckedChanged(object sender, System.EventArgs e)
    {
      // Keeps exactly one input enabled. A disabled box loses its error icon so a stale message
      // does not remain.
      newFieldBox.Enabled = !existingFieldRadio.Checked;
      existingField.Enabled = existingFieldRadio.Checked;

      if (newFieldBox.Enabled == false)
        errorProvider1.SetError(newFieldBox, string.Empty);

      // Existing-field mode enables Next without checking that a field is selected.
      if (existingFieldRadio.Checked)
        Wizard.EnableNext(true);
      else
        newFieldBox_TextChanged(null, null);
    }

    private void newFieldBox_TextChanged(object sender, System.EventArgs e)
    {
      // Text is required, and so are the layer and its feature class. If any of them is missing,
      // the empty-name error is shown.
      if (newFieldBox.Text.Length > 0 && m_customerLayer != null && m_customerLayer.FeatureClass != null)
      {
        IFields originalFields = m_customerLayer.FeatureClass.Fields;
        // FindField returns -1 when no field has this name, so only a name that is not already
        // used gets workspace validation.
        if (originalFields.FindField(newFieldBox.Text) < 0) // just in case it doesn't exist
        {
          IFieldChecker fieldChecker = new FieldCheckerClass();
          fieldChecker.InputWorkspace = (m_customerLayer.FeatureClass as IDataset).Workspace;
          fieldChecker.ValidateWorkspace = (m_customerLayer.FeatureClass as IDataset).Workspace;

          // Works on a clone so the layer's own field collection is left unchanged. The name is
          // tried as a one-character string field only so the checker has a field to test.
          IFields fields = ((originalFields as IClone).Clone() as IFields);
          IFieldEdit field = new FieldClass() as IFieldEdit;

          field.Name_2 = newFieldBox.Text;
          field.Type_2 = esriFieldType.esriFieldTypeString;
          field.Length_2 = 1;

          (fields as IFieldsEdit).AddField(field);

          IEnumFieldError errors = null;
          IFieldError fieldError = null;
          IFields valFields;

          // Only the candidate's index is validated, and only the first reported error is shown.
          fieldChecker.ValidateField(fields.FindField(newFieldBox.Text), fields, out errors, out valFields);
          if (errors != null)
            fieldError = errors.Next();
          if (fieldError != null)
          {
            errorProvider1.SetError(newFieldBox, Common.UtilitiesDesktop.GetFieldNameErrorString(fieldError));
            Wizard.EnableNext(false);
            return;
          }
          else
          {
            errorProvider1.SetError(newFieldBox, string.Empty);
            Wizard.EnableNext(true);
          }
        }
        else
        {
          // A name that is already in the layer is rejected in new-field mode.
          errorProvider1.SetError(newFieldBox, Common.RMW.GetStr("IDS_ERR_ASSIGN_FIELD_EXISTS", typeof(NewFieldPage)));
          Wizard.EnableNext(false);
          return;
        }
      }
      else
      {
        errorProvider1.SetError(newFieldBox, Common.RMW.GetStr("IDS_ERR_ASSIGN_FIELD_EMPTY", typeof(NewFieldPage)));
        Wizard.EnableNext(false);
        return;
      }
    }

    #endregion

    #region hint handling

    private void newFieldRadio_CheckedChanged(object sender, System.EventArgs e)
    {
    }

    public string HintUseNewField
    {
      set { newFieldHint = value; }
      get { return newFieldHint; }
    }

    public string HintUseExistingField
    {
      set { existingFieldHint = value; }
      get { return existingFieldHint; }
    }

    /// <summary>
    /// Both radio buttons share the page image, each with its own hint text.
    /// </summary>
    private void AssignHintsAndImagesToRadioButtons()
    {
      System.Drawing.Bitmap wizardPageImage = Common.UtilitiesDesktop.GetWizardPageImage(this);
      string ImageOrHintText = string.Empty;

      ImageOrHintText = string.IsNullOrEmpty(HintUseNewField) ?
        Common.RMW.GetStr("IDS_SAVE_STORE_ID_IN_A_NEW_FIELD_HINT", this) :
        HintUseNewField;
      SubmitRadioButtonToImage(newFieldRadio, "", ImageOrHintText, wizardPageImage);

      ImageOrHintText = string.IsNullOrEmpty(HintUseExistingField) ?
        Common.RMW.GetStr("IDS_SAVE_STORE_ID_IN_A_EXISTING_FIELD_OVERWRITE_HINT", this) :
        HintUseExistingField;
      SubmitRadioButtonToImage(existingFieldRadio, "", ImageOrHintText, wizardPageImage);
    }
    #endregion
  }
}
