/*
 * Adapts a base naming page to analyses. It sets the duplicate-name message and the prompt, and
 * checks names against the analyses folder of the project from the default repository. Its child
 * page, an advanced report naming page with the batch option turned off, is built only when the
 * subtree loads. It writes a fixed zero for report creation actions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;

using dalraRa.Common;
using dalraRa.CommonPages;

using dalraRa.Repository;

using BAInterfaces;

namespace dalraRa.Reports
{
    public class ReportAnalysisNamePage : BaseNamePage
    {
        protected const String DEFAULT_NAME_BASE = "Analysis";

        private System.ComponentModel.IContainer components = null;

        public ReportAnalysisNamePage()
        {
            InitializeComponent();
        }
        protected override void DefferedSubTreeLoading()
        {
            // The child page is built here, not in the constructor, so it exists only after the
            // subtree loads.
            AdvancedReportNamePage ARNPPage=new AdvancedReportNamePage();
    
            ARNPPage.BatchOptionEnabled=false;

            ARNPPage.UsedExternally=true;

            AddPageInternally(ARNPPage,"CreateReport",true);
        }
        public override bool HasChildPages()
        {
            return true;
        }

        protected override void SpecializeDialog()
        {
            MSG_ITEM_ALLREADY_EXISTS = GPFunctionUtilities.MGS_ERROR_ANALYSIS_ALREADY_EXIST;

            label1.Text = RMW.GetStr("IDS_HOW_DO_YOU_WANT_TO_NAME", this);

            AllowCreatingReport=true;

        }

		protected override IBAFolder ItemsFolder(IBAProject project)
		{
            IBARepository BAR=BARepository.Default;
            // Looks up the project again by name in the default repository and takes that
            // project's analyses folder.
            return (BAR.GetProject(project.ProjectName)).AnalysesFolder;
		}

        protected override void UpdateEnabledStatus()
        {
            base.UpdateEnabledStatus ();
            // Clears any error shown on the report checkbox, including one the base update may
            // have just set.
            errorProvider1.SetError(cbCreateReports, "");
        }

		protected override void WriteResults(IPropertySet propertySet)
		{
            if (propertySet == null)
            {
                return;
            }
            
            // Always writes 0, whatever the checkbox or child page show.
            propertySet.SetProperty("ReportCreationActions", 0);
		}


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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportAnalysisNamePage));
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
			// 
			// ReportAnalysisNamePage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ReportAnalysisNamePage";
			((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
		}

		#endregion
	}
}
