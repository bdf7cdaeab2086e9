/*
 * Provides a COM-visible report-generator component that a host wizard framework drives in two
 * phases. Init builds two wizard pages: a comparison-parameters page, followed by a report name
 * and options page. Execute reads the report name, title, output formats and two VCD file paths
 * from the result and wizard property sets. It copies them into the matching parameters of a
 * GPPCAComparisonReport geoprocessing function, runs it, and opens the created files when the
 * open-in-browser action flag is set. Fixed registration values live in constants that the
 * overriding properties return. A second internal class exposes named localized strings through a
 * lazily created ResourceManager.
 */
using ESRI.ArcGIS.esriSystem;

namespace dalraRa.Analysis
{
    using System;
    using System.Runtime.InteropServices;
    using System.Linq;
    using System.Text;
    using dalraRa.Common;
    using dalraRa.Reports;
    using dalraRa.ReportingRuntime;

    /// <summary>
    /// ClassInterfaceType.None exposes no automatic class interface to COM, so clients reach the
    /// component only through the interfaces it implements. The fixed Guid is its COM class
    /// identity and must stay stable for existing registrations.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("4AE4CEB6-F746-4460-AAB1-F03320CAE02D"), ComVisible(true)]
    public class PCAComparisonReportsComponent : BaseReportsComponent
    {
        #region Component Registration

        /// <summary>
        /// These registration constants are returned unchanged by the Index, Subcategory, Category,
        /// Name and ParentGUID overrides below. Because they are const, other assemblies that read
        /// them embed the values when they are built.
        /// </summary>
        public const uint INDEX = 75;
        public const string SUBCATEGORY = "Market Analysis";
        public const string CATEGORY = "Analyses";
        public const string NAME = "PCA Comparison Report Generator";
        /// <summary>
        /// Returned by ParentGUID as a bare GUID string with no braces.
        /// </summary>
        public const string PARENT_GUID = "306E31F8-6C62-4290-989D-4DFB38E99426";

        /// <summary>
        /// CAPTION and HINT are readonly, yet the constructor can still assign them. These
        /// initializers are only defaults, and the constructor replaces both with localized
        /// strings, so HINT starts empty only until construction finishes.
        /// </summary>
        public readonly string CAPTION = "PCA Comparison Report Generator";
        public readonly string HINT = "";

        #endregion

        /// <summary>
        /// Created lazily by the Bitmap getter and kept so that later reads reuse the same 1x1
        /// image instead of allocating a new one each time.
        /// </summary>
        private System.Drawing.Bitmap bmp = null;
        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public PCAComparisonReportsComponent()
        {
            // Both lookups run with no try/catch, so a failing GetStr call escapes the
            // constructor. Init, by contrast, catches lookup failures and falls back to English
            // captions.
            HINT = RMW.GetStr("IDS_PCA_HINT_OF_PCA_COMRARISON_REPORT_COMPONENT", this);
            CAPTION = RMW.GetStr("IDS_PCA_CAPTION_OF_PCA_COMRARISON_REPORT_COMPONENT", this);
        }

        /// <summary>
        /// Dispose of the component.
        /// </summary>
        public override void Dispose()
        {
            // Only the base class cleanup runs here.
            base.Dispose();
        }

        /// <summary>
        /// Initialize the component.
        /// </summary>
        public override int Init(object Application, IPropertySet propertySet)
        {
            // The base initialization runs first. Its return code is kept and returned at the end,
            // unaffected by the page setup that follows.
            int initRes = base.Init(Application, propertySet);

            // Add pages that will be displayed in the wizard, set their properties and add them to the wizard
            m_firstWizardPage = new PCAComparisonReportOptionsPage();
            // The page's full type name becomes its PageName, so each page gets an identifier
            // derived from its class.
            m_firstWizardPage.PageName = m_firstWizardPage.GetType().FullName;
            // Links the page back to this component as its owner.
            m_firstWizardPage.Owner = this;
            // Tries the localized caption first; if GetStr throws, the catch assigns a fixed
            // English caption, so the page always ends up with a caption.
            try
            {
                m_firstWizardPage.Caption = (RMW.GetStr("IDS_PCA_TITLE_OF_COMPARISON_REPORT_PARAMETERS_PAGE", this));
            }
            catch
            {
                m_firstWizardPage.Caption = "Comparison Report Parameters";
            }
            // The predecessor argument is null, which places this parameters page at the head of
            // the wizard. Its caption is passed again as the page title.
            AddPage(m_firstWizardPage, null, m_firstWizardPage.Caption);

            // Add Report Name Page
            var reportsNamePage = new AdvancedReportNamePage();
            // Set up the same way as the first page: type-name PageName, owner link, then a
            // localized caption with an English fallback.
            reportsNamePage.PageName = reportsNamePage.GetType().FullName;
            reportsNamePage.Owner = this;
            // Uses the same try-localized, then English-fallback pattern as the first page's
            // caption.
            try
            {
                reportsNamePage.Caption = (RMW.GetStr("IDS_PCA_TITLE_OF_COMPARISON_REPORT_OPTIONS_PAGE", this));
            }
            catch
            {
                reportsNamePage.Caption = "Comparison Report Options";
            }
            // Passing m_firstWizardPage as the predecessor chains the name page after the
            // parameters page, so the wizard shows them in that order.
            AddPage(reportsNamePage, m_firstWizardPage, reportsNamePage.Caption);
            return initRes;
        }
        /// <summary>
        /// Runs the report: it gathers values from both property sets, fills the geoprocessing
        /// parameters by name, executes the function, and optionally opens outputs. The finally
        /// block hides the progressor and forces garbage collection on both the success and the
        /// failure path.
        /// </summary>
        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            // Declared outside the try block so the finally block can still hide the progressor
            // when an exception occurs.
            ITrackCancel trackCancel = null;

            try
            {
                // get name of report
                string reportName = null;
                // The name comes from ItemName, or from ReportName if reading ItemName throws. An
                // exception from the second read is not caught here; it leaves Execute through the
                // finally block.
                try
                {
                    reportName = (string)resultProperties.GetProperty("ItemName");
                }
                catch
                {
                    reportName = (string)resultProperties.GetProperty("ReportName");
                }

                // get title of report
                string reportTitle = null;
                try
                {
                    // The report title is taken from ItemComments, with ReportTitle as the
                    // fallback key, using the same two-step pattern as the name.
                    reportTitle = (string)resultProperties.GetProperty("ItemComments");
                }
                catch
                {
                    reportTitle = (string)resultProperties.GetProperty("ReportTitle");
                }

                // get output report formats
                string[] outputFormats = (string[])resultProperties.GetProperty("ReportFormats");

                // create and start progressor
                string progMsg = string.Format(RMW.GetStr("IDS_CRW_CREATING_REPORT_PROGRESSOR_MESSAGE", this), reportName);
                // Creates a step progressor with range 0 to 100, showing a message that includes
                // the report name. When no progressor comes back, the null check skips showing it.
                trackCancel = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, progMsg, 0, 100);
                if (trackCancel != null)
                    ProgressorUtilities.ShowProgressor(trackCancel);

                // get all parameters from dialogs
                object result_names, result_values;
                resultProperties.GetAllProperties(out result_names, out result_values);

                object wizard_names, wizard_values;
                wizardParams.GetAllProperties(out wizard_names, out wizard_values);

                string firstVcdFilePath = null;
                try
                {
                    // Each VCD path is read first from the result properties, under the same name
                    // the GP parameter uses. If that read throws, it is read from the wizard
                    // parameters under a page-prefixed key.
                    firstVcdFilePath = (string)resultProperties.GetProperty("PCA_ComparisonReport_FirstVcdPath");
                }
                catch
                {
                    firstVcdFilePath = (string)wizardParams.GetProperty("PCAComparisonReportOptionsPage_FirstVcdFilePath");
                }

                string secondVcdFilePath = null;
                try
                {
                    // Same lookup order as the first path: result properties first, then the
                    // page-prefixed wizard key.
                    secondVcdFilePath = (string)resultProperties.GetProperty("PCA_ComparisonReport_SecondVcdPath");
                }
                catch
                {
                    secondVcdFilePath = (string)wizardParams.GetProperty("PCAComparisonReportOptionsPage_SecondVcdFilePath");
                }

                // initialize the geoprocessor
                var gpReport = new dalraRa.GpFunctions.GPPCAComparisonReport();
                // ParamsSupport supplies both the parameter array iterated below and the
                // SetStringValue setter used to fill it.
                var gpReportParams = gpReport.ParamsSupport;
                // get parameters from the GP
                IArray gpReportParamsArray = gpReportParams.Parameters;

                // Matches each GP parameter by its name, so the array order does not matter. A
                // parameter whose name matches no case keeps whatever value it already had.
                for (int id = 0; id < gpReportParamsArray.Count; id++)
                {
                    var parameter = (ESRI.ArcGIS.Geoprocessing.IGPParameter)gpReportParamsArray.get_Element(id);
                    switch (parameter.Name)
                    {
                        case "PCA_ComparisonReport_FirstVcdPath":
                            // Passes the first VCD path through as a plain string.
                            gpReportParams.SetStringValue(parameter.Name, firstVcdFilePath);
                            break;
                        case "PCA_ComparisonReport_SecondVcdPath":
                            // Passes the second VCD path the same way as the first.
                            gpReportParams.SetStringValue(parameter.Name, secondVcdFilePath);
                            break;
                        case "PCA_ComparisonReportName":
                            gpReportParams.SetStringValue(parameter.Name, reportName);
                            break;
                        case "PCA_ComparisonReportTitle":
                            gpReportParams.SetStringValue(parameter.Name, reportTitle);
                            break;
                        case "PCA_ComparisonReportFormats":
                            // Formats are flattened into one semicolon-separated string; for
                            // example, {"pdf", "xlsx"} becomes "pdf;xlsx". string.Join throws
                            // ArgumentNullException if outputFormats is null.
                            gpReportParams.SetStringValue(parameter.Name, string.Join(";", outputFormats));
                            break;
                        case "PCAComparisonReport_Folder":
                            // Fetches the root report folder, under which a subfolder named after
                            // the report is built.
                            var path = dalraRa.ReportingRuntime.ReportFrameworkUtilities.GetReportFolderPath();

                            // The output folder is the report root plus the report name; for
                            // example, root C:\Reports and name Store A give C:\Reports\Store A.
                            // If reportName is itself a rooted path, Path.Combine returns
                            // reportName alone.
                            gpReportParams.SetStringValue(parameter.Name, System.IO.Path.Combine(path, reportName));
                            break;
                    }
                }

                // execute geoprocessing function
                ExecuteGPFunction(gpReport, gpReportParamsArray);

                // open all resulting reports in a browser, if needed
                ReportCreationActions reportAction = ReportCreationActions.OpenFileInBrowser;
                // A missing ReportCreationActions property, or a value that cannot be cast, leaves
                // the default OpenFileInBrowser in place.
                try
                {
                    // The unboxing cast must match the stored value's type; a mismatch throws and
                    // is swallowed by the empty catch.
                    reportAction = (ReportCreationActions)resultProperties.GetProperty("ReportCreationActions");
                }
                catch
                {
                    //default behavior
                }
                // Tested as a bit flag, so OpenFileInBrowser still applies when it is combined
                // with other action flags.
                if ((reportAction & ReportCreationActions.OpenFileInBrowser) == ReportCreationActions.OpenFileInBrowser)
                {
                    // CreatedFiles is read from the GP function after it has run.
                    foreach (var path in gpReport.CreatedFiles)
                    {
                        // GetExtension keeps the leading dot, so IsOneOfExtensions receives values
                        // such as ".pdf".
                        var extension = System.IO.Path.GetExtension(path);
                        var name = System.IO.Path.GetFileNameWithoutExtension(path);
                        // Opens a file only when its extension matches one of the requested
                        // formats and its base name begins with the report name. For example, with
                        // reportName "Store A" and "pdf" requested, Store A_summary.pdf opens,
                        // while log.txt does not.
                        if (dalraRa.Common.IOUtilities.IsOneOfExtensions(extension, outputFormats)
                            && name.StartsWith(reportName))
                            System.Diagnostics.Process.Start(path);
                    }
                }
            }
            finally
            {
                // Runs on every exit from the try block, so the progressor shown earlier is hidden
                // even when a lookup or the GP function throws.
                if (trackCancel != null)
                    ProgressorUtilities.HideProgressor(trackCancel);
                // Clears the local reference once the progressor has been hidden.
                trackCancel = null;

                // The first Collect queues finalizable garbage, WaitForPendingFinalizers lets
                // those finalizers run, and the second Collect reclaims the objects they released.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

        }
        /// whether this component is hidden from the UI
        public override bool HideFromUI
        {
            // Always returns false, so the component is never hidden.
            get
            {
                return false;
            }
        }

        /// the index for this component
        public override uint Index
        {
            // Returns the INDEX registration constant.
            get
            {
                return INDEX;
            }
        }

        /// the subcategory for this component
        public override string Subcategory
        {
            get
            {
                // Returns the fixed, non-localized subcategory constant.
                return SUBCATEGORY;
            }
        }

        /// the category for this component
        public override string Category
        {
            get
            {
                // Returns the fixed, non-localized category constant.
                return CATEGORY;
            }
        }

        /// <summary>
        /// Returns the fixed English NAME, unlike Caption and Hint, which return the localized
        /// strings set in the constructor.
        /// </summary>
        public override string Name
        {
            get
            {
                return NAME;
            }
        }

        /// <summary>
        /// Returns PARENT_GUID, which has no surrounding braces.
        /// </summary>
        public override string ParentGUID
        {
            get
            {
                return PARENT_GUID;
            }
        }

        /// <summary>
        /// Returns the caption resolved in the constructor; it is not looked up again on each read.
        /// </summary>
        public override string Caption
        {
            get
            {
                return CAPTION;
            }
        }

        /// <summary>
        /// Returns the hint resolved in the constructor, or an empty string only if the constructor
        /// never completed its assignments.
        /// </summary>
        public override string Hint
        {
            get
            {
                return HINT;
            }
        }

        /// <summary>
        /// Returns a native GDI bitmap handle as an int.
        /// </summary>
        public override int Bitmap
        {
            get
            {
                // The first read creates a blank 1x1 placeholder; later reads reuse it.
                if (this.bmp == null)
                    this.bmp = new System.Drawing.Bitmap(1, 1);
                // GetHbitmap creates a new GDI handle on every call, so each read of this property
                // returns a different handle for the same image.
                return bmp.GetHbitmap().ToInt32();
            }
        }

        public override string DefaultItemName
        {
            get 
            {
                // Always null, so the component supplies no default item name.
                return null;
            }
        }
        /// <summary>
        /// Loads the icon from an embedded manifest resource and returns a GDI handle to it as an
        /// int.
        /// </summary>
        public override int LoadBitmap
        {
            get
            {
                // The manifest name must exactly match the embedded resource's name, made of its
                // default namespace, folder and file name.
                var resourceName = "dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp";

                // GetManifestResourceStream returns null when no resource has that name, and
                // Bitmap cannot load from a null stream, so a renamed resource makes this getter
                // throw. A new Bitmap is built on every read.
                var bmp2 = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream(resourceName));

                return bmp2.GetHbitmap().ToInt32();
            }

        }
    }
}

namespace dalraRa.Analysis.res
{
    /// Summary description for localization.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class localization {
        
        /// <summary>
        /// Cached by the ResourceManager getter the first time any string is requested, then reused
        /// by every property.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default. ResourceManager.GetString treats a null culture as the current thread's
        /// CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The suppression covers this constructor, which nothing shown calls; all members are
        /// static.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal localization() {
        }
        
        /// Returns the cached ResourceManager instance used by this class.
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Creates the manager on first access. If two threads race here, each builds an
                // equivalent manager and the last assignment stays.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resources' name in this assembly.
                    // Otherwise, lookups throw MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("dalraRa.Analysis.res.localization", typeof(localization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns the override set through the setter, or null when none was set.
                return resourceCulture;
            }
            set {
                // Static, so a culture set here affects later lookups through this class on every
                // thread.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property below passes its own name as the key. GetString returns null when the key
        /// is absent from both the requested culture and its fallbacks.
        /// </summary>
        internal static string IDS_ANALYSISREPORTMSG {
            get {
                return ResourceManager.GetString("IDS_ANALYSISREPORTMSG", resourceCulture);
            }
        }

        internal static string IDS_ANALYSISREPORTMSG2 {
            get {
                return ResourceManager.GetString("IDS_ANALYSISREPORTMSG2", resourceCulture);
            }
        }

        internal static string IDS_ANALYSISWIZARD {
            get {
                return ResourceManager.GetString("IDS_ANALYSISWIZARD", resourceCulture);
            }
        }

        /// <summary>
        /// Shares the lazily created manager and the culture override with every other property.
        /// </summary>
        internal static string IDS_AUTO_SELECT_VARIABLES {
            get {
                return ResourceManager.GetString("IDS_AUTO_SELECT_VARIABLES", resourceCulture);
            }
        }

        internal static string IDS_AUTO_SELECT_VARIABLES_HINT {
            get {
                return ResourceManager.GetString("IDS_AUTO_SELECT_VARIABLES_HINT", resourceCulture);
            }
        }
        
        internal static string IDS_BA {
            get {
                return ResourceManager.GetString("IDS_BA", resourceCulture);
            }
        }

        internal static string IDS_BADFIELDS {
            get {
                return ResourceManager.GetString("IDS_BADFIELDS", resourceCulture);
            }
        }

        internal static string IDS_CANNOT_OBTAIN_ONLINE_LAYER {
            get {
                return ResourceManager.GetString("IDS_CANNOT_OBTAIN_ONLINE_LAYER", resourceCulture);
            }
        }

        /// <summary>
        /// Resolved again on every read; this class caches nothing per key.
        /// </summary>
        internal static string IDS_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_CATEGORY", resourceCulture);
            }
        }

        internal static string IDS_COMMON_DESIRE_LINES_DISTANCE_FIELD_PAGE_HINT {
            get {
                return ResourceManager.GetString("IDS_COMMON_DESIRE_LINES_DISTANCE_FIELD_PAGE_HINT", resourceCulture);
            }
        }

        internal static string IDS_CORRELATION_LABEL_HINT {
            get {
                return ResourceManager.GetString("IDS_CORRELATION_LABEL_HINT", resourceCulture);
            }
        }

        internal static string IDS_CREATE_CLUSTERS_PROGRES_CAPTION {
            get {
                return ResourceManager.GetString("IDS_CREATE_CLUSTERS_PROGRES_CAPTION", resourceCulture);
            }
        }

        internal static string IDS_CREATE_CLUSTERS_PROGRES_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_CREATE_CLUSTERS_PROGRES_MESSAGE", resourceCulture);
            }
        }

        internal static string IDS_CREATE_REPORT {
            get {
                return ResourceManager.GetString("IDS_CREATE_REPORT", resourceCulture);
            }
        }

        internal static string IDS_DEFINE_MULTIPLE_MEAN_STORE_CENTERS_HINT {
            get {
                return ResourceManager.GetString("IDS_DEFINE_MULTIPLE_MEAN_STORE_CENTERS_HINT", resourceCulture);
            }
        }

        internal static string IDS_DEFINE_ONE_MEAN_STORE_CENTER_HINT {
            get {
                return ResourceManager.GetString("IDS_DEFINE_ONE_MEAN_STORE_CENTER_HINT", resourceCulture);
            }
        }

        internal static string IDS_DESIRE_LINE_CLOSEST_HINT {
            get {
                return ResourceManager.GetString("IDS_DESIRE_LINE_CLOSEST_HINT", resourceCulture);
            }
        }
        
        internal static string IDS_DESIRE_LINE_USE_EXISTING_HINT {
            get {
                return ResourceManager.GetString("IDS_DESIRE_LINE_USE_EXISTING_HINT", resourceCulture);
            }
        }

        internal static string IDS_DESIRE_LINE_USE_TA_HINT {
            get {
                return ResourceManager.GetString("IDS_DESIRE_LINE_USE_TA_HINT", resourceCulture);
            }
        }

        internal static string IDS_DESIRELINES {
            get {
                return ResourceManager.GetString("IDS_DESIRELINES", resourceCulture);
            }
        }

        internal static string IDS_DESIRELINES_CAPTION {
            get {
                return ResourceManager.GetString("IDS_DESIRELINES_CAPTION", resourceCulture);
            }
        }

        internal static string IDS_DESIRELINES_HINT {
            get {
                return ResourceManager.GetString("IDS_DESIRELINES_HINT", resourceCulture);
            }
        }

        internal static string IDS_EIGENSNUM_LABEL_HINT {
            get {
                return ResourceManager.GetString("IDS_EIGENSNUM_LABEL_HINT", resourceCulture);
            }
        }

        internal static string IDS_ERRNOFEATURESINCUREXT {
            get {
                return ResourceManager.GetString("IDS_ERRNOFEATURESINCUREXT", resourceCulture);
            }
        }

        internal static string IDS_FAILEDTOCREATEANALYSIS {
            get {
                return ResourceManager.GetString("IDS_FAILEDTOCREATEANALYSIS", resourceCulture);
            }
        }

        internal static string IDS_FIELDALREADYEXISTSMSG {
            get {
                return ResourceManager.GetString("IDS_FIELDALREADYEXISTSMSG", resourceCulture);
            }
        }

        internal static string IDS_FIELDS_LIST_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_FIELDS_LIST_ALREADY_EXISTS", resourceCulture);
            }
        }

        internal static string IDS_FIELDS_LIST_NAME_IS_EMPTY {
            get {
                return ResourceManager.GetString("IDS_FIELDS_LIST_NAME_IS_EMPTY", resourceCulture);
            }
        }

        internal static string IDS_FIND_SIMILAR_CONVENTIONAL_HINT {
            get {
                return ResourceManager.GetString("IDS_FIND_SIMILAR_CONVENTIONAL_HINT", resourceCulture);
            }
        }

        internal static string IDS_FIND_SIMILAR_ITEM_NAME {
            get {
                return ResourceManager.GetString("IDS_FIND_SIMILAR_ITEM_NAME", resourceCulture);
            }
        }

        internal static string IDS_FIND_SIMILAR_PRINCIPAL_HINT {
            get {
                return ResourceManager.GetString("IDS_FIND_SIMILAR_PRINCIPAL_HINT", resourceCulture);
            }
        }

        internal static string IDS_FINDSIMILAR_CAPTION {
            get {
                return ResourceManager.GetString("IDS_FINDSIMILAR_CAPTION", resourceCulture);
            }
        }

        internal static string IDS_FINDSIMILAR_HINT {
            get {
                return ResourceManager.GetString("IDS_FINDSIMILAR_HINT", resourceCulture);
            }
        }

        internal static string IDS_FS_POINT_LAYERS_HINT {
            get {
                return ResourceManager.GetString("IDS_FS_POINT_LAYERS_HINT", resourceCulture);
            }
        }

        internal static string IDS_FS_POLYGON_LAYERS_HINT {
            get {
                return ResourceManager.GetString("IDS_FS_POLYGON_LAYERS_HINT", resourceCulture);
            }
        }

        /// <summary>
        /// Returns the string for this key in the current culture override, or the thread's UI
        /// culture when there is none.
        /// </summary>
        internal static string IDS_GPERRORFAILEDTOEXECUTE {
            get {
                return ResourceManager.GetString("IDS_GPERRORFAILEDTOEXECUTE", resourceCulture);
            }
        }

        internal static string IDS_GPERRORTOOMANYFIELDS {
            get {
                return ResourceManager.GetString("IDS_GPERRORTOOMANYFIELDS", resourceCulture);
            }
        }

        internal static string IDS_IGNORE_APPORTIONMENT_METHOD {
            get {
                return ResourceManager.GetString("IDS_IGNORE_APPORTIONMENT_METHOD", resourceCulture);
            }
        }

        internal static string IDS_LAYER {
            get {
                return ResourceManager.GetString("IDS_LAYER", resourceCulture);
            }
        }

        internal static string IDS_LOADING {
            get {
                return ResourceManager.GetString("IDS_LOADING", resourceCulture);
            }
        }

        internal static string IDS_MEANCENTER_CAPTION {
            get {
                return ResourceManager.GetString("IDS_MEANCENTER_CAPTION", resourceCulture);
            }
        }

        internal static string IDS_MEANCENTER_HINT {
            get {
                return ResourceManager.GetString("IDS_MEANCENTER_HINT", resourceCulture);
            }
        }

        internal static string IDS_NEW_STORE_ITEM_NAME {
            get {
                return ResourceManager.GetString("IDS_NEW_STORE_ITEM_NAME", resourceCulture);
            }
        }

        internal static string IDS_NEWSTORES_CAPTION {
            get {
                return ResourceManager.GetString("IDS_NEWSTORES_CAPTION", resourceCulture);
            }
        }

        internal static string IDS_NEWSTORES_HINT {
            get {
                return ResourceManager.GetString("IDS_NEWSTORES_HINT", resourceCulture);
            }
        }

        internal static string IDS_NUMBER_OF_PS {
            get {
                return ResourceManager.GetString("IDS_NUMBER_OF_PS", resourceCulture);
            }
        }

        internal static string IDS_PCA_ADVANCED_BUTTON_CHECKED {
            get {
                return ResourceManager.GetString("IDS_PCA_ADVANCED_BUTTON_CHECKED", resourceCulture);
            }
        }

        internal static string IDS_PCA_ADVANCED_BUTTON_UNCHECKED {
            get {
                return ResourceManager.GetString("IDS_PCA_ADVANCED_BUTTON_UNCHECKED", resourceCulture);
            }
        }

        internal static string IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_ALL_FILES {
            get {
                return ResourceManager.GetString("IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_ALL_FILES", resourceCulture);
            }
        }

        internal static string IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_VCD_FILES {
            get {
                return ResourceManager.GetString("IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_VCD_FILES", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_XML_FILES {
            get {
                return ResourceManager.GetString("IDS_PCA_BROWSE_VCD_FILE_TITLE_FOR_XML_FILES", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the same key string the component constructor passes to RMW.GetStr for the caption.
        /// </summary>
        internal static string IDS_PCA_CAPTION_OF_PCA_COMRARISON_REPORT_COMPONENT {
            get {
                return ResourceManager.GetString("IDS_PCA_CAPTION_OF_PCA_COMRARISON_REPORT_COMPONENT", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_COMPARISON_REPORT_DEFAUL_TITLE {
            get {
                return ResourceManager.GetString("IDS_PCA_COMPARISON_REPORT_DEFAUL_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_DEFAULT_FIELD_LIST_NAME {
            get {
                return ResourceManager.GetString("IDS_PCA_DEFAULT_FIELD_LIST_NAME", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_DEMOGRAPHIC_REPORT_DEFAUL_TITLE {
            get {
                return ResourceManager.GetString("IDS_PCA_DEMOGRAPHIC_REPORT_DEFAUL_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_DEMOGRAPHIC_REPORT_NAME_PARAMETER_TITLE {
            get {
                return ResourceManager.GetString("IDS_PCA_DEMOGRAPHIC_REPORT_NAME_PARAMETER_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_DEMOGRAPHIC_REPORT_TITLE_PARAMETER_TITLE {
            get {
                return ResourceManager.GetString("IDS_PCA_DEMOGRAPHIC_REPORT_TITLE_PARAMETER_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_ERROR_FILE_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_PCA_ERROR_FILE_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_ERROR_MSG_REPORT_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_PCA_ERROR_MSG_REPORT_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_ERROR_MSG_REPORT_TEMPLATE_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_PCA_ERROR_MSG_REPORT_TEMPLATE_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_ERROR_MSG_VALUE_CANNOT_BE_EMPTY {
            get {
                return ResourceManager.GetString("IDS_PCA_ERROR_MSG_VALUE_CANNOT_BE_EMPTY", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_ERROR_NUMBER_OF_FEATURES_IS_LESS_THAN_N_OF_VECTORS {
            get {
                return ResourceManager.GetString("IDS_PCA_ERROR_NUMBER_OF_FEATURES_IS_LESS_THAN_N_OF_VECTORS", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_ERROR_NUMBER_OF_SELECTED_FIELDS_IS_LESS_THAN_N_OF_VECTORS {
            get {
                return ResourceManager.GetString("IDS_PCA_ERROR_NUMBER_OF_SELECTED_FIELDS_IS_LESS_THAN_N_OF_VECTORS", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_EXCEPTION_MSG_UNABLE_TO_CREATE_FIELD_LIST_MANAGER {
            get {
                return ResourceManager.GetString("IDS_PCA_EXCEPTION_MSG_UNABLE_TO_CREATE_FIELD_LIST_MANAGER", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the same key string the component constructor passes to RMW.GetStr for the hint.
        /// </summary>
        internal static string IDS_PCA_HINT_OF_PCA_COMRARISON_REPORT_COMPONENT {
            get {
                return ResourceManager.GetString("IDS_PCA_HINT_OF_PCA_COMRARISON_REPORT_COMPONENT", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_PROCESS_CLUSTERS_PROGRESS_TITLE {
            get {
                return ResourceManager.GetString("IDS_PCA_PROCESS_CLUSTERS_PROGRESS_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_STATISTICAL_REPORT_DEFAUL_TITLE {
            get {
                return ResourceManager.GetString("IDS_PCA_STATISTICAL_REPORT_DEFAUL_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the same key string Init passes to RMW.GetStr when captioning the report name page.
        /// </summary>
        internal static string IDS_PCA_TITLE_OF_COMPARISON_REPORT_OPTIONS_PAGE {
            get {
                return ResourceManager.GetString("IDS_PCA_TITLE_OF_COMPARISON_REPORT_OPTIONS_PAGE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the same key string Init passes to RMW.GetStr when captioning the parameters page.
        /// </summary>
        internal static string IDS_PCA_TITLE_OF_COMPARISON_REPORT_PARAMETERS_PAGE {
            get {
                return ResourceManager.GetString("IDS_PCA_TITLE_OF_COMPARISON_REPORT_PARAMETERS_PAGE", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_WARNING_NUMBER_OF_FEATURES_IS_RATHER_LOW {
            get {
                return ResourceManager.GetString("IDS_PCA_WARNING_NUMBER_OF_FEATURES_IS_RATHER_LOW", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_WARNING_NUMBER_OF_SELECTED_FIELDS_IS_RATHER_LOW {
            get {
                return ResourceManager.GetString("IDS_PCA_WARNING_NUMBER_OF_SELECTED_FIELDS_IS_RATHER_LOW", resourceCulture);
            }
        }
        
        internal static string IDS_PCA_WARNING_OUTPUT_ACTION_WAS_NOT_DEFINED {
            get {
                return ResourceManager.GetString("IDS_PCA_WARNING_OUTPUT_ACTION_WAS_NOT_DEFINED", resourceCulture);
            }
        }
        
        internal static string IDS_PERCENTAGE {
            get {
                return ResourceManager.GetString("IDS_PERCENTAGE", resourceCulture);
            }
        }

        /// <summary>
        /// Returns the raw stored string; any placeholders in it are filled in by whatever code
        /// formats it.
        /// </summary>
        internal static string IDS_SELECT_FIELDS_TO_USE_WITH_LIMIT {
            get {
                return ResourceManager.GetString("IDS_SELECT_FIELDS_TO_USE_WITH_LIMIT", resourceCulture);
            }
        }

        internal static string IDS_SELECTED_VARIABLES_COUNT {
            get {
                return ResourceManager.GetString("IDS_SELECTED_VARIABLES_COUNT", resourceCulture);
            }
        }

        internal static string IDS_SELECTSUMM {
            get {
                return ResourceManager.GetString("IDS_SELECTSUMM", resourceCulture);
            }
        }

        internal static string IDS_SMART_VARIABLES_CLUSTER_VARIABLES_OPTIONS_HINT {
            get {
                return ResourceManager.GetString("IDS_SMART_VARIABLES_CLUSTER_VARIABLES_OPTIONS_HINT", resourceCulture);
            }
        }

        internal static string IDS_SMART_VARIABLES_INFORMATION_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_SMART_VARIABLES_INFORMATION_MESSAGE", resourceCulture);
            }
        }

        internal static string IDS_SMART_VARIABLES_REPORTING_OPTIONS_HINT {
            get {
                return ResourceManager.GetString("IDS_SMART_VARIABLES_REPORTING_OPTIONS_HINT", resourceCulture);
            }
        }

        internal static string IDS_SMART_VARIABLES_SELECT_TRADEAREA_FOR_ANALYSIS_HINT {
            get {
                return ResourceManager.GetString("IDS_SMART_VARIABLES_SELECT_TRADEAREA_FOR_ANALYSIS_HINT", resourceCulture);
            }
        }

        internal static string IDS_SMART_VARIABLES_TIME_WARNING {
            get {
                return ResourceManager.GetString("IDS_SMART_VARIABLES_TIME_WARNING", resourceCulture);
            }
        }

        internal static string IDS_SPAT_OVERL_ITEM_NAME {
            get {
                return ResourceManager.GetString("IDS_SPAT_OVERL_ITEM_NAME", resourceCulture);
            }
        }

        /// <summary>
        /// Like the other properties, this returns null rather than throwing when the key is
        /// missing from every resource set.
        /// </summary>
        internal static string IDS_SPATIALOVERLAY {
            get {
                return ResourceManager.GetString("IDS_SPATIALOVERLAY", resourceCulture);
            }
        }

        internal static string IDS_SPATIALOVERLAY_CAPTION {
            get {
                return ResourceManager.GetString("IDS_SPATIALOVERLAY_CAPTION", resourceCulture);
            }
        }

        internal static string IDS_SPATIALOVERLAY_HINT {
            get {
                return ResourceManager.GetString("IDS_SPATIALOVERLAY_HINT", resourceCulture);
            }
        }

        internal static string IDS_SPATOVERLAYSELECTLAYERSPAGE_HINT {
            get {
                return ResourceManager.GetString("IDS_SPATOVERLAYSELECTLAYERSPAGE_HINT", resourceCulture);
            }
        }

        internal static string IDS_SPIDER_DIAGRAM_ITEM_NAME {
            get {
                return ResourceManager.GetString("IDS_SPIDER_DIAGRAM_ITEM_NAME", resourceCulture);
            }
        }

        internal static string IDS_TOLERANCE_LABEL_HINT {
            get {
                return ResourceManager.GetString("IDS_TOLERANCE_LABEL_HINT", resourceCulture);
            }
        }

        internal static string IDS_UNABLETOGETAPPROFIELDSMSG {
            get {
                return ResourceManager.GetString("IDS_UNABLETOGETAPPROFIELDSMSG", resourceCulture);
            }
        }

        internal static string IDS_USING_CUSTOMER_LOCATION_HINT {
            get {
                return ResourceManager.GetString("IDS_USING_CUSTOMER_LOCATION_HINT", resourceCulture);
            }
        }
        
        internal static string IDS_USING_CUSTOMER_WEIGHT_HINT {
            get {
                return ResourceManager.GetString("IDS_USING_CUSTOMER_WEIGHT_HINT", resourceCulture);
            }
        }
        
        internal static string IDS_VALUE_SHOULD_BE_INTEGER {
            get {
                return ResourceManager.GetString("IDS_VALUE_SHOULD_BE_INTEGER", resourceCulture);
            }
        }
        
        /// <summary>
        /// Follows the same pattern: lookup by its own key with the shared culture override.
        /// </summary>
        internal static string IDS_VALUE_SHOULD_BE_INTEGERGT3 {
            get {
                return ResourceManager.GetString("IDS_VALUE_SHOULD_BE_INTEGERGT3", resourceCulture);
            }
        }
        
        internal static string IDS_VALUE_SHOULD_BE_NUMERIC {
            get {
                return ResourceManager.GetString("IDS_VALUE_SHOULD_BE_NUMERIC", resourceCulture);
            }
        }
        
        internal static string IDS_VALUE_SHOULD_BE_POSITIVE {
            get {
                return ResourceManager.GetString("IDS_VALUE_SHOULD_BE_POSITIVE", resourceCulture);
            }
        }
        
        internal static string IDS_VARIABLE {
            get {
                return ResourceManager.GetString("IDS_VARIABLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last lookup property; it works the same way as every other accessor in this class.
        /// </summary>
        internal static string IDS_WHATDOYOUWANTTONAME_SMART_VARIABLES {
            get {
                return ResourceManager.GetString("IDS_WHATDOYOUWANTTONAME_SMART_VARIABLES", resourceCulture);
            }
        }
    }
}
