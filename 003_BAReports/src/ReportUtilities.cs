/*
 * Helpers for Business Analyst reports. They open finished report output (PDF, Crystal .rpt, Word,
 * Excel, geodatabase tables) through the shell or viewers, print Crystal reports, back up a report
 * template folder, count business features inside a boundary, and build report image input. They
 * also join report tables onto a boundary layer. JoinReportData chains the joins and then calls
 * SetupFLRender, which sends each renderer to a setup that swaps base field names for names in the
 * joined display feature class. RestoreAliases sets aliases and visibility over that same joined
 * field layout. OpenReportFile routes a request by file extension and report metadata, and falls
 * back to a format chooser dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Collections;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CRAXDRT;
using BAUnmanagedControls;
using BAInterfaces;
using BA9UnmanagedTools;
using dalraRa.Common;
using dalraRa.ReportingCoreBase;
using dalraRa.ReportingRuntime;
using dalraRa.ReportTemplates;
using dalraRa.Repository;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Version;
using IGeometry = ESRI.ArcGIS.Geometry.IGeometry;
using IApplication = ESRI.ArcGIS.Framework.IApplication;
using Path = System.IO.Path;
using ESRI.ArcGIS.ArcMapUI;

namespace dalraRa.Reports
{
    /// <summary>
    /// Holds static members only; the base class supplies helpers such as IsMDBPath.
    /// </summary>
    public sealed class ReportUtilities : ReportFrameworkUtilities
    {
        private const string AREA_ID_FIELDNAME			= "AREA_ID";
		private const string AREA_DESC_FIELDNAME		= "AREA_DESC";

        private const string DEMOG_ID_FIELDNAME         = "DEMOG_ID";
        private const string STORE_ID_FIELDNAME			= "STORE_ID";
		private const string STORE_NAME_FIELDNAME		= "STORE_NAME";
		/// <summary>
		/// Used by JoinReportData as the key field of each appended table.
		/// </summary>
		private const string RING_ID_FIELDNAME			= "RING";

		private const int DEMOG_FIELD_PRECISION = 20;
		private const int DEMOG_FIELD_SCALE = 3;
        private const int MAX_FIELD_FOR_TABLE = 249;

		/// <summary>
		/// The private constructor stops instances from being created; every member is static.
		/// </summary>
		private ReportUtilities()	{}

        /// <summary>
        /// Win32 ShellExecute. By the documented convention a return value of 32 or less means
        /// failure, and both wrappers below check for that. A show flag of 1 is SW_SHOWNORMAL.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        extern static IntPtr ShellExecute(
                IntPtr hWndMain, string lpOperation, string lpFile,
                string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// fname is a path without an extension. The method probes for .doc, .xls and .pdf siblings
        /// and pre-ticks the chooser for each one found. It returns silently when none exist. After
        /// OK it opens every format still ticked. For example, if only "Sales.pdf" exists, only the
        /// Adobe option starts ticked.
        /// </summary>
        public static void OpenAdditionalReport(string fname)
        {
            SwitchAdditionalReportFormats switchWindow = new SwitchAdditionalReportFormats();

            bool doc = File.Exists(fname + ".doc");
            bool xls = File.Exists(fname + ".xls");
            bool adb = File.Exists(fname + ".pdf");

            if (doc)
                switchWindow.WordFormat = true;
            if (xls)
                switchWindow.ExcelFormat = true;
            if (adb)
                switchWindow.AdobeFormat = true;

            if (!doc && !xls && !adb)
                return;

            // The flags are read back after the dialog closes, so the user can untick formats that
            // were pre-ticked.
            DialogResult res = switchWindow.ShowDialog(ArcGIS.Window);
            if (res == DialogResult.OK)
            {
                if (switchWindow.AdobeFormat)
				{
					ShellExecute (IntPtr.Zero, ReportShellAction.OpenAction, fname + ".pdf");
					ShellExecute (IntPtr.Zero, ReportShellAction.OpenAction, fname + ".pdf");
				}

                if (switchWindow.ExcelFormat)
                    ShellExecute (IntPtr.Zero, ReportShellAction.OpenAction, fname + ".xls");

                if (switchWindow.WordFormat)
                    ShellExecute (IntPtr.Zero, ReportShellAction.OpenAction, fname + ".doc");
            }
        }

        /// <summary>
        /// Splits fileName into a workspace folder and a table name. For example,
        /// "C:\d\out.gdb\Summary" gives workspace "C:\d\out.gdb" and table "Summary". Paths the
        /// base class recognises as .mdb open as a personal geodatabase; every other path opens as
        /// a file geodatabase.
        /// </summary>
        public static void OpenTable(String fileName, IApplication application)
        {
            ITable table;

            String path = Path.GetDirectoryName(fileName);
            String name = Path.GetFileNameWithoutExtension(fileName);

            if (ReportFrameworkUtilities.IsMDBPath(fileName))
            {
                IFeatureWorkspace workspace = (IFeatureWorkspace)Common.DBUtilities.OpenWorkspace(path, Common.DBUtilities.WorkspaceType.PersonalGeodatabase);
                table = workspace.OpenTable(name);
            }
            else
            {
                IFeatureWorkspace workspace = (IFeatureWorkspace)Common.DBUtilities.OpenWorkspace(path, Common.DBUtilities.WorkspaceType.FileGeodatabase);
                table = workspace.OpenTable(name);
            }

            //Don't need any cursor-specific methods, so just a synonymous ITableWindow will work
            ITableWindow tableWindow = new TableWindowClass();
            tableWindow.Application = application;
            tableWindow.Table = table;
            tableWindow.ShowAliasNamesInColumnHeadings = true;
            // Selecting rows in the window triggers no action on the map.
            tableWindow.TableSelectionAction = ESRI.ArcGIS.GeoDatabaseUI.esriTableSelectionActions.esriDoNothing;
            tableWindow.Show(true);
        }

		/// <summary>
		/// Builds a per-template summary name. For example, (3, "POP") gives "f3_POP".
		/// OrigCalcSumName reverses this.
		/// </summary>
		internal static string CalcSummName(int templateIndex, string valueName)
		{
            return string.Format("f{0}_{1}", templateIndex, valueName);
		}

        /// <summary>
        /// Strips one leading "f&lt;n&gt;_" prefix, for n from 0 to 99, from the original input.
        /// "f3_POP" gives "POP", and "f10_POP" matches only "f10_". The result of "f1_f2_X" is
        /// "f2_X". Inputs with no matching prefix, including index 100 or above, come back
        /// unchanged.
        /// </summary>
        internal static string OrigCalcSumName(String sumName)
        {
            String result = sumName;
            for (int count = 0; count < 100; count++)
            {
                String prefix = String.Format("f{0}_", count);
                if (sumName.IndexOf(prefix) == 0)
                    result = sumName.Substring(prefix.Length, sumName.Length - prefix.Length);
            }

            return result;
        }

        /// <summary>
        /// Get number of features in the business analyst layer within the boundary layer
        /// </summary>
        /// <param name="boundaryLayer">Boundary layer</param>
        /// <param name="busLayer">Business layer</param>
        /// <returns>Number of features</returns>
        public static int GetBusRepEstimatedNumFeat(IFeatureLayer boundaryLayer, IFeatureLayer busLayer)
        {
            // A business layer with no feature class behind it is rejected before any filter is
            // built.
            if (busLayer.FeatureClass == null)
            {
                throw new BAException("Invalid Business Layer");
            }

            IGeoFeatureLayer busGFL = busLayer as IGeoFeatureLayer;

            IQueryFilter qf = null;
            // With a boundary layer, the search area is the boundary feature class extent. If an
            // analysis extent is set, the area is cut down to that extent's envelope after
            // projecting it into the boundary's spatial reference. IndexIntersects tests against
            // the spatial index only, so the count is an envelope-based estimate.
            if (boundaryLayer != null)
            {
                ISpatialFilter sf = new SpatialFilterClass();
                qf = sf;

                IGeometry analysisExtent = Utilities.GetCurrentAnalysisExtent();
                IEnvelope analysisEnvelope = analysisExtent == null ? null : analysisExtent.Envelope;

                IEnvelope pEnv = (boundaryLayer.FeatureClass as IGeoDataset).Extent;
                if (analysisEnvelope != null)
                {
                    analysisEnvelope.Project(pEnv.SpatialReference);
                    pEnv.Intersect(analysisEnvelope); 
                }

                sf.Geometry = pEnv;

                sf.GeometryField = busGFL.DisplayFeatureClass.ShapeFieldName;
                sf.SpatialRel = esriSpatialRelEnum.esriSpatialRelIndexIntersects;
            }
            else
                qf = new QueryFilterClass();

            // Only the ObjectID is fetched, because the features are counted and never read.
            qf.SubFields = busGFL.DisplayFeatureClass.OIDFieldName;

            int numFeat = 0;

            // A recycling cursor is enough, since no feature is kept after NextFeature moves on.
            IFeatureCursor resCur = busGFL.SearchDisplayFeatures(qf, true);
            IFeature resFeat = resCur.NextFeature();
            while (resFeat != null)
            {
                numFeat++;

                resFeat = resCur.NextFeature();
            }

            return numFeat;
        }

        /// <summary>
        /// Single-boundary form. It wraps the boundary and its data in one-element collections. The
        /// analysis extent comes from the geoprocessing environment only when useAnalysisExtent is
        /// set; otherwise it is null. The method then calls the collection overload with the active
        /// view's focus map.
        /// </summary>
        internal static void CreateReportImages(IPageLayout pageLayout, IActiveView activeView, IBoundaryInfo boundary, IReportMetadata reportMeta, ReportTemplateMetadata templateMeta, BoundaryData boundaryData, IGPEnvironmentManager envMgr, bool useAnalysisExtent)
        {
            //Create the report images
            BoundaryInfoCollection boundaryCol = new BoundaryInfoCollection();
            boundaryCol.Add(boundary);
            BoundaryData[] boundaryDatas = new BoundaryData[]{boundaryData};
            IGeometry analysisExtent = null;
            if (useAnalysisExtent)
            {
                analysisExtent = Utilities.GetAnalysisExtent(envMgr);
            }
            CreateReportImages(pageLayout, activeView.FocusMap, boundaryCol, reportMeta, templateMeta, boundaryDatas, analysisExtent);
        }

        /// <summary>
        /// Leaves backupDirectory null and does nothing when the target folder is missing or empty.
        /// Backups go under the repository report templates path with "_backup" appended. The first
        /// free subfolder is used: "&lt;name&gt;", then "&lt;name&gt;_backup1",
        /// "&lt;name&gt;_backup2", and so on. TrimEnd lets "...\Sales\" still yield the name
        /// "Sales".
        /// </summary>
        internal static void BackupReportTemplate(string targetDirectory, out string backupDirectory)
        {
            backupDirectory = null;
            if (!Directory.Exists(targetDirectory) || Win32.PathIsDirectoryEmpty(targetDirectory))
                return;

            var backupRoot = BARepository.Default.ReportTemplatesFolder.Path + "_backup";
            int count = 1;
            string reportName = Path.GetFileName(targetDirectory.TrimEnd('\\'));
            backupDirectory = Path.Combine(backupRoot, reportName);
            while (Directory.Exists(backupDirectory))
            {
                backupDirectory = Path.Combine(backupRoot, reportName + "_backup" + count);
                count++;
            }

            // These core template files are moved out of the target. Static images listed in the
            // template metadata are copied and stay in place.
            string[] files = { @"report.xml", @"metadata.xml", @"calc_summs.bds", @"objects.xml", @"ReportTemplate.rpt" };

            var images = new List<string>();
            try
            {
                // If the metadata cannot be read, the error is swallowed and only the core files
                // are backed up.
                var meta = FusionReportMeta.Deserialize(new FileBasedFileContainer(targetDirectory), null);
                foreach (var image in meta.StaticImages)
                    images.Add(image.Name);
            }
            catch
            {
            }

            if (!Directory.Exists(backupDirectory))
                Directory.CreateDirectory(backupDirectory);

            // Core files are tagged Move=true and images Move=false. Missing sources are skipped.
            // The destination folder is created per file, so names with subfolder parts land in
            // matching subfolders.
            foreach (var f in files.Select(f => new { FileName = f, Move = true }).Concat(images.Select(f => new { FileName = f, Move = false })))
            {
                var srcPath = Path.Combine(targetDirectory, f.FileName);
                if (!File.Exists(srcPath))
                    continue;

                var dstPath = Path.Combine(backupDirectory, f.FileName);
                var dstDir = Path.GetDirectoryName(dstPath);
                if (!Directory.Exists(dstDir))
                    Directory.CreateDirectory(dstDir);
                try
                {
                    if (f.Move)
                        File.Move(srcPath, dstPath);
                    else
                        File.Copy(srcPath, dstPath);
                }
                catch
                {
                    try
                    {
                        File.Copy(srcPath, dstPath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Uses Crystal Reports to print the reports given a local filePath to the report file.  
        /// </summary>
        /// <param name="reportFilePath">File path to the report file</param>
        /// <param name="printerName">Name of the printer to print to. Should the Machine's Default or Previous be used pass null</param>
        public static void PrintReport(string reportFilePath, string printerName, short numberOfCopies, bool collateCopies)
        {
            // Create an instance of the Crystal Reports viewer that will control the report file
            Logger.Trace("Entering PrintReport for " + reportFilePath, "dalraRa.Reports", TraceLevel.Verbose);
            var cr = CreateCrystalApplication();
            // Opens a temporary copy of the report rather than the file itself.
            var crctrl = (Report)cr.OpenReport(reportFilePath, CROpenReportMethod.crOpenReportByTempCopy);
            Logger.Trace("Report opened OK", "dalraRa.Reports", TraceLevel.Verbose);
            if (printerName== null || printerName== string.Empty)
            {
                Logger.Trace("No report settings, will get default", "dalraRa.Reports", TraceLevel.Verbose);
                printerName = GetDefaultPrinterName();
                Logger.Trace("Default printer name: " + printerName, "dalraRa.Reports", TraceLevel.Verbose);
            }

            if (numberOfCopies == 0)
            {
                numberOfCopies = 1;
            }

            //Set the printer name
            if (printerName != null && printerName.Length > 0)
            {
                Logger.Trace("Getting printer info", "dalraRa.Reports", TraceLevel.Verbose);
                string driveName, printerDeficeName, portName;
                IBA9PrinterInfoProvider prnInfoProvider = new BA9PrinterInfoProviderClass();
                prnInfoProvider.GetPrinterInfo(printerName, out driveName, out printerDeficeName, out portName);

                // The printer info provider is released as soon as the three names have been read.
                ComRegistry.ReleaseComObject(prnInfoProvider);

                Logger.Trace("driveName: " + driveName + " pritnerDeficeName: " + printerDeficeName + " portName: " + portName, "dalraRa.Reports", TraceLevel.Verbose);
                crctrl.MorePrintEngineErrorMessages = true;                
                crctrl.SelectPrinter(driveName, printerDeficeName, portName);

                Logger.Trace("Before PrintOut", "dalraRa.Reports", TraceLevel.Verbose);
                // A single copy uses the two-argument PrintOut, so collateCopies only matters for
                // two or more copies. False means the user gets no print dialog.
                if (numberOfCopies == 1)
                {
                    crctrl.PrintOut(false, numberOfCopies);
                }
                else
                {
                    crctrl.PrintOut(false, numberOfCopies, collateCopies);
                }
                Logger.Trace("After PrintOut", "dalraRa.Reports", TraceLevel.Verbose);

            }
            else
            {
                Logger.Trace("!!!Before printing out Using default rpt printer !!!!", "dalraRa.Reports", TraceLevel.Verbose);
                crctrl.PrintOut(false);
                Logger.Trace("!!!After printing out Using default rpt printer !!!!", "dalraRa.Reports", TraceLevel.Verbose );
            }

            ComRegistry.ReleaseComObject(crctrl);
            ComRegistry.ReleaseComObject(cr);
        }

        /// <summary>
        /// Assigns each installed printer in turn to one PrinterSettings and returns the first one
        /// that reports IsDefaultPrinter. It returns "" when no printers are installed or none is
        /// the default. PrintReport then falls back to the report's saved printer.
        /// </summary>
        public static string GetDefaultPrinterName()
        {
            Logger.Trace("Entering GetDefaultPrinterName", "dalraRa.Reports", TraceLevel.Verbose);
            PrinterSettings printsets = new PrinterSettings();

            PrintDocument fDoc = new PrintDocument();
            foreach (String printername in PrinterSettings.InstalledPrinters)
            {
                Logger.Trace("Checking printer: " + printername, "dalraRa.Reports", TraceLevel.Verbose);
                printsets.PrinterName = printername;
                if (printsets.IsDefaultPrinter)
                {
                    Logger.Trace("It's him - get it...", "dalraRa.Reports", TraceLevel.Verbose);
                    return printername;
                }
                else
                {
                    Logger.Trace("Not our guy...", "dalraRa.Reports", TraceLevel.Verbose);
                }
            }
            return "";
        }


        /// <summary>
        /// First removes all existing joins, then joins each table in turn. The table's RING field
        /// is matched to the layer's area-ID field, keeping matching rows only. After each join the
        /// display table is read again, so the next join chains onto the joined result. Finally the
        /// renderer fields are remapped to the joined names.
        /// </summary>
        public static void JoinReportData(IFeatureLayer FL, string boundAreaIDField, IEnumerable<ITable> dataForAppending)
        {
            IGeoFeatureLayer fl = (IGeoFeatureLayer)FL;
            IDisplayTable dt = (IDisplayTable)FL;
            IDisplayRelationshipClass dr = (IDisplayRelationshipClass)FL;
            dr.DisplayRelationshipClass(null, esriJoinType.esriLeftOuterJoin);
            var fc = (IFeatureClass)dt.DisplayTable;
            // The area-ID index is taken once, from the unjoined display class. The key field must
            // therefore keep that position in each joined class, where its name is read again on
            // every pass.
            int FLAreaIDindex = fl.DisplayFeatureClass.FindField(boundAreaIDField);

            IMemoryRelationshipClassFactory factory = new MemoryRelationshipClassFactory();
            IRelationshipClass rc;
            string name, alias;
            foreach (ITable appendingTable in dataForAppending)
            {
                name = fc.Fields.get_Field(FLAreaIDindex).Name;
                alias = RING_ID_FIELDNAME;

                rc = factory.Open("TableToLayer", (IObjectClass)appendingTable, alias, fc, name, "forward", "forward",
                                  esriRelCardinality.esriRelCardinalityOneToMany);

                dr.DisplayRelationshipClass(rc, esriJoinType.esriLeftInnerJoin);
                // Re-reading the layer, display table and feature class here is what lets the next
                // table join onto the output of this join.
                FL = (IFeatureLayer)dr;
                dt = (IDisplayTable)FL;
                fc = (IFeatureClass)dt.DisplayTable;
            }

            // Renderer field names must be updated because the display feature class field names
            // differ after joining.
            SetupFLRender(FL);
        }

        /// <summary>
        /// Acts only on layers whose metadata LayerType is "Trade Area Layer" or "Analysis Layer".
        /// It writes the layer to TradeArea.lyr or Analysis.lyr beside its workspace. For file
        /// geodatabase and SDE workspaces that is the parent folder of PathName. For a personal
        /// geodatabase it is the folder of the .mdb file, or PathName itself when that is not a
        /// file. For example, "C:\p\ta.gdb" gives "C:\p\TradeArea.lyr". Errors in this branch are
        /// swallowed.
        /// </summary>
        public static void ReSaveLyrFile(IFeatureLayer FL)
        {
            var mdt = Common.UtilitiesDesktop.GetMetadata(FL);
            var pFeatClass = FL.FeatureClass;
            if (mdt != null)
            {
                string layerType = "";
                try
                {
                    IXmlPropertySet2 propSet = (IXmlPropertySet2)mdt.Metadata;
                    layerType = propSet.SimpleGetProperty("Esri/BusinessAnalyst/LayerType");
                    if (layerType == "Trade Area Layer" || layerType == "Analysis Layer")
                    {
                        IWorkspace ws = ((IDataset) pFeatClass).Workspace;
                        ws.WorkspaceFactory.GetClassID();
                        if (ws != null)
                        {
                            WorkspaceTypeEx wstype = Common.DBUtilities.GetWorkspaceType(pFeatClass as IDataset);
                            string fdname = "";
                            string pathname = ws.PathName;

                            switch (wstype)
                            {
                                case WorkspaceTypeEx.FileGDB:
                                case WorkspaceTypeEx.SDE:
                                    fdname = Path.GetDirectoryName(pathname);
                                    break;
                                case WorkspaceTypeEx.PersonalGDB:
                                    if (File.Exists(pathname))
                                        fdname = Path.GetDirectoryName(pathname);
                                    else
                                        fdname = pathname;

                                    break;
                                default:
                                    fdname = pathname;
                                    break;
                            }
                            if (fdname != "")
                            {

                                string fname = layerType == "Trade Area Layer" ? "TradeArea.lyr" : "Analysis.lyr";
                                string fFullName = Path.Combine(fdname, fname);
                                // Any old .lyr file is deleted first. If the delete fails, the
                                // save is still attempted.
                                if (File.Exists(fFullName))
                                {
                                    try
                                    {
                                        File.Delete(fFullName);
                                    }
                                    catch
                                    {}
                                }
                                try
                                {
                                    Common.DBUtilities.SaveLayerFile(FL, fFullName);
                                }
                                catch
                                {}
                            }
                        }
                    }
                }
                catch{}
            }

        }

        /// <summary>
        /// Sets aliases on the boundary layer's field infos. Base fields get their own alias, or
        /// their name when the alias is blank. Joined fields follow the base fields by index. Their
        /// qualified name is cut after the first dot, so "Demog.POP" becomes "POP", and a name with
        /// no dot stays whole. An alias then comes from dataFL's matching field, else from
        /// name2alias. A field with neither is hidden.
        /// </summary>
        public static void RestoreAliases(IFeatureLayer boundaryFL, IFeatureLayer dataFL, IDictionary<string, string> name2alias)
        {
            IGeoFeatureLayer boundGFL = (IGeoFeatureLayer)boundaryFL;

            int boundaryLayerFieldsCount = boundGFL.FeatureClass.Fields.FieldCount;
            int displayFieldsCount = boundGFL.DisplayFeatureClass.Fields.FieldCount;
            ITableFields dataFields = (ITableFields)dataFL;
            ITableFields boundFields = (ITableFields)boundaryFL;

            for (int i = 0; i < boundaryLayerFieldsCount; i++)
            {
                String fielAlias = boundGFL.FeatureClass.Fields.get_Field(i).AliasName;
                if (fielAlias == "")
                {
                    fielAlias = boundGFL.FeatureClass.Fields.get_Field(i).Name;
                }
                boundFields.get_FieldInfo(i).Alias = fielAlias;
            }

            for (int i = boundaryLayerFieldsCount; i < displayFieldsCount; i++)
            {
                String LocalField = boundGFL.DisplayFeatureClass.Fields.get_Field(i).Name;
                int point = LocalField.IndexOf(".");
                LocalField = LocalField.Substring(point + 1, LocalField.Length - point - 1);

                var ind = dataFL != null ? dataFL.FeatureClass.Fields.FindField(LocalField) : -1;
                if (ind >= 0)
                {
                    var alias = dataFields.get_FieldInfo(ind).Alias;
                    if (alias == "")
                    {
                        alias = dataFL.FeatureClass.Fields.get_Field(ind).Name;
                    }
                    boundFields.get_FieldInfo(i).Alias = alias;
                }
                else
                {
                    bool applied = false;
                    string alias;
                    if (name2alias != null && name2alias.TryGetValue(LocalField, out alias))
                    {
                        boundFields.get_FieldInfo(i).Alias = alias;
                        applied = true;
                    }

                    if (!applied)
                        boundFields.get_FieldInfo(i).Visible = false;
                }
            }
        }

        /// <summary>
        /// Handles OpenAction only; any other action does nothing. The ArcGIS main window is the
        /// parent. A shell return value below 32 is raised as a BAGPUserInfoException carrying the
        /// file path.
        /// </summary>
        public static void ShellExecute(IApplication application, ReportShellAction action, string reportFilePath)
        {
            switch (action)
            {
                case ReportShellAction.OpenAction:
                    if (ShellExecute(new IntPtr(application.hWnd), "open", reportFilePath, "", "", 1).ToInt32() < 32)
                        throw new BAGPUserInfoException(80287, null, reportFilePath);
                    break;
            }
        }

        /// <summary>
        /// Same as the IApplication form, but takes a raw window handle; callers here pass
        /// IntPtr.Zero for no parent.
        /// </summary>
        public static void ShellExecute(IntPtr hWnd, ReportShellAction action, string reportFilePath)
        {
            switch (action)
            {
                case ReportShellAction.OpenAction:
                    if (ShellExecute(hWnd, "open", reportFilePath, "", "", 1).ToInt32() < 32)
                        throw new BAGPUserInfoException (80287, null, reportFilePath);
                    break;
            }
        }

        /// <summary>
        /// An existing .pdf opens directly. Otherwise metadata comes from ReportMetadata.xml in the
        /// same folder, or else from the folder itself. When filename is missing, the metadata's
        /// report file in that folder is used instead. Any exception is logged, and the method
        /// returns false.
        /// </summary>
        public static bool OpenReportFile(String filename, IApplication application)
        {
            try
            {
                if (File.Exists(filename) && string.Equals(Path.GetExtension(filename), ".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    OpenReportFileExactly(filename);
                    return true;
                }

                IReportMetadata metadata;
                if (File.Exists(Path.Combine(Path.GetDirectoryName(filename), "ReportMetadata.xml")))
                    metadata = ReportMetadata.DeserializeFromFile(Path.Combine(Path.GetDirectoryName(filename), "ReportMetadata.xml"));
                else
                    metadata = ReportMetadata.Deserialize(Path.GetDirectoryName(filename));
                
                String subtitle = metadata.SubTitle;
                // An empty subtitle falls back to the template name; the viewer caption is
                // "subtitle - title".
                if ((subtitle == null) || (subtitle == String.Empty))
                    subtitle = metadata.Report.TemplateName;

                if (!File.Exists(filename))
                    filename = Path.Combine ( Path.GetDirectoryName(filename), metadata.Report.FileName);

                if (File.Exists(filename))
                {
                    //Crystal report?
                    String extension = Path.GetExtension(filename).ToLower();

                    // .rpt files open in the Crystal viewer; any other existing file goes to the
                    // ReportMetadata overload.
                    if (extension == ".rpt")
                    {
                        var reportsViewer = new BAReportsViewerClass();
                        reportsViewer.OpenReport(filename, subtitle + " - " + metadata.Report.Title);
                    }
                    else
                        return OpenReportFile((ReportMetadata)metadata);
                }
                else
                {
                    // When no report file exists, sub items decide what the chooser offers: XLS
                    // documents enable Excel, and GDB or MDB feature classes enable Table.
                    if (metadata.SubItemInfos.Count > 0)
                    {
                        SwitchAdditionalReportFormats switchWindow = new SwitchAdditionalReportFormats();

                        if (filename != null)
                        {
                            if (File.Exists(filename))
                                switchWindow.CrystalFormat = true;
                        }

                        var subitems = metadata.SubItemInfos;

                        for (int i = 0; i < subitems.Count; i++ )
                        {
                            var subitem = subitems.get_item(i);
                            if (subitem.Type == BAInterfaces.esriBAExtType.BAExtXLSDocument)
                                switchWindow.ExcelFormat = true;
                            else if (subitem.Type == BAInterfaces.esriBAExtType.BAExtGDBFeatureClass || subitem.Type == BAInterfaces.esriBAExtType.BAExtMDBFeatureClass)
                                switchWindow.TableFormat = true;
                        }

                        if (switchWindow.ShowDialog() == DialogResult.OK)
                        {
                            if (switchWindow.CrystalFormat)
                            {
                                var reportsViewer = new BAReportsViewerClass();
                                reportsViewer.OpenReport(filename, subtitle + " - " + metadata.Report.Title);
                            }
                            
                            subitems = metadata.SubItemInfos;
                            for (int i = 0; i < subitems.Count; i++ )
                            {
                                var subitem = subitems.get_item(i);
                                // After OK, every XLS sub item opens through the shell when Excel
                                // is ticked. Every feature class sub item opens in a table window
                                // when Table is ticked.
                                if (subitem.Type == BAInterfaces.esriBAExtType.BAExtXLSDocument && switchWindow.ExcelFormat)
                                    ShellExecute(IntPtr.Zero, ReportShellAction.OpenAction, subitem.FileName);
                                else if ((subitem.Type == BAInterfaces.esriBAExtType.BAExtGDBFeatureClass
                                    || subitem.Type == BAInterfaces.esriBAExtType.BAExtMDBFeatureClass)
                                    && switchWindow.TableFormat)
                                {
                                    OpenTable (subitem.FileName, application);
                                }
                            }
                            
                        }
                    }
                    else
                        OpenAdditionalReport (filename);
                }
            }
            catch (Exception ex)
            {
                Common.Logger.Trace(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the item has no metadata. With no exported reports, it opens by the
        /// item's file name using the ArcGIS application; otherwise it hands off to the metadata
        /// overload.
        /// </summary>
        public static bool OpenReportFile(BAReportItem reportItem)
        {
            ReportMetadata reportMeta = reportItem.Metadata;
            if (reportMeta == null)
                return false;
            else
            {
                if (reportMeta.ExportedReports.Count == 0)
                    return OpenReportFile(reportItem.ReportFilename, ArcGIS.Application);

                return OpenReportFile(reportMeta);
            }
        }

		/// <summary>
		/// Any failure is ignored, including a layer that is not an IGeoFeatureLayer, and leaves
		/// the renderer as it was.
		/// </summary>
		public static void SetupFLRender(IFeatureLayer fl)
		{
		    try
		    {
                IGeoFeatureLayer glf = fl as IGeoFeatureLayer;
                IFeatureRenderer rend = glf.Renderer;

                SetupRenderer(rend, fl, glf);

		    }
		    catch
		    {
		        
		    }
        }

        /// <summary>
        /// Checks each renderer interface on its own rather than as an else-if chain, so a renderer
        /// that implements several of them gets every matching setup. Null renderers are skipped.
        /// </summary>
        private static void SetupRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            if (rend == null)
                return;

            if (rend is IChartRenderer)
                SetupChartRenderer(rend, fl, gfl);

            if (rend is IClassBreaksRenderer)
                SetupClassBreaksRenderer(rend, fl, gfl);

            if (rend is IDotDensityRenderer)
                SetupDotDensityRenderer(rend, fl, gfl);

            if (rend is IUniqueValueRenderer)
                SetupUniqueValueRenderer(rend, fl, gfl);

            if (rend is IProportionalSymbolRenderer)
                SetupProportionalSymbolRenderer(rend, fl, gfl);

            if (rend is IBivariateRenderer)
                SetupBivariateRenderer(rend, fl, gfl);

            if (rend is IScaleDependentRenderer)
                SetupScaleDependentRenderer(rend, fl, gfl);
        }

        /// <summary>
        /// For each renderer field, finds its index in the base feature class and writes in the
        /// display class field name at the same index. For example, base "POP" at index 5 becomes
        /// display field 5. Names not found in the base class are left unchanged. This serves chart
        /// and dot density renderers.
        /// </summary>
        private static void SetMultipleFieldsRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            IRendererFields rendFields = rend as IRendererFields;

            for (int i = 0; i < rendFields.FieldCount; i++)
            {
                String baseFieldName = rendFields.get_Field(i);

                int fieldIndex = fl.FeatureClass.Fields.FindField(baseFieldName);
                String newFieldName = "";

                if (fieldIndex != -1)
                {
                    newFieldName = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;

                    rendFields.set_Field(i, newFieldName);
                }
            }
        }

        private static void SetupChartRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            SetMultipleFieldsRenderer(rend, fl, gfl);
        }

        private static void SetupDotDensityRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            SetMultipleFieldsRenderer(rend, fl, gfl);
        }

        /// <summary>
        /// Remaps the single classification field using the same index match as
        /// SetMultipleFieldsRenderer.
        /// </summary>
        private static void SetupClassBreaksRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            IClassBreaksRenderer cbRend = rend as IClassBreaksRenderer;

            String baseFieldName = cbRend.Field;

            int fieldIndex = fl.FeatureClass.Fields.FindField(baseFieldName);
            String newFieldName = "";

            if (fieldIndex != -1)
            {
                newFieldName = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;

                cbRend.Field = newFieldName;
            }
        }

        /// <summary>
        /// Remaps each unique-value field by index. Names not found in the base class stay as they
        /// are.
        /// </summary>
        private static void SetupUniqueValueRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            IUniqueValueRenderer uvRend = rend as IUniqueValueRenderer;

            for (int i = 0; i < uvRend.FieldCount; i++)
            {
                String baseFieldName = uvRend.get_Field(i);

                int fieldIndex = fl.FeatureClass.Fields.FindField(baseFieldName);
                String newFieldName = "";

                if (fieldIndex != -1)
                {
                    newFieldName = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;

                    uvRend.set_Field(i, newFieldName);
                }
            }
        }

        /// <summary>
        /// Remaps the single proportional-symbol field by index.
        /// </summary>
        private static void SetupProportionalSymbolRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            IProportionalSymbolRenderer pRend = rend as IProportionalSymbolRenderer;

            String baseFieldName = pRend.Field;

            int fieldIndex = fl.FeatureClass.Fields.FindField(baseFieldName);
            String newFieldName = "";

            if (fieldIndex != -1)
            {
                newFieldName = gfl.DisplayFeatureClass.Fields.get_Field(fieldIndex).Name;

                pRend.Field = newFieldName;
            }
        }

        /// <summary>
        /// Remaps both child renderers recursively, each with its own type dispatch.
        /// </summary>
        private static void SetupBivariateRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            IBivariateRenderer bRend = rend as IBivariateRenderer;

            SetupRenderer(bRend.MainRenderer, fl, gfl);
            SetupRenderer(bRend.VariationRenderer, fl, gfl);
        }

        /// <summary>
        /// Remaps each scale range's renderer recursively. Children that are not IFeatureRenderer
        /// cast to null, and SetupRenderer skips them.
        /// </summary>
        private static void SetupScaleDependentRenderer(IFeatureRenderer rend, IFeatureLayer fl, IGeoFeatureLayer gfl)
        {
            IScaleDependentRenderer scaleRend = rend as IScaleDependentRenderer;

            for (int i = 0; i < scaleRend.RendererCount; i++)
            {
                SetupRenderer(scaleRend.get_Renderer(i) as IFeatureRenderer, fl, gfl);
            }
        }
    }
}
