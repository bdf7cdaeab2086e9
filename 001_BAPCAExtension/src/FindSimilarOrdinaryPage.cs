using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Common;
using dalraRa.Common.GEClient;
using dalraRa.CommonPages;
namespace dalraRa.Analysis
{
	/// <summary>
	/// Second Similarity analysis page 
	/// Contains the Find Similar Fields Ordinary custom control (GPFindSimilarFieldsOrdinaryCtrl)
	/// </summary>
	[Guid("3F818F08-A2DB-460d-8FDA-80B14B91F5F7"),ComVisible(true)]
	public class FindSimilarOrdinaryPage : BaseStaticTextImagePage
	{
		#region Private Member Variables
		private dalraRa.Controls.GPControls.GPFindSimilarFieldsOrdinaryCtrl ctlOrd;
		private System.ComponentModel.Container components;
		private IFeatureLayer m_bdsFL, m_fieldsLayer;
		private string m_selectedPrev;
		private IFeatureLayer m_masterSitesLayer;
		#endregion
		#region Constructors
		public FindSimilarOrdinaryPage()
		{
			// Runs before InitializeComponent, which applies the page's localized resources.
			Utilities.InitUICulture();
			InitializeComponent();

			//set the image
			this.Image = (Image) UtilitiesDesktop.GetWizardPageImage(this, "dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp");
		}
		#endregion
		#region Protected Implementation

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
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindSimilarOrdinaryPage));
			this.ctlOrd = new dalraRa.Controls.GPControls.GPFindSimilarFieldsOrdinaryCtrl();
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
			this.SuspendLayout();
			// 
			// hintLabel
			// 
			resources.ApplyResources(this.hintLabel, "hintLabel");
			// 
			// ctlOrd
			// 
			resources.ApplyResources(this.ctlOrd, "ctlOrd");
			this.ctlOrd.Name = "ctlOrd";
			// 
			// FindSimilarOrdinaryPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.ctlOrd);
			this.Name = "FindSimilarOrdinaryPage";
			this.Controls.SetChildIndex(this.ctlOrd, 0);
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Override Methods
		/// <summary>
		/// Initialize the panel with the selected fields from its assigned layer.
		/// </summary>
		public override bool OnLoad()
		{
			bool retVal = base.OnLoad ();
			// use OnLoad to initialize page; OnActivate will be called every time user enters the page
			ctlOrd.Lock += new dalraRa.Controls.GPControls.GPFindSimilarFieldsOrdinaryCtrl.OnLock (BlockPage);
			ctlOrd.Unlock += new dalraRa.Controls.GPControls.GPFindSimilarFieldsOrdinaryCtrl.OnUnlock (EnablePage);

			// assign the fields layer to the panel
			ctlOrd.FieldsLayer = m_fieldsLayer;
			ctlOrd.BDSFeatureLayer = null;
			//Bug 29129 If local data is not available and the user has selected to use online data, then it should be used
			//for the calculation of similarity fields
			if (UseOnlineData)
			{
				//get the variables to process
				ctlOrd.Variables = Geoenrichment.GetAllCountrySummarizations(Geoenrichment.DefaultCountryInfo);
			}
			else
			{
				// get the variables to process
				ctlOrd.Variables = DataCollectionHelper.GetVariables((string)null);
			}
			// Init runs after FieldsLayer and Variables are assigned, and the earlier selection is
			// restored only after Init.
			ctlOrd.Init();

			//get the previous state
			ctlOrd.SelectedElements = m_selectedPrev;
			// The control's fields layer and the master sites layer must differ for the
			// unmatched-field check; when they are the same layer it is cleared, so
			// HaveUnmatchedFields returns false.
			m_masterSitesLayer = GetResultProperty("FindSimilarMSLayer") as IFeatureLayer;
			if (m_masterSitesLayer == m_fieldsLayer)
				m_masterSitesLayer = null;

			return retVal;
		}
		/// <summary>
		/// If fields are not found then issue a warning and turn off the Next button.
		/// </summary>
		public override bool OnActivate()
		{
			// Checked on every entry, so Next stays off while the control has no fields.
			if (ctlOrd.FieldsCount == 0)
			{
				MsgUtilities.ShowMessage(this.Handle, RMW.GetStr("IDS_UNABLETOGETAPPROFIELDSMSG",this),48);
				this.Wizard.EnableNext(false);
			}

			return true;
		}
		#endregion		

		/// <summary>
		/// know if there is selected fields not existing in the MasterSite layer.
		/// </summary>
		[WizardParamProperty]
		[ResultProperty]
		public bool HaveUnmatchedFields
		{
			get 
			{
				if (m_masterSitesLayer != null)
				{

					IFields fields = m_masterSitesLayer.FeatureClass.Fields;

					ArrayList fsFields = ctlOrd.SelectedFields;
					foreach (FSFields fsField in fsFields)
					{
						// Demo fields are never counted as unmatched; FindField returns -1 when no
						// field of that name exists in the master sites layer.
						if (fsField.IsDemoField == false && fields.FindField(fsField.Name) == -1)
							return true;
					}
				}
				return false;
			}
			set{ } //required for WizardParamProperty
		}

        /// <summary>
        /// Indicates whether online data is used
        /// </summary>
        [WizardParamProperty(DefaultValue = false, CustomName = "UseOnlineData")]
        public bool UseOnlineData { get; set; }
		#region IPageProperties Implementation
		/// <summary>
		/// Initialize variables from the property set. If the property set is null, return
		/// to the calling routine and continue to use the existing variables.
		/// If the property set is not null then locate the variables in the set and use
		/// them as the source for the page's variables.
		/// </summary>
		/// <param name="propertySet">IPropertySet</param>
		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			// if the set is null, then don't change the page
			if (propertySet == null)
				return;

			// find what was selected in the previous property settings; if nothing was found, then set
			// the local variable to blanks so the data grid can be processed
			try 
			{
				// Any failure to read the stored selection, such as a missing property, falls back
				// to an empty selection.
				m_selectedPrev = (String) propertySet.GetProperty(PageName+".OrdFSSelectedFields");
			}
			catch 
			{
				m_selectedPrev = "";
			}
			
			// find the fields layer with all of the selected fields
			try 
			{
				// A missing or unreadable layer leaves the fields layer null, and OnLoad passes
				// that null on to the control.
				m_fieldsLayer = (IFeatureLayer) propertySet.GetProperty("FSSelectedFieldsLayer");
			}
			catch 
			{ 
				m_fieldsLayer = null;						// previous fields layer not found
			}
			// find the feature layer with the BDS and its associated summary fields
			try 
			{
				m_bdsFL = (IFeatureLayer) propertySet.GetProperty("FSBDSLayer");
			}
			catch 
			{ 
				m_bdsFL = null;						// previous BDS layer not found
			}

		}

		/// <summary>
		/// Write property values that are unique to this page but needed to run the analysis
		/// from the wizard. If the property set is null, simply return.
		/// </summary>
		/// <param name="propertySet">a IPropertySet that contains variables from this page</param>
		protected override void WriteResults(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;
			// Writes the selection as last captured by WriteToPropertySet or ReadFromPropertySet,
			// not the control's current state.
			propertySet.SetProperty("FindSimilarFields",m_selectedPrev);
		}

		/// <summary>
		/// Write the private member variables to the specified property set. If the set is null, 
		/// simply return and don't update the set.
		/// </summary>
		/// <param name="propertySet">the specified PropertySet</param>
		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			if (propertySet == null)
				return;

			// get the selected fields as they exist on the form now; then, store them in a property set
			// for use when the wizard leaves this page forward or reverses back to it. If the selected
			// variables is an empty string or null, don't bother to store it
			m_selectedPrev = ctlOrd.SelectedElements;
			// Only a non-empty selection is stored, so clearing the selection leaves any earlier
			// stored value in the property set.
			if (m_selectedPrev != "" && m_selectedPrev != null)
			{
				propertySet.SetProperty(PageName+".OrdFSSelectedFields", m_selectedPrev);
			}

		}
		#endregion
		#region Events
		public void  BlockPage()
		{
			this.Wizard.EnableNext(false);
		}

		public  void EnablePage()
		{
			this.Wizard.EnableNext(true);
		}

		#endregion
	}
}
