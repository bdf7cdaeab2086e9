/*
 * Generates batch reports from a two-page wizard and either runs them now, defers them as a named
 * task, or submits them as a background job. Init registers a template-selection page and then a
 * report-actions page; which actions page is used depends on whether Crystal Reports is enabled.
 * The foreground path builds a GPBatchReports function from the wizard's result properties and
 * runs it under a step progressor. It then exports, prints and opens the produced report files, in
 * that order. The background path fills the registered script tool's parameters through the same
 * builder, CreateGPBatchReportsParameters, and submits them as text to the component processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using BAInterfaces;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using System.Drawing;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using dalraRa.Repository;
using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.GpFunctions;
using dalraRa.BusinessObjects;
using ESRI.ArcGIS.Geoprocessing;
using dalraRa.ReportingRuntime;
using GPControls = dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
    /// <summary>
    /// The class is exposed to COM under this GUID; ExecuteInForeground resolves the type again by
    /// ProgID to get the GUID it stores with a deferred task.
    /// </summary>
    [Guid("9394034D-AEA8-4c22-8421-A621C6AC4B92")]
    [ComVisible(true)]
    public class BatchReportsComponent : BaseReportsComponent
    {
        #region Component Registration

        /// <summary>
        /// These registration values are returned unchanged by the overriding properties below;
        /// PGUID is what ParentGUID reports.
        /// </summary>
        public const uint INDEX = 1011;
        public const string SUBCATEGORY = "";
        public const string CATEGORY = "Reports";
        public const string NAME = "Batch reports";
        public const string PGUID = "3E2E4F31-0579-42df-94AD-D507792EDA64";

        public readonly string CAPTION = "Batch reports";
        public readonly string HINT = "";

        #endregion

        //form strings
        private readonly string MsgExportingReports;
        private readonly string MsgPrintingReports;

        private const string SCRIPT_NAME = "BatchReportsScript";

        /// <summary>
        /// The localized messages are loaded once here and later shown as progressor text for the
        /// save and print phases.
        /// </summary>
        public BatchReportsComponent()
        {
            MsgExportingReports = RMW.GetStr("IDS_MSG_EXPORTING_REPORTS", this);
            MsgPrintingReports = RMW.GetStr("IDS_MSG_PRINTING_REPORTS", this);
        }

        #region IBAComponent Member

        /// <summary>
        /// Each read opens the embedded bitmap resource, builds a new Bitmap from it, and returns a
        /// new GDI bitmap handle truncated to an int.
        /// </summary>
        public override int LoadBitmap
        {
            get
            {
                string bmpResourceName = @"dalraRa.Reports.res.Reports_Multiple_Layers.bmp";
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(base.GetType().Assembly.GetManifestResourceStream(bmpResourceName));
                return bitmap.GetHbitmap().ToInt32();
            }
        }

        public override uint Index
        {
            get { return INDEX; }
        }

        public override string Subcategory
        {
            get { return SUBCATEGORY; }
        }

        public override string Category
        {
            get { return CATEGORY; }
        }

        public override string Name
        {
            get { return NAME; }
        }

        public override string ParentGUID
        {
            get { return PGUID; }
        }

        public override string Caption
        {
            get { return CAPTION; }
        }

        public override string Hint
        {
            get { return HINT; }
        }

        private Bitmap bmp;
        /// <summary>
        /// The 1x1 placeholder is created on first read and cached in bmp, but GetHbitmap still
        /// produces a new handle on every read.
        /// </summary>
        public override int Bitmap
        {
            get
            {
                if (bmp == null)
                    bmp = new Bitmap(1, 1);
                return bmp.GetHbitmap().ToInt32();
            }
        }

        public override string DefaultItemName
        {
            get { return null; }
        }

        /// <summary>
        /// The base Init runs first so the wizard infrastructure exists before pages are added; its
        /// result is what this method returns.
        /// </summary>
        public override int Init(object Application, IPropertySet propertySet)
        {
            int res = base.Init(Application, propertySet);

            CreditsWindow = new CreditsWindow();

            // The template page is supplied as a type wrapped in a lightweight delegate; that
            // delegate object is then the parent of the actions page added below, which fixes the
            // page order.
            IBA9WizardPage pageSelectTemplates = new BaseWizardPage.LightWeightPageDelegate(typeof(SelectTemplatesPage));
            base.AddPage(pageSelectTemplates, null, RMW.GetStr("IDS_REPORT", this));

            // With Crystal Reports the actions page allows deferring the task; the other page
            // keeps deferring off and additionally shows the report style choice.
            if (GlobalProperties.EnableCrystalReports)
            {
                QuickReportActionsPageCR reportActionsPage = new QuickReportActionsPageCR();
                reportActionsPage.AllowTaskDeferring = true;
                reportActionsPage.UseStitchOptions = true;
                base.AddPage(reportActionsPage, pageSelectTemplates, RMW.GetStr("IDS_REPORT", this));
            }
            else
            {
                QuickReportActionsPage reportActionsPage = new QuickReportActionsPage();
                reportActionsPage.AllowTaskDeferring = false;  //do not remove - not compatible with display order e.g. location select boundaries, selecttemplates & report action (parse extents)
                reportActionsPage.UseStitchOptions = true;
                reportActionsPage.ShowReportStyle = true;
                base.AddPage(reportActionsPage, pageSelectTemplates, RMW.GetStr("IDS_REPORT", this));
            }

            return res;
        }

        /// <summary>
        /// The cursor is an hourglass for the whole run except while the GP function executes; the
        /// finally block always restores the default cursor and hides any progressor still held.
        /// </summary>
        protected override void ExecuteInForeground(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            ITrackCancel stepProgressor = null;

            IMouseCursor cursor = new MouseCursorClass();

            cursor.SetCursor((int)MouseCursors.HourGlass);

            try
            {
                // ReportCreationActions is a bit set of ReportActions values, tested below with
                // bitwise AND for save, print and open.
                int reportActions = (int)GetProperty("ReportCreationActions", resultProperties);

                IArray parameters;
                // Building the function also validates its parameters, so a bad wizard state fails
                // here before any deferring or progress display.
                IGPFunction gpForBatchReports = CreateGPBatchReports(resultProperties, out parameters);

                bool showTaskDeferringForm = false;
                string taskName = "";
                // If either deferral property is absent or of the wrong type, the exception is
                // swallowed and the report runs immediately with no task name.
                try
                {
                    showTaskDeferringForm = (bool)GetProperty("DeferTask", resultProperties);
                    taskName = (string)GetProperty("Deferred Task Name", resultProperties);
                }
                catch
                {
                    showTaskDeferringForm = false;
                    taskName = "";
                }

                if (showTaskDeferringForm)
                {
                    Type t = Type.GetTypeFromProgID("dalraRa.Reports.BatchReportsComponent");
                    // The deferred task stores the function object and its parameter array with
                    // this component's GUID, so nothing is generated now; only the task's name is
                    // written back into the result properties.
                    IBADeferredTaskItem task = DeferTask(Utilities.GetActiveProject(m_application), taskName, taskName, TaskTypes.GPFunction, t.GUID.ToString(), gpForBatchReports, parameters, true);

                    SetReportValuesForDeferExecution(task.Name, resultProperties, true);

                }
                else
                {
                    // Seven base steps plus one for each selected file action; for example, with
                    // both save and print selected the progressor runs from 0 to 9.
                    int max = 7;
                    if ((reportActions & (int)ReportActions.SaveReports) > 0)
                        max++;
                    if ((reportActions & (int)ReportActions.PrintReports) > 0)
                        max++;
                    stepProgressor = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, RMW.GetStr("IDS_REPORTS", this), 0, max);

                    cursor.SetCursor((int)MouseCursors.Default);
                    ExecuteGPFunction(stepProgressor, gpForBatchReports, parameters);
                    cursor.SetCursor((int)MouseCursors.HourGlass);

                    // ResultReports holds one path per produced report; null or empty entries are
                    // skipped in every loop below.
                    string[] resultReports = (gpForBatchReports as GPBatchReports).ResultReports;

                    if ((reportActions & (int)ReportActions.SaveReports) > 0)
                    {
                        ProgressorUtilities.SetMessage(stepProgressor, MsgExportingReports);
                        ProgressorUtilities.DoStep(stepProgressor);

                        string savePath = (string)GetProperty("ReportExportPath", resultProperties);
                        int saveFormat = (int)GetProperty("ReportExportFormat", resultProperties);
                        int dataOutputFormat = (int)GetProperty("ReportExportDataFormat", resultProperties);
                        ReportDataExportFormats dataExportFormat = (ReportDataExportFormats)dataOutputFormat;

                        for (int i = 0; i < resultReports.Length; i++)
                        {
                            if (resultReports[i] != null && resultReports[i].Length > 0)
                            {
                                BAReportItem reportItem = BAReportItem.Create(resultReports[i]);

                                // Reports flagged as coming from online are neither exported nor
                                // printed, although the open loop below still handles them.
                                if (!reportItem.Metadata.Report.FromOnline)
                                {
                                    // The template name is taken from the report path before its
                                    // last underscore; for example, "C:\R\Demographic_3.xml"
                                    // becomes "C:\R\Demographic" and then "Demographic". A path
                                    // with no underscore makes Remove(-1) throw, which the outer
                                    // handler wraps in a BAException.
                                    string templateName = resultReports[i].Remove(resultReports[i].LastIndexOf("_"));
                                    templateName = System.IO.Path.GetFileName(templateName);
                                    ReportTemplateMetadata templateMetadata = ReportFrameworkUtilities.FindReportTemplateMetadata(templateName);
                                    // Only these two exception types are reported and passed over,
                                    // so the data export and the remaining reports still run; any
                                    // other export failure ends the whole method.
                                    try
                                    {
                                        ReportFrameworkUtilities.ExportReport(reportItem.ReportFilename, savePath, saveFormat, new IntPtr(m_application.hWnd),
                                                        templateMetadata?.ExcelMacros, templateMetadata?.ExcelMacrosFunctionName, null, false);
                                    }
                                    catch (BAUserInfoException ex)
                                    {
                                        MsgUtilities.ShowMessage(m_application, ex.Message, 48);
                                    }
                                    catch (MacrosSecurityException macrosSecurityException)
                                    {
                                        Utilities.ShowErrorMessage(macrosSecurityException.Message);
                                    }

                                    // The data export runs for every non-online report after its
                                    // file export, whether or not that file export raised one of
                                    // the handled exceptions.
                                    ReportFrameworkUtilities.ExportReportData(reportItem.Metadata, resultReports[i], dataExportFormat, savePath);
                                }
                            }
                        }
                    }

                    if ((reportActions & (int)ReportActions.PrintReports) > 0)
                    {
                        ProgressorUtilities.SetMessage(stepProgressor, MsgPrintingReports);
                        ProgressorUtilities.DoStep(stepProgressor);

                        string printerName = (string)GetProperty("PrinterName", resultProperties);
                        bool collateCopies = (bool)GetProperty("CollateCopies", resultProperties);
                        // The property must hold a boxed short; an int here fails the unboxing
                        // cast and surfaces as a BAException.
                        short numberOfCopies = (short)GetProperty("NumberOfCopies", resultProperties);

                        for (int i = 0; i < resultReports.Length; i++)
                        {
                            if (resultReports[i] != null && resultReports[i].Length > 0)
                            {
                                BAReportItem reportItem = BAReportItem.Create(resultReports[i]);

                                if (!reportItem.Metadata.Report.FromOnline)
                                    ReportUtilities.PrintReport(reportItem.ReportFilename, printerName, numberOfCopies, collateCopies);
                            }
                        }
                    }

                    if ((reportActions & (int)ReportActions.OpenReports) > 0)
                    {
                        for (int i = 0; i < resultReports.Length; i++)
                        {
                            if (resultReports[i] != null && resultReports[i].Length > 0)
                            {
                                // Opening stops at the first report for which OpenReportFile
                                // returns false; later reports stay unopened.
                                if (!ReportUtilities.OpenReportFile(BAReportItem.Create(resultReports[i])))
                                    break;
                            }
                        }
                    }

                    // Clearing the reference after completion keeps the finally block from hiding
                    // and releasing a progressor that has already finished.
                    ProgressorUtilities.CompleteProgressor(stepProgressor);
                    stepProgressor = null;
                }
            }
            catch (ExcelException)
            {
                throw;
            }
            catch (CancelException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BAException("Failed to execute " + this.Name, ex);
            }
            finally
            {
                cursor.SetCursor((int)MouseCursors.Default);

                if (stepProgressor != null)
                {
                    ProgressorUtilities.HideProgressor(stepProgressor);
                    ComRegistry.ReleaseComObject(stepProgressor);
                }
            }
        }

        /// <summary>
        /// The temporary feature class is deleted by the job's completion handler, or here in the
        /// catch block if submission fails first.
        /// </summary>
        protected override void ExecuteInBackground(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            IFeatureClass analysisExtentFC = null;
            try
            {
                // The parameter list comes from the registered script tool, not from a
                // GPBatchReports instance, and the same builder used in the foreground fills it.
                IArray gpParameters = UtilitiesDesktop.FindGPTool(SCRIPT_NAME).ParameterInfo;
                BaseGPFunction.GPParametersSupport paramsSupport = new BaseGPFunction.GPParametersSupport(null);
                paramsSupport.AddRangeParameters(gpParameters);

                CreateGPBatchReportsParameters(resultProperties, paramsSupport);

                //create temp aggregate featureclass
                string temp = System.Environment.GetEnvironmentVariable("TEMP");
                // A new GUID under TEMP gives each run its own folder, so concurrent jobs do not
                // share an extent dataset.
                string fgdb = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), Guid.NewGuid().ToString());
                analysisExtentFC = CreateAnalysisExtentFeatureClass(fgdb);
                // The script receives the analysis extent as a dataset path, since only text
                // values are submitted.
                paramsSupport.SetValueAsText("in_analysis_extent", DBUtilities.GetDatasetFilePath(analysisExtentFC as IDataset));

                //convert parameters from GP framework to script parameters
                int nParams = gpParameters.Count;
                IVariantArray vParams = new ESRI.ArcGIS.esriSystem.VarArrayClass();
                // Each parameter is passed as its text form, with "#" for an empty value, the
                // geoprocessing placeholder for an omitted argument.
                for (int i = 0; i < nParams; i++)
                {
                    IGPParameter param = (gpParameters.get_Element(i) as IGPParameter);
                    string val = param.Value.GetAsText();
                    vParams.Add(String.IsNullOrEmpty(val) ? "#" : val);
                }

                //submit job
                BAComponentProcess process = new BAComponentProcess(SCRIPT_NAME, vParams);
                // The handler runs when the job finishes; it reads the actions from
                // resultProperties at that time, and it deletes the extent feature class whatever
                // the job status.
                process.ComponentExecuted += (object self, BAComponentExecutedEventArgs e) =>
                {
                    IApplication application = Utilities.GetApplicationObject();

                    if (e.GPResult.Status == esriJobStatus.esriJobSucceeded)
                    {
                        //Open reports
                        int reportActions = (int)GetProperty("ReportCreationActions", resultProperties);
                        if ((reportActions & (int)ReportActions.OpenReports) > 0)
                        {
                            List<BAReportItem> reports = new List<BAReportItem>();
                            // Output 0 is read as a multivalue of report paths; every path is
                            // turned into a report item before any is opened.
                            IGPMultiValue resultFiles = e.GPResult.GetOutput(0) as IGPMultiValue;
                            IEnumGPValue resultEnum = resultFiles.Values;
                            resultEnum.Reset();
                            IGPValue val = null;
                            while ((val = resultEnum.Next()) != null)
                            {
                                reports.Add(BAReportItem.Create(val.GetAsText()));
                            }
                            // Unlike the foreground path, a false result from OpenReportFile does
                            // not stop the remaining reports from opening.
                            reports.ForEach(item => ReportUtilities.OpenReportFile(item));
                        }
                    }

                    if (analysisExtentFC != null)
                        ((IDataset)analysisExtentFC).Delete();
                };
                IBAComponentProcessor processor = ((IBAComponentManager)(Utilities.GetBAExtension())).ComponentProcessor;
                processor.Execute(process);
            }
            catch (CancelException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (analysisExtentFC != null)
                    ((IDataset)analysisExtentFC).Delete();

                throw new BAException("Failed to execute " + this.Name, ex);
            }
        }

        /// <summary>
        /// The common report parameters are filled first, then boundaries, data layer, templates,
        /// stitch mode, output folder, map and style options and output formats; the returned array
        /// is paramsSupport.Parameters.
        /// </summary>
        private IArray CreateGPBatchReportsParameters(IPropertySet resultProperties, BaseGPFunction.GPParametersSupport paramsSupport)
        {
            FillCommonReportsParameters(resultProperties, paramsSupport);

            #region TradeAreasLayers

            // The Boundaries property arrives as an untyped Array and is copied into a typed
            // array; CopyTo throws if its elements are not TradeAreaInfo.
            Array arr = (Array)GetProperty("Boundaries", resultProperties);
            GPControls.GPBoundaryLayerCtrl.TradeAreaInfo[] BoundariesInfo = new GPControls.GPBoundaryLayerCtrl.TradeAreaInfo[arr.Length];
            arr.CopyTo(BoundariesInfo, 0);

            IGPValueTable gpValueTable = (IGPValueTable)paramsSupport.Name2Parameter("Boundaries").DataType.CreateValue("");
            IGPDataType layerType = new GPFeatureLayerTypeClass();

            // Each boundary becomes one value-table record, with columns in this fixed order:
            // layer, ID field, store ID field, ring ID field, selected-only flag, summarization
            // option, store name field.
            foreach (GPControls.GPBoundaryLayerCtrl.TradeAreaInfo tai in BoundariesInfo)
            {
                IArray arrayInfo = new ESRI.ArcGIS.esriSystem.ArrayClass();

                IGPValue nameVal = layerType.CreateValue(tai.BoundaryName);
                arrayInfo.Add(nameVal);

                IGPValue idVal = new GPStringClass();
                idVal.SetAsText(tai.IDFieldName);
                arrayInfo.Add(idVal);

                IGPValue storeIdVal = new GPStringClass();
                storeIdVal.SetAsText(tai.StoreIDFieldName);
                arrayInfo.Add(storeIdVal);

                IGPValue ringIDVal = new GPStringClass();
                ringIDVal.SetAsText(tai.RingIDFieldName);
                arrayInfo.Add(ringIDVal);

                IGPBoolean useSelectedOnlyVal = new GPBooleanClass();
                useSelectedOnlyVal.Value = tai.UseSelectedOnly;
                arrayInfo.Add(useSelectedOnlyVal);

                IGPValue sumryOptVal = new GPStringClass();
                var opt = tai.SummarizationOptions;
                var sumroptneeded = "INDIVIDUAL_FEATURES";
                // Only whole-layer and both-modes options map to other keywords; any other value,
                // including future enum members, is sent as INDIVIDUAL_FEATURES.
                if (opt == BAInterfaces.esriBAReportSummarizationOptions.esriBAWholeLayer)
                {
                    sumroptneeded = "WHOLE_LAYER";
                }
                else if (opt == BAInterfaces.esriBAReportSummarizationOptions.esriBABothIndividualFeaturesAndWholeLayer)
                {
                    sumroptneeded = "BOTH_FEATURES_AND_LAYER";
                }
                else
                {
                    sumroptneeded = "INDIVIDUAL_FEATURES";
                }
                sumryOptVal.SetAsText(sumroptneeded);
                arrayInfo.Add(sumryOptVal);

                IGPValue storeNameVal = new GPStringClass();
                storeNameVal.SetAsText(tai.StoreNameFieldName);
                arrayInfo.Add(storeNameVal);

                gpValueTable.AddRecord(arrayInfo);
            }

            paramsSupport.PackGPValue(gpValueTable, "Boundaries");
            #endregion

            string dataLayerPath = (string)GetProperty("DataLayerPath", resultProperties);
            paramsSupport.SetValueAsText("BDSFeatureClass", dataLayerPath);

            IGPMultiValue multiValue = (IGPMultiValue)paramsSupport.Name2Parameter("ReportTemplates").DataType.CreateValue("");
            string[] templates = (string[])GetProperty("SelectedReportTemplates", resultProperties);
            IBARepository repository = BARepository.Default;
            IBAReportTemplatesFolder templateFolder = repository.ReportTemplatesFolder;
            string path = templateFolder.Path;
            // Template names are passed through as given; each becomes one string in the
            // ReportTemplates multivalue, and an empty array leaves it empty.
            for (int i = 0; i < templates.Length; i++)
            {
                IGPValue pVal = new GPStringClass();
                pVal.SetAsText(templates[i]);
                multiValue.AddValue(pVal);
            }
            paramsSupport.PackGPValue(multiValue, "ReportTemplates");

            int reportActions = (int)GetProperty("ReportCreationActions", resultProperties);
            // The stitch flags are checked in priority order: stitch, then one report, then one
            // report per boundary. For example, Stitch plus OneReport yields STITCH_REPORTS, and
            // no flag yields REPORT_PER_BOUNDARY.
            if ((reportActions & (int)ReportActions.StitchReports) > 0)
                paramsSupport.SetStringValue("StitchReports", "STITCH_REPORTS");
            else if ((reportActions & (int)ReportActions.OneReport) > 0)
                paramsSupport.SetStringValue("StitchReports", "SINGLE_REPORT");
            else if ((reportActions & (int)ReportActions.OneReportPerBoundary) > 0)
                paramsSupport.SetStringValue("StitchReports", "STITCHED_BY_BOUNDARY");
            else
                paramsSupport.SetStringValue("StitchReports", "REPORT_PER_BOUNDARY");

            // The output folder is always the active project's reports folder, set on the value
            // taken from the OutputFolder parameter.
            BAInterfaces.IBAProject proj = repository.GetProject(Utilities.GetProjectProperty(m_application));
            BAInterfaces.IBAReportsFolder reportFolder = proj.ReportsFolder;
            IGPValue pathGpVal = paramsSupport.UnpackGPValue("OutputFolder");
            pathGpVal.SetAsText(reportFolder.Path);

            bool insertMap = (bool)GetProperty("ReportInsertMap", resultProperties);
            paramsSupport.SetBoolValue("InsertMap", insertMap);
            paramsSupport.SetStringValue("ReportStyle", (string)GetProperty("ReportStyle", resultProperties));

            #region Catalog File Generation

            // Any failure here, such as a missing ReportFormats property or parameter, is
            // swallowed and leaves the report formats unset.
            try
            {
                IGPMultiValue pMultiValueOutputFormats = (IGPMultiValue)paramsSupport.Name2Parameter("ReportFormats").DataType.CreateValue("");
                string[] outputformats = (string[])GetProperty("ReportFormats", resultProperties);
                for (int i = 0; i < outputformats.Length; i++)
                {
                    IGPValue pVal = new GPStringClass();
                    pVal.SetAsText(outputformats[i]);
                    pMultiValueOutputFormats.AddValue(pVal);
                }
                paramsSupport.PackGPValue(pMultiValueOutputFormats, "ReportFormats");
            }
            catch { }

            #endregion

            return paramsSupport.Parameters;
        }

        /// <summary>
        /// The function is flagged as invoked from the wizard and fills its own ParamsSupport, so
        /// the returned parameters belong to that same instance.
        /// </summary>
        private IGPFunction CreateGPBatchReports(IPropertySet resultProperties, out IArray parameters)
        {
            //gp function & parameters
            IGPFunction gp = new GPBatchReports() { InvokedFromWizard = true };
            BaseGPFunction.GPParametersSupport paramsSupport = (gp as BaseGPFunction).ParamsSupport;
            parameters = CreateGPBatchReportsParameters(resultProperties, paramsSupport);

            // Validation messages are handed to CheckMessages before the function is returned to
            // the caller.
            IGPMessages missingVariables = gp.Validate(parameters, false, null);
            GPFunctionUtilities.CheckMessages(missingVariables);

            return gp;
        }

        #endregion
    }
}
