/*
 * Registers a COM-visible "Fusion Reports" component whose Init builds a three-step wizard:
 * template selection, report parameters, and report name. Execute then builds the report from
 * Meta, using the name, formats, title and creation actions the wizard returned, under a progress
 * dialog. Execute dereferences Meta and sets it to null at the end, so Meta must be assigned again
 * before each run. The constants at the top feed the overriding properties at the bottom.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using dalraRa.Common;
using dalraRa.ReportTemplates;
using dalraRa.ReportingRuntime;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;

namespace dalraRa.Reports
{
    [ComVisible(true)]
    [Guid("5935CCEA-E68D-4f07-B86F-77B37DF75CB5")]
    public class FusionReportsComponent : BaseReportsComponent
    {
        /// <summary>
        /// `new` hides the base class constants; the override properties below return these values.
        /// </summary>
        public new const uint INDEX = 1111;
        public new const string SUBCATEGORY = "";
        public new const string CATEGORY = "Reports";
        public new const string NAME = "Fusion Reports";
        public new const string PARENT_GUID = "8104B008-B661-4C02-9D3A-00A21B99D32E";

        public new readonly string CAPTION = "Fusion Reports";
        public new readonly string HINT = "";

        private Bitmap bmp = null;

        public FusionReportMeta Meta
        {
            get; set;
        }

        public FusionReportsComponent()
            : base()
        {
        }

        public override void Dispose()
        {
            Meta = null;
            base.Dispose();
        }

        public override int Init(object Application, IPropertySet propertySet)
        {
            int result = base.Init(Application, propertySet);

            base.Init(Application, propertySet);

            // Pages are added in order, each with the previously added page as its second AddPage
            // argument: selection, then parameters, then name.
            m_firstWizardPage = new FusionReportSelectionPage();
            m_firstWizardPage.PageName = m_firstWizardPage.GetType().FullName;
            m_firstWizardPage.Owner = (BAInterfaces.IBA9Component)this;

            // If the caption lookup throws, the generic IDS_REPORT string is used instead; the
            // same fallback is applied to each page.
            try
            {
                m_firstWizardPage.Caption = RMW.GetStr("IDS_CRW_TITLE_OF_REPORT_SELECTION_PAGE", this);
            }
            catch (Exception)
            {
                m_firstWizardPage.Caption = RMW.GetStr("IDS_REPORT", this);
            }

            AddPage(m_firstWizardPage, null, m_firstWizardPage.Caption);

            var reportParametersPage = new FusionReportParametersPage();
            reportParametersPage.PageName = reportParametersPage.GetType().FullName;
            reportParametersPage.Owner = (BAInterfaces.IBA9Component)this;
            try
            {
                reportParametersPage.Caption = RMW.GetStr("IDS_CRW_TITLE_OF_REPORT_PARAMETERS_PAGE", this);
            }
            catch (Exception)
            {
                reportParametersPage.Caption = RMW.GetStr("IDS_REPORT", this);
            }
            AddPage(reportParametersPage, m_firstWizardPage, reportParametersPage.Caption);

            var reportNamePage = new AdvancedReportNamePage();
            reportNamePage.UsedExternally = true;
            reportNamePage.PageName = reportNamePage.GetType().FullName;
            reportNamePage.Owner = (BAInterfaces.IBA9Component)this;
            try
            {
                reportNamePage.Caption = RMW.GetStr("IDS_CRW_TITLE_OF_REPORT_NAME_PAGE", this);
            }
            catch (Exception)
            {
                reportNamePage.Caption = RMW.GetStr("IDS_REPORT", this);
            }

            AddPage(reportNamePage, reportParametersPage, reportNamePage.Caption);

            return result;
        }

        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            // Declared outside the try so the finally block can hide the progressor even when
            // building fails.
            ITrackCancel trackCancel = null;
            try
            {
                var reportName = (string)resultProperties.GetProperty("ReportName");

                var msg = string.Format(RMW.GetStr("IDS_CRW_CREATING_REPORT_PROGRESSOR_MESSAGE", this), reportName);

                trackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, msg, 0, 100);
                // A null progressor is tolerated; the report is then built without a progress
                // display.
                if (trackCancel != null)
                    ProgressorUtilities.ShowProgressor(trackCancel);

                string newTitleFromResultProperties;
                // A returned ReportTitle overwrites both Title and Subtitle, and must be set
                // before the builder is created from Meta.
                if (resultProperties.TryGetProperty("ReportTitle", out newTitleFromResultProperties))
                {
                    Meta.Title = newTitleFromResultProperties;
                    Meta.Subtitle = newTitleFromResultProperties;
                }

                var builder = new FusionReportBuilder(Meta);
                builder.Formats = (string[])resultProperties.GetProperty("ReportFormats");
                builder.AnalysisExtent = Utilities.GetAnalysisExtentFromBAExtension(true);
                builder.TrackCancel = trackCancel;

                var reportFolder = ReportFrameworkUtilities.GetReportFolderPath();
                // The output location lies under the report folder, named by GetFreeFilename from
                // reportName.
                builder.OutputFolder = IOUtilities.GetFreeFilename(reportFolder, reportName);
                builder.Run();

                var creationAction = ReportCreationActions.View; // default action
                try
                {
                    // A missing or non-convertible ReportCreationActions value is swallowed, so
                    // View stays the default.
                    creationAction = (ReportCreationActions)resultProperties.GetProperty("ReportCreationActions");
                }
                catch
                {
                }

                // The check is a flag test, so any combination that includes View opens the
                // created report.
                if ((creationAction & ReportCreationActions.View) == ReportCreationActions.View)
                    ReportFrameworkUtilities.OpenReportFile(builder.CreatedMetadata);

                var parameters = new Parameter[Meta.Parameters.Count];
                var i = 0;
                foreach (var param in Meta.Parameters)
                    parameters[i++] = param;
                // Clearing Meta forces a fresh Meta for the next run.
                Meta = null;
            }
            finally
            {
                if (trackCancel != null)
                    ProgressorUtilities.HideProgressor(trackCancel);
                trackCancel = null;
                // Collect, wait for finalizers, then collect again, so objects freed by finalizers
                // in the first pass are reclaimed by the second.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        public override uint Index { get { return INDEX; } }
        public override string Subcategory { get { return SUBCATEGORY; } }
        public override string Category { get { return CATEGORY; } }
        public override string Name { get { return NAME; } }
        public override string ParentGUID { get { return PARENT_GUID; } }

        public override string Caption { get { return CAPTION; } }
        public override string Hint { get { return HINT; } }
        public override int Bitmap
        {
            get
            {
                // The 1x1 placeholder bitmap is created once and reused, but GetHbitmap returns a
                // new GDI handle on every call, narrowed to a 32-bit int.
                if (bmp == null)
                    bmp = new Bitmap(1, 1);
                return bmp.GetHbitmap().ToInt32();
            }
        }
        public override string DefaultItemName { get { return null; } }
        public override int LoadBitmap
        {
            get
            {
                // The embedded resource is read on every call, producing a new Bitmap and a new
                // handle each time.
                var resName = "dalraRa.Reports.res.Reports_Fusion_Report.bmp";
                var imgBmp = new Bitmap(GetType().Assembly.GetManifestResourceStream(resName));
                return imgBmp.GetHbitmap().ToInt32();
            }
        }
    }
}
