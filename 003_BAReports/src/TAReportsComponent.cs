/*
 * Runs a report wizard's results for trade-area boundaries: it turns the wizard's property set
 * into parameter values for a GPQuickReports geoprocessing function, runs it, and then exports,
 * prints, joins or opens the reports it produced. ValidateParameters must run first, because it
 * creates the function, fills its parameters and sets the shared fields (boundary layer, ID tags,
 * data path, report list path) that later steps read. In the foreground path, templates from the
 * first list that RunReportsComponent.SplitTemplates returns go through a FusionReportsComponent,
 * and the rest go through the function with a step progressor. OnPostExecute does the same
 * follow-up work from a temporary file that lists the reports, without a progressor and without
 * the join step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using BAInterfaces;
using dalraRa.ReportingRuntime;
using dalraRa.Repository;
using dalraRa.Common;
using dalraRa.GpFunctions;
using dalraRa.ReportTemplates;
using dalraRa.Shared;
using dalraRa.Controls.GPControls;

namespace dalraRa.Reports
{
    [Guid("E3BB6AD8-F9F6-4de7-AF1E-E302AD735123")]
    [ComVisible(true)]
    public partial class TAReportsComponent : BaseComponent
    {
        /// <summary>
        /// Localized progress messages, read once in the constructor, shown before the export,
        /// print and join steps of the foreground path.
        /// </summary>
        private readonly string msgExportingReports;
        private readonly string msgPrintingReports;
        private readonly string msgPJoiningData;

        private readonly string SCRIPT_NAME = "QuickReportsScript";

        /// <summary>
        /// Loads the three progress messages through RMW.GetStr and stores whether Execute should
        /// take the foreground path.
        /// </summary>
        public TAReportsComponent(bool forceForegroundExecution = false)
        {
            msgExportingReports = RMW.GetStr("IDS_MSG_EXPORTING_REPORTS", this);
            msgPrintingReports = RMW.GetStr("IDS_MSG_PRINTING_REPORTS", this);
            msgPJoiningData = RMW.GetStr("IDS_MSG_JOINING_DATA", this);

            ForceForegroundExecution = forceForegroundExecution;
        }

        #region IBAComponent Members

        /// <summary>
        /// Gets or sets a value indicating whether to execute the component on the foreground
        /// </summary>
        public bool ForceForegroundExecution { get; set; }

        /// <summary>
        /// Picks the path from ForceForegroundExecution: when it is true the work runs
        /// synchronously with a progressor, otherwise it goes to ExecuteInBackground.
        /// </summary>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            if (ForceForegroundExecution)
            {
                ExecuteInForeground(resultProperties, wizardParams);
                return;
            }

            ExecuteInBackground(resultProperties, wizardParams);
        }

        /// <summary>
        /// Runs the whole report job synchronously: it validates and builds parameters, runs fusion
        /// templates, runs the GP function, then applies each action bit in m_reportAction in the
        /// fixed order export, print, join, open. ExcelException and CancelException pass through
        /// unchanged, and any other failure is wrapped in a BAException that names the component.
        /// </summary>
        private void ExecuteInForeground(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            ITrackCancel trackCancel = null;
            try
            {
                // Must come first: it sets m_reportAction, m_function, m_outParameters and
                // m_boundaryFL, which every step below relies on.
                ValidateParameters(resultProperties);
                try
                {
                    // The map refresh is only cosmetic, so any failure here is swallowed and does
                    // not stop report creation.
                    IMxDocument mxDoc = m_application.Document as IMxDocument;
                    IActiveView activeView = mxDoc.FocusMap as IActiveView;
                    activeView.Refresh();
                    mxDoc.UpdateContents();
                }
                catch
                {
                }

                //execute fusion reports
                GPBoundaryLayerCtrl.TradeAreaInfo[] boundaries = new GPBoundaryLayerCtrl.TradeAreaInfo[] { 
                    new GPBoundaryLayerCtrl.TradeAreaInfo(m_boundaryFL) 
                };

                // Template names from SelectedReportTemplates are relative to the report templates
                // folder and are combined with it below to find each template's directory.
                string reportsFolder = Utilities.GetReportTemplatesFolderPath();
                string[] templates = resultProperties.GetProperty("SelectedReportTemplates") as string[];
                List<string> segTemplates;
                List<string> fusionTemplates;

                // SplitTemplates fills its first out list (handled here by the fusion component)
                // and its second. ValidateParameters passes only the second list to the GP
                // function.
                RunReportsComponent.SplitTemplates(templates, out segTemplates, out fusionTemplates);

                // Runs every template in the first list once per boundary. boundaries holds only
                // m_boundaryFL, so with two such templates the fusion component runs twice.
                if (segTemplates.Count > 0)
                {
                    FusionReportsComponent fusionComponent = new FusionReportsComponent();
                    fusionComponent.Init(m_application, m_propertySet);

                    foreach (GPBoundaryLayerCtrl.TradeAreaInfo boundary in boundaries)
                    {
                        foreach (string segRepTempl in segTemplates)
                        {
                            string fusionPath = Path.Combine(reportsFolder, segRepTempl);
                            // Each template's metadata is read again from its directory and given
                            // boundary-specific parameters, so the one fusion component instance
                            // gets fresh Meta and result properties on every run.
                            FusionReportMetaHeader fusionTemplMetaHeader = FusionReportMetaHeader.FromDirectory(fusionPath);
                            FusionReportMeta fusionTemplMeta = FusionReportMeta.Deserialize(fusionTemplMetaHeader.Directory, fusionTemplMetaHeader.FileName, null);
                            RunReportsComponent.SetFusionMetaParameters(boundary, fusionTemplMeta);
                            IPropertySet fusionResultPS = RunReportsComponent.CreateFusionComponentResultProperties(resultProperties, boundary, segRepTempl);
                            fusionComponent.Meta = fusionTemplMeta;
                            fusionComponent.Execute(fusionResultPS, wizardParams);
                        }
                    }

                }

                //execute esri reports
                int steps = 7;
                // The progressor range has seven base steps plus one for each of export, print and
                // join, and each of those calls DoStep once below. For example, export plus print
                // gives a range of 0 to 9.
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionExport) > 0)
                {
                    steps++;
                }
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionPrint) > 0)
                {
                    steps++;
                }
                // The join action also tells the GP function to collect data for appending, which
                // the join block later reads from DataForAppending[0].
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionJoinDataToBoundary) > 0)
                {
                   ((BaseSummReportsGPFunction)m_function).AddRptDataToBoundary = true;
                    steps++;
                }

                // Created only after the fusion runs, so those runs show no step progressor. The
                // finally block hides it once it exists.
                trackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application,
                                        RMW.GetStr("IDS_REPORTS", this), 0, steps);

                // Runs the quick-reports function with the parameter array filled in
                // ValidateParameters. Errors it records go into m_messages, and CheckMessages
                // examines them next.
                m_function.Execute(m_outParameters, trackCancel, null, m_messages);

                GPFunctionUtilities.CheckMessages(m_messages);

                // ResultReports holds one entry per produced report. Entries can be null or empty,
                // and these leave a null slot in reports.
                string[] resultReports = ((BaseSummReportsGPFunction)(GPQuickReports)m_function).ResultReports;
                BAReportItem[] reports = new BAReportItem[resultReports.Length];

                int i;
                // Report items are built only if at least one action bit is set. Otherwise reports
                // keeps its default null entries and every block below skips them.
                if (((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionExport) > 0)
                    || ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionPrint) > 0)
                    || ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionOpen) > 0)
                    || ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionJoinDataToBoundary) > 0))
                {
                    for (i = 0; i < resultReports.Length; i++)
                    {
                        if (resultReports[i] == null || resultReports[i].Length == 0)
                        {
                            reports[i] = null;
                        }
                        else
                        {
                            reports[i] = BAReportItem.Create(resultReports[i]);
                        }
                    }
                }

                // Exports each report to the chosen format. If the export path does not exist, it
                // becomes an empty string before being passed on.
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionExport) > 0)
                {
                    ProgressorUtilities.SetMessage(trackCancel, msgExportingReports);
                    ProgressorUtilities.DoStep(trackCancel);

                    string exportPath = (string)GetProperty("ReportExportPath", resultProperties);
                    if (!Directory.Exists(exportPath))
                    {
                        exportPath = "";
                    }
                    int format = (int)GetProperty("ReportExportFormat", resultProperties);
                    int dataFormat = (int)GetProperty("ReportExportDataFormat", resultProperties);
                    ReportDataExportFormats dataFormatEnum = (ReportDataExportFormats)dataFormat;

                    for (i = 0; i < reports.Length; i++)
                    {
                        BAReportItem report = reports[i];

                        if (report != null)
                        {
                            // When the template's metadata is found, its Excel macros and macro
                            // function name go along with the export. Otherwise the report is
                            // exported without macros.
                            ReportTemplateMetadata templateMetadata =
                                ReportFrameworkUtilities.FindReportTemplateMetadata(report.Metadata.Report.TemplateName);
                            // A user-info failure is shown as a warning and a macro-security
                            // failure as an error message. In both cases the loop goes on, and the
                            // report's data is still exported on the next line.
                            try
                            {
                                if (templateMetadata != null)
                                {
                                    ReportFrameworkUtilities.ExportReport(report.ReportFilename, exportPath, format, new IntPtr(m_application.hWnd),
                                        templateMetadata.ExcelMacros, templateMetadata.ExcelMacrosFunctionName, null, false);
                                }
                                else
                                {
                                    ReportFrameworkUtilities.ExportReport(report.ReportFilename, exportPath, format, new IntPtr(m_application.hWnd),
                                        null, null, null, false);
                                }
                            }
                            catch (BAUserInfoException ex)
                            {
                                MsgUtilities.ShowMessage(m_application, ex.Message, (int)esriBAMessageType.esriBAMsgWarning);
                            }
                            catch (MacrosSecurityException ex)
                            {
                                Utilities.ShowErrorMessage(ex.Message);
                            }

                            // Exports the report's data separately, using the raw path from
                            // resultReports in the selected data format.
                            ReportFrameworkUtilities.ExportReportData(report.Metadata, resultReports[i], dataFormatEnum, exportPath);
                        }
                    }
                }

                // Prints each non-null report on the named printer with the requested copy count
                // and collation. The casts require these properties to hold a string, a bool and a
                // short.
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionPrint) > 0)
                {
                    ProgressorUtilities.SetMessage(trackCancel, msgPrintingReports);
                    ProgressorUtilities.DoStep(trackCancel);

                    string printerName = (string)GetProperty("PrinterName", resultProperties);
                    bool collated = (bool)GetProperty("CollateCopies", resultProperties);
                    short numCopies = (short)GetProperty("NumberOfCopies", resultProperties);
                    for (i = 0; i < reports.Length; i++)
                    {
                        BAReportItem report = reports[i];

                        if (report != null)
                        {
                            ReportUtilities.PrintReport(report.ReportFilename, printerName, numCopies, collated);
                        }
                    }
                }

                // Joining runs only when exactly one report was produced. The boundary layer's
                // attribute table gets one table set, and with two reports this block is skipped
                // even though the join bit is set.
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionJoinDataToBoundary) > 0
                    && resultReports.Length == 1)
                {
                    ProgressorUtilities.SetMessage(trackCancel, msgPJoiningData);
                    ProgressorUtilities.DoStep(trackCancel);

                    // Joins the report tables to the boundary layer through the area ID field
                    // chosen in ValidateParameters.
                    dalraRa.ReportingRuntime.ReportDataForAppending reportDataForAppending = ((BaseSummReportsGPFunction)(GPQuickReports)m_function).DataForAppending[0];
                    ReportUtilities.JoinReportData(m_boundaryFL, m_areaIDTag, reportDataForAppending.Tables);

                    // A temporary layer over the data source at m_bdsPath supplies the field
                    // aliases that RestoreAliases puts back on the joined boundary layer.
                    IFeatureLayer pFeatureLayer = new FeatureLayerClass();
                    pFeatureLayer.FeatureClass = DBUtilities.OpenBDSFeatureClass(m_bdsPath);
                    ReportUtilities.RestoreAliases(m_boundaryFL, pFeatureLayer, reportDataForAppending.Name2Alias);

                    // Saves the layer file again so the joined fields persist. The trade-area item
                    // is then flagged so its layers reload.
                    ReportUtilities.ReSaveLyrFile(m_boundaryFL);

                    // Failing to find the item or flag it is only traced, so a missing item name
                    // does not undo the join that already happened.
                    try
                    {
                        string itemName = (string)GetProperty("ItemName", resultProperties);
                        IBAProject pActivProject = Utilities.GetActiveProject(m_application);
                        BAMultiLayerItem item = (BAMultiLayerItem)pActivProject.TradeAreasFolder.GetItem(itemName, "");
                        item.PendingReloadLayers = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace(ex.ToString());
                    }
                }

                // Opens the reports in order and stops at the first one that OpenReportFile
                // reports as not opened.
                if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionOpen) > 0)
                {
                    for (i = 0; i < reports.Length; i++)
                    {
                        BAReportItem report = reports[i];

                        if (report != null)
                        {
                            if (!ReportUtilities.OpenReportFile(report.ReportFilename, m_application))
                            {
                                break;
                            }
                        }
                    }
                }

                // Marks the progressor complete on success only. The finally block hides it on
                // every path once it has been created.
                ProgressorUtilities.CompleteProgressor(trackCancel);
            }
            catch (ExcelException ex)
            {
                // Excel and cancel exceptions are rethrown unwrapped so callers can tell them
                // apart from general failures.
                throw;
            }
            catch (CancelException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure, including a missing or mistyped wizard property, becomes a
                // BAException carrying the component name and the original exception.
                throw new BAException("Failed to execute " + this.Name, ex);
            }
            finally
            {
                // trackCancel is still null if the failure came before the progressor was created,
                // for example in ValidateParameters or a fusion run.
                if (trackCancel != null)
                {
                    ProgressorUtilities.HideProgressor(trackCancel);
                }
            }
        }

        /// <summary>
        /// Runs the base initialization and then creates the shared CreditsWindow only if none
        /// exists yet, so repeated Init calls reuse it. It always returns 0.
        /// </summary>
        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);
            if (CreditsWindow == null)
                CreditsWindow = new CreditsWindow();
            return 0;
        }

        /// <summary>
        /// Loads the wizard bitmap from the assembly's embedded resources and returns its GDI
        /// bitmap handle as an int.
        /// </summary>
        public override int LoadBitmap
        {
            get
            {
                string resource = "dalraRa.Reports.res.ReportMainWiz.bmp";
                Bitmap bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream(resource));
                int hbmp = bmp.GetHbitmap().ToInt32();

                return hbmp;
            }
        }

        /// <summary>
        /// Null means the component offers no default item name.
        /// </summary>
        public override string DefaultItemName
        {
            get { return null; }
        }

        #endregion IBACommand and IBAComponent Members

        /// <summary>
        /// Does the follow-up work for a run whose report paths were written to the file at
        /// m_reportsListPath. It reads and deletes that file and then applies export, print and
        /// open like the foreground path, but with no progressor and no join step.
        /// </summary>
        private void OnPostExecute(object self, BAComponentExecutedEventArgs e, IPropertySet resultProperties)
        {
            GPFunctionUtilities.CheckMessages(m_messages);

            //get the list of reports created
            string[] resultReports = null;
            try
            {
                // The list file is deleted right after reading. If reading or deleting fails, the
                // method logs the failure and returns without exporting, printing or opening
                // anything.
                resultReports = File.ReadAllLines(m_reportsListPath);
                File.Delete(m_reportsListPath);
            }
            catch (Exception ex)
            {
                Logger.Trace(string.Format("Could not get reports list: {0}", ex.Message));
                return;
            }

            BAReportItem[] reports = new BAReportItem[resultReports.Length];

            //create report items
            int i;
            // As in the foreground path, items exist only when an action bit is set. Blank lines
            // in the list file leave null slots.
            if (((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionExport) > 0)
                || ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionPrint) > 0)
                || ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionOpen) > 0)
                || ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionJoinDataToBoundary) > 0))
            {
                for (i = 0; i < resultReports.Length; i++)
                {
                    if (resultReports[i] == null || resultReports[i].Length == 0)
                    {
                        reports[i] = null;
                    }
                    else
                    {
                        reports[i] = BAReportItem.Create(resultReports[i]);
                    }
                }
            }

            // The application is looked up here rather than taken from m_application, and it is
            // used as the window owner and message target below.
            IApplication application = Utilities.GetApplicationObject() as IApplication;

            // Same export rules as the foreground path: a missing folder becomes an empty path,
            // and macro or user-info failures are reported while the data export still runs.
            if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionExport) > 0)
            {
                string exportPath = (string)GetProperty("ReportExportPath", resultProperties);
                if (!Directory.Exists(exportPath))
                {
                    exportPath = "";
                }
                int format = (int)GetProperty("ReportExportFormat", resultProperties);
                int dataFormat = (int)GetProperty("ReportExportDataFormat", resultProperties);
                ReportDataExportFormats dataFormatEnum = (ReportDataExportFormats)dataFormat;

                for (i = 0; i < reports.Length; i++)
                {
                    BAReportItem report = reports[i];

                    if (report != null)
                    {
                        ReportTemplateMetadata templateMetadata =
                            ReportFrameworkUtilities.FindReportTemplateMetadata(report.Metadata.Report.TemplateName);
                        try
                        {
                            if (templateMetadata != null)
                            {
                                ReportFrameworkUtilities.ExportReport(report.ReportFilename, exportPath, format, new IntPtr(application.hWnd),
                                    templateMetadata.ExcelMacros, templateMetadata.ExcelMacrosFunctionName, null, false);
                            }
                            else
                            {
                                ReportFrameworkUtilities.ExportReport(report.ReportFilename, exportPath, format, new IntPtr(application.hWnd),
                                    null, null, null, false);
                            }
                        }
                        catch (BAUserInfoException ex)
                        {
                            MsgUtilities.ShowMessage(application, ex.Message, (int)esriBAMessageType.esriBAMsgWarning);
                        }
                        catch (MacrosSecurityException ex)
                        {
                            Utilities.ShowErrorMessage(ex.Message);
                        }

                        ReportFrameworkUtilities.ExportReportData(report.Metadata, resultReports[i], dataFormatEnum, exportPath);
                    }
                }
            }

            // Prints each listed report with the wizard's printer, copy count and collation
            // settings.
            if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionPrint) > 0)
            {
                string printerName = (string)GetProperty("PrinterName", resultProperties);
                bool collated = (bool)GetProperty("CollateCopies", resultProperties);
                short numCopies = (short)GetProperty("NumberOfCopies", resultProperties);
                for (i = 0; i < reports.Length; i++)
                {
                    BAReportItem report = reports[i];

                    if (report != null)
                    {
                        ReportUtilities.PrintReport(report.ReportFilename, printerName, numCopies, collated);

                    }
                }
            }

            // Opening stops at the first report that OpenReportFile reports as not opened.
            if ((m_reportAction & (int)esriBAReportCreationActions.esriBAReportCreationActionOpen) > 0)
            {
                for (i = 0; i < reports.Length; i++)
                {
                    BAReportItem report = reports[i];

                    if (report != null)
                    {
                        if (!ReportUtilities.OpenReportFile(report.ReportFilename, application))
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the action flags and export settings, then builds the GPQuickReports function and
        /// fills each of its parameters from the wizard properties, the trade-area metadata and the
        /// tags set through the properties below.
        /// </summary>
        public void ValidateParameters(IPropertySet resultProperties)
        {
            m_reportAction = (int)GetProperty("ReportCreationActions", resultProperties);
            m_exportPath = (string)GetProperty("ReportExportPath", resultProperties);
            if (!Directory.Exists(m_exportPath))
            {
                m_exportPath = "";
            }
            m_exportFormatIndex = (int)GetProperty("ReportExportFormat", resultProperties);

            // Without trade-area parameters only the three fields above are updated. m_function,
            // m_outParameters and m_boundaryFL keep whatever values they had before.
            if (m_taParam == null)
            {
                return;
            }
            // Every call creates a new function instance. It is marked as invoked from the wizard,
            // does not use the analysis extent, and takes its area description field from
            // m_areaDescTag, which is "AREA_DESC" unless AreaDescTag was set.
            m_function = new GPQuickReports() { InvokedFromWizard = true };
            ((BaseSummReportsGPFunction)(GPQuickReports)m_function).UseAnalysisExtent = false;
            ((BaseSummReportsGPFunction)(GPQuickReports)m_function).AreaDescField = m_areaDescTag;

            BaseGPFunction.GPParametersSupport pSupport = ((BaseGPFunction)m_function).ParamsSupport;

            // m_outParameters is the function's own parameter array, so values set in the loop
            // below are the ones Execute later receives.
            m_outParameters = m_function.ParameterInfo;
            // The trade-area feature class is found in the parameters under m_outFCTag. Its
            // metadata supplies default ID fields whenever the matching tag is empty.
            IFeatureClass pFeatureClass = DBUtilitiesDesktop.GetFeatureClassFromParams(m_taParam, m_outFCTag);
            MetadataValues metadata = new MetadataValues(pFeatureClass);

            // Each parameter is filled by name. A parameter whose name matches no case keeps its
            // default value.
            for (int i = 0; i < m_outParameters.Count; i++)
            {
                IGPParameter outParameter = m_outParameters.get_Element(i) as IGPParameter;
                Utilities.UnwrapGPValue(outParameter.Value);

                switch (outParameter.Name)
                {
                    // With a feature class, the input is the map layer that shows it, and that
                    // layer is kept as m_boundaryFL for fusion runs and the join. Without one, the
                    // input is the path set through InPath.
                    case "InputFeatureLayer":
                        if (pFeatureClass != null)
                        {
                            m_boundaryFL = DBUtilitiesDesktop.FindFeatureLayerByFeatureClass(m_application.Document as IMxDocument, pFeatureClass);

                            GPFunctionUtilities.SetFeatureLayer(m_boundaryFL, outParameter);
                        }
                        else
                        {
                            outParameter.Value.SetAsText(m_resultantPath);
                        }
                        break;
                    case "IDField":
                        // An explicit AreaIDTag wins. Otherwise the metadata's area ID field is
                        // used, or its ID field when that is empty.
                        if (String.IsNullOrEmpty(m_areaIDTag) && pFeatureClass != null && metadata != null)
                        {
                            if (metadata.AreaIDField != string.Empty)
                            {
                                m_areaIDTag = metadata.AreaIDField;
                            }
                            else
                            {
                                m_areaIDTag = metadata.IDField;
                            }
                        }
                        outParameter.Value.SetAsText(m_areaIDTag);
                        break;
                    case "StoreIDField":
                        // The store ID is taken from metadata only when no caller has set
                        // StoreIDTag.
                        if (m_storeIDTag == "" && pFeatureClass != null && metadata != null)
                        {
                            m_storeIDTag = metadata.StoreIDField;
                        }
                        if (m_storeIDTag == "")
                        {
                            try
                            {
                                string value = (string)GetProperty(m_storeIDTag, resultProperties);
                                outParameter.Value.SetAsText(value);
                            }
                            catch
                            {
                            }
                        }
                        if (m_storeIDTag == "" && pFeatureClass != null && metadata != null)
                        {
                            m_storeIDTag = metadata.StoreIDField;
                        }
                        outParameter.Value.SetAsText(m_storeIDTag);
                        break;
                    case "RingIDField":
                        // The ring ID field falls back to the metadata's ring definition field
                        // only when RingIDTag was left empty.
                        if (m_ringIDTag == "" && pFeatureClass != null && metadata != null)
                        {
                            m_ringIDTag = metadata.RingDefField;
                        }
                        outParameter.Value.SetAsText(m_ringIDTag);
                        break;
                    case "ReportTemplates":
                        // Starts from an empty multi-value built from the parameter's data type
                        // and adds one GP string per template before packing it back into the
                        // parameter.
                        IGPMultiValue templates =
                            (IGPMultiValue)pSupport.Name2Parameter("ReportTemplates").DataType.CreateValue("");
                        string[] reportTemplates = (string[])GetProperty("SelectedReportTemplates", resultProperties);

                        List<string> segReportsTemplates, fusionReportTemplates;
                        // The second list that SplitTemplates fills is the one added to this
                        // parameter.
                        RunReportsComponent.SplitTemplates(reportTemplates, out fusionReportTemplates, out segReportsTemplates);

                        var repo = BARepository.Default;
                        var rtf = repo.ReportTemplatesFolder;
                        var tempPath = rtf.Path;

                        for (var i1 = 0; i1 < segReportsTemplates.Count; i1++)
                        {
                            IGPValue value = new GPStringClass();
                            value.SetAsText(segReportsTemplates[i1]);
                            templates.AddValue(value);
                        }

                        pSupport.PackGPValue(templates, "ReportTemplates");
                        break;
                    case "BDSFeatureClass":
                        // Remembered in m_bdsPath because the join step reopens this feature class
                        // to restore field aliases.
                        m_bdsPath = (string)resultProperties.GetProperty("DataLayerPath");
                        pSupport.SetValueAsText("BDSFeatureClass", m_bdsPath);
                        break;
                   case "OutputFolder":
                        // Reports are written to the reports folder of the project named by the
                        // application's project property.
                        var repository = BARepository.Default;
                        var reportsFolder = repository.GetProject(Utilities.GetProjectProperty(m_application)).ReportsFolder;
                        outParameter.Value.SetAsText(reportsFolder.Path);
                        break;
                    case "ReportsOutputReportType":
                        // True selects one combined report. False gives one report per boundary.
                        bool repSingleFile = (bool)GetProperty("RepSingleFile", resultProperties);
                        if (repSingleFile)
                        {
                           pSupport.SetStringValue("ReportsOutputReportType", "SINGLE_REPORT");
                        }
                        else
                        {
                            pSupport.SetStringValue("ReportsOutputReportType", "REPORT_PER_BOUNDARY");
                        }
                        break;
                    case "InsertMap":
                        bool insertMap = (bool)GetProperty("ReportInsertMap", resultProperties);
                        pSupport.SetBoolValue("InsertMap", insertMap);
                        break;
                    case "ReportStyle":
                        outParameter.Value.SetAsText((string)GetProperty("ReportStyle", resultProperties));
                        break;
                    case "ReportFormats":
                        IGPMultiValue formats =
                            (IGPMultiValue)pSupport.Name2Parameter("ReportFormats").DataType.CreateValue("");
                        string[] reportFormats = (string[])GetProperty("ReportFormats", resultProperties);

                        for (int i1 = 0; i1 < reportFormats.Length; i1++)
                        {
                            IGPValue value = new GPStringClass();
                            value.SetAsText(reportFormats[i1]);

                            formats.AddValue(value);
                        }

                        pSupport.PackGPValue(formats, "ReportFormats");
                        break;
                    case "SummarizationOptions":
                        // A summarization choice is honoured only when the feature class has more
                        // than one feature and the choice is one of the three known keywords. For
                        // example, WHOLE_LAYER on a one-feature class becomes INDIVIDUAL_FEATURES.
                        if (pFeatureClass != null && pFeatureClass.FeatureCount(new QueryFilterClass()) > 1)
                        {
                            if ((m_SummarizationOption == "INDIVIDUAL_FEATURES") || (m_SummarizationOption == "WHOLE_LAYER") ||
                                (m_SummarizationOption == "BOTH_FEATURES_AND_LAYER"))
                            {
                                outParameter.Value.SetAsText(m_SummarizationOption);
                            }
                            else
                            {
                                outParameter.Value.SetAsText("INDIVIDUAL_FEATURES");
                            }
                        }
                        else
                        {
                            outParameter.Value.SetAsText("INDIVIDUAL_FEATURES");
                        }
                        break;
                    case "OutputReportsList":
                        // Each call picks a new GUID-named file in the TEMP folder. The function
                        // writes the report list there, and OnPostExecute reads and deletes it.
                        string path = Environment.GetEnvironmentVariable("TEMP");
                        var fileName = Guid.NewGuid().ToString();
                        m_reportsListPath = Path.Combine(path, fileName);
                        pSupport.SetDEFileValue("OutputReportsList", m_reportsListPath);
                        break;
                }
            }
        }

        /// <summary>
        /// The tag setters turn null into an empty string, so the empty checks in
        /// ValidateParameters treat null as "not set" and fall back to metadata.
        /// </summary>
        public string AreaIDTag { set { if (value == null) m_areaIDTag = ""; else m_areaIDTag = value; } }
        public string AreaDescTag { set { if (value == null) m_areaDescTag = ""; else m_areaDescTag = value; } }
        public string StoreIDTag { set { if (value == null) m_storeIDTag = ""; else m_storeIDTag = value; } }
        public string RingIDTag { set { if (value == null) m_ringIDTag = ""; else m_ringIDTag = value; } }
        /// <summary>
        /// Used as the input layer path only when no trade-area feature class is found.
        /// </summary>
        public string InPath { set { m_resultantPath = value; } }

        /// <summary>
        /// ValidateParameters builds the function only when this has been set.
        /// </summary>
        public IArray TAParams { set { m_taParam = value; } }
        public IApplication Application { set { m_application = value; } }
        /// <summary>
        /// Both getters return what the last ValidateParameters call built, and they are null
        /// before any call that had trade-area parameters.
        /// </summary>
        public IArray OutParameters { get { return m_outParameters; } }
        public IGPFunction OutFunction { get { return m_function; } }
        public string MetadataFCTag { set { m_outFCTag = value; } }

        /// <summary>
        /// Maps the enum to the keyword the function expects. Any value other than the three known
        /// ones maps to INDIVIDUAL_FEATURES.
        /// </summary>
        public esriBAReportSummarizationOptions SummarizationOption
        {
            set
            {
                if (value == esriBAReportSummarizationOptions.esriBASummarizationOptionIndivFeatures)
                {
                    m_SummarizationOption = "INDIVIDUAL_FEATURES";
                }
                else if (value == esriBAReportSummarizationOptions.esriBASummarizationOptionFeaturesAndLayer)
                {
                    m_SummarizationOption = "BOTH_FEATURES_AND_LAYER";
                }
                else if (value == esriBAReportSummarizationOptions.esriBASummarizationOptionWholeLayer)
                {
                    m_SummarizationOption = "WHOLE_LAYER";
                }
                else
                {
                    m_SummarizationOption = "INDIVIDUAL_FEATURES";
                }
            }
        }

        #region Private data

        /// <summary>
        /// Collects messages from the GP function. The same instance is passed to every run and
        /// checked after it.
        /// </summary>
        private IGPMessages m_messages = new GPMessagesClass();
        private string m_exportPath = "";
        private string m_resultantPath = "";
        private IArray m_taParam;
        private string m_areaIDTag = "";
        private string m_areaDescTag = "AREA_DESC";
        private string m_storeIDTag = "";
        private string m_ringIDTag = "";
        /// <summary>
        /// Key under which the trade-area parameters hold the output feature class.
        /// </summary>
        private string m_outFCTag = "OutputFeatureClass";
        /// <summary>
        /// Bit flags of esriBAReportCreationActions, read from ReportCreationActions and tested
        /// with bitwise AND throughout.
        /// </summary>
        private int m_reportAction;
        private int m_exportFormatIndex;
        private IArray m_outParameters;
        private IGPFunction m_function;
        /// <summary>
        /// The map layer showing the trade-area feature class. It stays null when no feature class
        /// is found.
        /// </summary>
        private IFeatureLayer m_boundaryFL;
        /// <summary>
        /// Temporary report list path, set while filling OutputReportsList and consumed by
        /// OnPostExecute.
        /// </summary>
        private string m_reportsListPath = string.Empty;
        private string m_bdsPath = string.Empty;

        /// <summary>
        /// Holds one of the three summarization keywords and starts at INDIVIDUAL_FEATURES.
        /// </summary>
        private string m_SummarizationOption = "INDIVIDUAL_FEATURES";

        #endregion
    }
}
