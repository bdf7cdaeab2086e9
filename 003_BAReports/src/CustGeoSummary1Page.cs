/*
 * Wizard page where the user picks a customer feature layer for the geographic customer summary
 * report and decides whether to use only its selected features. Saved page state is read from a
 * property set into two fields. OnLoad applies those fields to the controls, and
 * WriteToPropertySet saves the live control values back. The selection-change handler keeps the
 * checkbox and the wizard's Next button in line with the chosen layer. The two ResultProperty
 * getters expose the choices under the keys the report component reads when it runs.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls;
using dalraRa.Controls.Controls;

namespace dalraRa.Reports
{
    /// <summary>
    /// Wizard page for choosing the customer layer of the geographic customer summary report.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D4716AC-F126-49df-BCAC-B6DC94C772F8")]
    public class CustGeoSummary1Page : BaseStaticTextImagePage
    {
        #region Class Members

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private dalraRa.Controls.Controls.LayersComboboxCtrl cbCustomers;
        private System.Windows.Forms.CheckBox cbUseSelected;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        //
        //Page State-Initial data
        //
        private string m_custLayerName;
        private bool m_useSelectedFeatures;

        #endregion

        #region constructor/destructor
        public CustGeoSummary1Page()
		{
            Common.Utilities.InitUICulture();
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
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustGeoSummary1Page));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbCustomers = new LayersComboboxCtrl();
            this.cbUseSelected = new System.Windows.Forms.CheckBox();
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
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbCustomers
            // 
            this.cbCustomers.BDSOnTop = false;
            this.cbCustomers.CanOpenFromFile = false;
            this.cbCustomers.DatasetType = DatasetTypes.dtTradeArea;
            this.cbCustomers.ExclusionItems = null;
            this.cbCustomers.ExpandGroupLayers = true;
            this.cbCustomers.FileType = 0;
            this.cbCustomers.Filter = 0;
            this.cbCustomers.HelpID = 0;
            this.cbCustomers.LayerComboName = null;
            resources.ApplyResources(this.cbCustomers, "cbCustomers");
            this.cbCustomers.Name = "cbCustomers";
            this.cbCustomers.NoneItemText = null;
            this.cbCustomers.SelectedIndex = -1;
            this.cbCustomers.SelectedName = "";
            this.cbCustomers.SelectedPath = null;
            this.cbCustomers.ShowNoneValue = false;
            this.cbCustomers.OnSelectedDatasetChanged += new LayersComboboxCtrl.SelectedDatasetChanged(this.cbCustomers_OnSelectedDatasetChanged);
            // 
            // cbUseSelected
            // 
            resources.ApplyResources(this.cbUseSelected, "cbUseSelected");
            this.cbUseSelected.Name = "cbUseSelected";
            // 
            // CustGeoSummary1Page
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.cbUseSelected);
            this.Controls.Add(this.cbCustomers);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "CustGeoSummary1Page";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.cbCustomers, 0);
            this.Controls.SetChildIndex(this.cbUseSelected, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
        #region Wizard Event Overrides
        /// <summary>
        /// Called after the wizard and the individual pages are constructed and before the 
        /// wizard is displayed. Initializes the customer layer list and the
        /// "use selected features" option displayed on the page.
        /// </summary>
        public override bool OnLoad()
        {
            try
            {
                bool initSuccessful = base.OnLoad();

                this.cbCustomers.Application = m_application;
                // Replaces the designer's dtTradeArea dataset type so that the list holds customer
                // layers, limited to feature layers by the filter below.
                this.cbCustomers.DatasetType = DatasetTypes.dtCustomer;       
                this.cbCustomers.ExpandGroupLayers = true;
                this.cbCustomers.Filter = (int)BasicLayerFilters.Features;
                // A previously saved layer name wins; when it is null or empty, the first customer
                // layer in the map is selected instead.
                if (m_custLayerName != string.Empty && m_custLayerName != null)
                {
                    cbCustomers.SelectedName = m_custLayerName;
                }
                else
                {
                    dalraRa.Controls.ControlUtilities.SelectFirstLayer(this.cbCustomers, m_application, MetadataValues.LayerTypes.Customer);
                }

                // The checkbox is usable only when the layer has a selection set holding at least
                // one feature; a layer with 0 selected features leaves it disabled. If no layer
                // ended up selected, cust is null, the dereference throws, and control goes to the
                // catch.
                IFeatureSelection cust = this.cbCustomers.SelectedDataset as IFeatureSelection;
                cbUseSelected.Enabled = cust.SelectionSet != null && (((ISelectionSet)cust.SelectionSet).Count > 0);
                // The saved preference counts only while the box is enabled, so a stored true with
                // no current selection gives an unchecked box.
                cbUseSelected.Checked = cbUseSelected.Enabled && m_useSelectedFeatures;

                return initSuccessful;
            }
            catch 
            {
                //looks like there are no customer layers in the map
                cbCustomers.Enabled = false;
                cbUseSelected.Enabled = false;
                // Finish is disabled but true is still returned, so the wizard opens with this
                // page shown in its disabled state.
                Wizard.EnableFinish(false);
                return true;
            }
            finally
            {
                // Runs on both the success and the failure path, so the Next button always
                // reflects whether a layer is selected.
                cbCustomers_OnSelectedDatasetChanged(this.cbCustomers, new EventArgs());
            }
        }
        #endregion
        #region overridden methods
        /// <summary>
        /// Both getters read the controls live. Their LinkedTo keys are the ones
        /// GeographicCustomerSummaryComponent.Execute fetches from its result properties.
        /// </summary>
        [ResultProperty(LinkedTo="CGSRCustUseSelected")]
        public bool UseSelectedCustomers
        {
            get
            {
                return cbUseSelected.Checked;
            }
        }
        [ResultProperty(LinkedTo="CGSRCustLayer")]

        public IFeatureSelection CustLayerName
        {
            get
            {
                // A direct cast: a selected dataset that does not implement IFeatureSelection
                // raises InvalidCastException, while a null selection is returned as null.
                return (IFeatureSelection)cbCustomers.SelectedDataset;
            }
        }

        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            try
            {
                // Keys are prefixed with PageName. A value that cannot be read or cast falls back
                // to empty, which OnLoad treats as no saved layer.
                m_custLayerName = (string)propertySet.GetProperty(this.PageName + ".CustLayerName");
            }
            catch
            {
                m_custLayerName = string.Empty;
            }
            try
            {
                m_useSelectedFeatures = (bool)propertySet.GetProperty(this.PageName + ".CustUseSelectedOnly");
            }
            catch
            {
                m_useSelectedFeatures = false;
            }
        }
        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            propertySet.SetProperty(this.PageName + ".CustLayerName", cbCustomers.SelectedName);
            propertySet.SetProperty(this.PageName + ".CustUseSelectedOnly", cbUseSelected.Checked);
            // HideAnalysis is written under a fixed key without the PageName prefix, and it is
            // always true.
            propertySet.SetProperty("HideAnalysis", true);
        }
        #endregion overridden methods

        /// <summary>
        /// Runs on every layer change. The box stays checked only if it was already checked and the
        /// new layer still has selected features. With no layer, both the box and Next are turned
        /// off.
        /// </summary>
        private void cbCustomers_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            if (this.cbCustomers.SelectedDataset != null)
            {
                IFeatureSelection cust = this.cbCustomers.SelectedDataset as IFeatureSelection;
                cbUseSelected.Enabled = cust.SelectionSet != null && (((ISelectionSet)cust.SelectionSet).Count > 0);
                cbUseSelected.Checked = cbUseSelected.Enabled && cbUseSelected.Checked;
            }
            else
            {
                cbUseSelected.Checked = false;
                cbUseSelected.Enabled = false;
            }
            this.Wizard.EnableNext(this.cbCustomers.SelectedDataset != null);
        }
    }
}
