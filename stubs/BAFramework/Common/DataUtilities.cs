// Stand-in for the product's own .NET framework (dalraRa.Common): layers, their BA metadata, datasets, and the
// parameter types the pages hand to the analyses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using BAInterfaces;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using IApplication = ESRI.ArcGIS.Framework.IApplication;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace dalraRa.Common
{
    /// <summary>Kinds of dataset a layer picker lists.</summary>
    public enum DatasetTypes
    {
        esriFeatureLayer = 0,
        esriFeatureClass = 1,
        GeoFeatureLayer = 2,
        Point = 3,
        POINT = 4,
        PointOrPolygon = 5,
        Table = 6,
        tbTables = Table,
        ShapeFile = 7,
        BusinessDataSource = 8,
        EN_ALLFEATURE = 9,
        FeatureLayer = esriFeatureLayer,
        Layer = esriFeatureLayer,
        tbFeatureLayers = esriFeatureLayer,
        Polygon = 11,
        dtTradeArea = Polygon,
        dtCustomer = Point,
        esriDT_Table = Table,
        esriDT_FeatureClass = esriFeatureClass,
        Raster = 10,
        dalraRaDTPoint = Point,
        esrigpPoint = Point,
        esrigpPoints = Point,
        esriBAGPDTFeatureClass = esriFeatureClass,
        ftFeatureClass = esriFeatureClass,
        ftUnknown = esriFeatureLayer,
        Layers = esriFeatureLayer,
        All = esriFeatureLayer,
        AgLayerAll = esriFeatureLayer,
        AgLayerProject = esriFeatureLayer,
        DataComponent = 16,
        StandardLayer = 32,
        StandardTables = 64,
        AllDataComponents = DataComponent | StandardLayer | StandardTables
    }

    public enum FileTypes { NotSet = 0, Esri = 1, Layer = 2, Shapefile = 3 }

    public static class FileType
    {
        public const FileTypes Undefined = FileTypes.NotSet;
    }

    /// <summary>The kinds of file a data picker lists (no geometry bits: the dataset type decides).</summary>
    [Flags]
    public enum Filter { FILTER_FILETYPE_FGDB = 0x10000, FILTER_FILETYPE_SHAPEFILE = 0x20000, FILTER_FILETYPE_MDB = 0x40000 }

    /// <summary>Reads a property that may be missing.</summary>
    public static class PropertySetExtensions
    {
        /// <summary>The property as a T; false (and the default) when it is missing or of another type.</summary>
        public static bool TryGetProperty<T>(this IPropertySet propertySet, string name, out T value)
        {
            value = default(T);
            object v;
            try { v = propertySet.GetProperty(name); }
            catch { return false; }
            if (!(v is T))
                return false;
            value = (T)v;
            return true;
        }
    }

    /// <summary>Layer filters by kind of layer (no geometry bits: the dataset type decides).</summary>
    public enum LayerFilter { None = 0, FeatureLayer = 16 }

    public static class OpenFileTypes
    {
        public const FileTypes Geodatabase = FileTypes.Esri;
    }

    /// <summary>Layer filters that keep to kinds of layer, not to geometries.</summary>
    public enum BasicLayerFilters { Features = 4096 }

    /// <summary>A trade area picker's filters: the layers shown by name; the layers whose BA metadata makes them trade areas.</summary>
    [Flags]
    public enum LayersComboFilter { Layername = 8192, StandardType = MetadataValues.LayerTypes.Trade_Area }

    public static class CBLFileType
    {
        public const FileTypes FileShapefiles = FileTypes.Shapefile;
    }

    /// <summary>The kinds of GP value a layer picker accepts (none of them restricts the geometry).</summary>
    [Flags]
    public enum GPValueFilter { EN_FilterCategoryFeatureLayer = 1024, EN_FilterCategoryDefinableFeatureClass = 2048 }

    /// <summary>Which layers a layer picker lists (geometry bits of MetadataValues.LayerTypes).</summary>
    public enum Filters
    {
        PointLayers = MetadataValues.LayerTypes.Point | MetadataValues.LayerTypes.Feature,
        PolygonalLayers = MetadataValues.LayerTypes.Polygon | MetadataValues.LayerTypes.Feature,
        BDSTablesAndNonStandAloneTables = MetadataValues.LayerTypes.Point | MetadataValues.LayerTypes.Database
    }

    public static class LayerAndTableChooserDlgFileTypes
    {
        public const FileTypes anyType = FileTypes.NotSet;
    }

    /// <summary>The BA metadata of a layer (kept in its metadata under "Esri/BusinessAnalyst/…").</summary>
    public class MetadataValues
    {
        public const string PREFIX = "Esri/BusinessAnalyst/";

        [Flags]
        public enum LayerTypes
        {
            Unknown = 0,
            Point = 1,
            Line = 2,
            Polygon = 4,
            Database = 8,
            Feature = 16,
            Target = 32,
            esriAnalysisLayer = 64,
            Trade_Area = 128,
            ltTrades = Trade_Area,
            SITE_POINT_LAYER = Target,
            ltStoreLayerName = Target,
            Customer = esriAnalysisLayer,
            Area = Trade_Area, Business = esriAnalysisLayer, BusinessLocation = Target
        }

        public enum HullType { Simple = 0, Amoeba = 1, Detailed = 2, Splines = 3 }

        private readonly IFeatureLayer m_layer;
        private readonly IPropertySet m_metadata;

        public MetadataValues(IFeatureLayer layer)
        {
            m_layer = layer;
            IMetadata md = layer as IMetadata;
            m_metadata = md == null ? null : md.Metadata;
        }

        /// <summary>The BA metadata of a feature class (a layer's metadata is its feature class's).</summary>
        public MetadataValues(IFeatureClass featureClass)
        {
            IMetadata md = featureClass as IMetadata;
            m_metadata = md == null ? null : md.Metadata;
        }

        private string Get(string name)
        {
            try
            {
                object v = m_metadata.GetProperty(PREFIX + name);
                object[] a = v as object[];
                return a != null ? (a.Length > 0 ? a[0] as string : null) : v as string;
            }
            catch { return null; }
        }

        /// <summary>The layer's role: Target for stores, esriAnalysisLayer for customers.</summary>
        public LayerTypes LayerType
        {
            get
            {
                LayerTypes t;
                return Enum.TryParse(Get("LayerType") ?? "", out t) ? t : LayerTypes.Unknown;
            }
        }

        public string IDField { get { return Get("IDField") ?? Get("StoreIDField") ?? ""; } }
        public string StoreIDField { get { return Get("StoreIDField") ?? ""; } }
        /// <summary>The field that names a trade area (a feature of an area layer).</summary>
        public string AreaIDField { get { return Get("AreaIDField") ?? ""; } }
        public string RingIDField { get { return Get("RingIDField") ?? ""; } }
        /// <summary>The field holding a trade area's ring size.</summary>
        public string RingDefField { get { return Get("RingDefField") ?? ""; } }
        public string NameField { get { return Get("NameField") ?? ""; } }
        /// <summary>The field describing a trade area's ring.</summary>
        public string RingDescField { get { return Get("RingDescField") ?? ""; } }
        public string LinkField { get { return Get("LinkField") ?? ""; } }
        public string StoreLayerPath { get { return Get("StoreLayerPath"); } }
        public string StoreLayerName { get { return Get("StoreLayerName"); } }
        public string CustomerLayerPath { get { return Get("CustomerLayerPath"); } }
        public string CustomerLayerName { get { return Get("CustomerLayerName"); } }

        /// <summary>The index of the field that names the features: the metadata's, else the first text field
        /// whose name holds "NAME", else the first text field; -1 if none.</summary>
        public int FindDisplayNameField()
        {
            IFields fields = m_layer.FeatureClass.Fields;
            string named = Get("NameField");
            if (named != null && fields.FindField(named) >= 0)
                return fields.FindField(named);
            int first = -1;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField f = fields.get_Field(i);
                if (f.Type != esriFieldType.esriFieldTypeString)
                    continue;
                if (f.Name.ToUpperInvariant().Contains("NAME"))
                    return i;
                if (first < 0)
                    first = i;
            }
            return first;
        }
    }

    public static class DBUtilitiesDesktop
    {
        /// <summary>The feature class a layer file names (its first line).</summary>
        public static string GetMainFeatureClassPathByLayerPath(string layerPath)
        {
            return File.ReadLines(layerPath).First();
        }

        public static IFeatureClass OpenFeatureClass(string path)
        {
            return new FeatureClassCsv(path);
        }

        /// <summary>The feature class that the GP parameter of that name (in the array) gives as its path, or null.</summary>
        public static IFeatureClass GetFeatureClassFromParams(IArray parameters, string name)
        {
            for (int i = 0; parameters != null && i < parameters.Count; i++)
            {
                var p = parameters.get_Element(i) as ESRI.ArcGIS.Geoprocessing.IGPParameter;
                if (p != null && p.Name == name && p.Value != null && File.Exists(p.Value.GetAsText()))
                    return OpenFeatureClass(p.Value.GetAsText());
            }
            return null;
        }

        /// <summary>The focus map's layer of the feature class (the same one, or one read from the same file).</summary>
        public static IFeatureLayer FindFeatureLayerByFeatureClass(ESRI.ArcGIS.ArcMapUI.IMxDocument document, IFeatureClass featureClass)
        {
            string path = DBUtilities.GetFeatureClassPath(featureClass);
            return UtilitiesDesktop.FindLayers(document.FocusMap, esriGeometryType.esriGeometryAny)
                .FirstOrDefault(l => l.FeatureClass == featureClass || DBUtilities.GetFeatureClassPath(l.FeatureClass) == path);
        }
    }

    public enum WorkspaceTypeEx { Unknown = 0, Shapefile = 1, PersonalGDB = 2, FileGDB = 3, SDE = 4 }

    public static class DBUtilities
    {
        /// <summary>Whether no two rows of the table hold the same value in the field.</summary>
        public static bool IsFieldUnique2(ITable table, int field)
        {
            HashSet<string> seen = new HashSet<string>();
            ICursor cursor = table.Search(null, false);
            for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow())
                if (!seen.Add(Convert.ToString(row.get_Value(field), System.Globalization.CultureInfo.InvariantCulture)))
                    return false;
            return true;
        }

        /// <summary>Opens the BA data layer's feature class at the path.</summary>
        public static IFeatureClass OpenBDSFeatureClass(string path)
        {
            return DBUtilitiesDesktop.OpenFeatureClass(path);
        }

        public enum WorkspaceType
        {
            PersonalGeodatabase = 0, FileGeodatabase = 1, SHPFileWSPath = 2, DBaseFileWSPath = 3,
            PersonalGDB = PersonalGeodatabase, FileGDB = FileGeodatabase
        }

        /// <summary>The kind of workspace new analyses are written to: file geodatabases.</summary>
        public static WorkspaceType GetCurrentWorkspaceType()
        {
            return WorkspaceType.FileGDB;
        }

        public static bool IsFieldNumeric(IField field)
        {
            switch (field.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble:
                    return true;
                default:
                    return false;
            }
        }

        public static string GetLayerOrFeatureClassPath(IFeatureLayer layer)
        {
            return GetFeatureClassPath(layer.FeatureClass);
        }

        public static string GetDatasetFilePath(IDataset dataset)
        {
            IFeatureClass fc = dataset as IFeatureClass;
            return fc != null ? GetFeatureClassPath(fc) : Path.Combine(dataset.Workspace.PathName, dataset.Name);
        }

        /// <summary>Opens the folder (or geodatabase) at the path as a workspace of feature class files.</summary>
        public static IWorkspace OpenWorkspace(string path, WorkspaceType type)
        {
            return new CsvWorkspace(path);
        }

        public static WorkspaceTypeEx GetWorkspaceType(IDataset dataset)
        {
            return WorkspaceTypeEx.Unknown;
        }

        public static string GetFeatureClassPath(IFeatureClass featureClass)
        {
            FeatureClassCsv fc = featureClass as FeatureClassCsv;
            return fc != null ? fc.Path : System.IO.Path.Combine(((IDataset)featureClass).Workspace.PathName, ((IDataset)featureClass).Name);
        }

        /// <summary>Saves a layer file: the path of the layer's feature class and the layer's name.</summary>
        public static void SaveLayerFile(IFeatureLayer layer, string path)
        {
            File.WriteAllLines(path, new[] { GetFeatureClassPath(layer.FeatureClass), layer.Name });
        }

        /// <summary>Opens a layer from a file: a layer file (.lyr) as the feature class and name it holds, a feature
        /// class file as a feature layer.</summary>
        public static ILayer OpenLayerFile(string path)
        {
            FeatureLayerClass layer = new FeatureLayerClass();
            string[] layerFile = Path.GetExtension(path).Equals(".lyr", StringComparison.OrdinalIgnoreCase) ? File.ReadAllLines(path) : new[] { path };
            layer.FeatureClass = DBUtilitiesDesktop.OpenFeatureClass(layerFile[0]);
            if (layerFile.Length > 1)
                layer.Name = layerFile[1];
            return layer;
        }
    }

    /// <summary>A BA data set (the demographic data the reports draw on): installed with its Reports task only, which
    /// has no settings and no sub-tasks.</summary>
    public class BADataset : BACommonInterfacesLib.IDSTasks, BACommonInterfacesLib.IDSDataset
    {
        private class ReportsTask : BACommonInterfacesLib.IDSTask, BACommonInterfacesLib.IDSSimpleProperties, BACommonInterfacesLib.IDSTasks
        {
            public BACommonInterfacesLib.IDSSimpleProperties SimpleProperties { get { return this; } }
            public BACommonInterfacesLib.IDSTasks SubTasks { get { return this; } }
            public string GetValueByName(string name) { return null; }
            public BACommonInterfacesLib.IDSTask FindTaskByID(string id) { return null; }
            public BACommonInterfacesLib.IDSTask FindTaskByType(string type) { return null; }
        }

        public string ID { get; set; }
        public BACommonInterfacesLib.IDSTasks Tasks { get { return this; } }
        public BACommonInterfacesLib.IDSTask FindTaskByID(string id) { return id == "Reports" ? new ReportsTask() : null; }
        public BACommonInterfacesLib.IDSTask FindTaskByType(string type) { return type == "Reports" ? new ReportsTask() : null; }

        /// <summary>The data set's preset data folder.</summary>
        public string PresetDataDir { get { return Path.Combine(Repository.BARepository.Default.Root, "Data", ID, "Preset"); } }
    }

    /// <summary>Layers in the sense the analyses use them.</summary>
    public static class LayerExtensions
    {
        /// <summary>How many features an analysis uses: the selected ones when asked (and there are any), else all.</summary>
        public static int GetUsingFeaturesCount(this IFeatureLayer layer, bool selectedOnly)
        {
            ISelectionSet selection = selectedOnly ? ((IFeatureSelection)layer).SelectionSet : null;
            return selection != null && selection.Count > 0 ? selection.Count : layer.FeatureClass.FeatureCount(null);
        }

        /// <summary>The layer's features in its order: all, or only those in its selection (none when nothing is selected).</summary>
        public static IEnumerable<IFeature> FeaturesOf(this IFeatureLayer layer, bool selectedOnly)
        {
            HashSet<int> selected = new HashSet<int>();
            IEnumIDs ids = selectedOnly ? ((IFeatureSelection)layer).SelectionSet.IDs : null;
            for (int id = ids == null ? -1 : ids.Next(); id != -1; id = ids.Next())
                selected.Add(id);
            return layer.FeatureClass.Features.Where(f => !selectedOnly || selected.Contains(f.OID));
        }

        /// <summary>Splits a text into lines of at most maxSize characters, at the separator.</summary>
        public static IEnumerable<string> SplitStr(this string text, int maxSize, char separator)
        {
            string line = "";
            foreach (string word in text.Split(separator))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > maxSize)
                {
                    yield return line;
                    line = "";
                }
                line = line.Length == 0 ? word : line + separator + word;
            }
            if (line.Length > 0)
                yield return line;
        }
    }

    /// <summary>Which layers a layer picker lists, as the PCA pages name them.</summary>
    public enum BAEnumAscDesc
    {
        Polygon = MetadataValues.LayerTypes.Polygon | MetadataValues.LayerTypes.Feature,
        DataAttribute = MetadataValues.LayerTypes.Polygon | MetadataValues.LayerTypes.Database
    }

    public static class DatasetUtilities
    {
        /// <summary>The data set the BA settings name ("CurrentDataset"), the USA one by default.</summary>
        /// <summary>Whether the BA data set is installed here (it is, as a layer of the map).</summary>
        public static bool IsDatasetAvailable { get { return true; } }
        public static bool DatasetExists { get { return IsDatasetAvailable; } }

        /// <summary>Whether the analyses use the portal's data: not without signing in.</summary>
        public static bool UseOnlineData { get { return AGOUtilities.SignedInWithOrganizationalAccount && GlobalProperties.PreferOnlineData; } }

        /// <summary>Whether the dataset has at least <paramref name="minCount"/> features inside the analysis extent.</summary>
        public static bool CheckBoundariesInExtent(IDataset dataset, bool selectedOnly, IGeometry extent, bool useAnalysisExtent, int minCount)
        {
            IFeatureLayer layer = dataset as IFeatureLayer;
            IFeatureClass fc = layer != null ? layer.FeatureClass : dataset as IFeatureClass;
            if (fc == null)
                return false;
            if (extent == null && useAnalysisExtent)
                extent = Utilities.GetBAExtension().AnalysisExtent;
            SpatialFilterClass filter = new SpatialFilterClass { Geometry = extent };
            return fc.Features.Count(filter.Matches) >= minCount;
        }

        public static string CurrentDatasetID { get { return CurrentDataset.ID; } }

        /// <summary>The BA data engine's query of the current data set.</summary>
        public static BACommonInterfacesLib.IDataQuery GetBADataQuery() { return new DataQuery(); }

        private class DataQuery : BACommonInterfacesLib.IDataQuery { }

        public static void GetDSDQObjects(out BACommonInterfacesLib.IDSDataset dataset, out BACommonInterfacesLib.IDataQuery dataQuery)
        {
            dataset = CurrentDataset;
            dataQuery = GetBADataQuery();
        }

        /// <summary>A text of the data set's segmentation UI: the stand-in data set has none.</summary>
        public static string ReadSegmentationUIValue(string name) { return string.Empty; }

        public static BADataset CurrentDataset
        {
            get { return new BADataset { ID = BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("CurrentDataset") as string ?? "USA" }; }
        }

        /// <summary>Whether the dataset has features (the selected ones only, if asked) inside the analysis extent.</summary>
        public static bool CheckBoundariesInExtent(IDataset dataset, bool selectedOnly, IGeometry extent, bool useAnalysisExtent)
        {
            return CountBoundariesInExtent(dataset, selectedOnly, extent, useAnalysisExtent) > 0;
        }

        /// <summary>How many features of the dataset (the selected ones only, if asked) lie inside the analysis extent.</summary>
        public static int CountBoundariesInExtent(IDataset dataset, bool selectedOnly, IGeometry extent, bool useAnalysisExtent)
        {
            IFeatureLayer layer = dataset as IFeatureLayer;
            IFeatureClass fc = layer != null ? layer.FeatureClass : dataset as IFeatureClass;
            if (fc == null)
                return 0;
            if (extent == null && useAnalysisExtent)
                extent = ((IBAExtension)Utilities.GetBAExtension(null)).AnalysisExtent;
            IEnumerable<IFeature> features = fc.Features;
            IFeatureSelection selection = dataset as IFeatureSelection;
            if (selectedOnly && selection != null && selection.SelectionSet != null)
            {
                ICursor cursor;
                selection.SelectionSet.Search(null, false, out cursor);
                List<IFeature> selected = new List<IFeature>();
                for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow())
                    selected.Add((IFeature)r);
                features = selected;
            }
            if (extent == null)
                return features.Count();
            SpatialFilterClass filter = new SpatialFilterClass { Geometry = extent };
            return features.Count(filter.Matches);
        }
    }

    public static class UtilitiesDesktop
    {
        public static ESRI.ArcGIS.ArcMapUI.IMxDocument GetDocument()
        {
            return s_application == null ? null : s_application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
        }

        /// <summary>The document of the application given, else of the running one.</summary>
        public static ESRI.ArcGIS.ArcMapUI.IMxDocument GetDocument(object application)
        {
            ESRI.ArcGIS.Framework.IApplication app = application as ESRI.ArcGIS.Framework.IApplication;
            return app == null ? GetDocument() : app.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
        }

        /// <summary>Adds the BA data set's data layers to the map: the stand-in data set's layer is the map's own, so none is missing.</summary>
        public static void AddAllBDSLayersOnMap() { }

        private static IApplication s_application;

        public static bool IsGeoprocessingBackgroundEnabled { get { return false; } }

        /// <summary>The map's feature layers of the geometry (any, for esriGeometryAny).</summary>
        public static IEnumerable<IFeatureLayer> FindLayers(ESRI.ArcGIS.Carto.IMap map, esriGeometryType geometryType)
        {
            return Enumerable.Range(0, map.LayerCount).Select(map.get_Layer).OfType<IFeatureLayer>()
                .Where(l => geometryType == esriGeometryType.esriGeometryAny || l.FeatureClass.ShapeType == geometryType);
        }

        public static string GetErrorMessage(Exception ex) { return ex.Message; }

        public static IProjectExplorer ProjectExplorer { get; set; }

        /// <summary>The map program this extension runs in; the host sets it when it loads the extension.</summary>
        public static IApplication GetApplication() { return s_application; }
        public static void SetApplication(IApplication application) { s_application = application; }

        /// <summary>"Name (details)" → "Name".</summary>
        public static string RemovePeranthesis(string text)
        {
            int i = text.IndexOf('(');
            return i < 0 ? text : text.Substring(0, i).Trim();
        }

        public static Bitmap GetWizardPageImage(object page, string resourceName)
        {
            Stream s = page.GetType().Assembly.GetManifestResourceStream(resourceName);
            return s != null ? new Bitmap(s) : GetWizardPageImage(page);
        }

        /// <summary>A BA data store field's category (the layer's name).</summary>
        public static string GetCategory(IField field, BDSLib.IBDSReader reader)
        {
            return ((Utilities.BDSReader)reader).Layer.Name;
        }

        public static int GetVisibleFieldsCount(ITableFields fields)
        {
            return Enumerable.Range(0, fields.FieldCount).Count(i => fields.get_FieldInfo(i).Visible);
        }

        /// <summary>The page's picture: the bitmap embedded beside it under "&lt;type&gt;.bmp", else a blank one.</summary>
        public static Bitmap GetWizardPageImage(object page)
        {
            Type t = page.GetType();
            for (Type type = t; type != null && type != typeof(object); type = type.BaseType)
            {
                System.IO.Stream s = type.Assembly.GetManifestResourceStream(type.FullName + ".bmp");
                if (s != null)
                    return new Bitmap(s);
            }
            return new Bitmap(176, 140);
        }

        /// <summary>The barriers drive times go around: none without a street network.</summary>
        public static IFeatureClass[] GetAllBarrierFeatureClasses()
        {
            return new IFeatureClass[0];
        }

        /// <summary>The geoprocessing tool of the named script, with its parameters.</summary>
        public static ESRI.ArcGIS.Geoprocessing.IGPTool FindGPTool(string name)
        {
            return dalraRa.GpFunctions.GPScriptEngine.FindTool(name);
        }

        public static void RemoveLayerFromMap(ILayer layer)
        {
            ESRI.ArcGIS.ArcMapUI.IMxDocument doc = s_application == null ? null : s_application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
            if (doc != null)
                doc.FocusMap.DeleteLayer(layer);
        }

        public static void AddLayerToDocument(ILayer layer, ESRI.ArcGIS.ArcMapUI.IMxDocument document, bool refresh)
        {
            document.FocusMap.AddLayer(layer);
        }

        public static IMetadata GetMetadata(object layer)
        {
            return layer as IMetadata;
        }

        public static string GetFieldNameErrorString(IFieldError error)
        {
            switch (error.FieldError)
            {
                case esriFieldNameErrorType.esriSQLReservedWord: return "The field name is a reserved word.";
                case esriFieldNameErrorType.esriDuplicatedWord: return "The field name already exists.";
                case esriFieldNameErrorType.esriInvalidCharacter: return "The field name holds an invalid character.";
                case esriFieldNameErrorType.esriInvalidFieldNameLength: return "The field name is too long or empty.";
                default: return string.Empty;
            }
        }
    }

    public static class WizardUtilities
    {
        /// <summary>The nearest control of the type that holds the control.</summary>
        public static T FindParentControlOfType<T>(Control control) where T : Control
        {
            for (Control c = control == null ? null : control.Parent; c != null; c = c.Parent)
                if (c is T)
                    return (T)c;
            return null;
        }

        /// <summary>The controls of the type (at any depth) held by the control's parent.</summary>
        public static IEnumerable<T> GetSiblingControlsOfType<T>(Control control) where T : Control
        {
            Func<Control, IEnumerable<Control>> all = null;
            all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
            return all(control.Parent ?? control).OfType<T>().ToList();
        }

        /// <summary>The units the BA settings name ("DefaultUnits"), else miles.</summary>
        public static esriUnits GetDefaultUnits()
        {
            object units = BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("DefaultUnits");
            return units == null ? esriUnits.esriMiles : (esriUnits)Convert.ToInt32(units, CultureInfo.InvariantCulture);
        }

        public const string BAMessageBoxTitle = RMW.ProductName;

        /// <summary>The value a GP tool takes for "no field".</summary>
        public const string NoneStringLowercased = "none";

        /// <summary>The distance units a page chose ("PageName.DistanceUnits"), else the wizard's "MeasureUnits", else miles.</summary>
        public static esriUnits GetDistanceUnits(IPropertySet wizardParams, IPropertySet resultProperties, string pageName)
        {
            foreach (Func<object> read in new Func<object>[] { () => wizardParams.GetProperty(pageName + ".DistanceUnits"), () => resultProperties.GetProperty("MeasureUnits") })
            {
                try
                {
                    object v = read();
                    if (v != null)
                        return (esriUnits)Convert.ToInt32(v, CultureInfo.InvariantCulture);
                }
                catch { }
            }
            return esriUnits.esriMiles;
        }
    }

    /// <summary>Hands layers to background geoprocessing as layer files.</summary>
    public static class BgExecutionHelper
    {
        /// <summary>Saves the layer to a layer file in the temporary folder and returns its path.</summary>
        public static string LayerToString(IFeatureLayer layer)
        {
            string path = Path.Combine(Path.GetTempPath(), layer.Name + "_" + Guid.NewGuid().ToString("N") + ".lyr");
            DBUtilities.SaveLayerFile(layer, path);
            return path;
        }
    }

    public static class XMLUtilities
    {
        public static string SerializeToXml(object value, Type type)
        {
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                new XmlSerializer(type).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static string SerializeToXml<T>(T value) { return SerializeToXml(value, typeof(T)); }

        public static T DeserializeFromXml<T>(string xml) { return (T)DeserializeFromXml(xml, typeof(T)); }

        /// <summary>The value the XML holds; null for no XML.</summary>
        public static object DeserializeFromXml(this string xml, Type type)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            using (StringReader reader = new StringReader(xml))
                return new XmlSerializer(type).Deserialize(reader);
        }
    }

    /// <summary>A field to write into, and whether the analysis creates it.</summary>
    public class FieldNameWithCreationFlagParameter
    {
        public FieldNameWithCreationFlagParameter() { }
        public FieldNameWithCreationFlagParameter(string fieldName, bool createField)
        {
            FieldName = fieldName;
            CreateField = createField;
        }

        public string FieldName { get; set; }
        public bool CreateField { get; set; }
    }

    /// <summary>The distance beyond which customers are left out, when Cutoff is set.</summary>
    public class CutoffDistance
    {
        public CutoffDistance() { MeasureUnit = esriUnits.esriMiles; }
        public CutoffDistance(esriUnits units, double distance) { MeasureUnit = units; Distance = distance; Cutoff = true; }

        public bool Cutoff { get; set; }
        public esriUnits MeasureUnit { get; set; }
        public double Distance { get; set; }
    }

    /// <summary>Ring sizes written "40; 60; 80".</summary>
    public class StaticRingsCollection
    {
        public StaticRingsCollection(ArrayList rings) { Rings = rings ?? new ArrayList(); }

        public StaticRingsCollection(string rings)
        {
            Rings = new ArrayList();
            foreach (string s in rings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                Rings.Add(double.Parse(s.Trim(), CultureInfo.InvariantCulture));
        }

        public ArrayList Rings { get; private set; }

        public override string ToString()
        {
            return string.Join("; ", Rings.Cast<object>().Select(r => Convert.ToString(r, CultureInfo.InvariantCulture)));
        }
    }

    public class RingsDefinition
    {
        public RingsDefinition(StaticRingsCollection rings) { Rings = rings; }
        public StaticRingsCollection Rings { get; private set; }
        public override string ToString() { return Rings.ToString(); }
    }
}

namespace dalraRa.Common.GP
{
    internal static class NamespaceHolder { }
}

namespace dalraRa.Common
{
    /// <summary>A folder of its own under the system's temporary folder, deleted on Dispose (unless it is to be kept).</summary>
    public class TempDirectory : IDisposable
    {
        private readonly bool m_keep;

        public TempDirectory(bool keep)
        {
            m_keep = keep;
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ba_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public void Dispose()
        {
            if (!m_keep && Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }

    /// <summary>A field of a layer named in a list, with its alias and whether the reports show it.</summary>
    public class FieldInfoWithCheckedFlag
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public bool Checked { get; set; }
    }

    /// <summary>The fields a list names ("FIELD,FIELD"), those of the layer only, with their aliases.</summary>
    public class FieldInfoCollection
    {
        public FieldInfoCollection(string fields, FeatureLayerWrap layer)
        {
            IFields all = layer.Layer.FeatureClass.Fields;
            List = new System.Collections.ArrayList();
            foreach (string name in (fields ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = all.FindField(name.Trim());
                if (i >= 0)
                    List.Add(new FieldInfoWithCheckedFlag { Name = all.get_Field(i).Name, Alias = all.get_Field(i).AliasName });
            }
        }

        public System.Collections.IList List { get; private set; }

        public void SetIncludedInReportsFlagForAllFields(bool included)
        {
            foreach (FieldInfoWithCheckedFlag f in List)
                f.Checked = included;
        }
    }
}
