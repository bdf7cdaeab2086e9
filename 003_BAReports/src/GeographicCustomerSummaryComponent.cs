/*
 * Registers the geographic customer summary report as a study item, builds its two-page wizard and
 * runs the report. Init adds the customer-layer page and the report-name page. Execute reads their
 * result properties (CGSRCustLayer, CGSRCustUseSelected, plus naming and format keys) and packs
 * them into a GPCustomerGeographicSummary geoprocessing function. It validates the function, then
 * either queues it as a deferred task or runs it at once, optionally followed by export, print and
 * open steps chosen by a bit mask. UseDefinedFolder and FromAnalyses, set by callers before
 * Execute, change where the report file goes and whether those follow-up steps run; failures
 * remove partial output through DeleteOutput.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.GpFunctions;
using System.Drawing;
using dalraRa.ReportingRuntime;
using ESRI.ArcGIS.Geodatabase;



namespace dalraRa.Reports
{
    /// <summary>
    /// Summary description for GeographicCustomerSummaryComponent.
    /// </summary>
    [ComVisible(true)]
    [Guid("7942DE63-444C-47b9-9917-00C18A5F930F")]
    public class GeographicCustomerSummaryComponent : StudyItemBase
    {
        #region Public
        /// <summary>
        /// Returned by Name and embedded in the BAException message that Execute throws.
        /// </summary>
        public const string NAME = "GeographicCustomerSummary";
        #endregion Public

        #region private members
        /// <summary>
        /// When true, Execute takes its output folder from SegmentationStudyItemOutputFolder rather
        /// than building one under the project's reports folder, and it skips the post-creation
        /// steps.
        /// </summary>
        private bool m_useDefinedFolder;
        /// <summary>
        /// When true, the post-creation export, print and open steps are skipped, even for output
        /// under the reports folder.
        /// </summary>
        private bool m_fromAnalyses;

        #endregion private members

        #region constructor/destructor
		public GeographicCustomerSummaryComponent()
		{
            HINT = GPCustomerGeographicSummary.GetTemplateSourceFromDataset;
			INDEX = 1;
			HINT = RMW.GetStr("IDS_THE_GEOGRAPHIC_CUSTOMER", typeof(GeographicCustomerSummaryComponent));
            CAPTION = RMW.GetStr("IDS_GEOGRAPHIC_CUSTOMER", typeof(GeographicCustomerSummaryComponent));
			BITMAP_ID = "";
		}                
		#endregion


		#region overridden methods

		public override void Execute(ESRI.ArcGIS.esriSystem.IPropertySet resultProperties, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams)
		{
            // The finally block resets the cursor to 0, so every exit restores it, including the
            // early return when the old folder cannot be replaced.
            IMouseCursor cursor = new MouseCursorClass();
            cursor.SetCursor(2);
            try
            {

                string reportFilePath = string.Empty;

                // For reports-folder output, the path is reports folder + report name +
                // Report.rpt; for example, the name Stores gives <reports>\Stores\Report.rpt.
                // OutputReportName is used first, and ItemName is read only if that read throws.
                if (!m_useDefinedFolder)
                {
                    string reportName = "";
                    try
                    {
                        reportName = (string)GetProperty("OutputReportName", resultProperties);
                    }
                    catch
                    {
                        reportName = (string)GetProperty("ItemName", resultProperties);
                    }

                    IBAProject baProject = dalraRa.Common.Utilities.GetActiveProject(m_application);
                    IBAReportsFolder reportsFolder = baProject.ReportsFolder;
                    reportFilePath = System.IO.Path.Combine(reportsFolder.Path, reportName, "Report.rpt");

                    string dir = System.IO.Path.Combine(reportsFolder.Path, reportName);
                    // An existing folder with the same name is deleted recursively so the new
                    // report replaces it. Delete errors are swallowed here and caught by the
                    // re-check below.
                    if (System.IO.Directory.Exists(dir))
                    {
                        try
                        {
                            System.IO.Directory.Delete(dir, true);
                        }
                        catch { }
                    }

                    // If the folder survived the delete, the user sees an error and Execute
                    // returns without running anything.
                    if (System.IO.Directory.Exists(dir))
                    {
                        System.Windows.Forms.MessageBox.Show(GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT,
                                        WizardUtilities.BAMessageBoxTitle, System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    // In this branch reportFilePath holds a folder; Report.rpt is appended only
                    // when the ReportFile parameter is set below.
                    reportFilePath = (string)GetProperty("SegmentationStudyItemOutputFolder", resultProperties);
                }

                IGPFunction function = new GPCustomerGeographicSummary();
                IArray parameters = function.ParameterInfo;

                dalraRa.Common.BaseGPFunction.GPParametersSupport ps = ((dalraRa.Common.BaseGPFunction)function).ParamsSupport;
                // Both values come from the ResultProperty getters on CustGeoSummary1Page. The
                // layer is cast to IFeatureLayer, so a dataset of another kind throws and reaches
                // the general catch.
                IFeatureLayer customers = (IFeatureLayer)GetProperty("CGSRCustLayer", resultProperties);
                ps.SetFeatureLayer("CustomerLayer", customers);

                bool useSelectedFeatures = (bool)GetProperty("CGSRCustUseSelected", resultProperties);
                ps.SetBoolValue("UseSelectedFeatures", useSelectedFeatures);

                // ReportTitle falls back to the function's DisplayName when ItemName cannot be
                // read.
                try
                {
                    ps.SetStringValue("ReportTitle", (string)GetProperty("ItemName", resultProperties));
                }
                catch
                {
                    string title = function.DisplayName;
                    ps.SetStringValue("ReportTitle", title);
                }

                if (m_useDefinedFolder)
                {
                    ps.SetValueAsText("ReportFile", System.IO.Path.Combine(reportFilePath, "Report.rpt"));
                }
                else
                {
                    ps.SetValueAsText("ReportFile", reportFilePath);
                }

                // Any failure while building the formats list, such as failing to read
                // ReportFormats, is swallowed, and the parameter keeps whatever value it already
                // had.
                try
                {
                    IGPMultiValue formats = (IGPMultiValue)ps.Name2Parameter("ReportFormats").DataType.CreateValue("");
                    string[] rFormats = (string[])GetProperty("ReportFormats", resultProperties);
                    for (int i = 0; i < rFormats.Length; i++)
                    {
                        IGPValue format = new ESRI.ArcGIS.Geoprocessing.GPStringClass();
                        ((ESRI.ArcGIS.Geoprocessing.IGPString)format).SetAsText(rFormats[i]);
                        formats.AddValue(format);
                    }
                    ps.PackGPValue((IGPValue)formats, "ReportFormats");
                }
                catch
                { }

                // Validation runs only after all parameters are packed. Its messages go to
                // CheckMessages before the function is either deferred or run.
                ESRI.ArcGIS.Geodatabase.IGPMessages validateMessages = function.Validate(parameters, false, null);
                GPFunctionUtilities.CheckMessages(validateMessages);

                bool deferTask = false;
                string deferTaskName = "";
                // Both keys are read in one try. If DeferTask reads but the task name does not,
                // deferTask is reset to false and the report runs immediately.
                try
                {
                    deferTask = (bool)GetProperty("DeferTask", resultProperties);
                    deferTaskName = (string)GetProperty("Deferred Task Name", resultProperties);
                }
                catch
                {
                    deferTask = false;
                    deferTaskName = "";
                }

                if (deferTask)
                {
                    // The ProgID is this class's full name, which COM interop uses as the default
                    // ProgID for a ComVisible class with no ProgId attribute. Its GUID identifies
                    // the component to the deferred task.
                    Type type = Type.GetTypeFromProgID("dalraRa.Reports.GeographicCustomerSummaryComponent");

                    IBADeferredTaskItem task = DeferTask(dalraRa.Common.Utilities.GetActiveProject(m_application), deferTaskName,
                        deferTaskName, TaskTypes.Report, type.GUID.ToString(), function, parameters, true);

                    // Report values are recorded under the name DeferTask gave the task, not under
                    // deferTaskName.
                    SetReportValuesForDeferExecution(task.Name, resultProperties, false);
                }
                else
                {
                    //set up the ITrackCancel interface
                    ITrackCancel trkCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(
                                m_application,
                            RMW.GetStr("IDS_REPORTS", typeof(GeographicCustomerSummaryComponent)), 0, 0);

                    //execute the GP function
                    cursor.SetCursor(0);
                    // trkCancel is also used by the export, print and open steps below, which post
                    // their progress messages to it.
                    ExecuteGPFunction(trkCancel, function, parameters);
                    cursor.SetCursor(2);


                    // Follow-up steps run only for reports-folder output outside analyses.
                    // ReportCreationActions is a bit mask tested in the order export, print, open;
                    // for example, a value with the export and open bits set exports and then
                    // opens, without printing.
                    if (!m_useDefinedFolder && !m_fromAnalyses)
                    {
                        int actions = (int)GetProperty("ReportCreationActions", resultProperties);
                        if ((actions & (int)ReportActions.ExportAfterCreation) == (int)ReportActions.ExportAfterCreation)
                        {
                            ProgressorUtilities.SetMessage(trkCancel, RMW.GetStr("IDS_EXPORTING", typeof(GeographicCustomerSummaryComponent)));
                            int exportFormat = (int)GetProperty("ReportExportFormat", resultProperties);
                            string exportFilePath = (string)GetProperty("ReportExportPath", resultProperties);
                            try
                            {
                                // Export errors of the two types caught here are shown to the user
                                // and do not stop printing or opening; any other exception goes to
                                // the outer general catch.
                                ReportFrameworkUtilities.ExportReport(reportFilePath, exportFilePath, exportFormat, new IntPtr(m_application.hWnd), false);
                            }
                            catch (BAUserInfoException infoEx)
                            {
                                MsgUtilities.ShowMessage(m_application, infoEx.Message);
                            }
                            catch (MacrosSecurityException mse)
                            {
                                Utilities.ShowErrorMessage(mse.Message);
                            }
                        }

                        if ((actions & (int)ReportActions.PrintAfterCreation) == (int)ReportActions.PrintAfterCreation)
                        {
                            ProgressorUtilities.SetMessage(trkCancel, RMW.GetStr("IDS_PRINTING", typeof(GeographicCustomerSummaryComponent)));
                            string printerName = (string)GetProperty("PrinterName", resultProperties);
                            // Convert.ToInt16 accepts any convertible numeric or string value; a
                            // count outside the Int16 range throws OverflowException.
                            Int16 numCopies = Convert.ToInt16(GetProperty("NumberOfCopies", resultProperties));
                            bool collate = (bool)GetProperty("CollateCopies", resultProperties);
                            ReportUtilities.PrintReport(reportFilePath, printerName, numCopies, collate);

                        }

                        if ((actions & (int)ReportActions.OpenAfterCreation) == (int)ReportActions.OpenAfterCreation)
                        {
                            ProgressorUtilities.SetMessage(trkCancel, RMW.GetStr("IDS_OPEN", typeof(GeographicCustomerSummaryComponent)));
                            ReportUtilities.OpenReportFile(reportFilePath, m_application);
                        }

                    }// end if not saving to folder
                }// end if not deferred exeuction
            }
            catch (ExcelException)
            {
                // ExcelException is rethrown unchanged and, unlike the cases below, leaves any
                // output in place.
                throw;
            }
            catch (CancelException)
            {
                // A cancellation removes the partial output and rethrows the original exception.
                DeleteOutput(resultProperties);
                throw;
            }
            catch (Exception ex)
            {
                DeleteOutput(resultProperties);
                // Any other failure also removes the output, then is wrapped in a BAException that
                // names the component.
                throw new BAException("Failed to execute " + Name + " component.", ex);
            }
            finally
            {
                cursor.SetCursor(0);
            }

		}

	
		/// <summary>
		/// SkipSegmentationLicenseCheck is set before base.Init so it is already in effect during
		/// base initialization. The pages are then added in wizard order: layer choice first,
		/// report naming second, with page1 passed when the name page is added.
		/// </summary>
		public override int Init(object Application, ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
		{
            string wizTitle = RMW.GetStr("IDS_REPORT", typeof(GeographicCustomerSummaryComponent));

            SkipSegmentationLicenseCheck = true;
            int retVal = base.Init(Application, propertySet);

            CustGeoSummary1Page page1 = new CustGeoSummary1Page();
            AddPage(page1, null, wizTitle);

            AdvancedReportNamePage reportNamePage = new AdvancedReportNamePage();
            AddPage(reportNamePage, page1, wizTitle);
            return retVal;
		}

        /// <summary>
        /// Deletes the report named by OutputReportName, or by ItemName if that read throws. Any
        /// exception is only traced, so a cleanup failure never replaces the exception that Execute
        /// is rethrowing.
        /// </summary>
        protected void DeleteOutput(ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
        {
            try
            {
                bool createReport = (bool)GetProperty("OutputToReport", resultProperties);

                string reportName = "";
                try
                {
                    reportName = (string)GetProperty("OutputReportName", resultProperties);
                }
                catch
                {
                    reportName = (string)GetProperty("ItemName", resultProperties);
                }
                ReportFrameworkUtilities.DeleteReport(reportName, m_application);
            }
            catch (Exception cancelExc)
            {
                Logger.Trace(cancelExc.ToString());
            }

            
        }

        public override int LoadBitmap
        {
            get
            {
                string bitmapResourceName = "dalraRa.Reports.res.Reports_Geographic_Customer_Report.bmp";
                // Reads the embedded bitmap resource and returns its GDI bitmap handle as an int.
                Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(bitmapResourceName));
                return bmp.GetHbitmap().ToInt32();

            }
        }

        public override string Category
        {
            get
            {
                return "Report";
            }
        }

        public override string Subcategory
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Name
        {
            get
            {
                return NAME;
            }
        }

        public override uint Index
        {
            get
            {
                return INDEX;
            }
        }

        /// <summary>
        /// Write-only; it takes effect only if set before Execute runs.
        /// </summary>
        public bool UseDefinedFolder
        {
            set
            {
                m_useDefinedFolder = value;
            }
        }

        public bool FromAnalyses
        {
            get
            {
                return m_fromAnalyses; 
            }
            set
            {
                m_fromAnalyses = value;
            }
        }

		#endregion overridden methods

        #region COM Registration Function(s)
		[ComRegisterFunction]
		[ComVisible(false)]
		static public void RegisterFunction(Type t)
		{
		}

		[ComUnregisterFunction()]
		[ComVisible(false)]
		static public void UnregisterFunction(Type t)
		{
		}
		#endregion

    }
}
