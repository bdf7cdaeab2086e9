// Stand-in for the product's own .NET framework (dalraRa.ReportTemplates): the report editor's connection and the
// services it asks of the program hosting it. The editor itself (a WPF program) is not rebuilt; the desktop
// services that have no local data (scripts, preview, the portal's sharing) do nothing.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using dalraRa.Common.GEClient;
using dalraRa.ReportingCoreBase;

namespace dalraRa.ReportTemplates
{
    public enum ScriptLanguage { JavaScript, Python }

    public interface IRepositoryService
    {
        Task<IEnumerable<TemplateHeader>> GetRunnableTemplates(CancellationToken? cancellationToken = null);
        Task<TemplateId> GetDefaultTemplate(CancellationToken? cancellationToken = null);
        Task<IEnumerable<TemplateHeader>> GetEditableTemplates(CancellationToken? cancellationToken = null);
        Task<FileContainerHandle> CreateTemplate(TemplateId id, CancellationToken? cancellationToken = null);
        Task<FileContainerHandle> OpenTemplate(TemplateId id, CancellationToken? cancellationToken = null);
        Task<IEnumerable<TemplateHeader>> GetEditableDCs(CancellationToken? cancellationToken = null);
        Task<FileContainerHandle> OpenDC(TemplateId id, CancellationToken? cancellationToken = null);
        Task<FileContainerHandle> CreateDC(TemplateId id, CancellationToken? cancellationToken = null);
        Task<bool> TemplateExists(TemplateId id, CancellationToken? cancellationToken = null);
        Task<string> BackupTemplate(FileContainer directory, CancellationToken? cancellationToken = null);
        bool OpenPackDialog(IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName);
        bool SavePackDialog(IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName);
        Task<FileContainerHandle> OpenBlankTemplate(CancellationToken? cancellationToken = null);
    }

    public interface IVariablesService
    {
        Task<IEnumerable<KeyValuePair<string, string>>> GetReportVariables(CancellationToken? cancellationToken = null);
    }

    public enum BDSVariableType { Double, Integer, String }

    /// <summary>A variable of the BA data a template can show.</summary>
    public interface IBDSVariable
    {
        string Name { get; }
        string Alias { get; }
    }

    public interface IDataCollectionsService
    {
        Task<IEnumerable<IBDSVariable>> GetVariablesAsync();
        string GetDefaultCountryName();
    }

    public interface IPreviewService { }
    public interface ISharingService { }
    public interface IScriptService { }
    public interface IBdsService { }

    /// <summary>What the report editor is connected to and the services it asks for.</summary>
    public abstract class ReportEditorConnection
    {
        public enum ReportEditorMode { Desktop, ConnectedToDataset }

        public abstract ReportEditorMode Mode { get; }
        public abstract IRepositoryService GetRepositoryService();
        public abstract IScriptService GetScriptService(ScriptLanguage scriptLanguage);
        public abstract IVariablesService GetVariablesService();
        public abstract IBdsService GetBdsService();
        public abstract IPreviewService GetPreviewService();
        public abstract void Shutdown(bool shutdownArcObjects);
        public abstract ISharingService GetSharingService();
        public abstract IDataCollectionsService GetDataCollectionsService();
    }

    public interface IReportEditorConnectionFactory
    {
        ReportEditorConnection CreateConnection(ReportEditorConnection.ReportEditorMode mode);
    }

    public class DesktopPreviewService : IPreviewService { }

    /// <summary>Runs a template's scripts: the script engine is not rebuilt.</summary>
    public class ScriptServiceDesktop : IScriptService
    {
        public ScriptServiceDesktop(string language) { Language = language; }
        public string Language { get; private set; }
        public static string ConvertLangEnum(ScriptLanguage language) { return language.ToString(); }
    }

    /// <summary>The templates of the online data set, copied to a local folder: needs a signed-in account, so it is never made here.</summary>
    public class ServerRepositoryService : IRepositoryService
    {
        public ServerRepositoryService(string folder, string tempPath, CountryInfo country, GEHierarchy hierarchy)
        {
            throw new InvalidOperationException("Not signed in to ArcGIS Online.");
        }

        public Task<IEnumerable<TemplateHeader>> GetRunnableTemplates(CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<TemplateId> GetDefaultTemplate(CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<IEnumerable<TemplateHeader>> GetEditableTemplates(CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<FileContainerHandle> CreateTemplate(TemplateId id, CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<FileContainerHandle> OpenTemplate(TemplateId id, CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<IEnumerable<TemplateHeader>> GetEditableDCs(CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<FileContainerHandle> OpenDC(TemplateId id, CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<FileContainerHandle> CreateDC(TemplateId id, CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<bool> TemplateExists(TemplateId id, CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public Task<string> BackupTemplate(FileContainer directory, CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
        public bool OpenPackDialog(IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName) { throw new NotSupportedException(); }
        public bool SavePackDialog(IntPtr hwndOwner, out FileContainerHandle dirHandle, out string fileName) { throw new NotSupportedException(); }
        public Task<FileContainerHandle> OpenBlankTemplate(CancellationToken? cancellationToken = null) { throw new NotSupportedException(); }
    }

    /// <summary>Shares templates on the portal: needs a signed-in account.</summary>
    public class PortalSharingService : ISharingService
    {
        public PortalSharingService(string tempPath, GEHierarchy hierarchy)
        {
            throw new InvalidOperationException("Not signed in to ArcGIS Online.");
        }
    }

    /// <summary>Asks whether the editor works on the desktop or online (WPF: compiled, never run here).</summary>
    public class ReportEditorModeSelector : System.Windows.Window
    {
        public bool OnlineMode { get; set; }
    }
}

namespace dalraRa.ReportTemplates
{
    /// <summary>A variable of the BA data as the report editor lists it.</summary>
    public class BDSVariable : IBDSVariable
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Category { get; set; }
        public int DefaultDecimalPlaces { get; set; }
        public BDSVariableType Type { get; set; }
        public double IndexBaseValue { get; set; }
        public bool IsIndexable { get; set; }
        public string FieldName { get; set; }
        public string Derivative { get; set; }
        public string PercentageField { get; set; }
    }

    public static class TypeConvert
    {
        /// <summary>The editor's type of a field of that .NET type.</summary>
        public static BDSVariableType GetBDSType(Type type)
        {
            return type == typeof(string) ? BDSVariableType.String : type == typeof(int) || type == typeof(short) ? BDSVariableType.Integer : BDSVariableType.Double;
        }

        /// <summary>The .NET type of a field's values.</summary>
        public static Type GetDataType(this ESRI.ArcGIS.Geodatabase.esriFieldType type)
        {
            switch (type)
            {
                case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeString: return typeof(string);
                case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeInteger: return typeof(int);
                case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSmallInteger: return typeof(short);
                default: return typeof(double);
            }
        }
    }
}
