/*
 * Wizard page that decides whether a distance field is added to the customers layer and, if so,
 * whether an existing double field is reused or a new one is named; it also captures the distance
 * calculation method and units. ReadFromPropertySet restores saved choices into private fields,
 * and OnLoad pushes them into the controls. The event handlers keep the Next button and the error
 * text in step through UpdateEnabledStatus. WriteToPropertySet reads the controls back into those
 * fields, and WriteResults then publishes them under unprefixed keys.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using BACommonInterfacesLib;
using System.Runtime.InteropServices;
using dalraRa.Controls.GPControls;
using dalraRa.Common;
using dalraRa.CommonPages;


namespace dalraRa.Analysis
{
	/// <summary>
	/// Summary description for DesireLinesDistanceFieldPage.
	/// </summary>
	[ComVisible(true), 
	Guid("55994DBE-B359-49de-8501-0351786C4300") ] 
	public partial class DesireLinesDistanceFieldPage : BaseStaticTextImagePage
	{ 
        /// <summary>
        /// Exposed to the wizard as a parameter that defaults to false and is linked to the
        /// AddDistanceBack result; it is backed by m_addChecked, which OnLoad copies into
        /// chbAddDistance and chbAddDistance_CheckedChanged copies back.
        /// </summary>
        [ResultProperty(LinkedTo = "AddDistanceBack")]
        [WizardParamProperty(DefaultValue = false)]
        public bool AddDistanceField
        {
            get { return m_addChecked; }
            set { m_addChecked = value; }
        }
	
		public DesireLinesDistanceFieldPage()
		{
            // Runs before InitializeComponent, whose ApplyResources calls load control text for
            // the current UI culture.
            Common.Utilities.InitUICulture();

            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The error provider is created here rather than by the designer; UpdateEnabledStatus
			// uses it to flag a new field name that already exists.
			m_errorProvider = new System.Windows.Forms.ErrorProvider();
            this.Hint = Common.RMW.GetStr("IDS_COMMON_DESIRE_LINES_DISTANCE_FIELD_PAGE_HINT", this);

		}

        #region Page overrides
		public override bool OnLoad()
		{    
			bool bRes = base.OnLoad ();
            // With online data, or without street map data, only straight-line distance is
            // offered, so a saved drive-time or speed-limit method is replaced.
            if (DatasetUtilities.UseOnlineData || !Utilities.StreetMapDataIsAvailable())
            {
                methodCtrl.StraightLineOnly = true;
                m_CalculateMethod = esriDistanceCalcType.esriStraightLine;
            }
			// If the CustomersLayer result cannot be read or cast, the exception is ignored and
			// m_custLayer keeps its previous value.
			try
			{
				m_custLayer = (IGeoFeatureLayer)base.GetResultProperty ("CustomersLayer");
			}
			catch
			{
			}
            chbAddDistance.Checked = m_addChecked;
            cbxExistingDistanceField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.DOUBLE_FIELDS;
            cbxExistingDistanceField.NoneFieldPresent = false;
            cbxExistingDistanceField.Fields = m_custLayer as ITableFields;
            // With no double fields there is nothing to reuse, so the page switches to creating a
            // new field.
            if (cbxExistingDistanceField.Fields.FieldCount <= 0)
            {
                rbtExistingField.Enabled = false;
                rbtNewField.Checked = true;
                m_way = eWay.CreateNewField;
            }
            // The saved name goes to the combo box or the text box according to the saved mode; a
            // name the combo box rejects is ignored.
            if (m_distanceField.Length > 0)
            {
                if (m_way == eWay.UseExisitngField)
                {
                    try
                    {
                        cbxExistingDistanceField.SelectedFieldName = m_distanceField;
                    }
                    catch
                    { }
                }
                else
                    tbxNewDistanceField.Text = m_distanceField;
            }
            // Checking a radio button raises its CheckedChanged handler, which calls
            // UpdateEnabledStatus.
            if (m_way == eWay.UseExisitngField)
                rbtExistingField.Checked = true;
            else
                rbtNewField.Checked = true;
            methodCtrl.CalculateMethod = m_CalculateMethod;
            // The unit is matched by its numeric value against the list cmbUnits currently holds;
            // in this file, that list is bound only in methodCtrl_MethodChange.
            cmbUnits.SelectedValue = (int)m_units;
            this.UpdateEnabledStatus();
			return bRes;
		}

        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            base.ReadFromPropertySet(propertySet);
            if (propertySet == null)
                return;
            // Each setting has its own fallback when it is missing or cannot be parsed: an empty
            // field name, new-field mode, or the straight-line method.
            try
            {
                m_distanceField = (string)propertySet.GetProperty(PageName + ".DistanceField");
            }
            catch
            {
                m_distanceField = "";
            }
            try
            {
                string val = (string)propertySet.GetProperty(PageName + ".UseExistingField");
                // bool.Parse accepts the "True" or "False" written by WriteToPropertySet; any
                // other text throws and selects CreateNewField.
                m_way = bool.Parse(val) ? eWay.UseExisitngField : eWay.CreateNewField;
            }
            catch
            {
                m_way = eWay.CreateNewField;
            }

            try
            {
                // The method is stored as its integer value in invariant culture; for example, "2"
                // becomes (esriDistanceCalcType)2.
                m_CalculateMethod = (esriDistanceCalcType)int.Parse((string)propertySet.GetProperty(PageName + ".CalculateMethod"), CultureInfo.InvariantCulture);
            }
            catch
            {
                m_CalculateMethod = esriDistanceCalcType.esriStraightLine;
            }
            m_units = Common.WizardUtilities.GetDistanceUnits(m_wizardParams, m_resultProperties, PageName);
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            base.WriteToPropertySet(propertySet);
            if (propertySet == null)
                return;
            // The default new-field name follows the method: drive time gives DRTIME, straight
            // line gives SLDISTANCE, and any other method gives DRDISTANCE.
            // methodCtrl_MethodChange repeats this mapping.
            string newDefaultName = "DRDISTANCE";
            if (methodCtrl.CalculateMethod == esriDistanceCalcType.esriDriveTime)
                newDefaultName = "DRTIME";
            else if (methodCtrl.CalculateMethod == esriDistanceCalcType.esriStraightLine)
                newDefaultName = "SLDISTANCE";
            // A checked existing-field radio button wins even when the add box is cleared;
            // otherwise the typed name is used only while the add box is checked, and the default
            // name is used when it is not.
            this.m_distanceField = rbtExistingField.Checked ? (string)cbxExistingDistanceField.SelectedFieldName : chbAddDistance.Checked ? tbxNewDistanceField.Text : newDefaultName;
            this.m_units = (esriUnits)((Common.ListItem)cmbUnits.SelectedItem).Value;
            this.m_way = rbtExistingField.Checked ? eWay.UseExisitngField : eWay.CreateNewField;
            this.m_CalculateMethod = methodCtrl.CalculateMethod;
            this.m_addChecked = chbAddDistance.Checked;
            propertySet.SetProperty(PageName + ".DistanceField", this.m_distanceField);
            // Keys carry the PageName prefix and values are invariant-culture strings, so
            // ReadFromPropertySet can parse them back.
            propertySet.SetProperty(PageName + ".UseExistingField", (this.m_way == eWay.UseExisitngField).ToString(CultureInfo.InvariantCulture));
            propertySet.SetProperty(PageName + ".DistanceUnits", ((int)this.m_units).ToString(CultureInfo.InvariantCulture));
            propertySet.SetProperty(PageName + ".CalculateMethod", ((int)m_CalculateMethod).ToString(CultureInfo.InvariantCulture));
            // MeasureUnits is also published to the shared result properties; a failure there is
            // ignored.
            try
            {
                m_resultProperties.SetProperty("MeasureUnits", ((int)m_units).ToString(CultureInfo.InvariantCulture));
            }
            catch
            {
            }
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            base.WriteResults(propertySet);
            if (propertySet == null)
                return;
            // Here keys have no page prefix and UseExistingField is a bool taken from the radio
            // button. The field name, units and method come from the fields last set by
            // WriteToPropertySet or ReadFromPropertySet.
            propertySet.SetProperty("UseExistingField", this.rbtExistingField.Checked);
            propertySet.SetProperty("DistanceField", this.m_distanceField);
            propertySet.SetProperty("DistanceUnits", ((int)m_units).ToString(CultureInfo.InvariantCulture));
            propertySet.SetProperty("DistanceCalculateMethod", ((int)m_CalculateMethod).ToString(CultureInfo.InvariantCulture));
        }

        #endregion
		
		private void UpdateEnabledStatus()
		{
            rbtExistingField.Enabled = chbAddDistance.Checked;
            rbtNewField.Enabled = chbAddDistance.Checked;
            if (chbAddDistance.Checked)
            {
                if (rbtExistingField.Checked)
                {
                    cbxExistingDistanceField.Enabled = true;
                    tbxNewDistanceField.Enabled = false;
                    m_errorProvider.SetError(tbxNewDistanceField, "");
                    Wizard.EnableNext(true);
                }
                else
                {
                    cbxExistingDistanceField.Enabled = false;
                    tbxNewDistanceField.Enabled = true;
                    // showError ends up true only for a non-empty name that FindField does not
                    // find in the customers layer, and it is what enables Next. For example,
                    // typing an existing field name shows the already-exists message and disables
                    // Next.
                    bool showError = tbxNewDistanceField.Text.Length > 0;
                    if (showError)
                    {
                        int pos = m_custLayer.FeatureClass.Fields.FindField(tbxNewDistanceField.Text);
                        if (pos != -1)
                        {
                            showError = false;
                            m_errorProvider.SetError(tbxNewDistanceField, Common.RMW.GetStr("IDS_FIELDALREADYEXISTSMSG", this));
                        }
                        else
                            m_errorProvider.SetError(tbxNewDistanceField, "");
                    }
                    Wizard.EnableNext(showError);
                }
            }
            else
            {
                // Nothing is being added, so both inputs are disabled, any error is cleared and
                // Next is allowed.
                cbxExistingDistanceField.Enabled = false;
                tbxNewDistanceField.Enabled = false;
                m_errorProvider.SetError(tbxNewDistanceField, "");
                Wizard.EnableNext(true);
            }
		}

        private void chbAddDistance_CheckedChanged(object sender, System.EventArgs e)
        {
            // Keeps AddDistanceField in step with the check box before refreshing.
            this.m_addChecked = chbAddDistance.Checked;
            UpdateEnabledStatus();
        }

		private void rbtExistingField_CheckedChanged(object sender, System.EventArgs e)
		{
			this.UpdateEnabledStatus();
		}

		private void rbtNewField_CheckedChanged(object sender, System.EventArgs e)
		{
			this.UpdateEnabledStatus();
		}

		private void tbxNewDistanceField_TextChanged(object sender, System.EventArgs e)
		{
			this.UpdateEnabledStatus();
		}

		private void DesireLinesDistanceFieldPage_Load(object sender, System.EventArgs e)
		{
			// Sets each child control's z-order position to its TabIndex.
			for (int i = 0; i < this.Controls.Count; i++)
				this.Controls.SetChildIndex(this.Controls[i], this.Controls[i].TabIndex);
		}
        private void methodCtrl_MethodChange(object sender, System.EventArgs e)
        {
            // Drive time offers only time units; every other method offers distance units.
            switch (methodCtrl.CalculateMethod)
            {
                case esriDistanceCalcType.esriDriveTime:
                    cmbUnits.DataSource = Common.Utilities.DRIVE_TIME_UNITS_TIME_ONLY;
                    break;
                case esriDistanceCalcType.esriAvgSpeedLimits:
                case esriDistanceCalcType.esriStraightLine:
                default:
                    cmbUnits.DataSource = Common.Utilities.DISTANCE_UNITS_WITH_NAMES;
                    break;
            }
            // With these members, items display their Name and supply their Value as
            // SelectedValue.
            cmbUnits.DisplayMember = "Name";
            cmbUnits.ValueMember = "Value";
            string newDefaultName = "DRDISTANCE";
            if (methodCtrl.CalculateMethod == esriDistanceCalcType.esriDriveTime)
                newDefaultName = "DRTIME";
            else if (methodCtrl.CalculateMethod == esriDistanceCalcType.esriStraightLine)
                newDefaultName = "SLDISTANCE";
            // The default name is written only while the add box is unchecked, when the text box
            // is disabled.
            if (!chbAddDistance.Checked)
                tbxNewDistanceField.Text = newDefaultName;
        }
	}
}
