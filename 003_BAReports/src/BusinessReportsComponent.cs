/*
 * Runs a business-report wizard task: Init chains the wizard pages that collect settings, and
 * Execute turns those settings into a geoprocessing run. Execute builds the common report
 * parameters, sets the business feature layer on the function and validates it. It then either
 * saves the run as a deferred project task or runs it at once under a step progressor. After an
 * immediate run it retrieves the reports and exports, prints or opens them according to bit flags.
 * The fields m_dataFL and m_application carry state between base-class helpers and this class.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;

using dalraRa.Common;
using dalraRa.GpFunctions;
using dalraRa.Repository;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
    [ComVisible(true)]
    [Guid("6669122C-52DC-4807-B0CD-677334FD7D98")]
    public class BusinessReportsComponent : BaseSummReportsComponent
    {
        /// <summary>
        /// These constants feed the Index, Name, Category, Subcategory and ParentGUID overrides
        /// below.
        /// </summary>
        public const uint INDEX = 1010;
        public const string CATEGORY = "Reports";
        public const string NAME = "Business reports";
        public const string SUBCATEGORY = "";
        public const string PGUID = "74489E0B-5450-4722-8C2C-4E9F94652460";

        private string CAPTION = "Business reports";
        private string HINT = "";

        public BusinessReportsComponent()
        {
        }

        #region ICommonWizardTask

        public override int LoadBitmap
        {
            get
            {
                // The image is read from a resource embedded in this assembly, and GetHbitmap
                // returns a GDI bitmap handle that is passed back as an int.
                const string bmpName = "dalraRa.Reports.res.Reports_Business_Point_Reports.bmp";
                System.Drawing.Bitmap bitmap;
                bitmap = new System.Drawing.Bitmap(
                    this.GetType().Assembly.GetManifestResourceStream(bmpName));
                return bitmap.GetHbitmap().ToInt32();
            }
        }

        public override uint Index
        {
            get
            {
                return INDEX;
            }
        }

        public override string Subcategory
        {
            get
            {
                return SUBCATEGORY;
            }
        }

        public override string Name
        {
            get
            {
                return NAME;
            }
        }

        public override string Category
        {
            get
            {
                return CATEGORY;
            }
        }

        public override string ParentGUID
        {
            get
            {
                return PGUID;
            }
        }

        public override string Caption
        {
            get
            {
                return CAPTION;
            }
        }

        public override string Hint
        {
            get
            {
                return HINT;
            }
        }

        public override int Bitmap
        {
            get
            {
                return 0;
            }
        }

        public override string DefaultItemName
        {
            get
            {
                return null;
            }
        }

        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            ITrackCancel tc = null;
            try
            {
                ESRI.ArcGIS.Geoprocessing.IGPFunction gpFn = new GPBusinessReports();

                // The base-class helper builds the shared report parameters, and the business
                // layer is then set separately through ParamsSupport.
                ESRI.ArcGIS.esriSystem.IArray parameters =
                    FillCommonReportsParameters(resultProperties, gpFn);

                // If the "BusinessLayer" property is not an IFeatureLayer, the cast throws, and
                // the general catch below wraps that in a BAException.
                m_dataFL = (IFeatureLayer)GetProperty("BusinessLayer", resultProperties);

                // set method parameters

                BaseGPFunction.GPParametersSupport this_paramsSupport =
                    ((BaseGPFunction)gpFn).ParamsSupport;

                this_paramsSupport.SetFeatureLayer("BusinessLayer", m_dataFL);


                // validate parameter values

                ESRI.ArcGIS.Geodatabase.IGPMessages messages = gpFn.Validate(parameters, false, null);
                // Validation runs before the defer/run branch, so deferred and immediate runs both
                // get the same validated parameters.
                GPFunctionUtilities.CheckMessages(messages);

                // execute a geoprocessing function

                if(IsDefer(resultProperties))
                {
                    string taskName = (string)GetProperty("Deferred Task Name", resultProperties);

                    // The ProgID lookup yields the COM type registered for this component, and its
                    // GUID is stored with the deferred task; taskName is passed as both of the
                    // first two string arguments.
                    Type t = Type.GetTypeFromProgID("dalraRa.Reports.BusinessReportsComponent");
                    DeferTask(Utilities.GetActiveProject(m_application), taskName, taskName,
                        TaskTypes.Reports, t.GUID.ToString(), gpFn, parameters, true);
                }
                else
                {
                    int actions = (int)GetProperty("ReportCreationActions", resultProperties);

                    // Seven base steps, plus one each for export, print and add-data. For example,
                    // export and print without add-data give 7 + 1 + 1 = 9 steps; OpenReports adds
                    // no step.
                    int steps_num = 7;

                    if((actions & (int)ReportCreationActions.ExportReports) > 0)
                        ++steps_num;

                    if((actions & (int)ReportCreationActions.PrintReports) > 0)
                        ++steps_num;

                    if((actions & (int)ReportCreationActions.AddDataToBoundaryLayer) > 0)
                    {
                        ((BaseSummReportsGPFunction)(gpFn as GPBusinessReports)).AddRptDataToBoundary = true;
                        ++steps_num;
                    }

                    // The progressor exists only in this branch, so tc stays null for deferred
                    // tasks and the finally block skips hiding it.
                    tc = ProgressorUtilitiesDesktop.CreateStepProgressor(
                            m_application,
                            RMW.GetStr("IDS_REPORTS", this),
                            0,
                            steps_num);

                    ExecuteGPFunction(tc, gpFn, parameters);

                    string[] names;
                    BAReportItem[] reports;
                    // The action flags are passed along, so what gets retrieved can depend on the
                    // chosen actions.
                    RetrieveReports(gpFn, actions, out names, out reports);

                    // save them in appropriate format
                    if((actions & (int)ReportCreationActions.ExportReports) > 0)
                        ExportReports(resultProperties, tc, names, reports);

                    // print them
                    if((actions & (int)ReportCreationActions.PrintReports) > 0)
                        PrintReports(resultProperties, tc, reports);

                    // show reports
                    if((actions & (int)ReportCreationActions.OpenReports) > 0)
                        OpenReports(reports);

                    // Completion is reached only on success; the finally block hides the
                    // progressor on every path where it was created.
                    ProgressorUtilities.CompleteProgressor(tc);
                }
            }
            catch(CancelException)
            {
                // Cancellation and Excel errors propagate unchanged, while any other exception is
                // wrapped with this component's Name.
                throw;
            }
            catch (ExcelException)
            {
                throw;
            }
            catch(System.Exception e)
            {
                throw new BAException("Failed to execute " + Name + " component.", e);
            }
            finally
            {
                if(tc != null)
                    ProgressorUtilities.HideProgressor(tc);
            }
        }

        public override int Init(Object Application, IPropertySet propertySet)
        {
            // The base initialization runs first, and its result is returned unchanged after the
            // pages are added.
            int res = base.Init(Application, propertySet);

            string page_name = RMW.GetStr("IDS_REPORT", this);

            // Each AddPage call passes the previously added page as its second argument, so the
            // pages form a chain that starts from null.
            var blp = (BoundaryLayerPage)
                AddPage(new BoundaryLayerPage(), null, page_name);

            // Both the boundary page and the summarization page are switched to business-reports
            // mode.
            blp.BusinessReportsMode = true;
            blp.Hint = RMW.GetStr("IDS_BUS_REPORT_SELECT_BOUNDARY_HINT", this);

            var rsop = (ReportSummarizationOptionsPage)
                AddPage(new ReportSummarizationOptionsPage(), blp, page_name);

            rsop.BusinessReportsMode = true;

            // The template page is added through a lightweight delegate built from its type rather
            // than from an instance.
            var strp = AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(SelectTemplatesPage)),
                               rsop, page_name);

            // The global Crystal Reports flag picks which action page is used. Both variants allow
            // adding data, hide the add-analysis-data back controls and allow deferring, which is
            // what makes the IsDefer branch in Execute reachable.
            if(GlobalProperties.EnableCrystalReports)
            {
                var qrap = (QuickReportActionsPageCR)AddPage(new QuickReportActionsPageCR(), strp, page_name);
                qrap.AllowAddData = true;
                qrap.ShowAddAnalysisDataBackControls = false;
                qrap.AllowTaskDeferring = true;               
            }
            else
            {
                var qrap = (QuickReportActionsPage)AddPage(new QuickReportActionsPage(), strp, page_name);
                qrap.AllowAddData = true;
                qrap.ShowAddAnalysisDataBackControls = false;
                qrap.AllowTaskDeferring = true;
                // Only the non-Crystal page hides the report style option.
                qrap.ShowReportStyle = false;
            }

            return res;
        }

        #endregion //ICommonWizardTask
    } // BusinessReportsComponent
}
