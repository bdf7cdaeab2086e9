/*
 * Shows the wizard page where the user picks a demographic, special or fusion report, each radio
 * button paired with its own hint and bitmap. The choice is kept in m_Way. ReadFromPropertySet
 * restores it from a page-prefixed key, OnLoad checks the matching button, and WriteToPropertySet
 * reads the buttons back into it. WriteResults publishes m_Way under a plain ReportType key.
 */
using System;

using dalraRa.CommonPages;
using dalraRa.Common;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;

namespace dalraRa.Reports
{
    [Guid("A9EEAFB6-48C3-4c64-9B38-C8C07D2A68D1"), ComVisible(true)]
    public class ReportTypePage : BaseDynamicTextImagePage
    {
        protected ReportType m_Way = ReportType.Demographics;

        #region "Construction"

        public ReportTypePage()
        {
            // Runs before InitializeComponent, so the resource lookups made there happen after the
            // UI culture is set.
            dalraRa.Common.Utilities.InitUICulture();
            InitializeComponent();
            AssignHintsAndImagesToRadioButtons();
        }

        #endregion

        #region "Overrides"

        /// <summary>
        /// Always reports CreateReport; assigned values are ignored.
        /// </summary>
        [ResultProperty(LinkedTo = "MainWay")]
        public int ReportOperation
        {
            get { return (int)ReportOperationChoices.CreateReport; }
            set { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion

        #region "Windows generated code"
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton optDemographicReports;
        private System.Windows.Forms.RadioButton optSpecialReports;
        private System.Windows.Forms.RadioButton optFusionReport;
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTypePage));
            this.optDemographicReports = new System.Windows.Forms.RadioButton();
            this.optSpecialReports = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.optFusionReport = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // optDemographicReports
            // 
            this.optDemographicReports.Checked = true;
            resources.ApplyResources(this.optDemographicReports, "optDemographicReports");
            this.optDemographicReports.Name = "optDemographicReports";
            this.optDemographicReports.TabStop = true;
            // 
            // optSpecialReports
            // 
            resources.ApplyResources(this.optSpecialReports, "optSpecialReports");
            this.optSpecialReports.Name = "optSpecialReports";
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
            // optFusionReport
            // 
            resources.ApplyResources(this.optFusionReport, "optFusionReport");
            this.optFusionReport.Name = "optFusionReport";
            this.optFusionReport.UseVisualStyleBackColor = true;
            // 
            // ReportTypePage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.optFusionReport);
            this.Controls.Add(this.optDemographicReports);
            this.Controls.Add(this.optSpecialReports);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "ReportTypePage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.optSpecialReports, 0);
            this.Controls.SetChildIndex(this.optDemographicReports, 0);
            this.Controls.SetChildIndex(this.optFusionReport, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public override bool OnLoad() 
        {
            bool ret = base.OnLoad();

            optSpecialReports.Enabled = true;
            // Fusion reports can be picked only when DatasetUtilities reports a dataset; a saved
            // Fusion choice is still checked below even if its button is disabled.
            optFusionReport.Enabled = DatasetUtilities.IsDatasetAvailable;

            switch (m_Way)
            {
                case ReportType.Demographics:
                    optDemographicReports.Checked = true;
                    break;
                case ReportType.Special:
                    optSpecialReports.Checked = true;
                    break;
                case ReportType.Fusion:
                    optFusionReport.Checked = true;
                    break;
                
            }
            return ret;
        }
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null) return;

            try
            {
                // If reading or casting the stored property throws, the choice falls back to
                // Demographics.
                m_Way = (ReportType)propertySet.GetProperty(PageName + ".ReportType");
            }
            catch
            {
                m_Way = ReportType.Demographics;
            }
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            if (propertySet == null) return;

            // If no button is checked, m_Way keeps its previous value.
            if (optDemographicReports.Checked)
                m_Way = ReportType.Demographics;
            else if (optSpecialReports.Checked)
                m_Way = ReportType.Special;
            else if (optFusionReport.Checked)
                m_Way = ReportType.Fusion;

            propertySet.SetProperty(PageName + ".ReportType", (int)m_Way);
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null) return;
            // Writes m_Way as last set by ReadFromPropertySet or WriteToPropertySet, not the
            // current state of the buttons.
            propertySet.SetProperty("ReportType", (int)m_Way);
        }

        private void AssignHintsAndImagesToRadioButtons()
        {
            System.Drawing.Bitmap bmp = null;

            bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Multiple_Layers.bmp"));
            // Each button gets an empty name text; only its hint and bitmap are supplied.
            SubmitRadioButtonToImage(optDemographicReports, "", RMW.GetStr("IDS_REPORT_FOR_MULTI_LAYERS_OPT_HINT", this), bmp);

            bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Point_and_Ranking_Reports.bmp"));
            SubmitRadioButtonToImage(optSpecialReports, "", string.Format(RMW.GetStr("IDS_POINT_AND_RANKING_REPORT_OPT_HINT", this)), bmp);

            bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Fusion_Report.bmp"));
            SubmitRadioButtonToImage(optFusionReport, "", RMW.GetStr("IDS_FUSION_REPORT_OPT_HINT", this), bmp);
        }
    }
}
