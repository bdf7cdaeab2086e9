/*
 * Registers a report with the reports wizard. The report compares the demographics of a layer's
 * customers, or of only its selected customers. Init adds two pages to the wizard: the customer
 * page, then the report name page, which is given the customer page. Execute reads the wizard's
 * result properties and copies them into the parameters of a geoprocessing function, then runs
 * that function. After the run, it finds the report file in the folder the function wrote to.
 * Flags chosen in the wizard then export, print and open that one file.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using dalraRa.Common;
using dalraRa.GpFunctions;
using dalraRa.Reports;
using dalraRa.ReportingRuntime;
using dalraRa.Repository;

namespace dalraRa.Analysis
{
    /// <summary>
    /// The Customer Demographic Comparison report, offered among the special reports of the Run Reports wizard,
    /// which creates it by its ProgID: the customers of a layer (or the selected ones) are compared by demographics.
    /// </summary>
    [ComVisible(true), Guid("6B0E2C8A-3F4D-4E7B-9C21-5A8D7E3F1B42")]
    public class HighestQUalityReportComponent : BaseComponent
    {
        public override string Name { get { return "Customer Demographic Comparison Report"; } }

        public override string Caption { get { return "Customer Demographic Comparison"; } }

        public override string Hint
        {
            get { return "The customer demographic comparison report compares the demographics of the customers of a layer, or of the selected customers, with those of the rest."; }
        }

        public override int LoadBitmap
        {
            get
            {
                // The bitmap comes from a resource embedded in this assembly, looked up by its
                // manifest name. If the name does not match, no stream is found and no bitmap can
                // be built.
                Bitmap bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Analysis.res.Reports_Customer_Demographic_Comparison.bmp"));
                // The GDI handle of the bitmap is passed on as an int.
                return bmp.GetHbitmap().ToInt32();
            }
        }

        /// <summary>
        /// This repeats the LoadBitmap getter, so each read builds a new bitmap and a new handle.
        /// </summary>
        public override int Bitmap { get { return LoadBitmap; } }

        public override int Init(object Application, IPropertySet propertySet)
        {
            // The base initialization runs before the pages are added, and its return value is
            // passed back unchanged.
            int retVal = base.Init(Application, propertySet);
            CustGeoSummary1Page customersPage = new CustGeoSummary1Page();
            AddPage(customersPage, null, Caption);
            // The name page receives the customer page as its second argument, and the customer
            // page receives null, so the two pages are chained in that order.
            AddPage(new AdvancedReportNamePage(), customersPage, Caption);
            return retVal;
        }

        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            GPCustomerDemographicComparison function = new GPCustomerDemographicComparison();
            BaseGPFunction.GPParametersSupport ps = function.ParamsSupport;
            // Each wizard result is copied to a named parameter. ItemName becomes the report's
            // name and ItemComments becomes its title.
            ps.SetFeatureLayer("CustomerLayer", (IFeatureLayer)GetProperty("CGSRCustLayer", resultProperties));
            ps.SetBoolValue("UseSelectedFeatures", (bool)GetProperty("CGSRCustUseSelected", resultProperties));
            ps.SetStringValue("ReportName", (string)GetProperty("ItemName", resultProperties));
            ps.SetStringValue("ReportTitle", (string)GetProperty("ItemComments", resultProperties));
            // Output always goes to the reports folder of the active project.
            ps.SetDEFolderValue("OutputFolder", Utilities.GetActiveProject(m_application).ReportsFolder.Path);
            BaseReportsComponent.PopulateReportFormatsValue(this, resultProperties, function.ParameterInfo, ps);
            ExecuteGPFunction(function, function.ParameterInfo);

            // This can only run after ExecuteGPFunction has returned, because the report folder is
            // known only once the function has run.
            string report = BAReportItem.Create(function.ReportFolder).ReportFilename;
            ReportCreationActions actions = (ReportCreationActions)GetProperty("ReportCreationActions", resultProperties);
            // The actions are bit flags and each one is tested on its own. For example,
            // Export|View exports the report and then opens it. Print, if also set, runs between
            // those two.
            if ((actions & ReportCreationActions.Export) != 0)
                ReportFrameworkUtilities.ExportReport(report, (string)GetProperty("ReportExportPath", resultProperties), (int)GetProperty("ReportExportFormat", resultProperties), new IntPtr(m_application.hWnd), false);
            if ((actions & ReportCreationActions.Print) != 0)
                ReportUtilities.PrintReport(report, (string)GetProperty("PrinterName", resultProperties), Convert.ToInt16(GetProperty("NumberOfCopies", resultProperties)), (bool)GetProperty("CollateCopies", resultProperties));
            if ((actions & ReportCreationActions.View) != 0)
                ReportUtilities.OpenReportFile(report, m_application);
        }
    }
}
