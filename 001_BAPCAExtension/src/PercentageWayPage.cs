/*
 * Wizard page that asks whether percentages are calculated by number or by a numeric weight field
 * of the customers layer, and which customer field links to stores. ReadFromPropertySet restores
 * the page's saved choices under PageName-prefixed keys. OnLoad fills both field combos from the
 * CustomersLayer result property and reapplies those choices, and the radio handlers keep
 * m_percentageWay and the hint in step. WriteToPropertySet saves the page state again, while
 * WriteResults publishes the UseCustomerWeight, CustomerWeightField, StoresIDField and
 * OutputToReport keys that NewStoresComponent.Execute reads.
 */
#region Usings

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using System.Drawing;
using System.Reflection;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Framework;

using dalraRa.Common;
using dalraRa.CommonPages;

using BAI = BAInterfaces;

#endregion


namespace dalraRa.Analysis
{
	#region Guid
	[Guid("BAE1C8FD-D824-4eb2-A699-3653E97D5AEB")]
	#endregion
    [ComVisible(true)]
	public class PercentageWayPage: BaseStaticTextImagePage
	{
		#region Designer Variables

		private System.Windows.Forms.RadioButton optByNumber;
		private System.Windows.Forms.RadioButton optByWeight;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private dalraRa.Controls.GPControls.TVCombobox cmbWeightField;
		private System.Windows.Forms.Label label5;
		private dalraRa.Controls.GPControls.TVCombobox cmbStoreID;
		/// <summary>
		/// Designer container, disposed in Dispose only when it is non-null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		public PercentageWayPage()
		{
            Utilities.InitUICulture();
			InitializeComponent();
            Image = (Image)UtilitiesDesktop.GetWizardPageImage(this, "dalraRa.Analysis.res.Analysis_Mean_Store_Center.bmp");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code

        private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PercentageWayPage));
            this.optByNumber = new System.Windows.Forms.RadioButton();
            this.optByWeight = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbWeightField = new dalraRa.Controls.GPControls.TVCombobox();
            this.label5 = new System.Windows.Forms.Label();
            this.cmbStoreID = new dalraRa.Controls.GPControls.TVCombobox();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // optByNumber
            // 
            resources.ApplyResources(this.optByNumber, "optByNumber");
            this.optByNumber.Name = "optByNumber";
            this.optByNumber.TabStop = true;
            this.optByNumber.CheckedChanged += new System.EventHandler(this.optByNumber_CheckedChanged);
            // 
            // optByWeight
            // 
            resources.ApplyResources(this.optByWeight, "optByWeight");
            this.optByWeight.Name = "optByWeight";
            this.optByWeight.TabStop = true;
            this.optByWeight.CheckedChanged += new System.EventHandler(this.optByWeight_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cmbWeightField
            // 
            resources.ApplyResources(this.cmbWeightField, "cmbWeightField");
            this.cmbWeightField.Fields = null;
            this.cmbWeightField.FieldsFilter = BAI.tvComboBoxFieldsFilters.tvcfNumbersAndStrings;
            this.cmbWeightField.Name = "cmbWeightField";
            this.cmbWeightField.NoneFieldPresent = false;
            this.cmbWeightField.SelectedFieldName = "";
            this.cmbWeightField.SelectedIndex = -1;
            this.cmbWeightField.SelectedName = "";
            this.cmbWeightField.ShowBDSSummarizations = false;
            this.cmbWeightField.ShowSummarizations = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cmbStoreID
            // 
            resources.ApplyResources(this.cmbStoreID, "cmbStoreID");
            this.cmbStoreID.Fields = null;
            this.cmbStoreID.FieldsFilter = BAI.tvComboBoxFieldsFilters.tvcfNumbersAndStrings;
            this.cmbStoreID.Name = "cmbStoreID";
            this.cmbStoreID.NoneFieldPresent = false;
            this.cmbStoreID.SelectedFieldName = "";
            this.cmbStoreID.SelectedIndex = -1;
            this.cmbStoreID.SelectedName = "";
            this.cmbStoreID.ShowBDSSummarizations = false;
            this.cmbStoreID.ShowSummarizations = false;
            // 
            // PercentageWayPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.cmbStoreID);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.optByNumber);
            this.Controls.Add(this.optByWeight);
            this.Controls.Add(this.cmbWeightField);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Name = "PercentageWayPage";
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.cmbWeightField, 0);
            this.Controls.SetChildIndex(this.optByWeight, 0);
            this.Controls.SetChildIndex(this.optByNumber, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.cmbStoreID, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region Overridden Class Methods

		public override bool OnLoad()
		{
			bool retVal = base.OnLoad();

            // The designer allows numbers and strings in both combos. At load the weight combo is
            // narrowed to numeric fields with no none entry, while the store ID combo keeps both
            // types and gains a none entry, which WriteResults turns into an empty StoresIDField.
            this.cmbWeightField.FieldsFilter = BAI.tvComboBoxFieldsFilters.tvcfNumbers;
            this.cmbWeightField.NoneFieldPresent = false;
            this.cmbStoreID.FieldsFilter = BAI.tvComboBoxFieldsFilters.tvcfNumbersAndStrings;
            this.cmbStoreID.NoneFieldPresent = true;

            IGeoFeatureLayer customersLayer = null;
            try
            {
                // If reading CustomersLayer throws, or the layer is not ITableFields, both combos
                // get null Fields and the check below disables Next.
                customersLayer = GetResultProperty("CustomersLayer") as IGeoFeatureLayer;
            }
            catch { }

            this.cmbWeightField.Fields = customersLayer as ITableFields;
            this.cmbStoreID.Fields = customersLayer as ITableFields;

            // Saved selections are reapplied only when they are non-empty, so on a first visit the
            // combos keep their initial selection.
            if (m_weightField != "")
                this.cmbWeightField.SelectedFieldName = m_weightField;

            if (m_storeIDField != "")
                this.cmbStoreID.SelectedFieldName = m_storeIDField;

            if (this.cmbWeightField.Fields == null || this.cmbWeightField.Fields.FieldCount <= 0)
                Wizard.EnableNext(false); // Disable Next button
				
			// Checking a radio button raises its CheckedChanged handler, which sets the mode, hint
			// and combo state. The UpdateEnabledStatus call below also covers the case where the
			// check state did not change.
			if (m_percentageWay == PercentageCalculationWay.ByNumber)
                this.optByNumber.Checked = true;
            else if (m_percentageWay == PercentageCalculationWay.ByWeightField)
                this.optByWeight.Checked = true;
 
            // When clusters are made, the store ID controls are hidden and WriteResults sends an
            // empty StoresIDField whatever is selected.
            m_makeClusters = (bool)m_resultProperties.GetProperty("MakeClusters");
            label5.Visible = cmbStoreID.Visible = !m_makeClusters;

			UpdateEnabledStatus();			
			
			return retVal;
		}

		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			if(propertySet == null)
				return;

            try
            {
                // Each saved value falls back on its own: a missing or mistyped entry gives
                // ByNumber for the mode and an empty string for a field name.
                m_percentageWay = (PercentageCalculationWay)propertySet.GetProperty(PageName + ".PercentageCalculationWay");
            }
            catch
            {
                m_percentageWay = PercentageCalculationWay.ByNumber;
            }

            try
            {
                m_weightField = (string)propertySet.GetProperty(PageName + ".WeightField");
            }
            catch
            {
                m_weightField = "";
            }

            try
            {
                m_storeIDField = (string)propertySet.GetProperty(PageName + ".StoreIDField");
            }
            catch
            {
                m_storeIDField = "";
            }
		}

		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			if(propertySet == null)
				return;

            // Selections are copied from the combos first so the saved state matches what is on
            // screen.
            m_weightField = cmbWeightField.SelectedFieldName;
            m_storeIDField = cmbStoreID.SelectedFieldName;

  			propertySet.SetProperty(PageName + ".PercentageCalculationWay", m_percentageWay);
            propertySet.SetProperty(PageName + ".WeightField", m_weightField);
            propertySet.SetProperty(PageName + ".StoreIDField", m_storeIDField);
		}

		protected override void WriteResults(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;

            // CustomerWeightField is written only in by-weight mode, so switching to by-number
            // does not clear a value already in the property set.
            bool useWeight = (m_percentageWay == PercentageCalculationWay.ByWeightField);
            propertySet.SetProperty("UseCustomerWeight", useWeight);
            if (useWeight)
                propertySet.SetProperty("CustomerWeightField", m_weightField);

            // Re-read from the combo because WriteResults does not depend on WriteToPropertySet
            // having run first.
            m_storeIDField = cmbStoreID.SelectedFieldName;
            if (m_storeIDField != WizardUtilities.NoneStringLowercased && !m_makeClusters)
                propertySet.SetProperty("StoresIDField", m_storeIDField);
            else
                propertySet.SetProperty("StoresIDField", "");

            // no reports yet
            propertySet.SetProperty("OutputToReport", false);
		}

		#endregion

		#region Statuses And Values

		#region Guid
		[Guid("CE271B16-EAB4-4af2-A2DB-012B90FE2813")]
		#endregion
        [ComVisible(true)]
		public enum PercentageCalculationWay: short
		{
			/// <summary>
			/// Saved in the property set as the enum value and cast back in ReadFromPropertySet, so
			/// renumbering changes how saved page states load.
			/// </summary>
			ByNumber = 0,
			ByWeightField = 1
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Only the weight combo depends on the mode: it is enabled only for ByWeightField.
		/// </summary>
		private void UpdateEnabledStatus()
		{
			// customer weight
			if (m_percentageWay == PercentageCalculationWay.ByNumber)
				cmbWeightField.Enabled = false;
            else if (m_percentageWay == PercentageCalculationWay.ByWeightField)
                cmbWeightField.Enabled = true;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Each radio handler sets the mode, refreshes the combo state and shows the localized hint
		/// for that choice.
		/// </summary>
		private void optByNumber_CheckedChanged(object sender, System.EventArgs e)
		{
			m_percentageWay = PercentageCalculationWay.ByNumber;
			UpdateEnabledStatus();
            Hint = RMW.GetStr("IDS_USING_CUSTOMER_LOCATION_HINT", this);
		}

		private void optByWeight_CheckedChanged(object sender, System.EventArgs e)
		{
			m_percentageWay = PercentageCalculationWay.ByWeightField;
			UpdateEnabledStatus();
            Hint = RMW.GetStr("IDS_USING_CUSTOMER_WEIGHT_HINT", this);
        }

		#endregion

		#region Private Variables

		private PercentageCalculationWay m_percentageWay;
		private bool m_makeClusters;
        private string m_weightField = "";
        private string m_storeIDField = "";
		#endregion
	}
}
