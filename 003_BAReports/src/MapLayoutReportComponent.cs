/*
 * Adds a wizard command that builds either a map layout report or a map series report by running a
 * geoprocessing function configured from the wizard's answers. Init lays out the wizard pages.
 * Execute reads the collected result properties and picks GPMapSeriesReport or GPMapLayoutReport.
 * It fills that function's parameters through its ParamsSupport, validates and runs it, then
 * exports, prints or opens the report as the chosen action flags request. AddField and AddHeader
 * turn field names into GP values and skip names the feature class lacks.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using dalraRa.Common;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using System;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using dalraRa.GpFunctions;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
    /// <summary>
    /// A Map Series report wizzard.
    /// </summary>
    [ComVisible(true), Guid("31926E21-453D-4ade-A847-D8035243D85E")]
    public class MapLayoutReportComponent : BaseReportsComponent
    {
        #region Factory constants
        /// <summary> Unique instance index </summary>
        public const uint INDEX = 1012;
        
        /// <summary> Localizable Category string </summary>
        public const string CATEGORY = "Reports";
        /// <summary> Non-Localizable Name string </summary>
        public const string NAME = "Map Layout Report";
        /// <summary> Subcategory string  (can be empty) </summary>
        public const string SUBCATEGORY = "";  

        /// <summary> Localizable Caption string </summary>
        public const string CAPTION = @"Map Layout Report";
        #endregion

        #region Localizable strings
        /// <summary>
        /// Assigned once by the static constructor, so every instance returns the same localized
        /// text from Hint.
        /// </summary>
        private static readonly string HINT;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="dalraRa.Reports.MapLayoutReportComponent"/> class.
        /// </summary>
        public MapLayoutReportComponent()
        {

        }

        static MapLayoutReportComponent()
        {
            // The lookup runs once per type, before the first instance or static member is used,
            // rather than on every Hint read.
            HINT = RMW.GetStr("IDS_MAP_LAYOUT_COMPONENT_HINT",typeof(MapLayoutReportComponent));
        }

        #region IBACommand Members
        /// <summary>
        /// Gets the load bitmap.
        /// </summary>
        /// <value>The load bitmap.</value>
        public override int LoadBitmap
        {
            get
            {
                // The name must match the embedded resource path exactly; if the stream is not
                // found, the Bitmap constructor below fails.
                string bitmapName = "dalraRa.Reports.res.Reports_Map_Layout_Report.bmp";

                // A new Bitmap and a new GDI handle are made on every read of this property;
                // nothing here caches them.
                System.Drawing.Bitmap Bmp = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream(bitmapName));
                // Bitmaps.
                return Bmp.GetHbitmap().ToInt32();                
            }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public override uint Index
        {
            get
            {
                return INDEX;
            }		
        }

        /// <summary>
        /// Gets the subcategory.
        /// </summary>
        /// <value>The subcategory.</value>
        public override string Subcategory
        {
            get
            {
                return SUBCATEGORY;
            }	
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get
            {
                return NAME;
            }		
        }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>The category.</value>
        public override string Category
        {
            get
            {
                return CATEGORY;
            }		
        }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public override string Caption
        {
            get
            {
                return CAPTION;
            }		
        }

        /// <summary>
        /// Gets the hint.
        /// </summary>
        /// <value>The hint.</value>
        public override string Hint
        {
            get
            {
                return HINT;
            }
        }

        /// <summary>
        /// Gets the name of the default item.
        /// </summary>
        /// <value>The name of the default item.</value>
        public override string DefaultItemName
        {
            get
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Inits the specified app.
        /// </summary>
        /// <param name="Application">The app instance.</param>
        /// <param name="propertySet">The property set of parameters.</param>
        /// <returns></returns>
        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            string Category = RMW.GetStr("IDS_REPORT",this);

            // Page order matters: the series page is the parent, and every later page hangs off it
            // or off a page added after it.
            BAInterfaces.IBA9WizardPage parentPage = AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MapSeriesPage)), null, Category);
            //1.2 Create a Simple/Advanced Report Name Page.
            AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(AdvancedReportNamePage)), parentPage, Category, parentPage.PageName + ".CreateMapSeries", false);
            //1.3 Add Map Series Page
            BAInterfaces.IBA9WizardPage selectionPage = AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MapSeriesSettingsPage)), parentPage, Category, parentPage.PageName + ".CreateMapSeries", true);
            //1.4 Add Map Series Select Fields Page
            BAInterfaces.IBA9WizardPage mapSeriesSelectFieldsPage = AddPage(new BaseWizardPage.LightWeightPageDelegate(typeof(MapSeriesSelectFieldsPage)), selectionPage, Category, selectionPage.PageName + ".CreateReport", true);
            //1.5 Add AdvancedReport Name page to set the report
            BAInterfaces.IBA9WizardPage reportPage = AddPage(new AdvancedReportNamePage(), mapSeriesSelectFieldsPage, Category, selectionPage.PageName + ".CreateReport", true);
            ((AdvancedReportNamePage)reportPage).Image = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Map_Layout_Report_Series.bmp"));
            // Returns 0 once all pages are registered.
            return 0;
        }

        /// <summary>
        /// Executes this report.
        /// </summary>
        /// <param name="resultProperties">The result properties.</param>
        /// <param name="wizardParams">The params.</param>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            ITrackCancel pTrackCancel = null;

            // The cursor object lives for the whole call so the finally block can always reset it,
            // even when a step throws.
            IMouseCursor mouseClassCursor = new MouseCursorClass();

            mouseClassCursor.SetCursor(2); // hourglass

            try
            {
                //1. Set the GP Function parameters
                IGPFunction pGPFunction;
                // Stays true for a plain layout report, because only the map series branch
                // overwrites it; that is why a layout report always reaches the report output
                // steps.
                bool bCreateReport = true;
                bool bExportToImages = false;

                // A missing or non-bool property makes this cast throw, which the general catch
                // turns into a BAException.
                bool bCreateMapSeries = (bool)GetProperty("CreateMapSeries", resultProperties);
                if (bCreateMapSeries)
                    pGPFunction = new GPMapSeriesReport();
                else
                    pGPFunction = new GPMapLayoutReport();

                // Common report parameters are filled first; the map series values below are then
                // set through the same function's ParamsSupport.
                IArray pInputParameters = FillCommonReportsParameters(resultProperties, pGPFunction);

                BaseGPFunction.GPParametersSupport paramsSupport = (pGPFunction as BaseGPFunction).ParamsSupport;

                //-input params specific to Map Series
                bool bReportMapSeriesOrientationPortrait = false;
                // When the wizard did not supply an orientation, for example when run from a
                // property page, the flag is taken from the current layout page instead.
                try
                {
                    bReportMapSeriesOrientationPortrait = (bool)GetProperty("ReportMapSeriesOrientationPortrait", resultProperties);
                }
                catch
                {
                    //OnPropertyPage case
                    IMxDocument document = UtilitiesDesktop.GetDocument(null);
                    // Without a document there is no page to read the orientation from, so
                    // execution stops here.
                    if(document==null)
                        throw new BAException("Failed to get document object");
                    IPage page = document.PageLayout.Page;
                    // The flag becomes true only when the layout page is landscape; a null page or
                    // any other orientation leaves it false.
                    if( page!=null && page.Orientation== (int)dalraRa.Common.Utilities.PageOrientation.paoLandscape)
                        bReportMapSeriesOrientationPortrait= true;

                }

                if (bCreateMapSeries)
                {
                    // The boundary layer is also used below for its OID field name and as the
                    // feature class for the ID and header fields.
                    IFeatureLayer pBoundaryLayer = (IFeatureLayer)GetProperty("BoundaryLayer", resultProperties);
                    paramsSupport.SetFeatureLayer("InputBoundaryLayer", pBoundaryLayer);

                    MapSeriesSettingsPage.BoundarySelectionOptions selectionOption = (MapSeriesSettingsPage.BoundarySelectionOptions)GetProperty("FeaturesToUse", resultProperties);
                    switch (selectionOption)
                    {
                        // Grouping passes the chosen field name as the key that identifies each
                        // boundary.
                        case MapSeriesSettingsPage.BoundarySelectionOptions.bsoGroupByField:
                            string fieldName = (string)GetProperty("FieldName", resultProperties);
                            paramsSupport.SetStringValue("All_Or_Single_Or_Selected", "GROUP_BY_FIELD");
                            paramsSupport.SetStringValue("ByID_Or_ByName", fieldName);
                            break;
                        // A single feature is identified through the OID field; for example, an
                        // OID of 17 is passed as the text "17".
                        case MapSeriesSettingsPage.BoundarySelectionOptions.bsoPolygonalFeature:
                            int featureOID = (int)GetProperty("FeatureOID", resultProperties);
                            paramsSupport.SetStringValue("All_Or_Single_Or_Selected", "SINGLE");
                            paramsSupport.SetStringValue("ByID_Or_ByName", pBoundaryLayer.FeatureClass.OIDFieldName);
                            paramsSupport.SetStringValue("Single_Site", featureOID.ToString());
                            break;
                        case MapSeriesSettingsPage.BoundarySelectionOptions.bsoSelectedFeatures:
                            paramsSupport.SetStringValue("All_Or_Single_Or_Selected", "SELECTED");
                            break;
                        // Any option not matched above, including values outside the enum, falls
                        // back to using all features.
                        default:
                            paramsSupport.SetStringValue("All_Or_Single_Or_Selected", "ALL");
                            break;
                    }
                    IFeatureClass pFC = pBoundaryLayer.FeatureClass;
                    string strField = (string)resultProperties.GetProperty("IdFieldName");
                    // If the ID field is not found in the boundary class, AddField sets nothing
                    // and the IDField parameter is left as it was.
                    AddField(pFC, strField, "IDField", paramsSupport);

                    bool bHideInactiveTAs = (bool)GetProperty("HideInactiveTAs", resultProperties);
                    paramsSupport.SetBoolValue("HideInactiveTAs", bHideInactiveTAs);
                    
                    // Only map series can turn report creation off, which also skips the title and
                    // output folder steps below.
                    bCreateReport = (bool)(GetProperty("CreateReports", resultProperties));
                    paramsSupport.SetBoolValue("CreateReport", bCreateReport);

                    if (bCreateReport)
                    {
                        // The three arrays are read by the same index, so the alias and checked
                        // arrays must be at least as long as the fields array.
                        string[] pReportMapSeriesHeaderAliases = (string[])(GetProperty("ReportMapSeriesHeaderAliases", resultProperties));
                        string[] pReportMapSeriesHeaderFields = (string[])(GetProperty("ReportMapSeriesHeaderFields", resultProperties));
                        bool[] pReportMapSeriesHeaderFieldsChecked = (bool[])(GetProperty("ReportMapSeriesHeaderFieldsChecked", resultProperties));
                        
                        // An empty value table is created from the parameter's own data type so
                        // its records match the columns that parameter expects.
                        IGPValueTable pHeaderAndFieldNewValue = (IGPValueTable)(paramsSupport.Name2Parameter("ReportMapSeriesHeadersAndFields").DataType.CreateValue(""));
                        for (int i = 0; i < pReportMapSeriesHeaderFields.Length; i++)
                        {
                            // Blank slots and unchecked fields are skipped, so the table holds
                            // only the selected headers, in the wizard's order.
                            if (!string.IsNullOrEmpty(pReportMapSeriesHeaderFields[i]))
                            {
                                if (pReportMapSeriesHeaderFieldsChecked[i])
                                    AddHeader(pFC, pReportMapSeriesHeaderAliases[i], pReportMapSeriesHeaderFields[i], pHeaderAndFieldNewValue);
                            }
                        }
                        // The filled table replaces the parameter value in one step after all rows
                        // are added.
                        paramsSupport.PackGPValue((IGPValue)pHeaderAndFieldNewValue, "ReportMapSeriesHeadersAndFields");
                    }

                    bExportToImages = (bool)GetProperty("ExportToImages", resultProperties);
                    paramsSupport.SetBoolValue("ExportToImages", bExportToImages);

                    //orientation
                    paramsSupport.SetBoolValue("ReportMapSeriesLandscapeOrientation", bReportMapSeriesOrientationPortrait);
                }

                if (bCreateReport)
                {
                    string strTitle = (string)GetProperty("ItemComments", resultProperties);
                    paramsSupport.SetStringValue("ReportTitle", strTitle);

                    //outputs
                    string reportFolderPath = ReportFrameworkUtilities.GetReportFolderPath();
                    string itemName = (string)GetProperty("ItemName", resultProperties);

                    // Each report gets its own output folder named after the item under the shared
                    // report folder.
                    paramsSupport.SetStringValue("OutputFolder", Path.Combine(reportFolderPath, itemName));
                }

                if (bExportToImages)
                {
                    string strFormat = (string)GetProperty("ImageFormat", resultProperties);
                    paramsSupport.SetStringValue("ImagesFormat", strFormat);

                    double dbResolution = (double)GetProperty("ImageFormatResolution", resultProperties);
                    paramsSupport.SetDoubleValue("ImagesFormatResolution", dbResolution);

                    // Images are written to an "Images" subfolder of the chosen folder, and an
                    // existing folder is never reused.
                    string strPath = Path.Combine((string)GetProperty("ImagesFolder", resultProperties), "Images");
                    if (Directory.Exists(strPath))
                    {
                        // Numbering starts at 2: if "Images" and "Images 2" both exist, the loop
                        // stops at 3 and the path becomes "Images 3".
                        int i = 2;
                        while (Directory.Exists(strPath + " " + i.ToString()))
                            i++;
                        strPath= strPath + " " + i.ToString();
                    }
                    paramsSupport.SetStringValue("OutputFolderImages", strPath);
                }

                //2. Validating the parameters.
                IGPMessages pValidateMessages = pGPFunction.Validate(pInputParameters, false, null);
                // Validation messages are checked before the progressor is created, so a rejected
                // parameter set fails without showing a progress dialog.
                GPFunctionUtilities.CheckMessages(pValidateMessages);

                //3. create the Step progressor.
                pTrackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, RMW.GetStr("IDS_REPORT",this), 0, 1);

                //4. Execute the GPFunction - Create Report
                mouseClassCursor.SetCursor(0); // default

                // The default cursor is shown while the function runs, since the step progressor
                // reports progress; the hourglass returns for the post-processing steps.
                ExecuteGPFunction(pTrackCancel, pGPFunction, pInputParameters);

                mouseClassCursor.SetCursor(2); // hourglass

                // For a layout report this is always true; for a map series the property is read
                // again rather than reusing the earlier flag.
                if (!bCreateMapSeries || (bool)GetProperty("CreateReports", resultProperties))
                {
                    int iReportCreationActions = (int)GetProperty("ReportCreationActions", resultProperties);
                    // The output folder value is read back from the parameters and turned into a
                    // report item, whose file name is then used by every action below.
                    string strReportFile = paramsSupport.GetStringValue("OutputFolder");
                    BAInterfaces.IBAReportItem pReportItem = Repository.BAReportItem.Create(strReportFile);
                    strReportFile = pReportItem.ReportFilename;

                    //5. Export Report
                    if ((iReportCreationActions & (int)ReportCreationActions.Export) == (int)ReportCreationActions.Export)
                    {
                        dalraRa.Common.ProgressorUtilities.SetMessage(pTrackCancel, RMW.GetStr("IDS_EXPORTING",this)); //Exporting
                        dalraRa.Common.ProgressorUtilities.DoStep(pTrackCancel);

                        int reportExportFormat = (int)GetProperty("ReportExportFormat", resultProperties);
                        string reportExportPath = (string)GetProperty("ReportExportPath", resultProperties);
                        // Export failures of these two kinds are shown to the user and not
                        // rethrown, so printing and opening still run afterwards.
                        try
                        {
                            ReportFrameworkUtilities.ExportReport(strReportFile, reportExportPath, reportExportFormat, new System.IntPtr(m_application.hWnd), false);
                        }
                        catch (BAUserInfoException e)
                        {
                            dalraRa.Common.MsgUtilities.ShowMessage(m_application, e.Message, 48);
                        }
                        catch (MacrosSecurityException e)
                        {
                            dalraRa.Common.Utilities.ShowErrorMessage(e.Message);
                        }
                    }
                    //6. Print Report
                    if ((iReportCreationActions & (int)ReportCreationActions.Print) == (int)ReportCreationActions.Print)
                    {
                        dalraRa.Common.ProgressorUtilities.SetMessage(pTrackCancel, RMW.GetStr("IDS_PRINTING",this)); //Printing
                        dalraRa.Common.ProgressorUtilities.DoStep(pTrackCancel);

                        string strPrinter = (string)GetProperty("PrinterName", resultProperties);
                        // The copy count is converted with the invariant culture, so the result
                        // does not depend on the user's locale.
                        short iCopies = System.Convert.ToInt16(GetProperty("NumberOfCopies", resultProperties), System.Globalization.CultureInfo.InvariantCulture);
                        bool bCollate = (bool)GetProperty("CollateCopies", resultProperties);

                        ReportUtilities.PrintReport(strReportFile, strPrinter, iCopies, bCollate);
                    }

                    //7. Open Report
                    if ((iReportCreationActions & (int)ReportCreationActions.View) == (int)ReportCreationActions.View)
                    {
                        // Opening runs last, after any export or print of the same file.
                        dalraRa.Common.ProgressorUtilities.SetMessage(pTrackCancel, RMW.GetStr("IDS_OPEN", this)); //"Opening..."
                        dalraRa.Common.ProgressorUtilities.DoStep(pTrackCancel);

                        ReportUtilities.OpenReportFile(strReportFile, m_application);
                    }
                }
            }
            catch (ExcelException)
            {
                // Rethrown unchanged so these exceptions are not wrapped in the generic
                // BAException below.
                throw; // pass excel exception silently
            }
            catch (CancelException)
            {
                throw; // pass user cancel silently to ArcGIS framework
            }
            catch (Exception e)
            {
                // Every other failure is wrapped with the component name, keeping the original as
                // the inner exception.
                throw new BAException("Failed to execute " + Name + " component.", e);
            }
            finally
            {
                mouseClassCursor.SetCursor(0); // default

                // The progressor exists only if execution got past validation; earlier failures
                // leave it null and nothing needs hiding.
                if (pTrackCancel != null)
                {
                    //hide the progressdialog.
                    dalraRa.Common.ProgressorUtilities.HideProgressor(pTrackCancel);
                }
            }
        }

        /// <summary>
        /// Adds the field.
        /// </summary>
        /// <param name="fc">The fc.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="gpProp">The gp prop.</param>
        /// <param name="paramsSupport">The params support.</param>
        private void AddField(IFeatureClass fc, string fieldName, string gpProp, dalraRa.Common.BaseGPFunction.GPParametersSupport paramsSupport)
        {
            // FindField returns -1 when the name is not in the class, so a missing or mistyped
            // field is skipped without any error.
            int i = fc.FindField(fieldName);

            if (i != -1)
            {
                // The field object itself is used as the GP value, then set to the field name text
                // before being packed into the named parameter.
                IGPValue pGPValue = fc.Fields.get_Field(i) as IGPValue;
                pGPValue.SetAsText(fieldName);
                paramsSupport.PackGPValue(pGPValue, gpProp);
            }
        }

        /// <summary>
        /// Adds the header.
        /// </summary>
        /// <param name="fc">The fc.</param>
        /// <param name="headerAlias">The header alias.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="newValueTable">The new value table.</param>
        private void AddHeader(IFeatureClass fc, string headerAlias, string fieldName, IGPValueTable newValueTable)
        {
            // A missing field is skipped, so the header table gets no row for it and no error is
            // raised.
            int i = fc.FindField(fieldName);

            if (i != -1)
            {
                // Each record has two columns in this order, the field and then its display alias,
                // matching the table's column layout.
                IArray columns = new ArrayClass();
                IGPValue field = new FieldClass();
                field.SetAsText(fieldName);
                columns.Add(field);
                IGPString alias = new GPStringClass();
                alias.Value = headerAlias;
                columns.Add(alias);
                newValueTable.AddRecord(columns);
            }
        }
    }
}
