/*
 * Wizard page for the locator report's page orientation and report field list. Init seeds the
 * fields from the DefaultReportFields property of the current dataset's Reports.LocatorReport
 * subtask when one exists, and otherwise from GPLocatorReport.DEFAULT_REPORT_FIELDS. OnLoad gives
 * the fields control the table from the LocatorBusinessLayer result property. WriteResults stores
 * the fields object and the portrait flag as result properties, and both orientation buttons keep
 * the control's Portrait setting in step.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using dalraRa.CommonPages;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using dalraRa.Controls.GPControls;
using dalraRa.Common;
using dalraRa.GpFunctions;
using System.ComponentModel;
using BACommonInterfacesLib;

namespace dalraRa.Reports
{
    /// <summary>
    /// Summary description for LocatorReportHeaderPage.
    /// </summary>
    [ComVisible(true)]
    [Guid("DCA66C1C-2829-44f8-8E65-D776FEDDB251")]
    public class LocatorReportHeaderPage : dalraRa.Common.BaseStaticTextImagePage
    {
        private Label label2;
        private GPReportFieldsCtrl gpReportFieldsCtrl1;
        private RadioButton optPortrait;
        private RadioButton optLandscape;
        private Label label1;
        private System.ComponentModel.Container components = null;

        public LocatorReportHeaderPage()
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
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocatorReportHeaderPage));
            LocatorReportFields locatorReportFields1 = new LocatorReportFields();
            this.label2 = new System.Windows.Forms.Label();
            this.optPortrait = new System.Windows.Forms.RadioButton();
            this.optLandscape = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.gpReportFieldsCtrl1 = new dalraRa.Controls.GPControls.GPReportFieldsCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // optPortrait
            // 
            this.optPortrait.Checked = true;
            resources.ApplyResources(this.optPortrait, "optPortrait");
            this.optPortrait.Name = "optPortrait";
            this.optPortrait.TabStop = true;
            this.optPortrait.CheckedChanged += new System.EventHandler(this.optPortrait_CheckedChanged);
            // 
            // optLandscape
            // 
            resources.ApplyResources(this.optLandscape, "optLandscape");
            this.optLandscape.Name = "optLandscape";
            this.optLandscape.TabStop = true;
            this.optLandscape.CheckedChanged += new System.EventHandler(this.optLandscape_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // gpReportFieldsCtrl1
            // 
            resources.ApplyResources(this.gpReportFieldsCtrl1, "gpReportFieldsCtrl1");
            this.gpReportFieldsCtrl1.Name = "gpReportFieldsCtrl1";
            this.gpReportFieldsCtrl1.Portrait = true;
            this.gpReportFieldsCtrl1.Result = locatorReportFields1;
            this.gpReportFieldsCtrl1.TableFields = null;
            // 
            // LocatorReportHeaderPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label1);
            this.Controls.Add(this.optLandscape);
            this.Controls.Add(this.optPortrait);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.gpReportFieldsCtrl1);
            this.Name = "LocatorReportHeaderPage";
            this.Controls.SetChildIndex(this.gpReportFieldsCtrl1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.optPortrait, 0);
            this.Controls.SetChildIndex(this.optLandscape, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);

        }

        [dalraRa.Common.WizardParamProperty(DefaultValue = (bool)true)]
        public bool Portrait
        {
            get
            {
                return optPortrait.Checked;
            }
            set
            {
                optPortrait.Checked = value;
                // Both buttons are set explicitly and the fields control is updated to match.
                optLandscape.Checked = !value;
                gpReportFieldsCtrl1.Portrait = value;                
            }
        }

        [dalraRa.Common.WizardParamProperty]
        public string ReportFields
        {
            get
            {
                return gpReportFieldsCtrl1.Result.GetAsText();
            }
            set
            {
                // A null or empty value leaves the current result unchanged; at first that is the
                // LocatorReportFields object created in InitializeComponent.
                if (value != null && value != String.Empty)
                {
                    LocatorReportFields fields = new LocatorReportFields();
                    fields.SetAsText(value);
                    gpReportFieldsCtrl1.Result = fields;
                }
            }
        }

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            string defaultReportFields = GPLocatorReport.DEFAULT_REPORT_FIELDS;
            {
                BACommonInterfacesLib.IDSTask tskReportsCs = null;
                // Each lookup step may find nothing; when a step fails, the built-in default is
                // kept.
                if (dalraRa.Common.DatasetUtilities.IsDatasetAvailable == true)
                {
                    BACommonInterfacesLib.IDSTask tskReports = dalraRa.Common.DatasetUtilities.CurrentDataset.Tasks.FindTaskByType("Reports");
                    if (tskReports != null)
                        tskReportsCs = tskReports.SubTasks.FindTaskByID("Reports.LocatorReport");
                    if (tskReportsCs != null)
                        defaultReportFields = tskReportsCs.SimpleProperties.GetValueByName("DefaultReportFields");
                }
            }
            ReportFields = defaultReportFields;
        }

        public override bool OnLoad()
        {
            try
            {
                // Lookup failures are ignored, and the control keeps its previous table fields,
                // which are null the first time.
                gpReportFieldsCtrl1.TableFields = GetResultProperty("LocatorBusinessLayer") as ITableFields;
            }
            catch
            {
            }

            bool ret = base.OnLoad();
            return ret;
        }

        protected override void WriteResults()
        {
            base.WriteResults();

            // Stores the LocatorReportFields object itself, not its text form.
            m_resultProperties.SetProperty("LocatorReportFields", gpReportFieldsCtrl1.Result);
            m_resultProperties.SetProperty("LocatorReportPortraitOrientation", Portrait);
        }

        private void optPortrait_CheckedChanged(object sender, EventArgs e)
        {
            gpReportFieldsCtrl1.Portrait = optPortrait.Checked;
        }

        private void optLandscape_CheckedChanged(object sender, EventArgs e)
        {
            // Both handlers read optPortrait, so whichever button raises the event, the same value
            // is set.
            gpReportFieldsCtrl1.Portrait = optPortrait.Checked;
        }
    }
}
