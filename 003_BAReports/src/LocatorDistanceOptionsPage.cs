/*
 * Wizard page where the user picks how distances are calculated and whether a distance value is
 * written back to the target layer, either into an existing double field or into a new one.
 * Properties tagged with WizardParamProperty and ResultProperty expose the control state, and
 * their setters raise m_Updating so checkbox and radio events skip UpdateControls while a value is
 * being assigned. Init creates the geoprocessing AddField tool and registers one hint per
 * calculation method. OnLoad disables the add-distance option unless the layer named by LayerName
 * is an editable feature layer. OnNext validates the AddField parameters for a new field before
 * the wizard may move on.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using dalraRa.CommonPages;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using dalraRa.GpFunctions;

namespace dalraRa.Reports
{
    /// <summary>
    /// Summary description for LocatorDistanceOptionsPage.
    /// </summary>
    [Guid("9F48D81A-5137-460d-9EA4-C2030C8BB469")]
    [ComVisible(true)]
    public class LocatorDistanceOptionsPage : dalraRa.CommonPages.BaseDynamicTextImagePage
    {
        private Label label3;
        private dalraRa.Controls.Controls.DistanceCalculateMethodCtrl methodCtrl;
        private CheckBox chbAddDistance;
        private RadioButton rbUseExisting;
        private dalraRa.Controls.GPControls.TVCombobox cmbFields;
        private RadioButton rbCreateNew;
        private TextBox tbNewDistanceField;
        /// <summary>
        /// Created in Init from the GPAddField ProgID. OnNext skips validation when this is null.
        /// </summary>
        private IGPFunction m_addFieldGPF = null;

        /// <summary>
        /// True while code changes the check controls, so their CheckedChanged handlers do not call
        /// UpdateControls; it is cleared again afterwards.
        /// </summary>
        private bool m_Updating = false;
        private System.ComponentModel.Container components = null;
        //
        // Name of the result property that holds the target layer
        //
        public string LayerName
        {
            // Used as the key for GetResultProperty, both to fill the field list and to check
            // whether the layer can be edited.
            get;
            set;
        }
        //
        // Distance calculation method
        //
        [dalraRa.Common.ResultProperty(LinkedTo = "DistanceCalculateMethod")]
        [dalraRa.Common.WizardParamProperty(DefaultValue = (int)BACommonInterfacesLib.esriDistanceCalcType.esriDistCalcTypeStraightLine)]
        public int DistCalculateMethod
        {
            get
            {
                // The enum and the int are cast both ways; the default parameter value is the
                // straight-line method.
                return (int)this.methodCtrl.CalculateMethod;
            }
            //
            set
            {
                this.methodCtrl.CalculateMethod = (BACommonInterfacesLib.esriDistanceCalcType)value;
            }
        }
        //
        // SelectedFieldName
        //
        [dalraRa.Common.WizardParamProperty(DefaultValue = "")]
        public string SelectedFieldName
        {
            get
            {
                return this.cmbFields.SelectedFieldName;
            }
            set
            {
                // If the layer lookup throws, the field list gets a null source instead of the
                // page failing.
                ITableFields oTableFields;
                try
                {
                    oTableFields = GetResultProperty(LayerName) as ITableFields;
                }
                catch
                {
                    oTableFields = null;
                }
                // Narrows the designer's numeric-only filter to double fields before the field
                // source is assigned.
                this.cmbFields.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvcfKeepDoublesOnly;
                //
                this.cmbFields.Fields = oTableFields;
                // 
                if ((value != null) && (value.Length > 0))
                    this.cmbFields.SelectedFieldName = value;
                else
                {
                    // For a null or empty value, the first field is selected when any exist;
                    // otherwise the selection is left as it is.
                    if (this.cmbFields.FieldsCount > 0)
                        this.cmbFields.SelectedIndex = 0;
                }
            }
        }

        //
        // TextNewField
        //
        [dalraRa.Common.WizardParamProperty(DefaultValue = "")]
        public string NewFieldText
        {
            get
            {
                return this.tbNewDistanceField.Text;
            }
            set
            {
                this.tbNewDistanceField.Text = value;
            }
        }
        //
        // Create New Field
        //
        [dalraRa.Common.ResultProperty(LinkedTo = "CreateNewField")]
        [dalraRa.Common.WizardParamProperty(DefaultValue = (bool)false)]
        public bool CreateNew
        {
            get
            {
                return this.rbCreateNew.Checked;
            }
            set
            {
                // Only one button of the pair is set, because WinForms radio buttons in the same
                // container uncheck each other.
                m_Updating = true;
                if (value)
                    this.rbCreateNew.Checked = true;
                else
                    this.rbUseExisting.Checked = true;
                m_Updating = false;
            }
        }
        //
        // Add Distance
        //
        [dalraRa.Common.WizardParamProperty(DefaultValue = (bool)false)]
        [dalraRa.Common.ResultProperty(LinkedTo = "AddDistanceBack")]
        public bool AddDistanceField
        {
            get
            {
                return this.chbAddDistance.Checked;
            }
            set
            {
                m_Updating = true;
                // Guarded like CreateNew so that restoring a saved value does not rerun
                // UpdateControls part way through.
                this.chbAddDistance.Checked = value;
                m_Updating = false;
            }
        }
        //
        // Distance field name
        //
        [dalraRa.Common.ResultProperty(LinkedTo = "NewDistanceFieldName")]
        public string DistanceFieldName
        {
            get
            {
                // A new name is read from the text box and an existing name from the combo; the
                // result is an empty string if neither radio button is checked.
                if (rbCreateNew.Checked == true)
                    return tbNewDistanceField.Text;
                else if (rbUseExisting.Checked == true)
                    return this.cmbFields.SelectedFieldName;
                else
                    return "";
            }
        }
        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            //
            Type t = ComRegistry.GetTypeFromProgID("esriGeoprocessing.GPAddField");
            // The type comes from the ProgID, and the `as` cast leaves the field null if the
            // instance is not an IGPFunction.
            m_addFieldGPF = Activator.CreateInstance(t) as IGPFunction;
            //
            AssignHintsAndImagesToRadioButtons();
        }

        public override bool OnLoad()
        {
            bool ret = base.OnLoad();
            //Disable the "Add Distance" option if the area is not an editable feature layer
            var addDisance = CheckNeedToDisableAddDistanceOption();
            if (addDisance)
            {
                // The box is cleared before it is disabled, so AddDistanceField reports false for
                // a layer that cannot be edited.
                chbAddDistance.Checked = false;
                chbAddDistance.Enabled = false;
            }
            else
            {
                chbAddDistance.Enabled = true;
            }

            // Without street data only the straight-line method can be chosen, and it is forced
            // on.
            if (!dalraRa.Common.Utilities.StreetMapDataIsAvailable())
            {
                this.methodCtrl.StraightLineOnly = true;
                this.methodCtrl.CalculateMethod = BACommonInterfacesLib.esriDistanceCalcType.esriDistCalcTypeStraightLine;
            }
            // Recomputes which controls are enabled after the changes above.
            UpdateControls();
            return ret;
        }

        public override bool OnNext()
        {
            bool ret = base.OnNext();

            // Validation runs only when a new field is to be added.
            if (AddDistanceField && rbCreateNew.Checked && m_addFieldGPF != null)
            {
                // Find a table the field will be added to
                IArray parameters = m_addFieldGPF.ParameterInfo;
                for (int i = 0; i < parameters.Count; i++)
                {
                    // Fills the tool's in_table with the layer name, field_name with
                    // DistanceFieldName and field_type with DOUBLE; other parameters are left as
                    // they are.
                    IGPParameter parameter = parameters.get_Element(i) as IGPParameter;

                    if (parameter.Name == "in_table")
                    {
                        IGPDataType pDataType = parameter.DataType;
                        // The combo's Fields is the object assigned in the SelectedFieldName
                        // setter from the LayerName result property.
                        IFeatureLayer newLayer = cmbFields.Fields as IFeatureLayer;
                        IGPValue value = pDataType.CreateValue(newLayer.Name);
                        (parameter as IGPParameterEdit).Value = value;
                    }

                    if (parameter.Name == "field_name")
                    {
                        parameter.Value.SetAsText(this.DistanceFieldName);
                    }

                    if (parameter.Name == "field_type")
                    {
                        parameter.Value.SetAsText("DOUBLE");
                    }
                }

                // Checks the filled parameters without running the tool.
                IGPMessages messages = m_addFieldGPF.Validate(
                    parameters, true, null);

                // Warnings pass. Above that, the first error message is shown and OnNext returns
                // false, which keeps the wizard on this page.
                if (messages.MaxSeverity > esriGPMessageSeverity.esriGPMessageSeverityWarning)
                {
                    for (int i = 0; i < messages.Count; i++)
                    {
                        IGPMessage msg = messages.GetMessage(i);
                        if (msg.IsError())
                        {
                            dalraRa.Common.MsgUtilities.ShowErrorMessage(Handle, msg.Description);
                            ret = false;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        #region Cotrol events
        //
        private void chbAddDistance_CheckedChanged(object sender, EventArgs e)
        {
            if (m_Updating == false)
                UpdateControls();
        }

        private void rbUseExisting_CheckedChanged(object sender, EventArgs e)
        {
            if (m_Updating == false)
                UpdateControls();
        }

        private void rbCreateNew_CheckedChanged(object sender, EventArgs e)
        {
            if (m_Updating == false)
                UpdateControls();
        }

        private void methodCtrl_MethodChange(object sender, EventArgs e)
        {
            switch (this.methodCtrl.CalculateMethod)
            {
                case BACommonInterfacesLib.esriDistanceCalcType.esriDistCalcTypeTimeDrive:
                    this.CurrentItemIndex = 0;
                    break;
                //
                case BACommonInterfacesLib.esriDistanceCalcType.esriDistCalcTypeTimeWalk:
                    this.CurrentItemIndex = 1;
                    break;
                //
                case BACommonInterfacesLib.esriDistanceCalcType.esriDistCalcTypeStraightLine:
                    this.CurrentItemIndex = 2;
                    break;
                default:
                    this.CurrentItemIndex = 0;
                    break;
            }
        }
        #endregion Cotrol events
        //
        private void UpdateControls()
        {
            // Setting rbCreateNew.Checked below raises CheckedChanged, and this flag stops that
            // event from re-entering the method.
            m_Updating = true;
            //
            if (cmbFields.FieldsCount == 0)
                rbCreateNew.Checked = true;
            rbCreateNew.Enabled = (chbAddDistance.Checked && (cmbFields.FieldsCount > 0));
            rbUseExisting.Enabled = chbAddDistance.Checked;
            cmbFields.Enabled = (chbAddDistance.Checked && rbUseExisting.Checked && (cmbFields.FieldsCount > 0));
            tbNewDistanceField.Enabled = (chbAddDistance.Checked && rbCreateNew.Checked);
            m_Updating = false;
        }
        //
        private void AssignHintsAndImagesToRadioButtons()
        {
            // All three hints share the same page image.
            Bitmap image = Common.UtilitiesDesktop.GetWizardPageImage(this);
            //
            SubmitRadioButtonToImage(null, string.Empty, Common.RMW.GetStr("IDS_LOCATOR_TIME_METHOD_HINT", this), image);
            SubmitRadioButtonToImage(null, string.Empty, Common.RMW.GetStr("IDS_LOCATOR_DISTANCE_METHOD_HINT", this), image);
            SubmitRadioButtonToImage(null, string.Empty, Common.RMW.GetStr("IDS_LOCATOR_LINE_METHOD_HINT", this), image);
            //
            this.methodCtrl.MethodChange += new dalraRa.Controls.Controls.DistanceCalculateMethodCtrl.MethodChangeEventHandler(methodCtrl_MethodChange);
        }

        private bool CheckNeedToDisableAddDistanceOption()
        {
            // The option is disabled when the lookup is not a feature layer, when its feature
            // class lacks IDatasetEditInfo, or when CanEdit is false.
            var targetLayer = GetResultProperty(LayerName) as IFeatureLayer;
            if (targetLayer == null)
                return true;

            var dataset = targetLayer.FeatureClass as IDatasetEditInfo;
            if (dataset == null)
                return true;

            bool ready = dataset.CanEdit;
            return !ready;
        }

        #region Components Constructor and Code
        public LocatorDistanceOptionsPage()
        {
            dalraRa.Common.Utilities.InitUICulture();
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handler that was added in AssignHintsAndImagesToRadioButtons.
                methodCtrl.MethodChange -= methodCtrl_MethodChange;
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocatorDistanceOptionsPage));
            this.label3 = new System.Windows.Forms.Label();
            this.methodCtrl = new dalraRa.Controls.Controls.DistanceCalculateMethodCtrl();
            this.chbAddDistance = new System.Windows.Forms.CheckBox();
            this.rbUseExisting = new System.Windows.Forms.RadioButton();
            this.cmbFields = new dalraRa.Controls.GPControls.TVCombobox();
            this.rbCreateNew = new System.Windows.Forms.RadioButton();
            this.tbNewDistanceField = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // methodCtrl
            // 
            this.methodCtrl.CalculateMethod = BACommonInterfacesLib.esriDistanceCalcType.esriDistCalcTypeTimeDrive;
            resources.ApplyResources(this.methodCtrl, "methodCtrl");
            this.methodCtrl.Name = "methodCtrl";
            // 
            // chbAddDistance
            // 
            resources.ApplyResources(this.chbAddDistance, "chbAddDistance");
            this.chbAddDistance.Name = "chbAddDistance";
            this.chbAddDistance.CheckedChanged += new System.EventHandler(this.chbAddDistance_CheckedChanged);
            // 
            // rbUseExisting
            // 
            this.rbUseExisting.Checked = true;
            resources.ApplyResources(this.rbUseExisting, "rbUseExisting");
            this.rbUseExisting.Name = "rbUseExisting";
            this.rbUseExisting.TabStop = true;
            this.rbUseExisting.CheckedChanged += new System.EventHandler(this.rbUseExisting_CheckedChanged);
            // 
            // cmbFields
            // 
            resources.ApplyResources(this.cmbFields, "cmbFields");
            this.cmbFields.Fields = null;
            this.cmbFields.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.tvcfKeepNumericOnly;
            this.cmbFields.Name = "cmbFields";
            this.cmbFields.NoneFieldPresent = false;
            this.cmbFields.SelectedFieldName = "";
            this.cmbFields.SelectedIndex = -1;
            this.cmbFields.SelectedName = "";
            this.cmbFields.ShowBDSSummarizations = false;
            this.cmbFields.ShowSummarizations = false;
            // 
            // rbCreateNew
            // 
            resources.ApplyResources(this.rbCreateNew, "rbCreateNew");
            this.rbCreateNew.Name = "rbCreateNew";
            this.rbCreateNew.CheckedChanged += new System.EventHandler(this.rbCreateNew_CheckedChanged);
            // 
            // tbNewDistanceField
            // 
            resources.ApplyResources(this.tbNewDistanceField, "tbNewDistanceField");
            this.tbNewDistanceField.Name = "tbNewDistanceField";
            // 
            // LocatorDistanceOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tbNewDistanceField);
            this.Controls.Add(this.rbCreateNew);
            this.Controls.Add(this.cmbFields);
            this.Controls.Add(this.rbUseExisting);
            this.Controls.Add(this.chbAddDistance);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.methodCtrl);
            this.Name = "LocatorDistanceOptionsPage";
            this.Controls.SetChildIndex(this.methodCtrl, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.chbAddDistance, 0);
            this.Controls.SetChildIndex(this.rbUseExisting, 0);
            this.Controls.SetChildIndex(this.cmbFields, 0);
            this.Controls.SetChildIndex(this.rbCreateNew, 0);
            this.Controls.SetChildIndex(this.tbNewDistanceField, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
