/*
 * Registers a wizard-driven analysis that runs the GPNewStore geoprocessing function and keeps its
 * output as a new item in the active project's analyses folder. Init chains the wizard pages, and
 * their answers reach Execute in resultProperties. Execute copies those answers onto the tool's
 * parameters and validates them. It then either queues the tool as a deferred task or runs it at
 * once, saves the item and adds it to the map. The property getters supply the identity values and
 * images the host uses to list the command, and the COM functions add or remove a component
 * category key for the class.
 */
#region Usings

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using System.Drawing;
using System.Reflection;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Framework;

using dalraRa.Common;
using dalraRa.MapUtilities;
using dalraRa.CommonPages;
using BACommon.FieldInfoCollections;
using dalraRa.Controls.GPControls;

using BAI = BAInterfaces;
using BACI = BACommonInterfacesLib;
using BAF = BAGpFunctions.BAGpFunctionsLibClass;

#endregion


namespace dalraRa.Analysis
{
    /// <summary>
    /// The fixed GUID is the class id, and both registration functions build their registry path
    /// from t.GUID, so changing it moves the registration key.
    /// </summary>
    [Guid("4E7778AA-E60A-455b-A7B4-4B7AF487D94A")]
    [ComVisible(true)]
    public class NewStoresComponent : BaseAnalysisComponent
    {
        #region Private Constants

        /// <summary>
        /// Identity values returned by Category, Name, Subcategory and ParentGUID. Execute also
        /// writes SUBCATEGORY and NAME onto each saved item as its type category and type name, so
        /// changing them changes how saved items are labelled.
        /// </summary>
        private const string CATEGORY = "Analyses";
        private const string NAME = "New Store";
        private const string SUBCATEGORY = "Site Analysis";
        private const string PGUID = "CEB3356B-366F-447c-BB7F-D67DC3B7D801";

        #endregion

        #region Fields

        /// <summary>
        /// Lazily filled image caches for the bitmap getters, so each image resource is decoded at
        /// most once per instance.
        /// </summary>
        private System.Drawing.Bitmap bmp = null;
        private System.Drawing.Bitmap largeBmp = null;
        /// <summary>
        /// Sort position reported through Index.
        /// </summary>
        private uint INDEX = 100;
        /// <summary>
        /// Defaults only; the constructor replaces HINT and CAPTION with localized strings from
        /// RMW.GetStr.
        /// </summary>
        private string HINT = "";
        private string CAPTION = "New Store";

        #endregion

        #region Ctor

        public NewStoresComponent()
        {
            HINT = RMW.GetStr("IDS_MEANCENTER_HINT", this);
            CAPTION = RMW.GetStr("IDS_MEANCENTER_CAPTION", this);
        }

        #endregion

        #region COM Registration Function(s)

        // These functions are called when the assembly is registered for COM.
        // This function adds an ArcMap-specific registry subkey under Category ID key

        [ComRegisterFunction]
        [ComVisible(false)]
        public static void RegisterFunction(Type t)
        {
            // Builds the CLSID\{guid}\Implemented Categories path under HKEY_CLASSES_ROOT. If that
            // key does not exist the method does nothing; otherwise it adds the component category
            // subkey.
            string catid = "CLSID\\{" + t.GUID.ToString() + "}\\Implemented Categories";
            RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(catid, true);
            if (rk != null)
            {
                rk.CreateSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
            }
        }

        [ComUnregisterFunction]
        [ComVisible(false)]
        public static void UnregisterFunction(Type t)
        {
            // Mirrors RegisterFunction. RegistryKey.DeleteSubKey throws when the category subkey
            // is absent, so unregistering a class that never got the subkey fails here.
            string catid = "CLSID\\{" + t.GUID.ToString() + "}\\Implemented Categories";
            RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(catid, true);
            if (rk != null)
            {
                rk.DeleteSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
            }
        }

        #endregion

        #region Overriden Class Methods

        /// <summary>
        /// Gets a bitmap for the Wizards Strip Bar command.
        /// </summary>
        public override int LoadBitmap
        {
            get
            {
                // The embedded bitmap is decoded once into bmp; the getter returns the GDI handle
                // from GetHbitmap, converted to an int for the COM caller.
                if (bmp == null)
                {
                    string bmpstr = "dalraRa.Analysis.res.Analysis_Mean_Store_Center.bmp";
                    bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream(bmpstr));
                }
                return bmp.GetHbitmap().ToInt32();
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

        #endregion

        #region BaseComponent Members

        public override int Bitmap
        {
            get
            {
                // Loads the 16-pixel PNG through LoadImage into the same bmp field that LoadBitmap
                // fills.
                if (bmp == null)
                {
                    bmp = this.LoadImage("dalraRa.Analysis.res.BusinessMeanStoreCenter16.png");
                }
                return bmp.GetHbitmap().ToInt32();
            }
        }

        public override int LargeBitmap
        {
            get
            {
                // Separate cache for the 32-pixel image, loaded once and returned as a GDI handle
                // in the same way as Bitmap.
                if (largeBmp == null)
                {
                    largeBmp = LoadImage("dalraRa.Analysis.res.BusinessMeanStoreCenter32.png");
                }
                return largeBmp.GetHbitmap().ToInt32();
            }
        }

        public override string DefaultItemName
        {
            get
            {
                // Localized default for the item name, fetched from the resources on each access.
                return RMW.GetStr("IDS_NEW_STORE_ITEM_NAME", this);
            }
        }

        /// <summary>
        /// Turns the wizard answers in resultProperties into GPNewStore parameters, then runs or
        /// defers the tool. The folder item is created before the parameters are filled because the
        /// output feature class path is derived from it, and validation happens before either
        /// branch. Any exception deletes the output through DeleteOutput. A CancelException is
        /// rethrown unchanged, and every other exception is wrapped in a BAException.
        /// </summary>
        public override void Execute(ESRI.ArcGIS.esriSystem.IPropertySet resultProperties, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams)
        {
    		// Wait cursor (2) for the whole method. The finally block restores the arrow (0), and
    		// the immediate-run branch shows the arrow only while the tool executes.
    		IMouseCursor cursor = new MouseCursorClass();
            cursor.SetCursor(2);	// Show Wait

	        // Declared outside the try so the catch blocks can pass it to DeleteOutput. If the
	        // failure comes before GetBaseParams sets it, DeleteOutput receives the empty string.
	        string itemName = "";
	        try
	        {
                string comments;
                bool bDeferTask;
                string projName;
                bool bViewReport;

                // Unpacks the values shared by all analyses. projName is used only when deferring,
                // and bViewReport only after an immediate run.
                GetBaseParams(resultProperties, out itemName, out comments, out bDeferTask, out projName, out bViewReport);

                BAI.IBAProject project = dalraRa.Common.Utilities.GetActiveProject(m_application);
                BAI.IBAFolder folder = project.AnalysesFolder;

                // Created before the tool is configured because OutputFeatureClass below comes
                // from this item's main layer path.
                BAI.IBAFolderItem folderItem = CreateAnalysisItem(itemName, folder);

                IGPFunction function = null;
                IArray parameterInfo = null;

                // ShowMap is set through the concrete type. parameterInfo is read once here, and
                // that same array is what Validate, DeferTask and ExecuteGPFunction receive.
                function = new dalraRa.GpFunctions.GPNewStore();
                ((dalraRa.GpFunctions.GPNewStore)function).ShowMap = true;
                
                    parameterInfo = function.ParameterInfo;
                    BaseGPFunction.GPParametersSupport paramsSupport = ((BaseGPFunction)function).ParamsSupport;

                // read from resultProperties
                IFeatureLayer customersFeatureLayer = GetProperty("CustomersLayer", resultProperties) as IFeatureLayer;
                // Wizard property keys and tool parameter names differ here and below
                // (CustomersLayer to CustomerLayer, StoresIDField to LinkField), so a rename on
                // either side must be matched by hand.
                paramsSupport.SetFeatureLayer("CustomerLayer", customersFeatureLayer);

                // If GetProperty throws, the empty catch keeps the empty string, and an empty
                // value is sent as WizardUtilities.NoneStringLowercased. PercentageWayPage writes
                // an empty StoresIDField when clusters are made or none is chosen, which lands in
                // that branch.
                string storesIDField = "";
                try
                {
                    storesIDField = GetProperty("StoresIDField", resultProperties) as string;
                }
                catch { }

                if (storesIDField != "")
                    paramsSupport.SetFieldValue("LinkField", storesIDField);
                else
                    paramsSupport.SetFieldValue("LinkField", WizardUtilities.NoneStringLowercased);

                // PercentageWayPage writes CustomerWeightField only in by-weight mode. In
                // by-number mode this ends up as the none value unless an earlier value is still
                // in the property set.
                string weightField = "";
                try
                {
                    weightField = GetProperty("CustomerWeightField", resultProperties) as string;
                }
                catch { }

                if (weightField != "")
                    paramsSupport.SetFieldValue("CustomerWeightField", weightField);
                else
                    paramsSupport.SetFieldValue("CustomerWeightField", WizardUtilities.NoneStringLowercased);

                // These required answers use unboxing casts. An absent value throws
                // NullReferenceException and a value of another type throws InvalidCastException,
                // and the outer catch wraps either one in a BAException.
                bool bUseSelectedCustomers = (bool)GetProperty("UseSelectedCustomers", resultProperties);
                paramsSupport.SetBoolValue("UseSelectedFeatures", bUseSelectedCustomers);

                // DBUtilitiesDesktop maps the new item's main layer path to the feature class path
                // used as OutputFeatureClass.
                string origin = ((BAI.IBAMultiLayerItem)folderItem).MainLayerPath;
                string outFC = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(origin);
                paramsSupport.SetDEFeatureClassValue("OutputFeatureClass", outFC);

                bool bOutputToReport = (bool)GetProperty("OutputToReport", resultProperties);
                paramsSupport.SetBoolValue(GpFunctions.GPNewStore.IN_NEED_REPORT_OUTPUT, bOutputToReport);

                bool bMakeClusters = (bool)GetProperty("MakeClusters", resultProperties);
                paramsSupport.SetBoolValue("InMakeClusters", bMakeClusters);

                // ClustersCount must be a boxed int. A boxed long or short fails this cast even
                // though the parameter is set with SetLongValue.
                int numClusters = (int)GetProperty("ClustersCount", resultProperties);
                paramsSupport.SetLongValue("InClustersCount", numClusters);

                // Optional: the mean points parameter is set only when the property holds a
                // feature layer. Null or any other type leaves it unset.
                IFeatureLayer meanPointsLayer = GetProperty("ConstantMeanPointsLayer", resultProperties) as IFeatureLayer;
                if (meanPointsLayer != null)
                {
                    paramsSupport.SetFeatureLayer(GpFunctions.GPNewStore.IN_MEAN_POINTS_LAYER, meanPointsLayer);
                }

                // All report-only parameters are filled inside this block. When OutputToReport is
                // false none of them are set, and no report file is resolved or prepared.
                if (bOutputToReport)
                {
                    // The path is resolved and PrepareReport runs before the tool does; the same
                    // path is passed as OUT_REPORT_FILE.
                    string reportFile = dalraRa.Reports.AnalysisReportUtilities.ReportFilePath2(resultProperties, GpFunctions.GPNewStore.MEAN_STORE_REPORT_FILE, m_application);
                    dalraRa.Reports.AnalysisReportUtilities.PrepareReport(resultProperties, GpFunctions.GPNewStore.MEAN_STORE_REPORT_FILE, m_application);

                    string reportTitle = GetProperty("ReportTitle", resultProperties) as string;
                    paramsSupport.SetStringValue(GpFunctions.GPNewStore.IN_REPORT_TITLE, reportTitle);

                    paramsSupport.SetDEFileValue(GpFunctions.GPNewStore.OUT_REPORT_FILE, reportFile);

                    IFeatureLayer storesLayer = GetProperty("StoresLayer", resultProperties) as IFeatureLayer;
                    paramsSupport.SetFeatureLayer("InputFeatureLayer", storesLayer);

                    // The report's ID field comes from MeanStoreIDField, a different key from the
                    // StoresIDField used for LinkField above.
                    string storesIDFld = GetProperty("MeanStoreIDField", resultProperties) as string;
                    paramsSupport.SetFieldValue("IDField", storesIDFld);

                    int unitsVal = (int)GetProperty("DistanceUnits", resultProperties);
                    paramsSupport.SetMeasureUnitValue("MeasureUnits", (esriUnits)unitsVal);

                    object distVal = GetProperty("DistanceCalculateMethod", resultProperties);
                    
                    // Going through ToString and Convert.ToInt32 accepts either a boxed integer or
                    // a numeric string: 1 and "1" both become 1, which is then cast to
                    // esriDistanceCalcType. A non-numeric string throws FormatException, which the
                    // outer catch handles.
                    BACI.esriDistanceCalcType distType = (BACI.esriDistanceCalcType)System.Convert.ToInt32(distVal.ToString());
                    paramsSupport.SetTravelTimeValue("DistanceCalculateMethod", distType);

                    try
                    {
                        // Creates an empty multivalue of the ReportFormats parameter's own data
                        // type, adds each format as a GPString and packs it back. Any failure,
                        // including formats being null when the property is missing or not a
                        // string array, is swallowed without packing.
                        IGPMultiValue multiVal = paramsSupport.Name2Parameter("ReportFormats").DataType.CreateValue("") as IGPMultiValue;
                        string[] formats = GetProperty("ReportFormats", resultProperties) as string[];

                        for (int i = 0; i < formats.Length; i++)
                        {
                            IGPValue v = new GPStringClass();
                            v.SetAsText(formats[i]);
                            multiVal.AddValue(v);
                        }
                        paramsSupport.PackGPValue((IGPValue)multiVal, "ReportFormats");
                    }
                    catch
                    {
                    }
                }

		        // Validation runs before the defer or run choice, so both branches pass the same
		        // CheckMessages check.
		        IGPMessages messages = function.Validate(parameterInfo, false, null);
                GPFunctionUtilities.CheckMessages(messages);

                if (bDeferTask)
                {
                		// The deferred task records the GUID of the type resolved from this
                		// class's ProgID. GetTypeFromProgID returns null for an unregistered
                		// ProgID, and reading metaTool.GUID then throws.
                		System.Type metaTool = System.Type.GetTypeFromProgID("dalraRa.Analysis.NewStoresComponent");

                    BAI.IBADeferredTaskItem deferredItem = DeferTask(dalraRa.Common.Utilities.GetActiveProject(m_application), projName, itemName, TaskTypes.GPTool, metaTool.GUID.ToString(), function, parameterInfo, false);
                    deferredItem.AddOutputToDisplay("CommonFunctionTool", "OutputFeatureClass");

                        // Both branches save the item the same way. The wizard parameters are
                        // stored, and a failure is ignored so the save still happens. Then the
                        // type category, type name and comments are set and the item is persisted.
                        try
                        {
                            // Save task parameters, but can't save reports and charts
                            folderItem.Parameters = wizardParams;
                        }
                        catch { }

                        ((BAI.IBACategorizedItem)folderItem).ItemTypeCategory = SUBCATEGORY;
                        ((BAI.IBACategorizedItem)folderItem).ItemTypeName = NAME;
                        folderItem.Comments = comments;
                        ((BAI.IBAPersistentItem)folderItem).Save();

                        // FORCE DEFER only chooses the message. If it is absent or unreadable it
                        // stays false and the standard deferred message appears; true shows the
                        // modified-deferred message.
                        bool forceDefer = false;
                        try
                        {
                            forceDefer = (bool)GetProperty("FORCE DEFER", resultProperties);
                        }
                        catch {}

                        if (!forceDefer)
                        {
                            dalraRa.Common.Utilities.ShowMessage(GPFunctionUtilities.MSG_SUCCESSEFULL_DEFERED);
                        }
                        else
                        {
                            dalraRa.Common.Utilities.ShowMessage(GPFunctionUtilities.MSG_SUCCESSEFULL_MODIFIED_DEFERED);
                        }
                    }
                else
                {
			        // Update and make sure that the cursor is back to normal
                    cursor.SetCursor(0);	// Arrow

                    // The item is saved only after ExecuteGPFunction returns. If the tool throws,
                    // nothing below runs and the catch blocks delete the output.
                    ExecuteGPFunction(function, parameterInfo);

			        // Update and make sure that the cursor is in Wait mode again
                    cursor.SetCursor(2);	// Show Wait

                        try
                        {
                            // Save task parameters, but can't save reports and charts
                            folderItem.Parameters = wizardParams;
                        }
                        catch { }

                        ((BAI.IBACategorizedItem)folderItem).ItemTypeCategory = SUBCATEGORY;
                        ((BAI.IBACategorizedItem)folderItem).ItemTypeName = NAME;
                        folderItem.Comments = comments;
                        ((BAI.IBAPersistentItem)folderItem).Save();

                        // Add the item to the map
                        if (!dalraRa.Common.MultiLayerItemUtilities.AddItemToMap(folderItem, m_application))
                        {
                            // If something was wrong, remove item
                            dalraRa.Common.MultiLayerItemUtilities.DeleteItem(itemName, folder, m_application);
                            // And throw failure
                            throw new BAException((RMW.GetStr("IDS_FAILEDTOCREATEANALYSIS", this)));
                        }

                        // Reached only after a successful immediate run whose item was added to
                        // the map. The deferred branch ignores bViewReport.
                        if (bViewReport)
                        {
                            dalraRa.Reports.AnalysisReportUtilities.ViewPrintExportReport(resultProperties, GpFunctions.GPNewStore.MEAN_STORE_REPORT_FILE, m_application);
                        }
                    }
                }
                catch (CancelException)
                {
                    /*
                     * when CancelException is thrown:
                     * 1. we should delete everything (like when unexpected BAException is throwned)
                     * 2. we should re-throw CancelException
                     */
                    dalraRa.Reports.AnalysisReportUtilities.DeleteOutput(resultProperties, itemName, m_application);
                    // Plain throw keeps the original CancelException and its stack, after the same
                    // cleanup used for other errors.
                    throw;
	            }
        #region UnexpectedException
                catch (System.Exception err)
                {
                    // A BAException raised inside the try, including the add-to-map failure, is
                    // also caught here. DeleteOutput then runs after DeleteItem, and the error is
                    // wrapped again. The message is the localized failure text followed by Name,
                    // for example that text plus New Store.
                    dalraRa.Reports.AnalysisReportUtilities.DeleteOutput(resultProperties, itemName, m_application);
                    throw new BAException(RMW.GetStr("IDS_GPERRORFAILEDTOEXECUTE", this) + Name, err);
                }
        #endregion

	        finally
	        {
		        // Update and make sure that the cursor is back to normal
		        cursor.SetCursor(0);	// Arrow
	        }
        }

        /// <summary>
        /// Always enabled: unlike SpatialOverlayCategoryObject, no account or URL check is made.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// After base.Init, builds the page chain: MeanCenterCLPage, then PercentageWayPage, then
        /// one of two AnalysisNamePage instances, and on one path MeanCenterUnitsPage and a report
        /// title page. Returns 0.
        /// </summary>
        public override int Init(object Application, ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            string section = RMW.GetStr("IDS_ANALYSISWIZARD", this);

            BAI.IBA9WizardPage pageMeanCenterCL = AddPage(new MeanCenterCLPage(), null, section);
            BAI.IBA9WizardPage pageByWeight = AddPage(new PercentageWayPage(), pageMeanCenterCL, section);

            AnalysisNamePage pageNameAndDefer = new AnalysisNamePage();
            pageNameAndDefer.FromMeanStore = true;
            pageNameAndDefer.AllowCreatingReport = true;
            pageNameAndDefer.AllowTaskDeferring = true;

            AnalysisNamePage pageNameAndDeferOnly = new AnalysisNamePage();
            pageNameAndDeferOnly.FromMeanStore = true;
            pageNameAndDeferOnly.AllowCreatingReport = false;
            pageNameAndDeferOnly.AllowTaskDeferring = true;

            // The two name pages differ only in AllowCreatingReport. Both follow pageByWeight with
            // the same key, MeanCenterCLPage's PageName + ".MakeClusters", and opposite flags:
            // false for the report-capable page and true for the other.
            AddPage(pageNameAndDefer, pageByWeight, section, pageMeanCenterCL.PageName + ".MakeClusters", false);
            AddPage(pageNameAndDeferOnly, pageByWeight, section, pageMeanCenterCL.PageName + ".MakeClusters", true);

            // The units page is attached only after pageNameAndDefer, keyed on its ".CreateReport"
            // value with true, and pageTitle follows the units page. No pages are added after
            // pageNameAndDeferOnly.
            BAI.IBA9WizardPage pageMeanCenterUnits = AddPage(new MeanCenterUnitsPage(), pageNameAndDefer, section, pageNameAndDefer.PageName + ".CreateReport", true);

            dalraRa.Reports.AdvancedReportNamePage pageTitle = new dalraRa.Reports.AdvancedReportNamePage();
            pageTitle.UsedExternally = true;
            AddPage(pageTitle, pageMeanCenterUnits, section);

            return 0;
        }

        #endregion //Overriden Class Methods
    }
}
