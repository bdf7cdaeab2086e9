// Stand-in for the product's native COM libraries (BAInterfaces): the interfaces and enums the parts call.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace BAInterfaces
{
    /// <summary>What a report summarizes of a boundary layer: each feature, the whole layer, or both.</summary>
    public enum esriBAReportSummarizationOptions
    {
        esriBARSMIndividualFeatures = 0,
        esriBARSMWholeBoundaryLayer = 1,
        esriBARSMBoth = 2,
        esriBASummarizationOptionIndivFeatures = esriBARSMIndividualFeatures,
        esriBASummarizationOptionWholeLayer = esriBARSMWholeBoundaryLayer,
        esriBASummarizationOptionFeaturesAndLayer = esriBARSMBoth,
        esriBAWholeLayer = esriBARSMWholeBoundaryLayer,
        esriBABothIndividualFeaturesAndWholeLayer = esriBARSMBoth,
        IndividualFeatures = esriBARSMIndividualFeatures,
        WholeLayer = esriBARSMWholeBoundaryLayer,
        Both = esriBARSMBoth
    }

    public interface IBA9ComponentInfo
    {
        string Name { get; }
        string Caption { get; }
        string Hint { get; }
        string Category { get; }
        string Subcategory { get; }
        int WizardBitmap { get; }
    }

    /// <summary>A component of the BA extension: Init builds its wizard, Execute runs it with the values the pages gave.</summary>
    public interface IBA9Component
    {
        int Init(object application, IPropertySet propertySet);
        void Execute(IPropertySet resultProperties, IPropertySet wizardParams);
        /// <summary>The page the component's wizard starts with.</summary>
        IBA9WizardPage FirstWizardPage { get; }
    }

    /// <summary>A page that knows the component it belongs to.</summary>
    public interface IBA9WizardPage2 : IBA9WizardPage
    {
        IBA9Component Owner { get; set; }
    }

    /// <summary>A report pattern (a blank template a custom template is made from): its names, what it shows and its preview.</summary>
    public interface IBATemplatePatternItem
    {
        string DisplayName { get; }
        string Title { get; }
        string Description { get; }
        /// <summary>How many fields the pattern's table shows (-1: any number).</summary>
        int FieldsCount { get; }
        /// <summary>The preview image (a GDI bitmap handle).</summary>
        int Bitmap { get; }
        string FullPath { get; }
    }

    public interface IBATemplatePatternItem3 : IBATemplatePatternItem
    {
        string PatternCategory { get; }
    }

    /// <summary>Which layers a layer picker lists: the BA data layers, feature layers only.</summary>
    [System.Flags]
    public enum enumBALayersFilter : short { AsBDS = 0x4000, GeolayerOnly = 0x10 }

    public enum esriBAReportTemplateType { esriBAReportTemplateCustom = 0, esriBAReportTemplateStandard = 1, esriSummaryType = 2 }
    public enum esriBAReportTemplateVersion { enumBAReportTemplateVersion2007 = 2, esriBAReportTemplateVersion3x = 3 }

    /// <summary>What is done with reports once made (bits).</summary>
    [System.Flags]
    public enum esriBAReportCreationActions
    {
        esriBAReportCreationActionOpen = 1, esriBAReportCreationActionPrint = 2, esriBAReportCreationActionExport = 4,
        esriBAReportCreationActionJoinDataToBoundary = 8
    }

    public enum esriBAMessageType { esriBAMsgInformation = 0x40, esriBAMsgWarning = 0x30, esriBAMsgError = 0x10 }

    /// <summary>A node of a component's page tree: a page, or a delegate that creates its page when reached.</summary>
    public interface IBA9WizardPage
    {
        /// <summary>The page's name in the wizard's property sets.</summary>
        string PageName { get; set; }

        /// <summary>Adds the page that follows this one when the wizard property <paramref name="propertyName"/>
        /// equals <paramref name="propertyValue"/> (always, when the name is empty).</summary>
        void AddPage(IBA9WizardPage page, string propertyName, object propertyValue);
    }

    public interface IBAExtension
    {
        /// <summary>The analysis extent, or null for the whole map.</summary>
        IGeometry AnalysisExtent { get; set; }

        /// <summary>The project the BA settings name active.</summary>
        IBAProject ActiveProject { get; }
    }

    /// <summary>The BA settings: global ones and those of each data set.</summary>
    public interface IBA9Properties
    {
        IBA9PropertySet GlobalProperties { get; }
        IBA9PropertySet get_DatasetProperties(string datasetID);
    }

    /// <summary>Hands out the map program the extension runs in.</summary>
    public interface IBA9AppRefProvider
    {
        object application { get; }
    }

    public interface IBA9PropertySet
    {
        object GetProperty(string name);
        void SetProperty(string name, object value);
    }

    public interface IProjectExplorer
    {
        void ReloadTree();
    }

    public interface IBAProject
    {
        string ProjectName { get; }
        string Path { get; }
        IBAFolder AnalysesFolder { get; }
        IBAReportsFolder ReportsFolder { get; }
        IBAFolder TradeAreasFolder { get; }
        IBAFolder SegmentationAnalysesFolder { get; }
        IBADeferredTasksStorage DeferredTasksStorage { get; }
        IBATemporaryFolder TemporaryFolder { get; }
    }

    public interface IBARepository
    {
        IBAProject GetProject(string name);
        IBAReportTemplatesFolder ReportTemplatesFolder { get; }
    }

    public interface IBAReportsFolder : IBAFolder
    {
    }

    /// <summary>The batch tasks put off for later.</summary>
    public interface IBADeferredTasksStorage
    {
        bool ItemExists(string name);
    }

    public enum esriBAExtType
    {
        BAExtUnknown = 0,
        BAExtXLSDocument = 1,
        BAExtGDBFeatureClass = 2,
        BAExtMDBFeatureClass = 3
    }

    public interface IBAFolder
    {
        string Name { get; }
        string Path { get; }

        /// <summary>The item of that name (of any type when type is empty), or null.</summary>
        IBAFolderItem GetItem(string name, string type);

        bool ItemExists(string name, string type);

        /// <summary>Deletes the item of that name and its files.</summary>
        void DeleteItem(string name, string type);

        /// <summary>Makes an item of the folder (the type names the kind of item).</summary>
        IBAFolderItem CreateItem(string name, string type);

        /// <summary>The names of the folder's items (of any type when the filter is null).</summary>
        ESRI.ArcGIS.esriSystem.IArray GetItemsNames(object filter);
    }

    /// <summary>A component that makes reports (the host lists such components among the reports).</summary>
    public interface IBAReportsComponent
    {
        /// <summary>Makes the default report of the boundary layer item, without a wizard.</summary>
        void CreateReport(object application, object boundaryItem, bool generateMapImages);
    }

    public interface IBAReportTemplatesFolder : IBAFolder
    {
    }

    /// <summary>A report template as the template pickers list it.</summary>
    public interface IBAReportTemplateItem
    {
        string DisplayName { get; }
        string DisplayCategory { get; }
    }

    public interface IBAFolderItem
    {
        /// <summary>The item's name; setting it renames the item.</summary>
        string Name { get; set; }
        string Comments { get; set; }
        IPropertySet Parameters { get; set; }
        IBAFolder Folder { get; }
        void Save();
    }

    /// <summary>An item's place in the project explorer's categories.</summary>
    public interface IBACategorizedItem
    {
        string ItemTypeCategory { get; set; }
        string ItemTypeName { get; set; }
    }

    /// <summary>A task put off to run later, and the outputs it shows when it has run.</summary>
    public interface IBADeferredTaskItem
    {
        string Name { get; }
        void AddOutputToDisplay(string toolName, string parameterName);
    }

    /// <summary>Runs component processes (scripts on the geoprocessing engine).</summary>
    public interface IBAComponentProcessor
    {
        void Execute(object process);
    }

    /// <summary>Tells when the tool dialog of a component process closes, with the tool's result.</summary>
    public interface IBAComponentProcessorEvents
    {
        event System.Action<ESRI.ArcGIS.Geoprocessing.IGeoProcessorResult> GPToolDialogClosed;
    }

    public interface IBAComponentManager
    {
        IBAComponentProcessor ComponentProcessor { get; }
    }

    /// <summary>The user's saved lists of fields.</summary>
    public interface IFieldListManager
    {
        IArray GetListsFields { get; }
        void Update();
    }

    public interface IFieldListManagerFactory
    {
        IFieldListManager GetFieldListManager { get; }
    }

    /// <summary>Hands out the field list manager; created by its CLSID.</summary>
    [System.Runtime.InteropServices.Guid("0D82591D-579C-4be4-806A-05314F94DE8F")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class FieldListManagerFactoryClass : IFieldListManagerFactory
    {
        private static readonly FieldListManagerClass s_manager = new FieldListManagerClass();
        public IFieldListManager GetFieldListManager { get { return s_manager; } }
    }

    /// <summary>The field lists, kept for the session.</summary>
    public class FieldListManagerClass : IFieldListManager
    {
        private readonly System.Collections.Generic.List<IFieldList> m_lists = new System.Collections.Generic.List<IFieldList>();

        public IArray GetListsFields
        {
            get
            {
                IArray a = new ArrayClass();
                foreach (IFieldList l in m_lists)
                    a.Add(l);
                return a;
            }
        }

        public void Add(IFieldList list) { m_lists.Add(list); }
        public void Update() { }
    }

    /// <summary>A folder for a run's temporary files.</summary>
    public interface IBATemporaryFolder
    {
        string CreateTemporarySubFolder();
    }

    /// <summary>A saved list of fields, and the fields it shows.</summary>
    public interface IFieldList
    {
        string Name { get; }
        IArray ListVisibleFields { get; }
    }

    public interface IBAMultiLayerItem : IBAFolderItem
    {
        string MainLayerPath { get; }
        object MainLayer { get; }
    }

    public interface IBAReportItem : IBAFolderItem
    {
        string ReportPath { get; }
        string ReportFilename { get; }
        /// <summary>The folder holding the report's files.</summary>
        string ReportFolder { get; }
    }

    /// <summary>What the catalog asks of the reports' part for a report item: export, properties, data, open.</summary>
    public interface IBAReportsCatalogUI
    {
        void ExportReports(object selection, int hWnd);
        void DisplayProperties(IBAReportItem item, int hWnd);
        void ExportReportsData(object selection, int hWnd);
        bool OpenReport(string filename, string projName, object application);
    }

    public enum tvComboBoxFieldsFilters
    {
        tvfltNone = 0,
        tvAllIntegerFields = 1,
        LongField = tvAllIntegerFields,
        tvStringFields = 2,
        tvFilterString = tvStringFields,
        tvComboFilterStringAndNumeric = 3,
        FilterFieldsByUsage = tvComboFilterStringAndNumeric,
        FilterFieldsByType = tvComboFilterStringAndNumeric,
        tvAllNumericFields = 4,
        DOUBLE_FIELDS = 5,
        tvfIDFiledOnly = 6,
        EVERY_FIELD = tvfltNone,
        tvcfNumbersAndStrings = tvComboFilterStringAndNumeric,
        esriBATFF_STRING_OR_NUMERIC = tvComboFilterStringAndNumeric,
        tvcfStoreID = tvfIDFiledOnly,
        tvcfNumbers = tvAllNumericFields,
        FIELD_ALL = tvfltNone,
        tvcfKeepNumericOnly = tvAllNumericFields,
        tvcfKeepDoublesOnly = DOUBLE_FIELDS,
        tvComboBoxFieldsFilterNumeric = tvAllNumericFields,
        tvComboBoxFieldsFilterString = tvStringFields,
        tvComboBoxFieldsFilterFloatingPoint = DOUBLE_FIELDS
    }

    /// <summary>An item kept on disk, that writes itself back.</summary>
    public interface IBAPersistentItem
    {
        void Save();
        /// <summary>What the item's folder says of it (a report's metadata), or null.</summary>
        object Metadata { get; }
    }

    public static class BAResultProperties
    {
        public const string APPEND_LOG_ID = "AppendLogID";
    }
}

namespace BAExceptions
{
    internal static class NamespaceHolder { }
}
