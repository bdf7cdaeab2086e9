/*
 * Registers a "Desire Lines" analysis in a COM component category, supplies its localized caption,
 * hint and icons, and builds a branching wizard for it. When run, it turns the wizard's result
 * properties into arguments for a background geoprocessing script. Execute first creates the
 * analysis item, then fills the script's parameter list by name and flattens it into text values,
 * using "#" for empty ones, before handing it to the extension's component processor. A completion
 * handler puts back a customer layer that was taken out of the map, then either saves the item and
 * adds it to the map or deletes it. Init must run before the wizard is shown: the assignment type
 * chosen on the customer page selects one of three page chains, and each chain ends in a name
 * page.
 */
using dalraRa.Analysis;
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using BAInterfaces;
using dalraRa.Common;
using System.Diagnostics;
using Microsoft.Win32;
using ESRI.ArcGIS.Geoprocessing;
using BACommonInterfacesLib;

namespace dalraRa.Analysis
{
	/// <summary>
	/// RegisterFunction and UnregisterFunction build their registry key from t.GUID, which comes
	/// from this attribute.
	/// </summary>
	[Guid("3BBF177D-D8EC-4927-9BA7-CA2CE8747D2D")]
    [ComVisible(true)]
    public class DesireLinesComponent : BaseAnalysisComponent
    {
        private const string CATEGORY = "Analyses";
        private const string NAME = "Desire Lines";
        private const string SUBCATEGORY = "Site Analysis";
        /// <summary>
        /// Returned unchanged by ParentGUID.
        /// </summary>
        private const string PGUID = "CEB3356B-366F-447c-BB7F-D67DC3B7D801";
        /// <summary>
        /// Used both to look up the geoprocessing tool and to name the BAComponentProcess, so both
        /// refer to the same script.
        /// </summary>
        private const string SCRIPT_NAME = @"DesireLinesScript";
        /// <summary>
        /// Filled on first request and then reused by both LoadBitmap and Bitmap, whichever runs
        /// first.
        /// </summary>
        private Bitmap bmp;
        private Bitmap largeBmp;

        public override bool Enabled
        {
            get { return true; }
        }

        private UInt32 INDEX = 110;
        private string HINT = "";
        private string CAPTION = "Desire Lines";

        /// <summary>
        /// Replaces the default hint and caption with localized strings from the resource lookup.
        /// </summary>
        public DesireLinesComponent()
        {
            HINT = RMW.GetStr("IDS_DESIRELINES_HINT", this);
            CAPTION = RMW.GetStr("IDS_DESIRELINES_CAPTION", this);
        }

        /// <summary>
        /// Runs during COM registration and adds the category GUID under the class's "Implemented
        /// Categories" key; if that key does not exist yet, nothing is written.
        /// </summary>
        [ComRegisterFunction(), ComVisible(false)]
        public static void RegisterFunction(Type t)
        {
            String sKey = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sKey, true);
            if (regKey != null)
                regKey.CreateSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
        }

        /// <summary>
        /// Reverses RegisterFunction; DeleteSubKey throws if the category subkey is not present
        /// under an existing key.
        /// </summary>
        [ComUnregisterFunction(), ComVisible(false)]
        public static void UnregisterFunction(Type t)
        {
            String sKey = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sKey, true);
            if (regKey != null)
                regKey.DeleteSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
        }
        /// <summary>
        /// The embedded bitmap is loaded once, but GetHbitmap makes a new GDI bitmap on every call,
        /// and its handle is returned as a 32-bit int.
        /// </summary>
        public override int LoadBitmap
        {
            get
            {
                if (bmp == null)
                {
                    string reference = "dalraRa.Analysis.res.Analysis_Desire_Lines.bmp";
                    bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream(reference));
                }
                return bmp.GetHbitmap().ToInt32();
            }
        }
        public override UInt32 Index
        {
            get { return INDEX; }
        }
        public override string Subcategory
        {
            get { return SUBCATEGORY; }
        }
        public override string Name
        {
            get { return NAME; }
        }
        public override string Category
        {
            get { return CATEGORY; }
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
        /// <summary>
        /// Uses the 16-pixel PNG through LoadImage when bmp has not been filled yet.
        /// </summary>
        public override int Bitmap
        {
            get
            {
                if (bmp == null)
                    bmp = LoadImage("dalraRa.Analysis.res.BusinessDesireLines16.png");
                return bmp.GetHbitmap().ToInt32();
            }
        }
        /// <summary>
        /// Has its own cache field, so the 32-pixel image never replaces the small one.
        /// </summary>
        public override int LargeBitmap
        {
            get
            {
                if (largeBmp == null)
                    largeBmp = LoadImage("dalraRa.Analysis.res.BusinessDesireLines32.png");

                return largeBmp.GetHbitmap().ToInt32();
            }
        }
        public override string DefaultItemName
        {
            get { return RMW.GetStr("IDS_SPIDER_DIAGRAM_ITEM_NAME", this); }
        }

        /// <summary>
        /// Reads the wizard results, fills the script's parameters, and queues the script; saving
        /// or deleting the item happens later, in the ComponentExecuted handler.
        /// </summary>
        public override void Execute(IPropertySet resultProperties,
                                     IPropertySet wizardParams)
        {
            String itemName, comments, locale;
            bool appendLocale, overwriteIfPresent;
            // itemName names the item created below and is also used to delete it if the job
            // fails; comments are applied only on success.
            base.GetBaseParams(resultProperties, out itemName, out comments,
               out appendLocale, out locale, out overwriteIfPresent);

            try
            {
                IBAProject activeBAProject = dalraRa.Common.Utilities.GetActiveProject(m_application);

                IBAFolder folder = activeBAProject.AnalysesFolder;
                // The item is created before the script runs because its main layer path gives the
                // output feature class path below.
                IBAFolderItem folderItem =
                    base.CreateAnalysisItem(itemName, folder);

                // Decides the in_assign_type keyword, whether trade-area parameters are filled,
                // the link-field flag, and whether the customer layer must be detached.
                AssignTypes assignType = (AssignTypes)GetProperty("AssignPageSelected", resultProperties);

                IGPTool tool = UtilitiesDesktop.FindGPTool(SCRIPT_NAME);

                // The wrapper below sets values by parameter name, and this same array is read
                // back in order later to build the script arguments.
                IArray GPParameters = tool.ParameterInfo;

                BaseGPFunction.GPParametersSupport gpParams = new BaseGPFunction.GPParametersSupport();
                gpParams.AddRangeParameters(GPParameters);

                IFeatureLayer customersLayer = GetProperty("CustomersLayer", resultProperties) as IFeatureLayer;

                string storesIDField = GetProperty("StoresIDField", resultProperties) as string;
                string storesNameField = GetProperty("StoresNameField", resultProperties) as string;
                string assignFieldString = (string)GetProperty("AssignField", resultProperties);
                // AssignField holds an XML-serialized FieldNameWithCreationFlagParameter, and only
                // its FieldName is passed as LinkField; an exception anywhere in this block ends
                // in the BAException below.
                var field = assignFieldString.DeserializeFromXml(typeof(FieldNameWithCreationFlagParameter)) as FieldNameWithCreationFlagParameter;
                var storesLayer = GetProperty("StoresLayer", resultProperties) as IFeatureLayer;
                gpParams.SetFeatureLayer("InputFeatureLayer", storesLayer);
                gpParams.SetFieldValue("IDField", storesIDField);
                gpParams.SetFieldValue("NameField", storesNameField);
                string storesWay = (string)GetProperty("StoresWay", resultProperties);
                string storesIDValue = (string)GetProperty("StoresIDValue", resultProperties);
                gpParams.SetSitesFilterValue(storesWay, storesIDValue);
                gpParams.SetFieldValue("LinkField", field.FieldName);

                //Define customers filter
                var useSelCust = (bool)GetProperty("UseSelectedCustomers", resultProperties);
                gpParams.SetBoolValue("UseSelectedFeatures", useSelCust);


                CutoffDistance cutoffDistance;
                cutoffDistance = GetProperty("CutoffDistance", resultProperties) as CutoffDistance;
                // Distance and units are set only when Cutoff is true; otherwise those parameters
                // keep whatever values they already hold.
                gpParams.SetBoolValue("ExcludeOutlyingCustomers", cutoffDistance.Cutoff);
                if (cutoffDistance.Cutoff)
                {
                    gpParams.SetDoubleValue("CutoffDistance",
                        cutoffDistance.Distance);
                    gpParams.SetMeasureUnitValue("MeasureUnits",
                        cutoffDistance.MeasureUnit);
                }

                bool addDistanceBack;
                // Besides being passed to the script, a true value forces the customer layer to be
                // detached and restored, as with the closest and trade-area assignment types.
                addDistanceBack = (bool)GetProperty("AddDistanceBack");

                gpParams.SetBoolValue("AddDistanceToBusiness", addDistanceBack);

                // The stored value is converted to int first, so a boxed number or a numeric
                // string both map onto the enum.
                esriDistanceCalcType distCalcType =
                    (esriDistanceCalcType)Convert.ToInt32(GetProperty("DistanceCalculateMethod", resultProperties));
                gpParams.SetTravelTimeValue("DistanceCalculateMethod", distCalcType);

                // Miles is kept if DistanceUnits is missing or cannot be converted, because the
                // exception is swallowed.
                esriUnits distMeasureUnit = esriUnits.esriMiles;
                try
                {
                    distMeasureUnit =
                        (esriUnits)Convert.ToInt32(GetProperty("DistanceUnits", resultProperties));
                }
                catch { }

                gpParams.SetDriveTimeMeasureUnitValue("MeasureUnitsForDistanceField", distMeasureUnit);

                bool bUseExistingField = (bool)GetProperty("UseExistingField", resultProperties);
                if (bUseExistingField)
                    gpParams.SetStringValue("WayToDefineDistanceField", "USE_EXISTING");
                else
                    gpParams.SetStringValue("WayToDefineDistanceField", "CREATE_NEW");

                //Back Dist field
                string distField = (string)GetProperty("DistanceField", resultProperties);
                gpParams.SetStringValue("DesireLinesDistanceField", distField);

                //Take a barriers
                if (distCalcType == esriDistanceCalcType.esriDistanceCalcTravelTime ||
                    distCalcType == esriDistanceCalcType.esriDistanceCalcTravelDistance)
                    gpParams.PackFeatureClassArrayToMultiValue("BarrierFeatureClasses",
                         UtilitiesDesktop.GetAllBarrierFeatureClasses());

                IBAMultiLayerItem mlFolderItem = folderItem as IBAMultiLayerItem;

                // Output feature class path derived from the new item's main layer path.
                string fcPath = mlFolderItem.MainLayerPath;
                string gpResultFCName = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(fcPath);

                gpParams.SetDEFeatureClassValue("OutputFeatureClass", gpResultFCName);
                // Each run creates an analysis extent feature class for the item, and only its
                // dataset file path is passed to the script.
                var analysisExtentFC = BaseComponent.CreateAnalysisExtentFeatureClass(folderItem as IBAMultiLayerItem);

                gpParams.SetValueAsText("in_analysis_extent", DBUtilities.GetDatasetFilePath(analysisExtentFC as IDataset));

                // Maps the assignment type to the script keyword; any other value leaves
                // in_assign_type unchanged.
                if (assignType == AssignTypes.atExistingField) gpParams.SetValueAsText("in_assign_type", "BY_EXISTING_FIELD");
                else if (assignType == AssignTypes.atClosest) gpParams.SetValueAsText("in_assign_type", "BY_CLOSEST_LOCATION");
                else if (assignType == AssignTypes.atStandartTradeArea) gpParams.SetValueAsText("in_assign_type", "BY_TRADE_AREA");

                if (assignType == AssignTypes.atStandartTradeArea)
                {
                    IFeatureLayer taLayer = GetProperty("TradeAreaLayer", resultProperties) as IFeatureLayer;
                    gpParams.SetFeatureLayer("TradeAreaLayer", taLayer);

                    string taIDField = GetProperty("TradeAreaLayerIDField", resultProperties) as string;

                    gpParams.SetValueAsText("TradeAreaLayerIDField", taIDField);
                }
                else
                {
                    // "#" is the same marker the argument loop below writes for empty values.
                    gpParams.SetValueAsText("TradeAreaLayer", "#");
                    gpParams.SetValueAsText("TradeAreaLayerIDField", "#");
                }
                // True for the closest and trade-area assignment types, false only when an
                // existing field holds the link.
                gpParams.SetBoolValue("WayToDefineLinkField", !(assignType == AssignTypes.atExistingField));

                String custFCLayerPath = String.Empty;
                // When true, the layer is saved to a layer file, removed from the map and
                // disconnected before the script runs, then reopened from that file in the
                // completion handler.
                bool needToUpdateCustomerLayer = assignType == AssignTypes.atClosest ||
                    assignType == AssignTypes.atStandartTradeArea ||
                    addDistanceBack;

                if (needToUpdateCustomerLayer)
                {
                    // This string is later tested with File.Exists and opened as a layer file, so
                    // it must stay a file path.
                    custFCLayerPath = BgExecutionHelper.LayerToString(customersLayer);

                    gpParams.SetValueAsText("CustomerLayer", custFCLayerPath);

                    UtilitiesDesktop.RemoveLayerFromMap(customersLayer as ILayer);
                    var cd = customersLayer as IDataLayer2;
                    if (cd != null)
                    {
                        cd.Disconnect();
                    }
                }
                else
                {
                    gpParams.SetFeatureLayer("CustomerLayer", customersLayer);
                }

                // Builds one text argument per tool parameter in ParameterInfo order; for example,
                // when Cutoff is false and CutoffDistance has no text, that position gets "#".
                int paramsCount = GPParameters.Count;

                IVariantArray gpVariants = new VarArrayClass();

                for (int i = 0; i < paramsCount; i++)
                {
                    IGPParameter param = GPParameters.get_Element(i) as IGPParameter;
                    string paramString = param.Value.GetAsText();
                    gpVariants.Add(string.IsNullOrEmpty(paramString) ? "#" : paramString);
                }

                // The handler below runs when the processor reports that the script has finished,
                // and it captures needToUpdateCustomerLayer, custFCLayerPath, folderItem and the
                // naming values.
                BAComponentProcess BAProcess = new BAComponentProcess(SCRIPT_NAME, gpVariants);
                BAProcess.ComponentExecuted += (self, e) =>
                {
                    var app = dalraRa.Common.Utilities.GetApplicationObject() as IApplication;

                    try
                    {
                        // The layer is restored only if the saved layer file still exists; any
                        // failure is just logged, so the item handling below still runs.
                        if (needToUpdateCustomerLayer)
                        {
                            IFeatureLayer custFlayerCluster = null;

                            if (!string.IsNullOrEmpty(custFCLayerPath) && File.Exists(custFCLayerPath))
                            {
                                ILayerFile layerFile = new LayerFileClass();
                                layerFile.Open(custFCLayerPath);
                                custFlayerCluster = layerFile.Layer as IFeatureLayer;
                                layerFile.Close();
                            }

                            if (custFlayerCluster != null)
                            {
                                UtilitiesDesktop.AddLayerToDocument(custFlayerCluster, app.Document as IMxDocument, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace(ex.ToString());
                    }

                    //at the end of the task
                    if (e.GPResult.Status == esriJobStatus.esriJobSucceeded)
                    {
                        try
                        {
                            folderItem.Parameters = wizardParams;
                        }
                        catch { }

                        ((IBACategorizedItem)folderItem).ItemTypeCategory = SUBCATEGORY;
                        ((IBACategorizedItem)folderItem).ItemTypeName = NAME;
                        folderItem.Comments = comments;

                        //сохраняем
                        ((IBAPersistentItem)folderItem).Save();

                        // An item that cannot be added to the map is deleted, the same as after a
                        // failed job.
                        if (!MultiLayerItemUtilities.AddItemToMap(folderItem, app))
                        {
                            MultiLayerItemUtilities.DeleteItem(itemName, folder, app);
                        }
                    }
                    else
                    {
                        MultiLayerItemUtilities.DeleteItem(itemName, folder, app);
                    }
                };
                // The process is handed to the component processor of the active extension, which
                // starts the script and raises ComponentExecuted.
                var processor = (dalraRa.Common.Utilities.GetBAExtension() as IBAComponentManager).ComponentProcessor;
                processor.Execute(BAProcess);

            }
            catch (Exception ex)
            {
                // Every failure while preparing the run is rethrown with the original as the inner
                // exception.
                throw new BAException("Failed to create new Analysis", ex);
            }
        }

        /// <summary>
        /// base.Init runs first, then the wizard tree is built; the first page is stored in
        /// m_firstWizardPage as the entry point.
        /// </summary>
        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            CommonPages.StoreLayerPage storesPage = new CommonPages.StoreLayerPage();
            storesPage.Owner = this as IBA9Component;
            storesPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            storesPage.PageName = "DesireLinesAnalysis.StoreLayerPage";
            m_firstWizardPage = storesPage;

            CommonPages.CLAssignFieldPage cLayerPage = new CommonPages.CLAssignFieldPage();

            //add pages
            string branch = "";
            // An empty branch name and value link a page without any condition.
            object branchValue = "";

            cLayerPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            cLayerPage.PageName = "DesireLinesAnalysis.CustomerLayerPage";
            cLayerPage.Owner = this as IBA9Component;
            cLayerPage.Hints[AssignTypes.atExistingField] = RMW.GetStr("IDS_DESIRE_LINE_USE_EXISTING_HINT", this);
            cLayerPage.Hints[AssignTypes.atClosest] = RMW.GetStr("IDS_DESIRE_LINE_CLOSEST_HINT", this);
            cLayerPage.Hints[AssignTypes.atStandartTradeArea] = RMW.GetStr("IDS_DESIRE_LINE_USE_TA_HINT", this);

            storesPage.AddPage(cLayerPage, branch, branchValue);


            CommonPages.TradeAreaAssignPage taLayerPage = new CommonPages.TradeAreaAssignPage();
            // The branch key is the customer page name plus ".AssignType", and the value is the
            // enum as int, so this page follows only when the trade-area assignment is chosen.
            branch = cLayerPage.PageName + ".AssignType";
            branchValue = (int)AssignTypes.atStandartTradeArea;

            taLayerPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            taLayerPage.PageName = "DesireLinesAnalysis.TradeAreaPage";
            taLayerPage.Owner = this as IBA9Component;

            cLayerPage.AddPage(taLayerPage, branch, branchValue);


            // Each chain gets its own distance-field and name page instances, although they share
            // the same page names.
            DesireLinesDistanceFieldPage DLDFPage = new DesireLinesDistanceFieldPage();

            DLDFPage.Owner = this as IBA9Component;

            branch = "";
            branchValue = "";

            DLDFPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            DLDFPage.PageName = "DesireLinesAnalysis.DesireLinesDistanceFieldPage";

            taLayerPage.AddPage(DLDFPage, branch, branchValue);

            AnalysisNamePage analysisNamePage = new AnalysisNamePage();
            analysisNamePage.Owner = this as IBA9Component;

            branch = "";
            branchValue = "";

            analysisNamePage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            analysisNamePage.PageName = "DesireLinesAnalysis.AnalysisNamePage";
            // Deferring the task is turned off on every name page in all three chains.
            analysisNamePage.AllowTaskDeferring = false;

            DLDFPage.AddPage(analysisNamePage, branch, branchValue);


            //another line of wizard

            CommonPages.NewFieldPage newFieldPage = new CommonPages.NewFieldPage();
            newFieldPage.Owner = this as IBA9Component;

            branch = cLayerPage.PageName + ".AssignType";
            // Closest-location chain: new field page, then distance-field page, then name page.
            branchValue = (int)AssignTypes.atClosest;

            newFieldPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            newFieldPage.PageName = "DesireLinesAnalysis.NewFieldPage";

            cLayerPage.AddPage(newFieldPage, branch, branchValue);

            DLDFPage = new DesireLinesDistanceFieldPage();

            DLDFPage.Owner = this as IBA9Component;

            branch = "";
            branchValue = "";

            DLDFPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            DLDFPage.PageName = "DesireLinesAnalysis.DesireLinesDistanceFieldPage";

            newFieldPage.AddPage(DLDFPage, branch, branchValue);

            analysisNamePage = new AnalysisNamePage();
            analysisNamePage.Owner = this as IBA9Component;

            branch = "";
            branchValue = "";

            analysisNamePage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            analysisNamePage.PageName = "DesireLinesAnalysis.AnalysisNamePage";
            analysisNamePage.AllowTaskDeferring = false;

            DLDFPage.AddPage(analysisNamePage, branch, branchValue);

            //another line of wizard

            DLDFPage = new DesireLinesDistanceFieldPage();

            branch = cLayerPage.PageName + ".AssignType";
            // Existing-field chain: goes straight from the customer page to the distance-field
            // page.
            branchValue = (int)AssignTypes.atExistingField;

            DLDFPage.Owner = this as IBA9Component;

            DLDFPage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            DLDFPage.PageName = "DesireLinesAnalysis.DesireLinesDistanceFieldPage";

            cLayerPage.AddPage(DLDFPage, branch, branchValue);

            analysisNamePage = new AnalysisNamePage();

            branch = "";
            branchValue = "";

            analysisNamePage.Owner = this as IBA9Component;

            analysisNamePage.Caption = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            analysisNamePage.PageName = "DesireLinesAnalysis.AnalysisNamePage";
            analysisNamePage.AllowTaskDeferring = false;

            DLDFPage.AddPage(analysisNamePage, branch, branchValue);

            // Returns 0 after all three chains are linked.
            return 0;
        }
    }
}
