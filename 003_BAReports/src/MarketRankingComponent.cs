/*
 * Adds a "Rank Markets" entry to a reports and analyses wizard, collects the user's choices
 * through its wizard pages and runs the market ranking geoprocessing tool with them. Execute reads
 * the collected values from a property set, clears any earlier analysis item or report folder of
 * the same name, and maps the values onto the tool's named parameters. It then validates and runs
 * the tool, saves and shows the output layer, and exports, prints or opens the report as the
 * action flags ask. On failure, DeleteOutput removes partial output. Init must run first, since it
 * sets up the application and the wizard page chain.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;

using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

using dalraRa.Repository;
using dalraRa.Common;
using dalraRa.ReportingRuntime;
using dalraRa.GpFunctions;
using BACommonInterfacesLib;
using ESRI.ArcGIS.Version;

namespace dalraRa.Reports
{
    /// <summary>
    /// Exposed to COM under a fixed GUID so the host can create it. RegisterFunction places it in a
    /// component category when the assembly is registered.
    /// </summary>
    [ComVisible(true)]
    [Guid("3A07E5E7-4771-4ac8-8617-902268BAC2D1")]
    public class MarketRankingComponent : BaseReportsComponent
    {
        #region class members
        /// <summary>
        /// Category, name, subcategory and parent GUID are returned unchanged by the matching
        /// override properties near the end of the class.
        /// </summary>
        public const string CATEGORY = "Analyses";
        public const string NAME = "Rank Markets";
        public const string SUBCATEGORY = "Market Analysis";
        public const string PGUID = "306E31F8-6C62-4290-989D-4DFB38E99426";
        public Bitmap bmp;
        public Bitmap largeBmp;

        /// <summary>
        /// Write-only switch read by Init. When it is left at its default of true, the pages get
        /// the generic wizard caption instead of CAPTION.
        /// </summary>
        public bool FromWizard
        {
            set { m_fromWizard = value; }
        }
        protected bool m_fromWizard = true;

        /// <summary>
        /// Returned by the Index override. It is a public field, so other code can change it after
        /// construction.
        /// </summary>
        public uint INDEX = 10;
        public string CAPTION = "Rank Markets";
        public string HINT = "";

        /// <summary>
        /// Builds HINT from localized strings and the current dataset, and replaces CAPTION with
        /// its localized text; the literal initializers above hold only until this runs.
        /// </summary>
        public MarketRankingComponent()
        {
            if (DatasetUtilities.IsDatasetAvailable)
            {
                HINT = string.Format(RMW.GetStr("IDS_REPORT_MARKET_RANKING_HINT", typeof(SpecialReportsPage)),
                                     DatasetUtilities.ReadSegmentationUIValue("IDS_POSTAL_CODE_TITLE_2_PLURAR"),
                                     DatasetUtilities.ReadSegmentationUIValue("IDS_EXAMPLE_STATE_NAME_IN_MARKET_RANKING_REPORT_HINT"));

                // A hint stored on the dataset's market ranking subtask, when it is present and
                // non-empty, replaces the formatted default.
                BACommonInterfacesLib.IDSTask repTask = DatasetUtilities.CurrentDataset.Tasks.FindTaskByType("Reports");
                if (repTask != null)
                {
                    BACommonInterfacesLib.IDSTask markRankTask = repTask.SubTasks.FindTaskByID("Reports.MarketRankingReport");
                    string thesisHint = "";
                    // Any failure here leaves thesisHint empty, so the formatted hint is kept.
                    // This includes a missing subtask, where markRankTask is null and the call
                    // throws inside this try.
                    try
                    {
                        thesisHint = markRankTask.SimpleProperties.GetValueByName("SpecialReportsPage.MRHINT");
                    }
                    catch
                    {
                    }

                    if (thesisHint != "")
                    {
                        HINT = thesisHint;
                    }
                }
            }
            else
            {
                // Without a dataset there are no segmentation values to insert, so a fixed
                // alternative string is used.
                HINT = RMW.GetStr("IDS_REPORT_MARKET_RANKING_HINT_WITHOUT_DATASET", typeof(SpecialReportsPage));
            }

            this.CAPTION = RMW.GetStr("IDS_MARKETRANKING_CAPTION", this);
        }

        #endregion

        #region U3D IComponent implementation
        /// <summary>
        /// Always reports the component as enabled, whatever the dataset or document state.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the wizard's choices from resultProperties, which decide the outputs: an analysis
        /// item, a report, or both. Each existing output with the target name is replaced or the
        /// run is aborted. The tool's parameters are filled, the tool is validated and run, and the
        /// results are then handled. The early returns on a failed replace still pass through
        /// finally, so the cursor, temp directory and progressor are always restored.
        /// </summary>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            // Stays null until the progressor is created just before the tool runs; finally hides
            // it only if that point was reached.
            ITrackCancel trackCancel = null;

            // Cursor code 2 is set for the setup phase. It is switched to 0 only while the tool
            // runs and again in finally.
            IMouseCursor cursor = new MouseCursorClass();
            cursor.SetCursor(2);

            // Holds the temporary file of selected feature IDs passed to the tool; it is disposed
            // in finally.
            TempDirectory tempDir =
                new TempDirectory(false);
            try
            {
                // Each GetProperty result is cast directly, so a missing or wrongly typed property
                // throws. That lands in the generic catch, which deletes output and wraps the
                // error.
                bool rankPercentages = (bool)GetProperty("RankPercentages", resultProperties);
                int rankNumFeatures = (int)GetProperty("RankNumFeatures", resultProperties);
                bool isReportsTaskNeeded = false;
                // The EnableCrystalReports flag chooses between two sets of property keys for the
                // same options, here and for the report name, title and analysis name below.
                if (GlobalProperties.EnableCrystalReports)
                {
                    isReportsTaskNeeded = (bool)GetProperty("OutputToReport", resultProperties);
                }
                else
                {
                    isReportsTaskNeeded = (bool)GetProperty("CreateReports", resultProperties);
                }
                string reportName = string.Empty;
                if (isReportsTaskNeeded)
                {
                    if (GlobalProperties.EnableCrystalReports)
                    {
                        reportName = (string)GetProperty("OutputReportName", resultProperties);
                    }
                    else
                    {
                        reportName = (string)GetProperty("ReportName", resultProperties);
                    }
                }
                // Without the flag there is no choice for the analysis output, so it is always
                // produced.
                bool isAnalysisTaskNeeded = true;
                if (GlobalProperties.EnableCrystalReports)
                {
                    isAnalysisTaskNeeded = (bool)GetProperty("OutputToAnalisys", resultProperties);
                }
                string itemAnalysisName = string.Empty;
                string itemAnalysisComments = string.Empty;
                if (isAnalysisTaskNeeded)
                {
                    if (GlobalProperties.EnableCrystalReports)
                    {
                        itemAnalysisName = (string)GetProperty("OutputAnalisysName", resultProperties);
                        itemAnalysisComments = (string)GetProperty("OutputAnalisysComments", resultProperties);
                    }
                    else
                    {
                        itemAnalysisName = (string)GetProperty("ItemName", resultProperties);
                        itemAnalysisComments = (string)GetProperty("ItemComments", resultProperties);
                    }
                }

                // The item name is scoped to the document title, so ItemExists and CreateItem look
                // up the pair (name, title).
                BAInterfaces.IBARepository rep = BARepository.Default;
                BAInterfaces.IBAFolder itemFolder = rep.GetProject(Utilities.GetProjectProperty(m_application)).AnalysesFolder;
                BAInterfaces.IBAFolderItem folderItem = null;
                string itemRepProjName = m_application.Document.Title;

                // An existing analysis item with this name is deleted and then checked again. If
                // deletion left it in place, the user is told and the run stops before anything is
                // created.
                if (isAnalysisTaskNeeded)
                {
                    if (itemFolder.ItemExists(itemAnalysisName, itemRepProjName))
                    {
                        MultiLayerItemUtilities.DeleteItem(itemAnalysisName, itemFolder, m_application);
                    }
                    if (itemFolder.ItemExists(itemAnalysisName, itemRepProjName))
                    {
                        MessageBox.Show(Common.GPFunctionUtilities.MSG_ERROR_REPLACE_ANALYSIS, WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    // The new item is created before the tool runs because the tool writes into
                    // the feature class behind the item's main layer path, set below.
                    folderItem = itemFolder.CreateItem(itemAnalysisName, itemRepProjName);
                }

                string repFile = string.Empty;

                if (isReportsTaskNeeded)
                {
                    BAInterfaces.IBAReportsFolder repFolder =
                                      rep.GetProject(Utilities.GetProjectProperty(m_application)).ReportsFolder;
                    // With a reports folder path of Reports and a report name of R1, repFile
                    // becomes Reports\R1\ReportTemplate.rpt. Its directory, Reports\R1, is the
                    // folder cleared here and later passed to the tool as ReportDir.
                    repFile = Path.Combine(repFolder.Path, reportName, "ReportTemplate.rpt");
                    
                    string reportFolder = Path.Combine(repFolder.Path, reportName);
                    // Deletion errors are ignored here; the second Directory.Exists check decides
                    // whether the run can go on.
                    if (Directory.Exists(reportFolder))
                    {
                        try
                        {
                            Directory.Delete(reportFolder, true);
                        }
                        catch { }
                    }
                    if (Directory.Exists(reportFolder))
                    {
                        MessageBox.Show(Common.GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT, WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                
                //Create GP function 
                IGPFunction gpFunction = new GPMarketRanking();
                // The shared report parameters are filled first. The parameters set below go
                // through ParamsSupport by name into the same tool, and gpInputArguments is what
                // Validate and ExecuteGPFunction receive.
                IArray gpInputArguments = FillCommonReportsParameters(resultProperties, gpFunction);

                BaseGPFunction.GPParametersSupport param = ((BaseGPFunction)gpFunction).ParamsSupport;


                ///// load parameters from WIZARDS and put them to the GP
                // Set FEATURE CLASS
                IFeatureLayer layerRank = (IFeatureLayer)GetProperty("RankLayer", resultProperties);
                // The wizard's layer and field choices are passed to the tool's parameters
                // unchanged.
                param.SetFeatureLayer("InputFeatureLayer", layerRank);
                // UseSelectedFeatures
                bool isUseSelected = (bool)GetProperty("RankUseSelected", resultProperties);
                param.SetBoolValue("UseSelectedFeaturesOnly", isUseSelected);
                String rankLayerField = (string)GetProperty("RankLayerField", resultProperties);
                param.SetStringValue("IDField", rankLayerField);
                String rankNameField = (string)GetProperty("RankNameField", resultProperties);
                param.SetStringValue("NameField", rankNameField);
                param.SetBoolValue("UsePercentages", rankPercentages);

                // The percentage field is read only when percentage ranking is on, so its property
                // need not exist otherwise.
                if (rankPercentages)
                {
                    string rankPercentagesField = (string)GetProperty("RankPercentagesField", resultProperties);
                    param.SetStringValue("PercentageFieldName", rankPercentagesField);
                }
                // The additional-fields parameter is a value table. Each loop pass below appends
                // one record.
                IGPValueTable gppAdditionalValues = param.UnpackGPValue("UseAdditionalFields") as IGPValueTable;

                String valueToCheck = (string)GetProperty("RankAdditionalFields", resultProperties);
                FeatureLayerWrap wrapLayerRank = new FeatureLayerWrap(layerRank);
                // The field list is parsed from the RankAdditionalFields string against the rank
                // layer's fields, and every field is then marked as included in reports.
                FieldInfoCollection ficToCheck = new FieldInfoCollection(valueToCheck, wrapLayerRank);
                ficToCheck.SetIncludedInReportsFlagForAllFields(true);

                // Each record holds three values in a fixed column order: field name, alias and
                // the field's checked flag. A field named POP with alias Population that is
                // checked gives the record (POP, Population, true).
                for (int i = 0; i < ficToCheck.List.Count; i++)
                {
                    FieldInfoWithCheckedFlag fic = (FieldInfoWithCheckedFlag)ficToCheck.List[i];
                    IArray itemA = new ESRI.ArcGIS.esriSystem.ArrayClass();

                    IGPString var = new ESRI.ArcGIS.Geoprocessing.GPStringClass();
                    var.SetAsText(fic.Name);
                    itemA.Add((object)var);

                    IGPString alias = new ESRI.ArcGIS.Geoprocessing.GPStringClass();
                    alias.Value = fic.Alias;
                    itemA.Add((object)alias);

                    IGPBoolean newBoolean = new ESRI.ArcGIS.Geoprocessing.GPBooleanClass();
                    newBoolean.Value = fic.Checked;

                    itemA.Add((object)newBoolean);
                    gppAdditionalValues.AddRecord((IArray)itemA);
                }
                bool isSumOfRank = (bool)GetProperty("RankUseSumOfRank", resultProperties);
                param.SetBoolValue("UseSummOfRank", isSumOfRank);
                bool isUseALLInputFeatures = (bool)GetProperty("RankIsUseAllFeat", resultProperties);
                param.SetBoolValue("UseAllInputFeatures", isUseALLInputFeatures);
                
                // rankNumFeatures comes from the first block of reads and is passed here as the
                // count of output features.
                param.SetLongValue("NumberOfOutputFeatures", rankNumFeatures);

                // The selected-feature IDs are passed by file, not by value: the string is written
                // as one line to selected_features in the temp directory, and the tool gets that
                // file's path.
                string rankXmlSelected = (string)GetProperty("RankSelectedFeatures", resultProperties);
                string tempPath = "selected_features";
                string pathToMarksFile = System.IO.Path.Combine(tempDir.Path, tempPath);
                
                using (StreamWriter outputFile = File.CreateText(pathToMarksFile))
                {
                    outputFile.WriteLine(rankXmlSelected);
                }
                param.SetStringValue("IDsOfFeaturesForRanking", pathToMarksFile);
                param.SetBoolValue("CreateReport", isReportsTaskNeeded);
                if (isReportsTaskNeeded)
                {
                    {
                        // The report title key follows the same flag-based key choice as the
                        // report name.
                        string reportTitleOption = GlobalProperties.EnableCrystalReports ? "OutputReportTitle" : "ReportTitle";
                        string reportTitle = (string)GetProperty(reportTitleOption, resultProperties);
                        
                        param.SetStringValue("ReportTitle", reportTitle);
                        // The report directory is the per-report folder holding repFile, which was
                        // emptied above.
                        param.SetDEFolderValue("ReportDir", System.IO.Path.GetDirectoryName(repFile));
                    }
                }
                
                // When enabled, the output feature class is derived from the main layer path of
                // the item created earlier, so the tool writes into storage the item already owns.
                param.SetBoolValue("CreateFeatureClass", isAnalysisTaskNeeded);
                if (isAnalysisTaskNeeded)
                {
                    string fullPath = ((BAInterfaces.IBAMultiLayerItem)folderItem).MainLayerPath;
                    string fc = Common.DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(fullPath);
                    param.SetDEFeatureClassValue("OutputFeatureClass", fc);
                }

                {
                    // Validate all parameters
                    // Execute the tool and process the results
                    ESRI.ArcGIS.Geodatabase.IGPMessages messages = gpFunction.Validate(gpInputArguments, false, null);

                    // Validation messages are checked before running. The selected-values string
                    // is then set on the tool object itself, not as a parameter, and a step
                    // progressor is created for the run.
                    dalraRa.Common.GPFunctionUtilities.CheckMessages(messages);

                    ((GPMarketRanking)gpFunction).SelectedValuesXMLSerialized = (string)GetProperty("RankXmlSelected", resultProperties);
                    trackCancel = Common.ProgressorUtilitiesDesktop.CreateStepProgressor(m_application,
                        RMW.GetStr("IDS_REPORTS", this), 0, 0);
                    // The cursor is reset while the tool runs and set back to code 2 afterwards
                    // for the result handling.
                    cursor.SetCursor(0);
                    base.ExecuteGPFunction(trackCancel, gpFunction, gpInputArguments);
                    cursor.SetCursor(2);
                    
                    // The saved layer file of the item is reopened to check the tool's output and
                    // to add rank labels.
                    if (isAnalysisTaskNeeded)
                    {
                        ILayer resultLayer = DBUtilities.OpenLayerFile(((BAInterfaces.IBAMultiLayerItem)folderItem).MainLayerPath);
                        SetLabels(resultLayer);
                        IFeatureLayer resFeatLayer = resultLayer as IFeatureLayer;

                        // A layer without a feature class counts as a failed analysis, and the
                        // item created earlier is deleted.
                        if (resFeatLayer != null && resFeatLayer.FeatureClass != null)
                        {
                            // Failures while storing the wizard parameters on the item are
                            // ignored, so the item is still saved without them.
                            try
                            {
                                folderItem.Parameters = wizardParams;
                            }

                            catch
                            {
                                
                            }
                            ((BAInterfaces.IBACategorizedItem)folderItem).ItemTypeCategory = "Report";
                            ((BAInterfaces.IBACategorizedItem)folderItem).ItemTypeName = "Market Ranking";
                            // The item is saved after its category, type name and comments are
                            // set. The layer takes the item's name before it is added to the map
                            // document.
                            folderItem.Comments = itemAnalysisComments;
                            ((BAInterfaces.IBAPersistentItem)folderItem).Save();
                            resFeatLayer.Name = folderItem.Name;
                            UtilitiesDesktop.AddLayerToDocument(resFeatLayer, (IMxDocument)m_application.Document, true);
                        }
                        else
                        {
                            MultiLayerItemUtilities.DeleteItem(itemAnalysisName, itemFolder, m_application);
                            MessageBox.Show(RMW.GetStr("IDS_ANALYSIS_FAILED_TO_BE", this), WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }

                    {
                        // ReportCreationActions is a bit set, and each action below runs when its
                        // bit is present. A value with the Export and Open bits runs the export
                        // block, skips printing, then opens the report.
                        int reportCreationActions = (int)GetProperty("ReportCreationActions", resultProperties);

                        #region Export Report

                        // Both exceptions are reported to the user and the run goes on, so a
                        // failed export does not stop printing or opening.
                        if ((reportCreationActions & (int)ReportCreationActions.Export) != 0)
                        {
                            ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_EXPORTING", this));
                            ProgressorUtilities.DoStep(trackCancel);

                            int exportFormat = (int)GetProperty("ReportExportFormat", resultProperties);
                            string exportPath = (string)GetProperty("ReportExportPath", resultProperties);
                            try
                            {
                                ReportFrameworkUtilities.ExportReport(repFile, exportPath, exportFormat, new System.IntPtr(m_application.hWnd), false);
                            }
                            catch (dalraRa.Common.BAUserInfoException exp)
                            {
                               MsgUtilities.ShowMessage(this.m_application, exp.Message, MsgUtilities.MB_OK | MsgUtilities.MB_ICONWARNING);
                            }
                            catch (dalraRa.ReportingRuntime.MacrosSecurityException exp)
                            {
                                Utilities.ShowErrorMessage(exp.Message);
                            }
                        }

                        #endregion

                        #region Print Report

                        if ((reportCreationActions & (int)ReportCreationActions.Print) != 0)
                        {
                            ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_PRINTING", this));

                            string printerName = (string)GetProperty("PrinterName", resultProperties);
                            // The copy count is converted with Convert.ToInt16, so any numeric
                            // property type is accepted; a value above 32767 throws
                            // OverflowException.
                            short copies = System.Convert.ToInt16(GetProperty("NumberOfCopies", resultProperties));
                            bool collate = (bool)GetProperty("CollateCopies", resultProperties);

                            ReportUtilities.PrintReport(repFile, printerName, copies, collate);
                        }

                        #endregion

                        #region Open Report

                        if ((reportCreationActions & (int)ReportCreationActions.Open) != 0)
                        {
                            ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_OPEN", this));

                            ReportUtilities.OpenReportFile(repFile, m_application);
                        }

                        #endregion
                    }
                }
            }
            catch (ExcelException)
            {
                // Rethrown without DeleteOutput, so output from this kind of failure is kept.
                throw;
            }
            catch (CancelException)
            {
                // On cancel, partial output is removed and the same exception goes on to the
                // caller.
                DeleteOutput(resultProperties);

                throw;
            }
            catch (Exception e)
            {
                // Any other failure removes partial output and is rethrown wrapped with the
                // component name, with the original as the inner exception.
                DeleteOutput(resultProperties);

                throw new BAException("Failed to execute " + this.Name + " component.", e);
            }
            finally
            {
                // Cleanup runs in this order whatever the outcome, including the early returns
                // after a failed replace.
                cursor.SetCursor(0);
                tempDir.Dispose();
                if (trackCancel != null)
                {
                    Common.ProgressorUtilities.HideProgressor(trackCancel);
                }
            }
        }

        /// <summary>
        /// Replaces the layer's annotation with one label class. It labels every feature with its
        /// Rank field in 9-point text, visible in the same scale range as the layer.
        /// </summary>
        private static void SetLabels(ILayer resultLayer)
        {
            // RANK
            IAnnotateLayerPropertiesCollection annoCollection = ((IGeoFeatureLayer)resultLayer).AnnotationProperties;
            // Clearing first leaves the Rank class as the only one on the layer.
            annoCollection.Clear();
            ILabelEngineLayerProperties engineLayerProperties = new LabelEngineLayerPropertiesClass();
            if (engineLayerProperties != null)
            {
                ((IAnnotateLayerProperties)engineLayerProperties).AnnotationMaximumScale = resultLayer.MaximumScale;
                ((IAnnotateLayerProperties)engineLayerProperties).AnnotationMinimumScale = resultLayer.MinimumScale;
                ((IAnnotateLayerProperties)engineLayerProperties).LabelWhichFeatures =
                       ESRI.ArcGIS.Carto.esriLabelWhichFeatures.esriAllFeatures;
                engineLayerProperties.IsExpressionSimple = true;
                // A simple expression in brackets names a field, here Rank, which the result
                // feature class is expected to contain.
                engineLayerProperties.Expression = "[Rank]";
                ESRI.ArcGIS.Display.ITextSymbol ts = new ESRI.ArcGIS.Display.TextSymbolClass();
                ts.Size = 9;
                engineLayerProperties.Symbol = ts;

                annoCollection.Add(engineLayerProperties as IAnnotateLayerProperties);
                ((IGeoFeatureLayer)resultLayer).DisplayAnnotation = true;
            }
        }

        /// <summary>
        /// Removes the report and analysis item named in resultProperties. It is used by Execute's
        /// failure paths. It uses only the flag-on property keys for both checks.
        /// </summary>
        protected void DeleteOutput(IPropertySet resultProperties)
        {
            // Every error is logged and dropped, so cleanup never replaces the exception that
            // Execute is about to throw.
            try
            {
                BAInterfaces.IBAProject activeProject = Utilities.GetActiveProject(m_application);
                bool isReportsTaskNeeded = (bool)GetProperty("OutputToReport", resultProperties);
                if (isReportsTaskNeeded)
                {
                    string reportName = (string)GetProperty("OutputReportName", resultProperties);
                    ReportFrameworkUtilities.DeleteReport(reportName, m_application);
                }

                // The item name is read again from the properties and looked up in the active
                // project's analyses folder.
                bool isAnalysisTaskNeeded = (bool)GetProperty("OutputToAnalisys", resultProperties);
                if (isAnalysisTaskNeeded)
                {
                    BAInterfaces.IBAFolder itemFolder = activeProject.AnalysesFolder;
                    string itemAnalysisName = (string)GetProperty("OutputAnalisysName", resultProperties);
                    MultiLayerItemUtilities.DeleteItem(itemAnalysisName, itemFolder, m_application);
                }
            }
            catch (Exception e)
            {
                Logger.Trace(e.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Initializes the base with the application, then builds the wizard in order: layer,
        /// details, fields and selecting pages, then one output page. Each AddPage gets the page
        /// added before it, which makes the chain.
        /// </summary>
        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            // With the default FromWizard, every page shows the generic wizard caption; otherwise
            // the component caption is used.
            string caption = CAPTION;
            if (this.m_fromWizard)
            {
                caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            }

            BAInterfaces.IBA9WizardPage startPage = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MarketRankingLayerPage)), null, caption);
            BAInterfaces.IBA9WizardPage detailsPage = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MarketRankingDetailsPage)), startPage, caption);
            BAInterfaces.IBA9WizardPage fieldsPage = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MarketRankingFieldsPage)), detailsPage, caption);
            BAInterfaces.IBA9WizardPage selectingPage = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MarketRankingSelectingPage)), fieldsPage, caption);
            // The last page depends on the flag: OutputPage supplies the Output* property keys and
            // ReportAnalysisNamePage the alternative keys that Execute reads.
            if(GlobalProperties.EnableCrystalReports)
            {
                OutputPage outputPage = (OutputPage)base.AddPage(new OutputPage(), selectingPage, caption);
            }
            else 
            {
                ReportAnalysisNamePage reportAnalysisPage = new ReportAnalysisNamePage();
                base.AddPage(reportAnalysisPage, selectingPage, caption);
            }

            // Returns 0 after building the pages, whatever the outcome of the AddPage calls.
            return 0;
        }
        #region COM Registration Function(s)
        /// <summary>
        /// Runs during COM registration. It adds this class to a component category by creating a
        /// subkey named after the category GUID.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type t)
        {
            string keyname = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";  // the category to which this component belongs

            // The key is opened, not created, so nothing is written if the class's registry entry
            // does not exist yet.
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyname, true);  // open subkey for writing
            if (regKey != null)
            {
                regKey.CreateSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
            }
        }

        /// <summary>
        /// Undoes RegisterFunction by deleting the category subkey.
        /// </summary>
        [ComUnregisterFunction()]
        [ComVisible(false)]
        public static void UnregisterFunction(Type t)
        {
            string keyname = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";  // the category to which this component belongs

            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyname, true);  // open subkey for writing
            if (regKey != null)
            {
                // DeleteSubKey with one argument throws if the subkey is missing, for example
                // after a failed registration.
                regKey.DeleteSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
            }
        }
        #endregion
        #region Overridders
        /// <summary>
        /// Loads the embedded bitmap on first use and caches it in bmp. Any load failure yields a
        /// blank 50 by 50 bitmap instead of an exception.
        /// </summary>
        public override int LoadBitmap
        {
            get
            {
                if (this.bmp == null)
                {
                    try
                    {
                        
                        bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Market_Ranking_Report.bmp"));
                    }
                    catch
                    {
                        bmp = new Bitmap(50, 50);
                    }
                }
                // GetHbitmap creates a new GDI bitmap handle on every read, returned as a 32-bit
                // integer.
                return this.bmp.GetHbitmap().ToInt32();
            }
        }

        /// <summary>
        /// The following overrides return the constants and fields set in the class members region
        /// and the constructor.
        /// </summary>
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
     
        /// <summary>
        /// Loads the 16-pixel image on first use into bmp and returns a new GDI handle to it on
        /// each read.
        /// </summary>
        public override int Bitmap
        {
            get
            {
                if (this.bmp == null)
                {
                    bmp = this.LoadImage("dalraRa.Reports.res.BusinessMarketRanking16.png");
                }
                return this.bmp.GetHbitmap().ToInt32();
            }
        }

        /// <summary>
        /// Same lazy pattern as Bitmap, but with the 32-pixel image cached in largeBmp.
        /// </summary>
        public override int LargeBitmap
        {
            get
            {
                if (this.largeBmp == null)
                {
                    largeBmp = this.LoadImage("dalraRa.Reports.res.BusinessMarketRanking32.png");
                }
                return this.largeBmp.GetHbitmap().ToInt32();
            }
        }

        /// <summary>
        /// Looked up again on every read, not cached.
        /// </summary>
        public override string DefaultItemName
        {
            get
            {
                return RMW.GetStr("IDS_MARK_RANK_ITEM_NAME", this);
            }
        }
        #endregion
    }
}
