// Stand-in for the product's native COM libraries (BAInterfaces): the interfaces and enums the parts call.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace BAInterfaces
{
    /// <summary>The map program as the BA extension sees it.</summary>
    public interface IApplication : ESRI.ArcGIS.Framework.IApplication
    {
    }

    public interface IBA9ComponentInfo
    {
        string Name { get; }
        string Caption { get; }
        string Hint { get; }
    }

    public interface IBAExtension
    {
        /// <summary>The analysis extent, or null for the whole map.</summary>
        IGeometry AnalysisExtent { get; set; }
    }

    public class BAExtensionClass : IBAExtension
    {
        public IGeometry AnalysisExtent { get; set; }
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
    }

    public interface IBAFolder
    {
        string Name { get; }
        string Path { get; }
    }

    public interface IBAFolderItem
    {
        string Name { get; }
        string Comments { get; }
        IPropertySet Parameters { get; }
        IBAFolder Folder { get; }
    }

    public interface IBAMultiLayerItem : IBAFolderItem
    {
        string MainLayerPath { get; }
    }

    public interface IBAReportItem : IBAFolderItem
    {
        string ReportPath { get; }
    }

    public enum tvComboBoxFieldsFilters
    {
        tvfltNone = 0,
        tvAllIntegerFields = 1,
        tvStringFields = 2,
        tvComboFilterStringAndNumeric = 3,
        tvAllNumericFields = 4
    }

    public static class BAResultProperties
    {
        public const string APPEND_LOG_ID = "AppendLogID";
    }
}

namespace BAExceptions
{
    /// <summary>A failure the BA libraries report to the user.</summary>
    public class BAException : System.Exception
    {
        public BAException(string message) : base(message) { }
    }
}
