/*
 * A wizard page hosting a rank-fields control where the user chooses which features of the ranking
 * layer to use. OnLoad captures the wizard's first-launch geometry and border styles and switches
 * the wizard to a fixed dialog with a size grip. OnActivate sizes and positions the wizard, and
 * OnUnload restores the saved styles. ReadGlobalParam loads the Rank* results from earlier pages
 * into the control before InitCtrl, and Next is enabled only when the control reports selected
 * items. WriteToPropertySet saves the selection and extent, and WriteResults publishes the
 * selection in plain and XML form, then cleans up the control.
 */
using System;
using Controls = dalraRa.Controls;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("29C769F2-DA0D-47a6-B105-68BBD8DF407E")]
	public class MarketRankingSelectingPage : Common.BaseWizardPage
	{
		public MarketRankingSelectingPage()
		{
            Common.Utilities.InitUICulture();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarketRankingSelectingPage));
            this.Value = new System.Windows.Forms.ColumnHeader();
            this.Percentage = new System.Windows.Forms.ColumnHeader();
            this.rankFieldsCtrl1 = new dalraRa.Controls.GPControls.GPRankFieldsCtrl();
            this.SuspendLayout();
            // 
            // Value
            // 
            resources.ApplyResources(this.Value, "Value");
            // 
            // Percentage
            // 
            resources.ApplyResources(this.Percentage, "Percentage");
            // 
            // rankFieldsCtrl1
            // 
            resources.ApplyResources(this.rankFieldsCtrl1, "rankFieldsCtrl1");
            this.rankFieldsCtrl1.CurrentExtent = null;
            this.rankFieldsCtrl1.Name = "rankFieldsCtrl1";
            this.rankFieldsCtrl1.NameField = null;
            this.rankFieldsCtrl1.NumFeatures = 0;
            this.rankFieldsCtrl1.PercentageFieldName = null;
            this.rankFieldsCtrl1.PrimaryField = null;
            this.rankFieldsCtrl1.RankLayer = null;
            this.rankFieldsCtrl1.SelectedValues = "";
            this.rankFieldsCtrl1.UseAllFeatures = false;
            this.rankFieldsCtrl1.UseRankPercentage = false;
            this.rankFieldsCtrl1.UseSelectedFeatures = false;
            this.rankFieldsCtrl1.UseSumOfRank = false;
            // 
            // MarketRankingSelectingPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rankFieldsCtrl1);
            this.Name = "MarketRankingSelectingPage";
            this.ResumeLayout(false);
        }

        #endregion

		#region Overridden Properties
        #endregion

       #region Overridden Methods
        #region Wizard page event overrides		

        /// <summary>
        /// Anchoring to all four edges makes the page grow with the wizard. The size is applied
        /// only on the first activation; the position is reset on every activation. An exception
        /// leaves res at true.
        /// </summary>
        public override bool OnActivate()
        {
            bool res = true;
            try
            {
                this.Top = 0;
                this.Left = 0;
                this.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
                if (m_bFirstLoad)
                {
                    m_bFirstLoad = false;

                    ((System.Windows.Forms.Form)Wizard).ControlBox = true;
                    ((System.Windows.Forms.Control)Wizard).MinimumSize = new System.Drawing.Size(base.MinWizardWidth, base.MinWizardHeight);
                    ((System.Windows.Forms.Control)Wizard).Width = base.InitialWidth;
                    ((System.Windows.Forms.Control)Wizard).Height = base.InitialHeight;
                }
                ((System.Windows.Forms.Control)Wizard).Top = base.InitialTop;
                ((System.Windows.Forms.Control)Wizard).Left = base.InitialLeft;

                res = base.OnActivate();
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Restores the border and grip styles that OnLoad saved before replacing them.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();

            this.Anchor = System.Windows.Forms.AnchorStyles.None;
            ((System.Windows.Forms.Form)Wizard).FormBorderStyle = m_oldFormBorderStyle;
            ((System.Windows.Forms.Form)Wizard).SizeGripStyle = m_oldFormSizeGripStyle;
        }

        /// <summary>
        /// On the first wizard launch, the wizard's current size becomes its minimum and the page's
        /// size becomes its initial size. For example, a 500x400 wizard holding a 600x450 page gets
        /// a 500x400 minimum and is resized to 600x450 in OnActivate.
        /// </summary>
        public override bool OnLoad()
        {
            try
            {
                bool res = base.OnLoad();
                if (base.FirstWizardLaunch)
                {
                    base.InitialTop = ((System.Windows.Forms.Control)Wizard).Top;
                    base.InitialLeft = ((System.Windows.Forms.Control)Wizard).Left;
                    base.MinWizardWidth = ((System.Windows.Forms.Control)Wizard).Width;
                    base.MinWizardHeight = ((System.Windows.Forms.Control)Wizard).Height;
                    base.InitialWidth = this.Width;
                    base.InitialHeight = this.Height;
                }
                // The styles are saved on every load before being overwritten, so OnUnload can put
                // them back.
                m_oldFormBorderStyle = ((System.Windows.Forms.Form)Wizard).FormBorderStyle;
                m_oldFormSizeGripStyle = ((System.Windows.Forms.Form)Wizard).SizeGripStyle;
                ((System.Windows.Forms.Form)Wizard).FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                ((System.Windows.Forms.Form)Wizard).SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;

                try
                {
                    // When the parameters cannot be read, Next is disabled but true is returned,
                    // so the page is still shown.
                    if (!ReadGlobalParam())
                    {
                        Wizard.EnableNext(false);
                        return true;
                    }
                    rankFieldsCtrl1.InitCtrl();
                    // Next needs at least one selected item in the control.
                    Wizard.EnableNext(rankFieldsCtrl1.SelectedCount > 0 ? true : false);
                }
                catch (Common.CancelException)
                {
                    rankFieldsCtrl1.CleanUp();	
                    Wizard.EnableNext(false);
                }
                
                return res;
            }
            catch { }

            // Reached only after an exception in the outer block.
            Wizard.EnableNext(false);
            return true;
        }

        #endregion        

		#region Property Persisting
		/// <summary>
		/// The selection key is PageName directly followed by "SelectedFeatures", with no dot,
		/// matching WriteToPropertySet. The extent comes from the extension's AnalysisExtent; when
		/// the extension is null, m_geom keeps its previous value.
		/// </summary>
		protected override void ReadFromPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
			if (propertySet == null)
				return;
		
			try{m_selected = (string)propertySet.GetProperty(PageName + "SelectedFeatures");}
			catch {m_selected = "";}
				
			try
			{
				BAInterfaces.IBAExtension extension = Common.Utilities.GetBAExtension() as BAInterfaces.IBAExtension;
				if (extension != null)
					m_geom = extension.AnalysisExtent;
			}
			catch 
			{
				m_geom = null;
			}
		}

		/// <summary>
		/// Takes the current selection and extent from the control before saving; exceptions are
		/// swallowed.
		/// </summary>
		protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
            try
            {
                if (propertySet == null)
                    return;

                this.m_selected = this.rankFieldsCtrl1.SelectedValues;
                this.m_geom = this.rankFieldsCtrl1.CurrentExtent;

                propertySet.SetProperty(PageName + "SelectedFeatures", m_selected);

                propertySet.SetProperty(PageName + ".CurrentExtent", m_geom);
            }
            catch { }
		}

	/// <summary>
	/// m_selected holds the value synced by WriteToPropertySet, while the XML form is read live
	/// from the control. Both are read before CleanUp.
	/// </summary>
	protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            try
            {
                if (propertySet == null)
                    return;

                propertySet.SetProperty("RankSelectedFeatures", m_selected);
                propertySet.SetProperty("RankXmlSelected", this.rankFieldsCtrl1.SelectedValuesXMLSerialized);

                base.WriteResults(propertySet);
                rankFieldsCtrl1.CleanUp();
            }
            catch
            {
            }
        }

        #endregion

        [Common.WizardParamProperty(DefaultValue = false)]
        [Common.ResultProperty(LinkedTo = "RankUpdateFeatures")]
        public bool FluentChanges
        {
            // Reading this clears "RankUpdateFeatures" on the owner component and always returns
            // false. The setter copies that result property, or true when it is missing or not a
            // bool.
            get { ((Common.BaseComponent)Owner).SetProperty("RankUpdateFeatures", false); return false; } 
            set
            {
                bool layersChanged = true;
                try
                {
                    layersChanged = (bool)GetResultProperty("RankUpdateFeatures");
                }
                catch
                {
                }
                m_fluentChanges = layersChanged;
            }
        }
        #endregion

        #region Overridable Class Members
        #endregion

        #region Private Members

        /// <summary>
        /// Returns false when there are no result properties, the layer is null, invalid or has no
        /// features, or any read or cast fails. CancelException is rethrown for OnLoad to handle.
        /// </summary>
        private bool ReadGlobalParam()
        {
            try
            {
                if (m_resultProperties == null)
                    return false;

                // The control is cleaned before it is refilled, so values from an earlier pass are
                // dropped.
                this.rankFieldsCtrl1.CleanUp();
                this.rankFieldsCtrl1.FluentChanges = this.m_fluentChanges;

                rankFieldsCtrl1.RankLayer = new FeatureLayerWrap((IFeatureLayer)this.GetResultProperty("RankLayer"));
                // For example, a valid layer with a feature count of 0 disables Next and stops
                // here.
                if (rankFieldsCtrl1.RankLayer == null || rankFieldsCtrl1.RankLayer.IsValid == false || rankFieldsCtrl1.RankLayer.FeatureCount() == 0)
                {
                    Wizard.EnableNext(false);
                    return false;
                }
                rankFieldsCtrl1.UseSelectedFeatures = (bool)GetResultProperty("RankUseSelected");
                rankFieldsCtrl1.UseAllFeatures = ((bool)GetResultProperty("RankIsUseAllFeat"));
                rankFieldsCtrl1.PrimaryField = (string)GetResultProperty("RankLayerField");
                rankFieldsCtrl1.NameField = (string)GetResultProperty("RankNameField");
                rankFieldsCtrl1.UseRankPercentage = (bool)GetResultProperty("RankPercentages");
                // The percentage field name is read only when percentages are used; otherwise it
                // is not set here.
                if (rankFieldsCtrl1.UseRankPercentage)
                {
                    rankFieldsCtrl1.PercentageFieldName = (string)GetResultProperty("RankPercentagesField");
                }

                rankFieldsCtrl1.NumFeatures = (int)GetResultProperty("RankNumFeatures");
                rankFieldsCtrl1.LimitFeatures = (bool)GetResultProperty("RankUseLimitFeatures");
                rankFieldsCtrl1.NamesOfAdditionalFields = (string)GetResultProperty("RankAdditionalFields");
                rankFieldsCtrl1.UseSumOfRank = (bool)GetResultProperty("RankUseSumOfRank");
                // Restores the previous selection and the extent obtained in ReadFromPropertySet.
                rankFieldsCtrl1.SelectedValues = m_selected;
                rankFieldsCtrl1.MxDocument = this.m_application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
                rankFieldsCtrl1.CurrentExtent = m_geom;
            }
            catch (Common.CancelException ex)
            {
                Wizard.EnableNext(false);
                throw ex;
            }
            catch
            {
                Wizard.EnableNext(false);
                return false;
            }

            return true;
        }

        private System.Windows.Forms.ColumnHeader Value;
        private System.Windows.Forms.ColumnHeader Percentage;
        private dalraRa.Controls.GPControls.GPRankFieldsCtrl rankFieldsCtrl1;
		/// <summary>
		/// Set from the extension in ReadFromPropertySet and from the control in
		/// WriteToPropertySet.
		/// </summary>
		private ESRI.ArcGIS.Geometry.IGeometry m_geom;
        private bool m_fluentChanges = false;
		private string m_selected = "";
        private System.Windows.Forms.FormBorderStyle m_oldFormBorderStyle;
        private System.Windows.Forms.SizeGripStyle m_oldFormSizeGripStyle;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Per page instance, so the wizard is resized only on this page's first activation.
        /// </summary>
        private bool m_bFirstLoad = true;
        #endregion
	}
}
