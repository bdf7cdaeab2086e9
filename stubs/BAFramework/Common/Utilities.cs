// Stand-in for the product's own .NET framework (dalraRa.Common): utilities the pages call — culture, the BA
// extension and its global properties (the active project), messages, string resources, logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BAInterfaces;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Common
{
    /// <summary>The icon of a message: its message box flag.</summary>
    public enum MessageType { Information = 0x40, Warning = 0x30, Error = 0x10 }

    /// <summary>The mouse pointers IMouseCursor.SetCursor takes.</summary>
    public enum MouseCursors { Default = 0, HourGlass = 2 }

    /// <summary>Times named steps of a run into the log, grouped by the category asked for.</summary>
    public static class PerformanceUtilities
    {
        private static readonly Stack<KeyValuePair<string, System.Diagnostics.Stopwatch>> s_running = new Stack<KeyValuePair<string, System.Diagnostics.Stopwatch>>();
        private static string s_category;

        public static void NeedCategory(string category) { s_category = category; }

        public static void BeginProfiling(string name)
        {
            s_running.Push(new KeyValuePair<string, System.Diagnostics.Stopwatch>(name, System.Diagnostics.Stopwatch.StartNew()));
        }

        public static void EndProfiling()
        {
            if (s_running.Count == 0)
                return;
            KeyValuePair<string, System.Diagnostics.Stopwatch> step = s_running.Pop();
            Logger.Trace((s_category ?? "") + " " + step.Key + ": " + step.Value.ElapsedMilliseconds + " ms");
        }
    }

    public enum ItemActions { Create = 1, View = 2, Manage = 3, Assign = 4, New = Create, Open = View, SaveAs = 5, ActionNew = Create, ActionManageBrowsingMode = Manage, ActionManageExistingItem = 6 }

    /// <summary>The report wizard's "MainWay": creating a report is the Create action.</summary>
    public enum ReportOperationChoices { CreateReport = ItemActions.Create }

    /// <summary>How customers get their store: the pages name the ways one way, the reports the other.</summary>
    public enum AssignTypes
    {
        ExistingField = 0,
        ClosestLocation = 1,
        TradeAreaBased = 2,
        UseExistingField = ExistingField,
        UseClosestLocations = ClosestLocation,
        UseTradeAreas = TradeAreaBased,
        atExistingField = ExistingField,
        atClosest = ClosestLocation,
        atStandartTradeArea = TradeAreaBased
    }

    public enum DatasetActions { Unknown = 0, None = Unknown, New = 1, Create = New, ManageModifyExisting = Modify, ManageRenameItem = Rename, Copy = 2, Rename = 3, Modify = 4, Delete = 5, Extract = 6, Analysis = 7, EditDataset = 8, AddItems = 9, RemoveItems = 10 }

    /// <summary>The file kinds a layer picker may open, as the older pages name them.</summary>
    public static class L_UI
    {
        public static class eFileType
        {
            public const FileTypes None = FileTypes.NotSet;
        }
    }

    /// <summary>Builds service areas (drive times) over a street network: the routing engine is not rebuilt, so it cannot.</summary>
    public static class BAServiceAreaSolversFactory
    {
        public static bool CanBuildDriveTime(object network)
        {
            return false;
        }
    }

    /// <summary>A named value, as the unit pickers list them.</summary>
    public class ListItem
    {
        public ListItem(string name, int value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public int Value { get; private set; }
        public override string ToString() { return Name; }
    }

    public static class Utilities
    {
        /// <summary>A page layout's paper orientation (IPage.Orientation).</summary>
        public enum PageOrientation { paoPortrait = 1, paoLandscape = 2 }

        private static readonly IBAExtension s_extension = new BAExtensionClass();

        /// <summary>The map's first layer of that name, or null.</summary>
        public static ESRI.ArcGIS.Carto.ILayer FindLayerInMapByName(string name, ESRI.ArcGIS.Carto.IMap map)
        {
            return Enumerable.Range(0, map.LayerCount).Select(map.get_Layer).FirstOrDefault(l => l.Name == name);
        }

        /// <summary>Distance and time units, for drive times and distances.</summary>
        public static ListItem[] DRIVE_TIME_UNITS
        {
            get { return DISTANCE_UNITS_WITH_NAMES.Concat(DRIVE_TIME_UNITS_TIME_ONLY).ToArray(); }
        }

        /// <summary>Time units, for drive times.</summary>
        public static ListItem[] DRIVE_TIME_UNITS_TIME_ONLY
        {
            get { return new[] { new ListItem("Minutes", (int)esriUnits.esriMinutes), new ListItem("Hours", (int)esriUnits.esriHours) }; }
        }

        /// <summary>Whether a street network is installed for drive times: the routing engine is not rebuilt, so none is.</summary>
        public static bool StreetMapDataIsAvailable()
        {
            return false;
        }

        public static ListItem[] DISTANCE_UNITS_WITH_NAMES
        {
            get
            {
                return new[]
                {
                    new ListItem("Miles", (int)esriUnits.esriMiles),
                    new ListItem("Kilometers", (int)esriUnits.esriKilometers),
                    new ListItem("Feet", (int)esriUnits.esriFeet),
                    new ListItem("Meters", (int)esriUnits.esriMeters)
                };
            }
        }

        /// <summary>Sets the thread's UI culture to the one the BA settings name (the machine's by default).</summary>
        public static void InitUICulture()
        {
            object culture = BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("UICulture");
            if (culture is string && ((string)culture).Length > 0)
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo((string)culture);
        }

        public static IBAExtension GetBAExtension(object application)
        {
            return s_extension;
        }

        public static IBAExtension GetBAExtension()
        {
            return s_extension;
        }

        public static ESRI.ArcGIS.Framework.IApplication GetApplicationObject()
        {
            return UtilitiesDesktop.GetApplication();
        }

        /// <summary>The BA data set's report patterns (blank templates) folder.</summary>
        public static string GetTemplatePatternsFolderPath()
        {
            return (string)BARegistryUtilities.GetDatasetProperty("PatternsDir");
        }

        public static string GetTemplatePatternsFolderName() { return GetTemplatePatternsFolderPath(); }

        /// <summary>The BA extension's analysis extent, or null where the extent is not to be used.</summary>
        public static ESRI.ArcGIS.Geometry.IGeometry GetAnalysisExtentFromBAExtension(bool useAnalysisExtent)
        {
            return useAnalysisExtent ? GetCurrentAnalysisExtent() : null;
        }

        public static string GetReportTemplatesFolderPath()
        {
            return Repository.BARepository.Default.ReportTemplatesFolder.Path;
        }

        /// <summary>The value a GP parameter holds (the stand-in's values hold no wrapped value).</summary>
        public static ESRI.ArcGIS.Geoprocessing.IGPValue UnwrapGPValue(ESRI.ArcGIS.Geoprocessing.IGPValue value)
        {
            return value;
        }

        public static IBAProject GetActiveProject()
        {
            return GetActiveProject(null);
        }

        public static string GetMeasureUnitsName(esriUnits units)
        {
            ListItem unit = DISTANCE_UNITS_WITH_NAMES.FirstOrDefault(u => u.Value == (int)units);
            return unit != null ? unit.Name : units.ToString().Replace("esri", "");
        }

        /// <summary>The focus map's BA data store layer, if it has one.</summary>
        public static ESRI.ArcGIS.Carto.IFeatureLayer GetBDSLayer()
        {
            ESRI.ArcGIS.Framework.IApplication app = UtilitiesDesktop.GetApplication();
            ESRI.ArcGIS.ArcMapUI.IMxDocument doc = app == null ? null : app.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
            if (doc == null)
                return null;
            return Enumerable.Range(0, doc.FocusMap.LayerCount).Select(doc.FocusMap.get_Layer).Where(IsLayerBDS).OfType<ESRI.ArcGIS.Carto.IFeatureLayer>().FirstOrDefault();
        }

        /// <summary>Reads a BA data store layer: its numeric fields are its summarizations, apportioned by area.</summary>
        internal class BDSReader : BDSLib.IBDSReader, BDSLib.IBDSSummarizations
        {
            public ESRI.ArcGIS.Carto.IFeatureLayer Layer;

            private class Summarization : BDSLib.IBDSSummarization
            {
                public string Name { get; set; }
                public string Alias { get; set; }
                public string BaseType { get { return "GEOM"; } }
            }

            public object Summarizations { get { return this; } }

            private IField[] Numeric
            {
                get
                {
                    IFields f = Layer.FeatureClass.Fields;
                    return Enumerable.Range(0, f.FieldCount).Select(f.get_Field).Where(DBUtilities.IsFieldNumeric).ToArray();
                }
            }

            public int FindSummarization(string name)
            {
                return Array.FindIndex(Numeric, f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            }

            public BDSLib.IBDSSummarization GetSum(int index) { return new Summarization { Name = Numeric[index].Name, Alias = Numeric[index].AliasName }; }
        }

        public static BDSLib.IBDSReader GetBDSReader(ESRI.ArcGIS.Carto.IFeatureLayer layer)
        {
            return new BDSReader { Layer = layer };
        }

        /// <summary>A BA data store field's alias (its name where it has none).</summary>
        public static string GetFieldAliasFromBDS(BDSLib.IBDSReader reader, string fieldName)
        {
            IFields fields = ((BDSReader)reader).Layer.FeatureClass.Fields;
            int i = fields.FindField(fieldName);
            return i < 0 ? fieldName : fields.get_Field(i).AliasName;
        }

        /// <summary>The layer's features (the selected ones only, when asked and there are any).</summary>
        public static int GetFeatureCount(ESRI.ArcGIS.Carto.IGeoFeatureLayer layer, bool selectedOnly)
        {
            ISelectionSet selection = selectedOnly ? ((ESRI.ArcGIS.Carto.IFeatureSelection)layer).SelectionSet : null;
            return selection != null && selection.Count > 0 ? selection.Count : layer.FeatureClass.FeatureCount(null);
        }

        /// <summary>How many letters a filter needs before it is matched against keywords too.</summary>
        public static int GetFilterMinLengthForKeywords()
        {
            return 3;
        }

        public static ESRI.ArcGIS.Geometry.IGeometry GetCurrentAnalysisExtent()
        {
            return s_extension.AnalysisExtent;
        }

        public static ESRI.ArcGIS.Geometry.IGeometry GetAnalysisExtent(ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager envMgr)
        {
            return s_extension.AnalysisExtent;
        }

        /// <summary>Whether the layer is a BA data store layer (its BA metadata says "BDS").</summary>
        public static bool IsLayerBDS(ESRI.ArcGIS.Carto.ILayer layer)
        {
            ESRI.ArcGIS.Geodatabase.IMetadata md = layer as ESRI.ArcGIS.Geodatabase.IMetadata;
            return md != null && ((IXmlPropertySet2)md.Metadata).SimpleGetProperty(MetadataValues.PREFIX + "LayerType") == "BDS";
        }

        public static string SerializeToXml(object value)
        {
            return value == null ? null : XMLUtilities.SerializeToXml(value, value.GetType());
        }

        public static string SerializeToXml<T>(T value) { return XMLUtilities.SerializeToXml(value, typeof(T)); }

        /// <summary>The object the XML holds; the default for no XML.</summary>
        public static T DeserializeFromXml<T>(string xml)
        {
            return string.IsNullOrEmpty(xml) ? default(T) : (T)XMLUtilities.DeserializeFromXml(xml, typeof(T));
        }

        public static void ShowErrorMessage(string message)
        {
            MsgUtilities.ShowErrorMessage(IntPtr.Zero, message);
        }

        public static int ShowMessage(IntPtr hWnd, string message, MessageBoxIcon icon)
        {
            return ShowMessage(hWnd, message, (int)icon);
        }

        public static int ShowMessage(object application, string message, int flags)
        {
            return MsgUtilities.ShowMessage(application, message, flags);
        }

        public static int ShowMessage(IntPtr hWnd, string message, MessageType type)
        {
            return ShowMessage(hWnd, message, (int)type);
        }

        /// <summary>Tells, in debug builds, that the method failed; the exception is left to the log.</summary>
        public static void ShowException(int code, System.Reflection.MethodBase method)
        {
            StandInLog.Add("Exception " + code + " in " + method.DeclaringType.Name + "." + method.Name);
        }

        /// <summary>The active BA project's name.</summary>
        public static string GetProjectProperty()
        {
            return GetProjectProperty(UtilitiesDesktop.GetApplication());
        }

        /// <summary>The settings of the demographic calculation for a data layer (none are set: values are summed).</summary>
        public static IPropertySet GetDemoCalcSettings(ESRI.ArcGIS.Geodatabase.IFeatureClass dataLayer)
        {
            return new PropertySetClass();
        }

        /// <summary>The BA data layer holding the fields of a standard geography level: the map's data layer.</summary>
        public static ESRI.ArcGIS.Geodatabase.IFeatureClass GetStandardBdsOrCompatible(BACommonInterfacesLib.IDataQuery dataQuery, string layerID, string datasetID, System.Collections.ArrayList fields)
        {
            ESRI.ArcGIS.Carto.IFeatureLayer bds = GetBDSLayer();
            return bds == null ? null : bds.FeatureClass;
        }

        /// <summary>The values of a list kept as text (separated by the separator), or none.</summary>
        public static string[] StringToArray(string text, char separator)
        {
            return string.IsNullOrEmpty(text) ? new string[0] : text.Split(separator);
        }

        public static string ArrayToString(string[] values)
        {
            return string.Join(";", values);
        }

        /// <summary>Keeps the filter to the BA analysis extent, where one is set.</summary>
        public static void ApplySAGeometryFilter(ESRI.ArcGIS.Geodatabase.ISpatialFilter filter, ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass)
        {
            ESRI.ArcGIS.Geometry.IGeometry extent = GetBAExtension().AnalysisExtent;
            if (extent != null)
                filter.Geometry = extent;
        }

        public static string GetProjectProperty(object application)
        {
            return BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("ActiveProject") as string;
        }

        public static IBAProject GetActiveProject(object application)
        {
            return Repository.BARepository.Default.GetProject(GetProjectProperty(application));
        }

        public static int ShowMessage(IntPtr hWnd, string message, int flags)
        {
            return BAShared.BAControls.Win32.MessageBox(hWnd, message, RMW.ProductName, flags);
        }

        public static int ShowMessage(string message, int flags)
        {
            return ShowMessage(IntPtr.Zero, message, flags);
        }

        public static int ShowMessage(string message)
        {
            return ShowMessage(IntPtr.Zero, message, (int)MessageBoxIcon.Information);
        }
    }

    public static class MsgUtilities
    {
        public const int MB_OK = 0;
        public const int MB_ICONWARNING = 0x30;

        public static int ShowMessage(IntPtr hWnd, string message, int flags)
        {
            return Utilities.ShowMessage(hWnd, message, flags);
        }

        public static int ShowMessage(object application, string message)
        {
            return ShowMessage(application, message, (int)MessageBoxIcon.Information);
        }

        public static int ShowMessage(object application, string message, int flags)
        {
            ESRI.ArcGIS.Framework.IApplication app = application as ESRI.ArcGIS.Framework.IApplication;
            return Utilities.ShowMessage(new IntPtr(app == null ? 0 : app.hWnd), message, flags);
        }

        public static int ShowMessage(IntPtr hWnd, string message, MessageBoxIcon icon)
        {
            return Utilities.ShowMessage(hWnd, message, (int)icon);
        }

        public static DialogResult ShowMessage(IntPtr hWnd, string message, MessageBoxButtons buttons)
        {
            return (DialogResult)Utilities.ShowMessage(hWnd, message, (int)buttons);
        }

        /// <summary>Shows a long text under a caption.</summary>
        public static int ShowLargeMessage(IWin32Window owner, string text, string title, string caption, int flags)
        {
            return BAShared.BAControls.Win32.MessageBox(owner == null ? IntPtr.Zero : owner.Handle, caption + Environment.NewLine + text, title, flags);
        }

        public static void ShowErrorMessage(int hWnd, string message) { ShowErrorMessage(new IntPtr(hWnd), message); }

        public static void ShowErrorMessage(IntPtr hWnd, string message)
        {
            Utilities.ShowMessage(hWnd, message, (int)MessageBoxIcon.Error);
        }
    }

    /// <summary>The BA settings shared by every component (the active project, aliases, culture).</summary>
    public static class BAPropertiesUtilities
    {
        private class GlobalProperties : IBA9PropertySet
        {
            private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            public object GetProperty(string name) { object v; return m_values.TryGetValue(name, out v) ? v : null; }
            public void SetProperty(string name, object value) { m_values[name] = value; }
        }

        private static readonly IBA9PropertySet s_global = new GlobalProperties();
        private static readonly Dictionary<string, IBA9PropertySet> s_datasets = new Dictionary<string, IBA9PropertySet>();

        public static IBA9PropertySet GetBAGlobalProperties() { return s_global; }

        /// <summary>The settings of the current BA data set.</summary>
        public static IBA9PropertySet GetCurrentDatasetProperties()
        {
            return GetDatasetProperties(DatasetUtilities.CurrentDataset.ID);
        }

        public static IBA9PropertySet GetDatasetProperties(string datasetID)
        {
            IBA9PropertySet p;
            if (!s_datasets.TryGetValue(datasetID ?? "", out p))
                s_datasets[datasetID ?? ""] = p = new GlobalProperties();
            return p;
        }
    }

    /// <summary>Reads a part's strings from its embedded res/localization resources.</summary>
    /// <summary>Reads the strings of the part that makes it, and shows them in message boxes.</summary>
    public class ResxReader
    {
        private readonly Assembly m_assembly;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ResxReader()
        {
            m_assembly = Assembly.GetCallingAssembly();
        }

        public string GetResourceTxt(string id)
        {
            return RMW.GetStr(id, m_assembly);
        }

        public void ShowMessage(string text, string caption, MessageBoxIcon icon)
        {
            BAShared.BAControls.Win32.MessageBox(IntPtr.Zero, text, caption, (int)icon);
        }
    }

    public static class RMW
    {
        public const string ProductName = "Business Analyst";
        private static readonly Dictionary<Assembly, ResourceManager> s_managers = new Dictionary<Assembly, ResourceManager>();

        public static string GetStr(string id, object caller)
        {
            return GetStr(id, caller as Type ?? caller.GetType());
        }

        /// <summary>The string as written, without putting in the customer and store aliases.</summary>
        public static string GetStrAsIs(string id, object caller)
        {
            return GetStr(id, caller);
        }

        public static string GetStr(string id, Type caller)
        {
            // A page of one part may derive from a page of another: look in each assembly up the type chain.
            for (Type t = caller; t != null; t = t.BaseType)
            {
                ResourceManager rm = GetManager(t.Assembly);
                string text = rm == null ? null : rm.GetString(id);
                if (text != null)
                    return text;
            }
            return id;
        }

        /// <summary>The string of the assembly's res/localization resources, or the id where it has none.</summary>
        public static string GetStr(string id, Assembly assembly)
        {
            ResourceManager rm = GetManager(assembly);
            return (rm == null ? null : rm.GetString(id)) ?? id;
        }

        private static ResourceManager GetManager(Assembly assembly)
        {
            lock (s_managers)
            {
                ResourceManager rm;
                if (!s_managers.TryGetValue(assembly, out rm))
                {
                    string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".res.localization.resources"));
                    rm = name == null ? null : new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly);
                    s_managers[assembly] = rm;
                }
                return rm;
            }
        }

        /// <summary>Puts the customer and store aliases of the BA settings in place of the words "customer" and "store".</summary>
        public static string ReplaceCustAndStoreToAlias(string text)
        {
            if (text == null)
                return null;
            IBA9PropertySet settings = BAPropertiesUtilities.GetBAGlobalProperties();
            string customer = settings.GetProperty("CustomerAlias") as string;
            string store = settings.GetProperty("StoreAlias") as string;
            if (!string.IsNullOrEmpty(customer))
                text = Regex.Replace(text, @"\bcustomer", customer, RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(store))
                text = Regex.Replace(text, @"\bstore", store, RegexOptions.IgnoreCase);
            return text;
        }
    }

    public static class Logger
    {
        /// <summary>Whether the trace category is turned on in the BA settings ("Trace.&lt;category&gt;" = "true").</summary>
        public static bool IsCategoryEnabled(string category)
        {
            return "true".Equals(BAPropertiesUtilities.GetBAGlobalProperties().GetProperty("Trace." + category) as string, StringComparison.OrdinalIgnoreCase);
        }

        public static void TraceUnconditionally(string message)
        {
            System.Diagnostics.Trace.WriteLine(message, "BA");
        }

        public static void Trace(object message)
        {
            System.Diagnostics.Trace.WriteLine(message, "BA");
        }

        public static void Trace(object value, string category, TraceLevel level)
        {
            System.Diagnostics.Trace.WriteLine(value, category);
        }
    }

    /// <summary>A window handle as an owner for dialogs.</summary>
    public class WindowObject : IWin32Window
    {
        public WindowObject(int hWnd) { Handle = new IntPtr(hWnd); }
        public WindowObject(IntPtr hWnd) { Handle = hWnd; }
        public IntPtr Handle { get; private set; }
    }

    public static class ManageUtilities
    {
        /// <summary>Copies every property of source into target, each name prefixed.</summary>
        public static void CopyProperties(IPropertySet target, IPropertySet source, string prefix)
        {
            if (source == null || target == null)
                return;
            object names, values;
            source.GetAllProperties(out names, out values);
            object[] n = (object[])names, v = (object[])values;
            for (int i = 0; i < n.Length; i++)
                target.SetProperty(prefix + n[i], v[i]);
        }
    }

    /// <summary>The wizard parameters a project item was made with, and its comments.</summary>
    public class SessionParameters
    {
        public string Comments { get; set; }
        [System.Xml.Serialization.XmlIgnore] public IPropertySet Parameters { get; set; }
    }

    /// <summary>Asks for an item's name and comments.</summary>
    public class NameCommentsDialog : Form
    {
        private readonly TextBox m_name = new TextBox { Location = new Point(12, 28), Width = 300 };
        private readonly TextBox m_comments = new TextBox { Location = new Point(12, 76), Size = new Size(300, 60), Multiline = true };

        public NameCommentsDialog(string name, string comments)
        {
            Text = RMW.ProductName;
            ClientSize = new Size(324, 180);
            m_name.Text = name;
            m_comments.Text = comments;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, 146) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 146) };
            Controls.AddRange(new Control[] { new Label { Text = "Name:", Location = new Point(12, 8) }, m_name,
                new Label { Text = "Comments:", Location = new Point(12, 56) }, m_comments, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public IBAFolder Folder { get; set; }
        public string ItemName { get { return m_name.Text; } }
        public string ItemComments { get { return m_comments.Text; } }
    }
}
