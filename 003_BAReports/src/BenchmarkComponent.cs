/*
 * Builds and runs a benchmark report from a wizard. Init chains the wizard pages (trade areas,
 * demographic fields, optional trade-area fields, options, preview, output settings), with
 * branches keyed on the "SkippingTAFieldsSelection" and "GenerateBenchmarkPreview" properties.
 * Execute reads the values those pages leave in resultProperties and empties the report's output
 * folder. It then packs the values into a GPBenchmarkReport geoprocessing function and runs it
 * under a progressor. Afterwards it exports, prints or opens the report and opens the Excel or
 * table output, as the flags ask. FromWizard has to be set before Init, because Init reads
 * m_fromWizard to choose the wizard caption.
 */
namespace dalraRa.Reports
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Geoprocessing;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Framework;
    using ESRI.ArcGIS.Catalog;
    using dalraRa.Common;
    using dalraRa.ReportingRuntime;
    using dalraRa.Repository;
    using BAInterfaces;

	/// <summary>
	/// Benchmark report helper class.
	/// </summary>
	[Guid("8104B008-B661-4c02-9D3A-00A21B99D32E"),
	ComVisible(true)]
    public class BenchmarkComponent : BaseReportsComponent
    {
        #region Constants

        /// <summary>
        /// CATEGORY, NAME and SUBCATEGORY are returned by the matching overrides below, and NAME is
        /// also the wizard caption when the component is not started from the wizard.
        /// </summary>
        public const string CATEGORY = "Reports";
        public const string NAME = "Benchmark report";
        public const string SUBCATEGORY = "";
        /// <summary>
        /// Matches the class Guid attribute and is what ParentGUID reports.
        /// </summary>
        public const string PGUID = "8104B008-B661-4c02-9D3A-00A21B99D32E";

        #endregion

        #region Implementation

        #region Public members

        /// <summary>
        /// Write-only switch read by Init; setting it after Init has run has no effect on the
        /// captions already given to the pages.
        /// </summary>
        public bool FromWizard
        {
            set { m_fromWizard = value; }
        }

        /// <summary>
        /// Splits the stored list on ';' and keeps the text before the first '|' of each entry, so
        /// "POP|SUM;INC|AVG;" gives POP and INC. An entry with no '|' is kept whole. The list is
        /// cleared first, so earlier contents are lost, and a null string throws from Split.
        /// </summary>
        public static void RestoreSelectedFieldsList(string s, ref ArrayList selectedList)
        {
            string[] fieldsArray = s.Split(new char[] { ';' });
            selectedList.Clear();

            foreach (string buffer in fieldsArray)
            {
                // Empty entries come from a trailing or doubled ';' and would otherwise add blank
                // field names.
                if (buffer == null || buffer == "")
                    continue;
                string[] temp = buffer.Split(new char[] { '|' });
                selectedList.Add(temp[0]);
            }
        }

        #endregion

		/// <summary>
		/// The base class is initialised before any page is added, and 0 is returned once the whole
		/// page graph is built.
		/// </summary>
		public override int Init(object Application, IPropertySet propertySet) 
		{     

         	base.Init(Application, propertySet);

			/*
			 * Initializing the wizard from which the execution will take place
			 */
			string wizardCaption = NAME;
			// When started from the wizard, the caption comes from the "IDS_REPORT" resource
			// string instead of NAME.
			if (m_fromWizard)
			{
				wizardCaption = RMW.GetStr("IDS_REPORT", this);			
			}

            //
            // Add input pages
            //
            IBA9WizardPage lastPage = null;

            //
            // Build a trade area selection page
            //
            lastPage = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkSelectTAImproved)), null, wizardCaption);

            //
            // Build a demographic fields selection page
            //
            IBA9WizardPage pageSelectFields = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkSelectDemoFieldsPage)), lastPage, wizardCaption);

            //
            // Build an add TA fields page
            //
            IBA9WizardPage pageAddTAFields = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkAddTAFieldsPage)), pageSelectFields, wizardCaption, "SkippingTAFieldsSelection", false);

			//
			// Build a benchmark options page
			//
            IBA9WizardPage pageBenchmarkOptions = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkSelectOptionsPage)), pageAddTAFields, wizardCaption);

            // Each options page gets its own preview and output branch, so the pages following it
            // are attached to that particular options page.
            AddPreviewAndOutputOptions(wizardCaption, pageBenchmarkOptions);

            //
            // Build a benchmark options page
            //
            pageBenchmarkOptions = base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkSelectOptionsPage)), pageSelectFields, wizardCaption, "SkippingTAFieldsSelection", true);

            // Second path through the wizard: this options page follows the fields page directly
            // and is keyed on SkippingTAFieldsSelection being true, while the one above follows
            // the TA fields page keyed on false; both need the same preview and output tail.
            AddPreviewAndOutputOptions(wizardCaption, pageBenchmarkOptions);

			return(0);
		}

        /// <summary>
        /// Adds a preview page keyed on GenerateBenchmarkPreview being true, then the output
        /// settings page twice: once after the preview and once straight after lastPage keyed on
        /// false, so output settings follow whether or not a preview is generated.
        /// </summary>
        private void AddPreviewAndOutputOptions(string wizardCaption, IBA9WizardPage lastPage)
        {
            IBA9WizardPage pagePreview = base.AddPage(new BenchmarkPreviewPage(), lastPage, wizardCaption, "GenerateBenchmarkPreview", true);

            // The Crystal Reports setting picks which output settings page type is used on both
            // branches.
            if (GlobalProperties.EnableCrystalReports)
            {
                base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkOutputSettingsCRPage)), pagePreview, wizardCaption);
                base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkOutputSettingsCRPage)), lastPage, wizardCaption, "GenerateBenchmarkPreview", false);
            }
            else
            {
                base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkOutputSettingsPage)), pagePreview, wizardCaption);
                base.AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(BenchmarkOutputSettingsPage)), lastPage, wizardCaption, "GenerateBenchmarkPreview", false);
            }
        }

        /// <summary>Invokes the GP function and outputs the report.</summary>
		public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams) 
		{

            // Stays null until the progressor is created, so the finally block hides and releases
            // it only if execution got that far.
            ITrackCancel trackCancel = null;

            IMouseCursor mouseCursor = new MouseCursorClass();
            // The cursor is set to 2 while parameters are gathered, dropped back to 0 while the
            // function runs, and reset to 0 in finally.
            mouseCursor.SetCursor(2);

            try
            {
                //
                // Get input fields
                //
                IGeoFeatureLayer findSimilarBDSLayer = (IGeoFeatureLayer)resultProperties.GetProperty("FindSimilarBDSID");
                // The selections arrive as an untyped Array and are copied into a typed
                // TradeAreaData array; CopyTo throws if the element types do not match.
                Array tradeAreaSelections = (Array)resultProperties.GetProperty("BenchmarkTACollections");
                BenchmarkSelectTAImproved.TradeAreaData[] tradeAreaData = new BenchmarkSelectTAImproved.TradeAreaData[tradeAreaSelections.Length];
                tradeAreaSelections.CopyTo(tradeAreaData, 0);

                string demoFields = (string)resultProperties.GetProperty("FindSimilarFields");
                ArrayList selectedSummaryList = new ArrayList();

                // Trade-area fields are read only when that page was not skipped; otherwise the
                // list stays empty and IN_TA_FIELDS gets no records.
                if ((bool)(resultProperties.GetProperty("SkippingTAFieldsSelection")) == false)
                    selectedSummaryList = (ArrayList)(resultProperties.GetProperty("BenchmarkTAFields"));

                bool benchmarkingEnable = (bool)resultProperties.GetProperty("BenchmarkingEnable");

                // -1 and "" are the values used when benchmarking is off; way 1 means benchmarking
                // against a named trade area, so only then is that name read.
                int tabenchmarkUseWay = -1;
                string tabenchmarkUseTradeArea = "";
                if (benchmarkingEnable == true)
                {
                    tabenchmarkUseWay = (int)resultProperties.GetProperty("BenchmarkUseWay");
                    if (tabenchmarkUseWay == 1)
                        tabenchmarkUseTradeArea = (string)resultProperties.GetProperty("BenchmarkUseTradeArea");
                }

                bool outputToReport = (bool)resultProperties.GetProperty("OutputToReport");
                string outputReportName = (string)resultProperties.GetProperty("OutputReportName");
                string outputReportTitle = (string)resultProperties.GetProperty("OutputReportTitle");
                bool generateExcel = (bool)resultProperties.GetProperty("BenchmarkGenerateExcel");
                bool generateDB = false;
                
                // The database flag may be missing from the property set; any failure reading or
                // casting it leaves generateDB false.
                try
                {
                    generateDB = (bool)(resultProperties.GetProperty("BenchmarkGenerateDB"));
                }
                catch
                {
                    generateDB = false;
                }

                int layoutOption = (int)resultProperties.GetProperty("BenchmarkLayoutWay");
                bool needSortTA = (bool)resultProperties.GetProperty("BenchmarkSortTA");
                bool sortTADescend = false;
                string tafieldforsort = "";
                
                if (needSortTA)
                {
                    tafieldforsort = (string)resultProperties.GetProperty("BenchmarkTAFieldForSort");
                    sortTADescend = (bool)resultProperties.GetProperty("BenchmarkSortTADescend");
                }
                // Default is an XML-serialized empty string list, kept when reading
                // BenchmarkExcludeTA throws.
                string removedList = XMLUtilities.SerializeToXml(new List<string>(), typeof(List<string>));
                try
                {
                    removedList = (string)resultProperties.GetProperty("BenchmarkExcludeTA");

                }
                catch
                {
                }

                IBARepository repository;
                repository = BARepository.Default;
                // Output goes under the reports folder of the project that is current in the
                // application.
                IBAReportsFolder reportsFolder = repository.GetProject(Utilities.GetProjectProperty(m_application)).ReportsFolder;

                string ReportsPath = string.Empty;
                string reportName = string.Empty;
                string excelName = string.Empty;
                string databaseName = string.Empty;

                // Execution stops here, without running the function, unless a report or an Excel
                // file is requested and an output name is given.
                if (outputToReport || generateExcel)
                {
                    if (outputReportName != "")
                    {
                        reportName = System.IO.Path.Combine(reportsFolder.Path, outputReportName, "ReportTemplate.rpt");
                        excelName = System.IO.Path.Combine(reportsFolder.Path, outputReportName, "Report.xls");
                        BAOutputFormatTypes currentOutputFormat;

                        BAPropertiesUtilities.GetBAGlobalProperties();
                        currentOutputFormat = BAOutputFormatTypes.GetCurrentFormat();

                        // For a personal geodatabase the table path goes inside the .mdb, for
                        // example <reports>\<name>\Report.mdb\BenchmarkReport; otherwise a
                        // Report.db file in the same folder is used.
                        if (currentOutputFormat == BAOutputFormatTypes.PERSONAL_GEODATABASE)
                        {
                            databaseName = System.IO.Path.Combine(reportsFolder.Path, outputReportName, "Report.mdb", "BenchmarkReport");
                        }
                        else
                        {
                            databaseName = System.IO.Path.Combine(reportsFolder.Path, outputReportName, "Report.db");
                        }

                        ReportsPath = System.IO.Path.Combine(reportsFolder.Path, outputReportName);

                        ReportsPath = System.IO.Path.Combine(reportsFolder.Path, outputReportName);
                        // An existing report folder of the same name is deleted recursively, and a
                        // failed delete is swallowed here.
                        if (System.IO.Directory.Exists(ReportsPath))
                        {
                            try
                            {
                                System.IO.Directory.Delete(ReportsPath, true);
                            }
                            catch { }
                        }

                        // Rechecks after the delete: if the folder is still there (for example, a
                        // file in it is locked), the user is told and nothing is generated.
                        if (System.IO.Directory.Exists(ReportsPath))
                        {
                            MessageBox.Show(GPFunctionUtilities.MSG_ERROR_REPLACE_REPORT, WizardUtilities.BAMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                // Passed straight through to the function's UseOnlineData parameter below.
                bool useOnlineData = (bool)(resultProperties.GetProperty("UseOnlineData"));

                //
                // Create a GP function
                //
                IGPFunction func = new dalraRa.GpFunctions.GPBenchmarkReport();

                //
                // Fill the common parameters
                //
                IArray gpParameters = FillCommonReportsParameters(resultProperties, func);

                //
                // Fill in the parameters
                //
                dalraRa.Common.BaseGPFunction.GPParametersSupport ps = ((dalraRa.Common.BaseGPFunction)func).ParamsSupport;
                // The BDS layer chosen in the wizard becomes the function's input feature layer.
                ps.SetFeatureLayer("IN_IN_BDS_FEATURE_LAYER", findSimilarBDSLayer);

                //FORMAT 1
                //[layername(layer or repository item, value table.3)] ==> Layer_Name [1][3] , Area_ID [21681][3] ,StoreName [storecode][3], Area_Desc [Trade Area 1], Single, SelectedFeature/null.
                //FORMAT 2
                //[name(string, short),id][use_all:use_selected:use_single][scname/null][description][idforselectedfeaturelayer/null]

                IGPValueTable tas = (IGPValueTable)(ps.Name2Parameter("BOUNDARY_LAYERS").DataType.CreateValue(""));
                IGPDataType GS_BD_OBJ_LAYER2 = new GPFeatureLayerTypeClass();
                
                IBAFolder tradeareaFolder = Repository.BARepository.Default.GetProject(Common.Utilities.GetProjectProperty(m_application)).TradeAreasFolder;

                IGPUtilities GSUtilHelper = new GPUtilitiesClass();

                foreach (BenchmarkSelectTAImproved.TradeAreaData tradeAreaSelection in tradeAreaData)
                {
                    IGPValue ta_layer_bd_obj2 = null;

                    IArray record = new ArrayClass();
                    IFeatureLayer layer = tradeAreaSelection.Layer;
                    // Trade areas stored in the repository are referenced by their multi-layer
                    // item's main layer path. If the item is not found, the layer value stays null
                    // and null is added as the first column.
                    if (tradeAreaSelection.RepositoryItem != null)         
                    {

                        IBAMultiLayerItem targetItem = (IBAMultiLayerItem)tradeareaFolder.GetItem(tradeAreaSelection.RepositoryItem, "");

                        if (targetItem != null)
                            ta_layer_bd_obj2 = GS_BD_OBJ_LAYER2.CreateValue(targetItem.MainLayerPath);
                    }
                    else
                    {
                        // A map layer is passed by its layer name as an input feature layer value.
                        ta_layer_bd_obj2 = (IGPValue)GSUtilHelper.CreateParameterValue(layer.Name, new GPFeatureLayerTypeClass() as IGPDataType, esriGPParameterDirection.esriGPParameterDirectionInput);
                    }


                    // Both branches read the display feature class from Layer, so Layer must be
                    // set even for repository-backed selections.
                    IFeatureClass fcdisplay = ((IGeoFeatureLayer)tradeAreaSelection.Layer).DisplayFeatureClass;

                    record.Add(ta_layer_bd_obj2);

                    IGPString IDstr = new GPStringClass();
                    IDstr.SetAsText(tradeAreaSelection.AreaID);
                    record.Add(IDstr);
                    IGPString storestr = new GPStringClass();
                    
                    // The store name is passed only if a field of that name exists in the display
                    // feature class; for example, a StoreName of STORE_ID on a class without that
                    // field sends "".
                    storestr.SetAsText(fcdisplay.Fields.FindField(tradeAreaSelection.StoreName) == -1 ? "" : tradeAreaSelection.StoreName);
                    
                    record.Add(storestr);
                    
                    IGPString descstr = new GPStringClass();
                    descstr.SetAsText(tradeAreaSelection.AreaDesc);
                    record.Add(descstr);
                    IGPString useoption = new GPStringClass();

                    // Maps the three selection modes to the strings ALL, SELECTED and SINGLE; any
                    // other value leaves the string unset, but it is still added as the column.
                    switch (tradeAreaSelection.UseSelectedOption)
                    {
                        case dalraRa.Reports.BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useAll:
                            useoption.SetAsText("ALL");
                            break;
                        case dalraRa.Reports.BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSelected:
                            useoption.SetAsText("SELECTED");
                            break;
                        case dalraRa.Reports.BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSingle:
                            useoption.SetAsText("SINGLE");
                            break;
                    }

                    record.Add(useoption);
                    IGPString specsc = new GPStringClass();
                    // The single feature ID is sent only in SINGLE mode; otherwise an empty string
                    // keeps the record at six columns.
                    if (tradeAreaSelection.UseSelectedOption == dalraRa.Reports.BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSingle)
                    {
                        specsc.SetAsText(tradeAreaSelection.SingleFeatureID);
                    }
                    else
                    {
                        specsc.SetAsText("");
                    }

                    record.Add(specsc);

                    tas.AddRecord(record);
                }

                ps.PackGPValue((IGPValue)tas, "BOUNDARY_LAYERS");
                


                //
                // Fill in the selected demo fields list. 
                // The strings are <field name>|<field calculation type>
                //
                ArrayList selectedDU = new ArrayList();
                // Turns the stored "<field>|<calculation>" pairs into bare field names, one record
                // each.
                RestoreSelectedFieldsList(demoFields, ref selectedDU);

                IGPValueTable selected_fields = (IGPValueTable)(ps.Name2Parameter("IN_SELECTED_SUMMARIZATIONS").DataType.CreateValue(""));
                ((IGPValue)selected_fields).Empty();
                foreach (string field in selectedDU)
                {
                    IArray record = new ArrayClass();
                    IGPString field_text = new GPStringClass();
                    field_text.Value = field;
                    record.Add(field_text);
                    selected_fields.AddRecord(record);
                }

                ps.PackGPValue((IGPValue)selected_fields, "IN_SELECTED_SUMMARIZATIONS");

                IGPValueTable ta_fields = (IGPValueTable)(ps.Name2Parameter("IN_TA_FIELDS").DataType.CreateValue(""));
                ((IGPValue)ta_fields).Empty();
                // Each element of the list is cast to string, so the list must hold only strings.
                foreach (string tafield in selectedSummaryList)
                {
                    IArray record = new ArrayClass();
                    IGPString field_text = new GPStringClass();
                    field_text.Value = tafield;
                    record.Add(field_text);
                    ta_fields.AddRecord(record);
                }

                ps.PackGPValue((IGPValue)ta_fields, "IN_TA_FIELDS");

                if (benchmarkingEnable)
                {
                    // Ways 2 and 3 need no trade area name; a way outside 1 to 3 leaves
                    // IN_BENCHMARK_OPTIONS unset even though benchmarking is on.
                    switch (tabenchmarkUseWay)
                    {
                        case 1:
                            ps.SetStringValue("IN_BENCHMARK_OPTIONS", "USE_TRADE_AREA");
                            ps.SetStringValue("IN_BENCHMARK_TA", tabenchmarkUseTradeArea);
                            break;
                        case 2:
                            ps.SetStringValue("IN_BENCHMARK_OPTIONS", "USE_AVERAGE");
                            break;
                        case 3:
                            ps.SetStringValue("IN_BENCHMARK_OPTIONS", "USE_MEDIAN");
                            break;
                    }
                }
                else
                {
                    ps.SetStringValue("IN_BENCHMARK_OPTIONS", "NONE");
                }

                ps.SetBoolValue("NeedReportOutput", outputToReport);
                // OutFolder is set again below with ReportsPath, the report's own subfolder.
                ps.SetStringValue("OutFolder", reportsFolder.Path);
                if (outputToReport)
                {
                    // The title is passed only when a report is produced.
                    ps.SetStringValue("BenchmarkReport", outputReportTitle);
                }
                ps.SetBoolValue("NeedExcelOutput", generateExcel);
                ps.SetBoolValue("NeedTableOutput", generateDB);
                ps.SetStringValue("OutFolder", ReportsPath);
                // Layout 1 puts variables in columns and 2 puts them in rows; any other value
                // leaves InLayoutOptions unset.
                switch (layoutOption)
                {
                    case 1:
                        ps.SetStringValue("InLayoutOptions", "VARIABLES_IN_COLUMNS");
                        break;
                    case 2:
                        ps.SetStringValue("InLayoutOptions", "VARIABLES_IN_ROWS");
                        break;
                }

                ps.SetBoolValue("InSortTA", needSortTA);
                // The sort field and direction are sent only when sorting is on.
                if (needSortTA)
                {
                    ps.SetStringValue("InSortTAField", tafieldforsort);
                    ps.SetBoolValue("InSortTADescend", sortTADescend);
                }

                ps.SetBoolValue("UseOnlineData", useOnlineData);

                ((dalraRa.GpFunctions.GPBenchmarkReport)func).RemovedFeatures = removedList;
            
                //
                // Execute the function
                //
                IGPMessages gpMessages = func.Validate(gpParameters, false, null);
                // Validation messages are checked before the progressor is created and before the
                // function executes.
                GPFunctionUtilities.CheckMessages(gpMessages);

                trackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, RMW.GetStr("IDS_REPORTS", this), 0, 0);

                // The cursor is set to 0 while the function runs under the progressor, and back to
                // 2 afterwards for the output steps.
                mouseCursor.SetCursor(0);
                base.ExecuteGPFunction(trackCancel, func, gpParameters);
                mouseCursor.SetCursor(2);

                //
                // Get the report path - it might be under the user's temp folder
                //
                reportName = ((dalraRa.GpFunctions.GPBenchmarkReport)func).ReportPath;
                // The actual output paths are taken from the function after it runs, replacing the
                // paths built before execution.
                excelName = ((dalraRa.GpFunctions.GPBenchmarkReport)func).ExcelPath;
                databaseName = ((dalraRa.GpFunctions.GPBenchmarkReport)func).DbfPath;

                //
                // Export the report?
                //
                int printAction = (int)GetProperty("ReportCreationActions", resultProperties);
                // ReportCreationActions is a bit mask (4 export, 2 print, 1 open), handled in that
                // order; for example, 5 exports and then opens the report.
                if ((printAction & 4) != 0)
                {
                    ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_EXPORTING", this));
                    ProgressorUtilities.DoStep(trackCancel);

                    int exportFormat = (int)GetProperty("ReportExportFormat", resultProperties);
                    string reportPath = (string)GetProperty("ReportExportPath", resultProperties);

                    try
                    {
                        // The two exception types below are reported and execution continues with
                        // printing and opening; any other exception goes to the outer catch.
                        ReportFrameworkUtilities.ExportReport(reportName, reportPath, exportFormat, new IntPtr(m_application.hWnd), false); // exporting..
                    }
                    catch (BAUserInfoException ex)
                    {
                        MsgUtilities.ShowMessage(m_application, ex.Message, 48);
                    }
                    catch (MacrosSecurityException ex)
                    {
                        Utilities.ShowErrorMessage(ex.Message);
                    }
                }

                //
                // Print?
                //
                if ((printAction & 2) != 0)
                {
                    ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_PRINTING", this));
                    ProgressorUtilities.DoStep(trackCancel);

                    string printerName = (string)GetProperty("PrinterName", resultProperties);
                    // Convert.ToInt16 accepts whatever numeric type the property set stores for
                    // the copy count.
                    Int16 numberOfCopies = Convert.ToInt16(GetProperty("NumberOfCopies", resultProperties));
                    bool collateCopies = (bool)GetProperty("CollateCopies", resultProperties);
                    ReportUtilities.PrintReport(reportName, printerName, numberOfCopies, collateCopies);
                }

                //
                // Open?
                // 
                if ((printAction & 1) != 0)
                {
                    ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_OPEN", this));
                    ProgressorUtilities.DoStep(trackCancel);
                    ReportUtilities.OpenReportFile(reportName, m_application);
                }
                try
                {
                    // The Excel file is opened whenever it was requested, whatever the print
                    // actions are; failures are ignored so they do not hide the report.
                    if (generateExcel && excelName != "" && excelName != null)
                    {
                        ReportUtilities.ShellExecute(this.m_application, ReportShellAction.Open, excelName);
                    }
                }
                catch { }
                try
                {
                    // The table is opened the same way when database output was requested, and
                    // errors are likewise ignored.
                    if (generateDB && databaseName != "" && databaseName != null)
                    {
                        ReportUtilities.OpenTable(databaseName, m_application);
                    }
                }
                catch { }

            }
            catch (Exception ex)
            {
                // Any other error, from reading properties through output, is shown as a warning
                // box instead of propagating.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs on every exit, including the early returns above, so the cursor is always
                // reset.
                mouseCursor.SetCursor(0);
                if (trackCancel != null)
                {
                    // The progressor is hidden before the COM object is released.
                    ProgressorUtilities.HideProgressor(trackCancel);               
                    ComRegistry.ReleaseComObject(trackCancel);
                }
            }
		} // Execute function

        #region Overrides

		public override int LoadBitmap
		{
			get
			{
                // The image is an embedded resource of the assembly that defines this class,
                // because GetType() returns the runtime type. A missing resource gives a null
                // stream and the Bitmap constructor throws.
                string resourceName = "dalraRa.Reports.res.Reports_Benchmark_Report.bmp";
				Bitmap img = new Bitmap(base.GetType().Assembly.GetManifestResourceStream(resourceName));
				// Each get creates a new GDI bitmap handle and returns it cast to int.
				return img.GetHbitmap().ToInt32();
			}
		}

		/// <summary>Component index in component list. Used for ordering components in list</summary>
		public override uint Index
		{
			// Backed by the INDEX field below.
			get { return (uint)INDEX; }
		}

		/// <summary>Component subcategory</summary>
		public override string Subcategory
		{
			get { return SUBCATEGORY; }
		}

		/// <summary>Component name</summary>
		public override string Name
		{
			get { return NAME; }
		}

		/// <summary>Component category</summary>
		public override string Category
		{
			get { return CATEGORY; }
		}

		/// <summary>Workflow manager specific - parent workflow diagram GUID</summary>
		public override string ParentGUID { get { return PGUID; } }

		/// <summary>Component caption (component descriptioin)</summary>
		public override string Caption { get { return CAPTION; } }

		/// <summary>Component hint (tooltip text)</summary>
		public override string Hint { get { return HINT; } }

		/// <summary>Component bitmap handle</summary>
		public override int Bitmap { get { return 0; } }

		/// <summary>Default item name in repository (if not specified - displayed text is used)</summary>
		public override string DefaultItemName { get { return null; } }

		#endregion // Overrides

        #endregion // Implementation

        #region Component members
        /// <summary>
        /// Public instance fields back Index, Caption and Hint, so they can be changed per
        /// instance.
        /// </summary>
        public uint INDEX = 3333;
		public string CAPTION = "Benchmark report";
		public string HINT = "";
        /// <summary>
        /// Defaults to true, so unless FromWizard is set to false the caption comes from the
        /// resource string.
        /// </summary>
        protected bool m_fromWizard = true;

        #endregion
    }//class
}//namespace
