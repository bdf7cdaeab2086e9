// Stand-in for the product's own .NET framework: namespaces the parts import whose members no built job calls yet.
namespace dalraRa.Metadata { internal static class NamespaceHolder { } }
namespace dalraRa.BaseReports { internal static class NamespaceHolder { } }
namespace dalraRa.ReportTemplates.PortalReports { internal static class NamespaceHolder { } }
namespace dalraRa.CommonInterfaces { internal static class NamespaceHolder { } }
namespace dalraRa.CommonPages.Competition { internal static class NamespaceHolder { } }
namespace dalraRa.CommonPages.Util { internal static class NamespaceHolder { } }
namespace dalraRa.BAOClient { internal static class NamespaceHolder { } }
namespace dalraRa.BusinessObjects { internal static class NamespaceHolder { } }
namespace dalraRa.Reports.Controls { internal static class NamespaceHolder { } }
namespace ESRI.ArcGIS.CatalogUI { internal static class NamespaceHolder { } }
namespace ESRI.ArcGIS.CartoUI { internal static class NamespaceHolder { } }
namespace ESRI.ArcGIS.DataSourcesFile { internal static class NamespaceHolder { } }
namespace ESRI.ArcGIS.DataSourcesGDB { internal static class NamespaceHolder { } }
namespace Interop.TerritoryDesign
{
    /// <summary>The layer of the Territory Design extension, which is not here: no layer is one.</summary>
    public interface ITDLayer
    {
        ITDLevelProperties TDLevelProperties { get; }
    }

    public interface ITDLevelProperties
    {
        long LevelsCount { get; }
        string get_LevelName(int index);
        ESRI.ArcGIS.Carto.IFeatureLayer get_LevelLayer(int index);
    }
}
namespace dalraRa.Events { internal static class NamespaceHolder { } }
namespace dalraRa.MapUtilities { internal static class NamespaceHolder { } }
namespace dalraRa.Common.Runtime { internal static class NamespaceHolder { } }
namespace dalraRa.GpFunctions.Util { internal static class NamespaceHolder { } }
namespace ESRI.ArcGIS.BDS { internal static class NamespaceHolder { } }

namespace dalraRa.Shared
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this System.Collections.ObjectModel.ObservableCollection<T> collection, System.Collections.Generic.IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }
    }
}

namespace dalraRa.Common
{
    /// <summary>The BA data set's data layer (BDS) as the report editor knows it: its file.</summary>
    public class DesktopBdsReference : dalraRa.ReportTemplates.IBdsReference
    {
        public string BdsFile { get; set; }
        public string Name { get; set; }
        /// <summary>The data layer's feature class, where a template parameter chose one.</summary>
        [System.Xml.Serialization.XmlIgnore] public ESRI.ArcGIS.Geodatabase.IFeatureClass FeatureClass { get; set; }
        public bool IsValid { get { return FeatureClass != null || !string.IsNullOrEmpty(BdsFile); } }
        public DesktopBdsReference GetDesktopReference() { return this; }

        public static string GetBdsReferenceName(DesktopBdsReference bds) { return bds.Name; }
    }

    public class DesktopBds
    {
        private readonly DesktopBdsReference m_reference;
        internal DesktopBds(DesktopBdsReference reference) { m_reference = reference; }
        public DesktopBdsReference GetDesktopReference() { return m_reference; }
    }

    /// <summary>The data layers of the BA data set; the default one is the map's BA data layer.</summary>
    public class DesktopBdsService : dalraRa.ReportTemplates.IBdsService
    {
        public System.Threading.Tasks.Task<DesktopBds> GetDefaultBds()
        {
            ESRI.ArcGIS.Carto.IFeatureLayer layer = dalraRa.Common.Utilities.GetBDSLayer();
            DesktopBdsReference reference = layer == null ? new DesktopBdsReference { BdsFile = "", Name = "" }
                : new DesktopBdsReference { BdsFile = dalraRa.Common.DBUtilities.GetFeatureClassPath(layer.FeatureClass), Name = layer.Name };
            return System.Threading.Tasks.Task.FromResult(new DesktopBds(reference));
        }
    }
}

namespace dalraRa.CommonPages.Competition { class S2 {} }
namespace dalraRa.CommonPages.Util { class S3 {} }
namespace dalraRa.Common
{
    /// <summary>A layer of the focus map kept by its URI (its name in the map).</summary>
    public class LayerReference : dalraRa.ReportTemplates.ILayerReference
    {
        public string Uri { get; set; }

        /// <summary>The layer's name, as a template parameter shows it.</summary>
        [System.Xml.Serialization.XmlIgnore] public string Text { get { return Uri; } set { Uri = value; } }

        [System.Xml.Serialization.XmlIgnore]
        public ESRI.ArcGIS.Carto.IFeatureLayer FeatureLayer
        {
            get
            {
                ESRI.ArcGIS.Framework.IApplication application = UtilitiesDesktop.GetApplication();
                ESRI.ArcGIS.ArcMapUI.IMxDocument document = application == null ? null : application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
                return document == null ? null : Utilities.FindLayerInMapByName(Uri, document.FocusMap) as ESRI.ArcGIS.Carto.IFeatureLayer;
            }
            set { Uri = value == null ? null : value.Name; }
        }

        public ESRI.ArcGIS.Carto.IFeatureLayer GetFeatureLayer() { return FeatureLayer; }
        public ESRI.ArcGIS.Geodatabase.IFeatureClass GetFeatureClass()
        {
            ESRI.ArcGIS.Carto.IFeatureLayer layer = FeatureLayer;
            return layer == null ? null : layer.FeatureClass;
        }
    }
}
namespace dalraRa.Analysis { internal static class NamespaceHolder { } }
namespace esriBA.BABusinessObjects { internal static class NamespaceHolder { } }
namespace TerritoryDesign { internal static class NamespaceHolder { } }
namespace dalraRa.ExtendedTypes { internal static class NamespaceHolder { } }
