/*
 * A wizard page lets the user pick one of six special report kinds with radio buttons and keeps
 * the choice in m_Way. The constructor builds the controls and creates a component from a ProgID,
 * which supplies the highest-quality option's image and hint. It then registers images, hints and
 * help links for every button. ReadFromPropertySet loads the stored kind, and OnLoad checks the
 * matching button. WriteToPropertySet copies the checked button back into m_Way, and WriteResults
 * publishes the kind and the checked button's caption as default names.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using dalraRa.CommonPages;
using dalraRa.Common;
using dalraRa.Reports;
using BAInterfaces;

namespace dalraRa.Reports
{
    [Guid("32738B92-8E18-4e10-9EAB-623309235C00"),
    ComVisible(true)]
    public class SpecialReportsPage : BaseDynamicTextImagePage
	{
        #region private members

		/// <summary>
		/// Current report kind. It is written to the property set as an int under PageName +
		/// ".SpecialReportType" and read back from that key, and WriteResults publishes it under a
		/// separate plain key.
		/// </summary>
		protected SpecialReportType m_Way = SpecialReportType.BusinessReports;
	
        #endregion

        #region ui controls

        private System.Windows.Forms.RadioButton optBusReports;
        private System.Windows.Forms.RadioButton optBenchmark;
        /// <summary>
        /// Created in the constructor; FillImageAndTextLists takes the highest-quality option's
        /// hint and bitmap handle from it.
        /// </summary>
        IBA9ComponentInfo m_highestQualityReportInfo = null; //HighestQualityReport
        private System.Windows.Forms.Label label11;
		private System.Windows.Forms.RadioButton optWindRose;
        private System.Windows.Forms.RadioButton optGeographicCustomerSummary;
        private System.Windows.Forms.RadioButton optAverageDriveTime;
        private System.Windows.Forms.RadioButton optHighestQualityReport;
        private System.ComponentModel.Container components = null;

        #endregion

        #region override methods

        public override bool OnLoad()
        {
            // The base result is returned unchanged after the buttons are set up.
            bool retVal = base.OnLoad();
            // Without a dataset, the stored choice is overridden with WindRoseReport so the switch
            // below checks an enabled button. The benchmark option stays enabled only for an
            // organizational sign-in.
            if (!DatasetUtilities.IsDatasetAvailable)
            {
                m_Way = SpecialReportType.WindRoseReport;
                this.optGeographicCustomerSummary.Enabled = false;
                this.optAverageDriveTime.Enabled = false;
                this.optHighestQualityReport.Enabled = false;
                this.optBusReports.Enabled = false;
                this.optBenchmark.Enabled = AGOUtilities.SignedInWithOrganizationalAccount;
            }
            // A value matching none of these cases leaves every button unchecked.
            switch (m_Way)
            {
                case SpecialReportType.WindRoseReport:
                    this.optWindRose.Checked = true;
                    break;
                case SpecialReportType.GeographicCustomerSummary:
                    this.optGeographicCustomerSummary.Checked = true;
                    break;
                case SpecialReportType.AverageDriveTime:
                    this.optAverageDriveTime.Checked = true;
                    break;
                case SpecialReportType.HighestQuality:
                    this.optHighestQualityReport.Checked = true;
                    break;
                case SpecialReportType.BusinessReports:
                    this.optBusReports.Checked = true;
                    break;
                case SpecialReportType.BenchmarkReport:
                    this.optBenchmark.Checked = true;
                    break;

            }
            return retVal;
        }

		protected override void ReadFromPropertySet(IPropertySet propertySet)
		{
			if (propertySet==null)
				return;

            try
            {
                // The int stored by WriteToPropertySet is cast back to the enum. If reading or
                // casting throws, HighestQuality is used instead.
                m_Way = (SpecialReportType)propertySet.GetProperty(PageName + ".SpecialReportType");
            }
            catch
            {
                m_Way = SpecialReportType.HighestQuality;
            }
		}

		protected override void WriteToPropertySet(IPropertySet propertySet)
		{
			if (propertySet==null)
				return;

            // The previous kind is kept so a change of choice can be detected below.
            SpecialReportType t_currentType = m_Way;

			// The first checked button wins. If none is checked, m_Way keeps its earlier value.
			if( this.optWindRose.Checked )
			   m_Way = SpecialReportType.WindRoseReport;
			else if( this.optGeographicCustomerSummary.Checked )
				   m_Way = SpecialReportType.GeographicCustomerSummary;
			else if( this.optAverageDriveTime.Checked )
				   m_Way = SpecialReportType.AverageDriveTime;
			else if( this.optHighestQualityReport.Checked )
				   m_Way = SpecialReportType.HighestQuality;
			else if( this.optBusReports.Checked )
				   m_Way = SpecialReportType.BusinessReports;
            else if (this.optBenchmark.Checked)
                   m_Way = SpecialReportType.BenchmarkReport;

			propertySet.SetProperty(PageName + ".SpecialReportType",(int)m_Way);
            // Switching kinds, for example from BusinessReports to WindRoseReport, clears ItemName
            // and OutputReportName so a name picked for the old report is not carried over.
            if (t_currentType != m_Way)
            {
                propertySet.SetProperty("ItemName", "");
                propertySet.SetProperty("OutputReportName", "");
            }
		}

		protected override void WriteResults(IPropertySet propertySet)
		{
			if (propertySet==null)
				return;

            // Uses m_Way as last set by WriteToPropertySet or ReadFromPropertySet, not the current
            // button state.
            propertySet.SetProperty("SpecialReportType", (int)m_Way);
			
			// Store cur sel name
			String strCurSel = "";
			// Takes the caption of the checked button, tested in the same order as
			// WriteToPropertySet. It stays empty when no button is checked.
			if( this.optWindRose.Checked )
				strCurSel = this.optWindRose.Text;
			else if( this.optGeographicCustomerSummary.Checked )
				strCurSel = this.optGeographicCustomerSummary.Text;
			else if( this.optAverageDriveTime.Checked )
				strCurSel = this.optAverageDriveTime.Text;
			else if( this.optHighestQualityReport.Checked )
				strCurSel = this.optHighestQualityReport.Text;
			else if( this.optBusReports.Checked )
				strCurSel = this.optBusReports.Text;
            else if (this.optBenchmark.Checked)
                strCurSel = this.optBenchmark.Text;

			// The same caption serves as both the default name and the default report name.
			propertySet.SetProperty("DefaultName",strCurSel);
			propertySet.SetProperty("DefaultReportName",strCurSel);

		}
	
        #endregion

        public SpecialReportsPage()
        {
		Utilities.InitUICulture();
        // The controls must exist before FillImageAndTextLists and FillHelpLink pass them on.
        InitializeComponent();
		// The component is created before FillImageAndTextLists, which reads its Hint and Bitmap.
		Type tmp = ComRegistry.GetTypeFromProgID("dalraRa.Analysis.HighestQUalityReportComponent");
		m_highestQualityReportInfo = Activator.CreateInstance(tmp) as IBA9ComponentInfo;
		FillImageAndTextLists();
        FillHelpLink();
    }
        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container is disposed only on an explicit Dispose, not from a finalizer path.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecialReportsPage));
            this.label11 = new System.Windows.Forms.Label();
            this.optWindRose = new System.Windows.Forms.RadioButton();
            this.optGeographicCustomerSummary = new System.Windows.Forms.RadioButton();
            this.optAverageDriveTime = new System.Windows.Forms.RadioButton();
            this.optHighestQualityReport = new System.Windows.Forms.RadioButton();
            this.optBusReports = new System.Windows.Forms.RadioButton();
            this.optBenchmark = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // optWindRose
            // 
            resources.ApplyResources(this.optWindRose, "optWindRose");
            this.optWindRose.Name = "optWindRose";
            // 
            // optGeographicCustomerSummary
            // 
            resources.ApplyResources(this.optGeographicCustomerSummary, "optGeographicCustomerSummary");
            this.optGeographicCustomerSummary.Name = "optGeographicCustomerSummary";
            // 
            // optAverageDriveTime
            // 
            resources.ApplyResources(this.optAverageDriveTime, "optAverageDriveTime");
            this.optAverageDriveTime.Name = "optAverageDriveTime";
            // 
            // optHighestQualityReport
            // 
            resources.ApplyResources(this.optHighestQualityReport, "optHighestQualityReport");
            this.optHighestQualityReport.Name = "optHighestQualityReport";
            // 
            // optBusReports
            // 
            resources.ApplyResources(this.optBusReports, "optBusReports");
            this.optBusReports.Name = "optBusReports";
            // 
            // optBenchmark
            // 
            resources.ApplyResources(this.optBenchmark, "optBenchmark");
            this.optBenchmark.Name = "optBenchmark";
            // 
            // SpecialReportsPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.optBenchmark);
            this.Controls.Add(this.optAverageDriveTime);
            this.Controls.Add(this.optBusReports);
            this.Controls.Add(this.optHighestQualityReport);
            this.Controls.Add(this.optGeographicCustomerSummary);
            this.Controls.Add(this.optWindRose);
            this.Controls.Add(this.label11);
            this.Name = "SpecialReportsPage";
            this.Controls.SetChildIndex(this.label11, 0);
            this.Controls.SetChildIndex(this.optWindRose, 0);
            this.Controls.SetChildIndex(this.optGeographicCustomerSummary, 0);
            this.Controls.SetChildIndex(this.optHighestQualityReport, 0);
            this.Controls.SetChildIndex(this.optBusReports, 0);
            this.Controls.SetChildIndex(this.optAverageDriveTime, 0);
            this.Controls.SetChildIndex(this.optBenchmark, 0);
            this.ResumeLayout(false);

		}
		#endregion
        /// <summary>
        /// Initializes lists of images and texts of radiobuttons
        /// </summary>
        protected void FillImageAndTextLists()
        {
            // Each option is registered with an empty string, a hint and a bitmap loaded from an
            // embedded resource in this assembly.
            SubmitRadioButtonToImage(optWindRose, "", RMW.GetStr("IDS_REPORT_WIND_ROSE_HINT", typeof(SpecialReportsPage)),
                new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Wind_Rose_Report.bmp")));

            //need a special gcs that points out in the customer geographic summary report the dataset's zip layer
            string s = "";
            // The geographic summary hint is built only when a current dataset exists; otherwise s
            // stays empty.
            if (DatasetUtilities.CurrentDataset != null)
            {
                BACommonInterfacesLib.IDSTask t_Task = DatasetUtilities.CurrentDataset.Tasks.FindTaskByType("Reports");
                // The default hint fills the localized format string with a value read from the
                // dataset's segmentation UI settings.
                s = String.Format(RMW.GetStr("IDS_REPORT_GEOGRAPHIC_CUSTOMER_SUMMARY_HINT", typeof(SpecialReportsPage)), DatasetUtilities.ReadSegmentationUIValue("IDS_EXAMPLE_LOCATION_IN_GEOGRAPHIC_CUSTOMER_SUMMARY_REPORT_HINT"));

                if (t_Task != null)
                {
                    // A non-empty SpecialReportsPage.GCSHINT property on the Reports task's
                    // geographic summary subtask replaces the default hint. Any exception from the
                    // lookup is swallowed, leaving gcsProp empty so the default is kept.
                    BACommonInterfacesLib.IDSTask geographicsummary = t_Task.SubTasks.FindTaskByID("Reports.CustomerGeographicSummaryReport");
                    string gcsProp = "";
                    try { gcsProp = geographicsummary.SimpleProperties.GetValueByName("SpecialReportsPage.GCSHINT"); }
                    catch { }
                    if (gcsProp != "") s = gcsProp;
                }
            }
            SubmitRadioButtonToImage(optGeographicCustomerSummary, "", s,
                new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Geographic_Customer_Report.bmp")));

            SubmitRadioButtonToImage(optAverageDriveTime, "", RMW.GetStr("IDS_REPORT_AVERAGEDT_HINT", typeof(SpecialReportsPage)),
                new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Avg_Drive_Time_Report.bmp")));

            // The component's Bitmap value is treated as a GDI bitmap handle and converted to an
            // Image.
            Image img = Image.FromHbitmap(new IntPtr(((BaseComponent)m_highestQualityReportInfo).Bitmap));
            SubmitRadioButtonToImage(optHighestQualityReport, "", m_highestQualityReportInfo.Hint, img);

            SubmitRadioButtonToImage(optBusReports, "", RMW.GetStr("IDS_BUSINESS_REPORTS_HINT", typeof(SpecialReportsPage)),
                new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Business_Point_Reports.bmp")));

            SubmitRadioButtonToImage(optBenchmark, "", RMW.GetStr("IDS_BENCHMARK_REPORT_OPT_HINT", typeof(SpecialReportsPage)),
                new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Benchmark_Report.bmp")));
        }
        /// <summary>
        /// Fills helpLinkControl
        /// </summary>
        private void FillHelpLink()
        {
            // Clearing first means the control holds exactly these six buttons, in this order,
            // even if called again.
            helpLinkControl.Clear();
            
            helpLinkControl.AddHelpLink(optWindRose);
            helpLinkControl.AddHelpLink(optGeographicCustomerSummary);
            helpLinkControl.AddHelpLink(optAverageDriveTime);
            helpLinkControl.AddHelpLink(optHighestQualityReport);
            helpLinkControl.AddHelpLink(optBusReports);
            helpLinkControl.AddHelpLink(optBenchmark);
        }
        #endregion

    }
}
