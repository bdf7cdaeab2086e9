// Stand-in for the product's own .NET framework (dalraRa.ReportingRuntime, ReportingCoreBase, ReportTemplates):
// report metadata kept beside each report, the export formats, and the calls that hand a report to the renderer
// (the Crystal stand-in, which records or writes what it is asked).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using BAInterfaces;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace dalraRa.ReportingRuntime
{
    public enum ReportShellAction { OpenAction = 0, Open = OpenAction }

    /// <summary>What is done with a report once made: the bits of the report name page's ReportCreationActions.</summary>
    [Flags]
    public enum ReportActions
    {
        OpenAfterCreation = 1, PrintAfterCreation = 2, ExportAfterCreation = 4,
        OpenReports = OpenAfterCreation, PrintReports = PrintAfterCreation, SaveReports = ExportAfterCreation,
        StitchReports = 8, OneReport = 0x40, OneReportPerBoundary = 0x80
    }

    [Flags]
    public enum BAReportActions { OPEN = 1, PRINT = 2, EXPORT = 4, SEND_FEEDBACK = 8 }

    /// <summary>The formats a report's data tables are exported in, besides the report itself.</summary>
    public enum ReportDataExportFormats { None = -1, Csv = 0 }

    /// <summary>An export format: its index, name shown and file extension.</summary>
    public class ExportFormatDescription
    {
        public int num;
        public string DisplayName { get; set; }
        public string Extension { get; set; }
        public string FileExtenstion { get { return Extension; } }
        /// <summary>The renderer's export format.</summary>
        public CRAXDRT.CRExportFormatType crxFormat { get; set; }
        public override string ToString() { return DisplayName; }
    }

    public class ReportInfo
    {
        public string Title { get; set; }
        public string TemplateName { get; set; }
        public string FileName { get; set; }
        /// <summary>Whether the online service made the report (it is then only viewed).</summary>
        public bool FromOnline { get; set; }
    }

    public class SubItemInfo
    {
        public esriBAExtType Type { get; set; }
        public string FileName { get; set; }
    }

    public class SubItemInfoCollection : List<SubItemInfo>
    {
        public SubItemInfo get_item(int index) { return this[index]; }
    }

    public interface IReportMetadata
    {
        string SubTitle { get; }
        ReportInfo Report { get; }
        SubItemInfoCollection SubItemInfos { get; }
        /// <summary>The report's data tables (files of its folder).</summary>
        IReportTableInfos Tables { get; }
    }

    public interface IReportTableInfo
    {
        string FileName { get; }
    }

    public interface IReportTableInfos
    {
        int Count { get; }
        IReportTableInfo get_item(int index);
    }

    public class ReportTableFile : IReportTableInfo
    {
        public string FileName { get; set; }
    }

    public class ReportTableFileCollection : List<ReportTableFile>, IReportTableInfos
    {
        public IReportTableInfo get_item(int index) { return this[index]; }
    }

    /// <summary>What a report folder holds, kept in its ReportMetadata.xml.</summary>
    public class ReportMetadata : IReportMetadata
    {
        public const string FILE_NAME = "ReportMetadata.xml";

        public ReportMetadata()
        {
            Report = new ReportInfo();
            SubItemInfos = new SubItemInfoCollection();
            ExportedReports = new List<string>();
        }

        public string SubTitle { get; set; }
        public ReportInfo Report { get; set; }
        public SubItemInfoCollection SubItemInfos { get; set; }
        public ReportTableFileCollection DataTables { get; set; } = new ReportTableFileCollection();
        IReportTableInfos IReportMetadata.Tables { get { return DataTables; } }
        /// <summary>The report's files in other formats.</summary>
        public List<string> ExportedReports { get; set; }

        public static ReportMetadata DeserializeFromFile(string path)
        {
            using (Stream s = File.OpenRead(path))
                return (ReportMetadata)new XmlSerializer(typeof(ReportMetadata)).Deserialize(s);
        }

        public static ReportMetadata Deserialize(string folder)
        {
            return DeserializeFromFile(Path.Combine(folder, FILE_NAME));
        }

        public void Serialize(string folder)
        {
            using (Stream s = File.Create(Path.Combine(folder, FILE_NAME)))
                new XmlSerializer(typeof(ReportMetadata)).Serialize(s, this);
        }
    }

    /// <summary>The template a report is made from, as its folder's template.xml describes it.</summary>
    public class ReportTemplateMetadata : SessionParameters
    {
        public const string FILE_NAME = "template.xml";

        public ReportTemplateMetadata() { Parameters = new ESRI.ArcGIS.esriSystem.PropertySetClass(); }

        /// <summary>The template's wizard parameters (Parameters), as its template.xml keeps them.</summary>
        [XmlAnyElement("Parameters")]
        public System.Xml.XmlElement ParametersElement
        {
            get
            {
                var document = new System.Xml.XmlDocument();
                document.Load(dalraRa.Repository.BAFolderItem.ParametersXml(Parameters).CreateReader());
                return document.DocumentElement;
            }
            set { dalraRa.Repository.BAFolderItem.ReadParameters(System.Xml.Linq.XElement.Parse(value.OuterXml), Parameters); }
        }

        /// <summary>Where the template's map goes in the report.</summary>
        public class MapInfoSettings
        {
            /// <summary>Whether the report holds a map of the boundary.</summary>
            public bool Insert { get; set; }
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        /// <summary>"Fusion" for a template of the Fusion report engine, else "Custom".</summary>
        public string Type { get; set; }
        public MapInfoSettings MapInfo { get; set; } = new MapInfoSettings();
        public string ExcelMacros { get; set; }
        public string ExcelMacrosFunctionName { get; set; }

        /// <summary>A data table of the report and its fields.</summary>
        public class ReportTableInfo
        {
            public class FieldInfo
            {
                public string ProgName { get; set; }
                public string Alias { get; set; }
            }

            public string Name { get; set; }
            public List<FieldInfo> Fields { get; set; } = new List<FieldInfo>();
        }

        public List<ReportTableInfo> DataTableInfos { get; set; } = new List<ReportTableInfo>();

        /// <summary>Whether the template serves a special report only.</summary>
        public bool IsSpecial { get; set; }
        public esriBAReportTemplateVersion Version { get; set; } = esriBAReportTemplateVersion.esriBAReportTemplateVersion3x;
        /// <summary>The BA data layer (.bds) a 3.x template is edited with.</summary>
        public string BdsFileName { get; set; }
        /// <summary>The logo the template shows (a file of its folder).</summary>
        public string LogoFileName { get; set; }
        /// <summary>The template's folder, where it was read from.</summary>
        [XmlIgnore] public string FolderPath { get; private set; }
        [XmlIgnore] public TemplateInfoView TemplateInfo { get { return new TemplateInfoView(this); } }

        /// <summary>The template as the template manager sees it: its title, kind ("Summary" is a summary pattern,
        /// "Fusion" a template of the Fusion engine, else custom) and version, whether it is special, and its data layer.</summary>
        public class TemplateInfoView
        {
            private readonly ReportTemplateMetadata m_owner;
            internal TemplateInfoView(ReportTemplateMetadata owner) { m_owner = owner; }

            public string Title { get { return m_owner.Title; } set { m_owner.Title = value; } }
            public bool IsSpecial { get { return m_owner.IsSpecial; } }
            public esriBAReportTemplateVersion Version { get { return m_owner.Version; } }
            public string BdsFileName { get { return m_owner.BdsFileName; } set { m_owner.BdsFileName = value; } }
            public string LogoFileName { get { return m_owner.LogoFileName ?? ""; } }
            public esriBAReportTemplateType Type
            {
                get
                {
                    return m_owner.Type == "Summary" ? esriBAReportTemplateType.esriSummaryType
                        : m_owner.Type == "Fusion" ? esriBAReportTemplateType.esriBAReportTemplateStandard : esriBAReportTemplateType.esriBAReportTemplateCustom;
                }
            }
        }

        /// <summary>The description in the template's folder, or null where it has none.</summary>
        public static ReportTemplateMetadata Load(string folder)
        {
            string file = Path.Combine(folder, FILE_NAME);
            if (!File.Exists(file))
                return null;
            using (Stream s = File.OpenRead(file))
            {
                var metadata = (ReportTemplateMetadata)new XmlSerializer(typeof(ReportTemplateMetadata)).Deserialize(s);
                metadata.FolderPath = folder;
                return metadata;
            }
        }

        public void Serialize(string folder)
        {
            using (Stream s = File.Create(Path.Combine(folder, FILE_NAME)))
                new XmlSerializer(typeof(ReportTemplateMetadata)).Serialize(s, this);
        }
    }

    public static class TemplateProperties
    {
        /// <summary>Whether the portal template reports on the given level of geography: it must name it among its keywords.</summary>
        public static bool IsHierarchySupported(dalraRa.Common.GEClient.CountryInfo country, dalraRa.Common.GEClient.GEHierarchy hierarchy,
            dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection.UserItem item)
        {
            return item.typeKeywords != null && hierarchy != null && item.typeKeywords.Contains(hierarchy.id);
        }
    }

    /// <summary>The data of a made report, read back from its folder.</summary>
    public class DesktopReportDataSource
    {
        private string m_folder;

        public void Load(dalraRa.ReportingCoreBase.FileBasedFileContainer container) { m_folder = container.Folder; }

        /// <summary>The variables of the BA data set a report can show: each one's name and alias.</summary>
        public static IEnumerable<KeyValuePair<string, string>> DatasetReportVariables
        {
            get { return DataCollectionHelper.GetVariables().Select(v => new KeyValuePair<string, string>(v.Name, v.Alias)).ToList(); }
        }

        /// <summary>The report's data tables the template describes, as tables (CSV files of the report's folder).</summary>
        public IEnumerable<ESRI.ArcGIS.Geodatabase.ITable> SaveITables(ReportTemplateMetadata metadata, string reportPath, bool overwrite)
        {
            return metadata.DataTableInfos.Select(t => Path.Combine(m_folder, t.Name + ".csv")).Where(File.Exists)
                .Select(f => (ESRI.ArcGIS.Geodatabase.ITable)DBUtilitiesDesktop.OpenFeatureClass(f)).ToList();
        }
    }

    /// <summary>A report's data tables, to be joined to its boundary layer, and their fields' aliases.</summary>
    public class ReportDataForAppending
    {
        public ReportDataForAppending(IEnumerable<ESRI.ArcGIS.Geodatabase.ITable> tables, IDictionary<string, string> name2Alias)
        {
            Tables = tables;
            Name2Alias = name2Alias;
        }

        public IEnumerable<ESRI.ArcGIS.Geodatabase.ITable> Tables { get; private set; }
        public IDictionary<string, string> Name2Alias { get; private set; }
    }

    /// <summary>The standard geography levels a layer was made from.</summary>
    public class StdGeoLevelsMd
    {
        public bool IsLocal { get; set; }
        public string DSLayerID { get; set; }
        public string MetadataVersion { get; set; }
    }

    /// <summary>A report template of the online service.</summary>
    public class ReportTemplateInfo
    {
        public string Dataset { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }

    /// <summary>The report templates of the online service (GeoEnrichment) and of the portal, named "*name".</summary>
    public static class OnlineReportsBuilder
    {
        public static bool IsOnlineTemplateName(string name)
        {
            return name != null && name.StartsWith("*");
        }

        /// <summary>The formats of a standard online template: none are known without signing in.</summary>
        public static bool TryGetAvailableFormatsForStdTemplate(string name, out string[] formats)
        {
            formats = null;
            return false;
        }

        /// <summary>The formats of a portal template among those listed: the formats its item names.</summary>
        public static string[] GetAvailableFormatsForPortalTemplate(string name, IList<dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection.UserItem> portalTemplates)
        {
            dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection.UserItem item = portalTemplates == null ? null
                : portalTemplates.FirstOrDefault(t => GetFullOnlineTemplateName(t) == name);
            return item == null || item.typeKeywords == null ? new string[0] : item.typeKeywords;
        }

        public static string GetFullOnlineTemplateName(dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection.UserItem item)
        {
            return "*" + item.id;
        }

        public static string GetFullOnlineTemplateName(ReportTemplateInfo info)
        {
            return "*" + info.Dataset + "/" + info.Name;
        }
    }

    /// <summary>A boundary (trade area, ring…) a report describes.</summary>
    public interface IBoundaryInfo
    {
        string Name { get; }
    }

    public class BoundaryInfoCollection : List<IBoundaryInfo>
    {
    }

    /// <summary>The data gathered for one boundary.</summary>
    public class BoundaryData
    {
        public string AreaID { get; set; }
    }

    /// <summary>A report template holds macros that the security settings refuse.</summary>
    public class MacrosSecurityException : BAException
    {
        public MacrosSecurityException(string message) : base(message) { }
    }

    public class ReportFrameworkUtilities
    {
        /// <summary>The resolution (dpi) an image format is exported at: the screen's.</summary>
        public static double GetFormatResolution(string format) { return 96d; }

        private static readonly ExportFormatDescription[] Formats =
        {
            new ExportFormatDescription { num = 0, DisplayName = "Adobe Acrobat (PDF)", Extension = ".pdf", crxFormat = CRAXDRT.CRExportFormatType.crEFTPortableDocFormat },
            new ExportFormatDescription { num = 1, DisplayName = "Microsoft Excel (XLS)", Extension = ".xls", crxFormat = CRAXDRT.CRExportFormatType.crEFTExcel97 },
            new ExportFormatDescription { num = 2, DisplayName = "Microsoft Word (DOC)", Extension = ".doc", crxFormat = CRAXDRT.CRExportFormatType.crEFTWordForWindows },
            new ExportFormatDescription { num = 3, DisplayName = "Rich Text Format (RTF)", Extension = ".rtf", crxFormat = CRAXDRT.CRExportFormatType.crEFTRichText }
        };

        public static readonly int SUPPORTED_FORMATS_COUNT = Formats.Length;

        /// <summary>Whether the template pickers list the online service's templates: not without signing in.</summary>
        public static bool LoadOnlineReports { get { return AGOUtilities.SignedInWithOrganizationalAccount; } }

        /// <summary>The names of the repository's report templates for a data layer (the "Custom" ones: the Fusion
        /// and business templates are listed apart).</summary>
        public static string[] GetReportTemplates(string dataLayerPath)
        {
            return dalraRa.Repository.BA9RepositoryUtilities.GetReportTemplates("Custom");
        }

        /// <summary>Whether the template keeps its data in personal geodatabase tables: a template folder holding an .mdb.</summary>
        public static bool HasMdbTables(string template)
        {
            return Directory.Exists(template) && Directory.GetFiles(template, "*.mdb").Length > 0;
        }

        /// <summary>The major version of the program registered under the ProgID; 0 when it is not installed (no Office here).</summary>
        public static int GetVersionByProgID(string progID)
        {
            return 0;
        }

        /// <summary>The standard geography levels a layer's metadata describes, or null for a layer that is not one.</summary>
        public static StdGeoLevelsMd GetStdGeoMetadata(ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass)
        {
            return null;
        }

        /// <summary>Whether the feature class is the BA data layer (its metadata says so).</summary>
        public static bool FeatureClassIsStandardBDS(ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass)
        {
            ESRI.ArcGIS.Geodatabase.IMetadata md = featureClass as ESRI.ArcGIS.Geodatabase.IMetadata;
            return md != null && Utilities.IsLayerBDS(new FeatureLayerClass { FeatureClass = featureClass });
        }

        /// <summary>The fields named, as the demographic calculation takes them (their names).</summary>
        public static object FieldNames2Fields(System.Collections.ArrayList names)
        {
            return names.Cast<object>().Select(n => n.ToString()).ToArray();
        }

        public static bool CheckBoundariesInExtent(ESRI.ArcGIS.Geodatabase.IDataset dataset, bool selectedOnly, ESRI.ArcGIS.Geometry.IGeometry extent, bool useAnalysisExtent)
        {
            return DatasetUtilities.CheckBoundariesInExtent(dataset, selectedOnly, extent, useAnalysisExtent);
        }

        /// <summary>Whether the dataset has features in the extent; count is how many (the selected ones, if asked).</summary>
        public static bool CheckBoundariesInExtent(ESRI.ArcGIS.Geodatabase.IDataset dataset, bool selectedOnly, ESRI.ArcGIS.Geometry.IGeometry extent, bool useAnalysisExtent, out int count)
        {
            count = DatasetUtilities.CountBoundariesInExtent(dataset, selectedOnly, extent, useAnalysisExtent);
            return count > 0;
        }

        protected ReportFrameworkUtilities() { }

        public static ExportFormatDescription IndexToFormat(int index)
        {
            return Formats[index];
        }

        public static bool IsMDBPath(string path)
        {
            return path != null && path.IndexOf(".mdb", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static CRAXDRT.Application CreateCrystalApplication()
        {
            return new CRAXDRT.Application();
        }

        /// <summary>Exports the report in the format (an index of IndexToFormat) to the path: a file, or a folder
        /// that gets the report's name; no path exports beside the report.</summary>
        public static void ExportReport(string reportFileName, string path, int format, IntPtr hWnd)
        {
            ExportReport(reportFileName, path, format, hWnd, false);
        }

        /// <summary>Exports the report; the template's Excel macros apply to Excel exports only, which the renderer stand-in does not run.</summary>
        public static void ExportReport(string reportFileName, string path, int format, IntPtr hWnd, string excelMacros, string excelMacrosFunctionName)
        {
            ExportReport(reportFileName, path, format, hWnd, false);
        }

        /// <summary>Exports the report to the file named (else to the path).</summary>
        public static void ExportReport(string reportFileName, string path, int format, IntPtr hWnd, string excelMacros, string excelMacrosFunctionName, string outputFileName)
        {
            ExportReport(reportFileName, outputFileName ?? path, format, hWnd, false);
        }

        public static void ExportReport(string reportFileName, string path, int format, IntPtr hWnd, string excelMacros, string excelMacrosFunctionName, object options, bool silent)
        {
            ExportReport(reportFileName, path, format, hWnd, silent);
        }

        /// <summary>The BA data layer files (.bds) of that name in the repository's data folder.</summary>
        public static IEnumerable<string> FindBds(string fileName)
        {
            string data = Path.Combine(dalraRa.Repository.BARepository.Default.Root, "Data");
            return Directory.Exists(data) ? Directory.EnumerateFiles(data, fileName, SearchOption.AllDirectories) : Enumerable.Empty<string>();
        }

        /// <summary>The description of the repository's template of that name, or null.</summary>
        public static ReportTemplateMetadata FindReportTemplateMetadata(string templateName)
        {
            return ReportTemplateMetadata.Load(Path.Combine(Utilities.GetReportTemplatesFolderPath(), templateName ?? ""));
        }

        /// <summary>Writes the report's data beside its export, in the format asked for (none: nothing).</summary>
        public static void ExportReportData(ReportMetadata metadata, string report, ReportDataExportFormats format, string exportPath)
        {
            if (format == ReportDataExportFormats.None)
                return;
            string folder = string.IsNullOrEmpty(exportPath) ? report : Directory.Exists(exportPath) ? exportPath : Path.GetDirectoryName(exportPath);
            File.WriteAllLines(Path.Combine(folder, Path.GetFileName(report) + ".csv"),
                new[] { "Title,Template", "\"" + metadata.Report.Title + "\",\"" + metadata.Report.TemplateName + "\"" });
        }

        public static void ExportReport(string reportFileName, string path, int format, IntPtr hWnd, bool silent)
        {
            ExportFormatDescription f = IndexToFormat(format);
            string target = string.IsNullOrEmpty(path) ? Path.ChangeExtension(reportFileName, f.Extension)
                : Directory.Exists(path) ? Path.Combine(path, Path.GetFileNameWithoutExtension(reportFileName) + f.Extension)
                : path;
            CRAXDRT.Report report = (CRAXDRT.Report)CreateCrystalApplication().OpenReport(reportFileName, CRAXDRT.CROpenReportMethod.crOpenReportByTempCopy);
            report.Export(target, f.DisplayName);
        }

        /// <summary>The active project's reports folder.</summary>
        public static string GetReportFolderPath()
        {
            return Utilities.GetBAExtension().ActiveProject.ReportsFolder.Path;
        }

        /// <summary>Deletes the named report from the active project's reports folder.</summary>
        public static void DeleteReport(string name, object application)
        {
            string folder = Path.Combine(Utilities.GetBAExtension().ActiveProject.ReportsFolder.Path, name);
            if (!string.IsNullOrEmpty(name) && Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        public static void OpenReportFileExactly(string fileName)
        {
            StandInLog.Add("Opened " + fileName);
        }

        /// <summary>Opens each file the report was exported to.</summary>
        public static bool OpenReportFile(ReportMetadata metadata)
        {
            foreach (string f in metadata.ExportedReports)
                OpenReportFileExactly(f);
            return metadata.ExportedReports.Count > 0;
        }

        /// <summary>Has the renderer draw the map images of a report's boundaries.</summary>
        public static void CreateReportImages(IPageLayout pageLayout, IMap map, BoundaryInfoCollection boundaries, IReportMetadata reportMeta,
            ReportTemplateMetadata templateMeta, BoundaryData[] data, IGeometry analysisExtent)
        {
            StandInLog.Add("Renderer: drew map images of " + boundaries.Count + " boundaries");
        }
    }

    /// <summary>Asks where and how reports are exported and printed, and which data layer they use.</summary>
    public class AdvancedOptionsDlg : Form
    {
        private readonly TextBox m_exportPath = new TextBox { Location = new System.Drawing.Point(12, 28), Width = 300 };
        private readonly ComboBox m_format = new ComboBox { Location = new System.Drawing.Point(12, 76), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox m_printer = new TextBox { Location = new System.Drawing.Point(12, 124), Width = 300 };
        private readonly NumericUpDown m_copies = new NumericUpDown { Location = new System.Drawing.Point(12, 170), Minimum = 1, Maximum = 99 };
        private readonly CheckBox m_collate = new CheckBox { Location = new System.Drawing.Point(120, 170), Text = "Collate" };

        public AdvancedOptionsDlg()
        {
            Text = "Report options";
            ClientSize = new System.Drawing.Size(324, 240);
            for (int i = 0; i < ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT; i++)
                m_format.Items.Add(ReportFrameworkUtilities.IndexToFormat(i));
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(237, 206) };
            Controls.AddRange(new Control[] { new Label { Text = "Export to:", Location = new System.Drawing.Point(12, 8) }, m_exportPath,
                new Label { Text = "Export format:", Location = new System.Drawing.Point(12, 56) }, m_format,
                new Label { Text = "Printer:", Location = new System.Drawing.Point(12, 104) }, m_printer, m_copies, m_collate, ok });
            AcceptButton = ok;
        }

        public IApplication Application { get; set; }
        public string DataLayerName { get; set; }
        public bool EnableDataLayerControls { get; set; }
        /// <summary>The format the report data are exported in (-1: none).</summary>
        public int ExportDataFormat { get; set; }
        public string ExportPath { get { return m_exportPath.Text; } set { m_exportPath.Text = value; } }
        public int ExportFormat { get { return Math.Max(0, m_format.SelectedIndex); } set { m_format.SelectedIndex = value; } }
        public string PrinterName { get { return m_printer.Text; } set { m_printer.Text = value; } }
        public bool CollateCopies { get { return m_collate.Checked; } set { m_collate.Checked = value; } }
        public short NumberOfCopies { get { return (short)m_copies.Value; } set { m_copies.Value = Math.Max((short)1, value); } }

        /// <summary>The map layer named DataLayerName, if any.</summary>
        public IFeatureLayer DataLayer
        {
            get
            {
                ESRI.ArcGIS.ArcMapUI.IMxDocument doc = Application == null ? null : Application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
                if (doc == null)
                    return null;
                return Enumerable.Range(0, doc.FocusMap.LayerCount).Select(doc.FocusMap.get_Layer).OfType<IFeatureLayer>().FirstOrDefault(l => l.Name == DataLayerName);
            }
        }
    }
}

namespace dalraRa.ReportingRuntime
{
    /// <summary>Asks where the BA data layer file a template was made with is now.</summary>
    public static class LocateBdsFileForm
    {
        public static DialogResult Show(ref string fileName)
        {
            using (var dialog = new OpenFileDialog { Filter = "BA data layer (*.bds)|*.bds", FileName = fileName ?? "" })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    fileName = dialog.FileName;
                return result;
            }
        }
    }
}

namespace dalraRa.ReportingCoreBase
{
    public enum SectionType { SecText = 0, SecTable = 1, SecMap = 2, Normal = SecText }

    public class ReportTable
    {
        public int ColumnCount { get; set; }
    }

    public class Section
    {
        public SectionType Type { get; set; }
        public ReportTable Table { get; set; }
    }

    /// <summary>A report template's layout: its sections (a table section gives its column count) read from the
    /// template's folder; the stand-in templates describe none.</summary>
    public class ReportTemplate
    {
        public List<Section> Sections { get; } = new List<Section>();

        public void Load(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path))
                throw new FileNotFoundException("No report template", path);
        }
    }
}

namespace dalraRa.ReportTemplates
{
    public class SearchParameters
    {
    }

    /// <summary>The portal's client: listing its shared templates needs a signed-in account.</summary>
    public class PortalConnection
    {
        public System.Threading.Tasks.Task<IList<dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection.UserItem>> GetSharedReportTemplatesAsync(SearchParameters parameters)
        {
            throw new InvalidOperationException("Not signed in to the portal.");
        }
    }
}

namespace dalraRa.ReportingRuntime
{
    /// <summary>A report format: its names, the extension the reports give it, its export index and whether it stitches.</summary>
    public class FormatDescription
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string HtmlExtType { get; set; }
        public int Index { get; set; }
        public bool SupportStitching { get; set; }
    }

    public static class ReportFormatDescriptions
    {
        public static readonly FormatDescription[] SupportedFormats =
        {
            new FormatDescription { Name = "Adobe PDF", HtmlExtType = "pdf" },
            new FormatDescription { Name = "Microsoft Excel", HtmlExtType = "xlsx" },
            new FormatDescription { Name = "Microsoft Excel (single sheet)", HtmlExtType = "s.xlsx" },
            new FormatDescription { Name = "Web page", HtmlExtType = "html" }
        };
    }
}
