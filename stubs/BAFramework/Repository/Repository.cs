// Stand-in for the product's own .NET framework (dalraRa.Repository): BA projects kept on disk. The repository is
// a folder with one folder per project; a project holds folders of items, and an item is a file in one of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Linq;
using BAInterfaces;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;

namespace dalraRa.Repository
{
    public class BARepository : IBARepository
    {
        private static BARepository s_default;

        public BARepository(string root)
        {
            Root = root;
            Directory.CreateDirectory(root);
        }

        /// <summary>The repository in use: the folder BA_REPOSITORY names, else "BA Projects" in the user's documents.</summary>
        public static BARepository Default
        {
            get
            {
                if (s_default == null)
                {
                    string root = Environment.GetEnvironmentVariable("BA_REPOSITORY");
                    if (string.IsNullOrEmpty(root))
                        root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BA Projects");
                    s_default = new BARepository(root);
                }
                return s_default;
            }
            set { s_default = value; }
        }

        public string Root { get; private set; }

        /// <summary>The user's BA folder, under which a report extension keeps its own templates: the repository's.</summary>
        public static string HomePath { get { return Default.Root; } }

        /// <summary>The report templates shared by all projects; its items have the active project, the one the pages
        /// that list them work in.</summary>
        public BAFolder ReportTemplatesFolder
        {
            get { return new BAReportTemplatesFolder(Root, GetProject(dalraRa.Common.Utilities.GetProjectProperty())); }
        }

        IBAProject IBARepository.GetProject(string name) { return GetProject(name); }
        IBAReportTemplatesFolder IBARepository.ReportTemplatesFolder { get { return ReportTemplatesFolder; } }

        public IArray GetProjectsNames()
        {
            IArray names = new ArrayClass();
            foreach (string d in Directory.GetDirectories(Root).OrderBy(d => d))
                names.Add(Path.GetFileName(d));
            return names;
        }

        /// <summary>The named project, made on first use.</summary>
        public BAProject GetProject(string name)
        {
            if (string.IsNullOrEmpty(name))
                name = "Default Project";
            return new BAProject(this, name);
        }
    }

    public class BAProject : IBAProject
    {
        internal BAProject(BARepository repository, string name)
        {
            Name = name;
            Path = System.IO.Path.Combine(repository.Root, name);
            Directory.CreateDirectory(Path);
        }

        public string Name { get; private set; }
        public string ProjectName { get { return Name; } }
        public string Path { get; private set; }

        public BAFolder GetFolder(string name)
        {
            return new BAFolder(this, name);
        }

        public IBAReportsFolder ReportsFolder { get { return new BAFolder(this, "Reports", (f, p) => new BAReportItem(f, p)); } }
        public IBAFolder AnalysesFolder { get { return new BAFolder(this, "Analyses", (f, p) => new BAMultiLayerItem(f, p)); } }
        public IBAFolder TradeAreasFolder { get { return new BAFolder(this, "Trade Areas", (f, p) => new BAMultiLayerItem(f, p)); } }
        public BAFolder SmartVariablesFolder { get { return new BAFolder(this, "Smart Variables", (f, p) => new BASmartVariablesItem(f, p)); } }

        /// <summary>The project's folder for temporary files.</summary>
        public IBATemporaryFolder TemporaryFolder { get { return new TempFolder(GetFolder("Temp")); } }

        private class TempFolder : IBATemporaryFolder
        {
            private readonly BAFolder m_folder;
            public TempFolder(BAFolder folder) { m_folder = folder; }

            public string CreateTemporarySubFolder()
            {
                string path = System.IO.Path.Combine(m_folder.Path, Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public IBAFolder SegmentationAnalysesFolder { get { return GetFolder("Segmentation"); } }

        /// <summary>The batch tasks: files of the project's "Tasks" folder.</summary>
        public IBADeferredTasksStorage DeferredTasksStorage { get { return new TasksStorage(GetFolder("Tasks")); } }

        private class TasksStorage : IBADeferredTasksStorage
        {
            private readonly BAFolder m_folder;
            public TasksStorage(BAFolder folder) { m_folder = folder; }
            public bool ItemExists(string name) { return m_folder.Children.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class BAFolder : IBAReportsFolder, IBAReportTemplatesFolder
    {
        private readonly Func<BAFolder, string, BAFolderItem> m_createItem = (f, p) => new BAFolderItem(f, p);

        public BAFolder(BAProject project, string name) : this(project.Path, name, project) { }

        /// <summary>A project folder whose items are made by <paramref name="createItem"/> from their paths.</summary>
        public BAFolder(BAProject project, string name, Func<BAFolder, string, BAFolderItem> createItem) : this(project.Path, name, project)
        {
            m_createItem = createItem;
        }

        internal BAFolder(string parent, string name, BAProject project, Func<BAFolder, string, BAFolderItem> createItem)
            : this(parent, name, project)
        {
            m_createItem = createItem;
        }

        internal BAFolder(string parent, string name, BAProject project)
        {
            Project = project;
            Name = name;
            Path = System.IO.Path.Combine(parent, name);
            Directory.CreateDirectory(Path);
        }

        public BAProject Project { get; private set; }
        public string Name { get; private set; }
        public string Path { get; private set; }

        /// <summary>Makes an item of the folder (its folder and item.xml) with the given comments.</summary>
        public BAFolderItem CreateItem(string name, string comments)
        {
            BAFolderItem item = m_createItem(this, System.IO.Path.Combine(Path, name));
            item.Comments = comments;
            item.Save();
            return item;
        }

        public bool ItemExists(string name, string type) { return GetItem(name, type) != null; }

        public void DeleteItem(string name, string type)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else if (File.Exists(path))
                File.Delete(path);
        }

        IBAFolderItem IBAFolder.CreateItem(string name, string type) { return CreateItem(name, ""); }

        public IArray GetItemsNames(object filter)
        {
            IArray names = new ArrayClass();
            foreach (BAFolderItem item in Children)
                names.Add(item.Name);
            return names;
        }

        public IBAFolderItem GetItem(string name, string type)
        {
            string path = System.IO.Path.Combine(Path, name);
            return File.Exists(path) || Directory.Exists(path) ? m_createItem(this, path) : null;
        }

        public IEnumerable<BAFolderItem> Children
        {
            get
            {
                return Directory.GetFileSystemEntries(Path).OrderBy(p => p)
                    .Select(p => m_createItem(this, p));
            }
        }
    }

    /// <summary>An item of a project folder: a file, or a folder holding the item's files and its item.xml
    /// (comments, category and the wizard parameters it was made with).</summary>
    /// <summary>An object of the catalog at a path.</summary>
    public abstract class BA9GxObject
    {
        public abstract string FullPath { get; }
    }

    public class BAFolderItem : BA9GxObject, IBAFolderItem, IGxObject, IBACategorizedItem, IBAPersistentItem
    {
        public override string FullPath { get { return FullName; } }

        public const string ITEM_FILE = "item.xml";

        public BAFolderItem(BAFolder folder, string path)
        {
            ParentFolder = folder;
            FullName = path;
            Parameters = new PropertySetClass();
            string itemFile = System.IO.Path.Combine(path, ITEM_FILE);
            if (File.Exists(itemFile))
                Load(itemFile);
        }

        public BAFolder ParentFolder { get; private set; }
        public IBAFolder Folder { get { return ParentFolder; } }
        public BAProject Project { get { return ParentFolder == null ? null : ParentFolder.Project; } }
        public BAProject Parent { get { return Project; } }
        public string FullName { get; private set; }
        /// <summary>The item's name; setting it moves the item's file or folder to the new name.</summary>
        public string Name
        {
            get { return Path.GetFileName(FullName.TrimEnd(Path.DirectorySeparatorChar)); }
            set
            {
                string target = Path.Combine(Path.GetDirectoryName(FullName.TrimEnd(Path.DirectorySeparatorChar)), value);
                if (Directory.Exists(FullName))
                    Directory.Move(FullName, target);
                else
                    File.Move(FullName, target);
                FullName = target;
            }
        }
        public bool IsValid { get { return File.Exists(FullName) || Directory.Exists(FullName); } }
        public virtual string Comments { get; set; }
        public IPropertySet Parameters { get; set; }
        public string ItemTypeCategory { get; set; }
        public string ItemTypeName { get; set; }

        object IBAPersistentItem.Metadata { get { return PersistentMetadata; } }
        protected virtual object PersistentMetadata { get { return null; } }

        /// <summary>Writes the item's folder and its item.xml.</summary>
        public virtual void Save()
        {
            Directory.CreateDirectory(FullName);
            new XElement("Item", new XAttribute("Name", Name), new XElement("Comments", Comments ?? ""),
                new XElement("Category", ItemTypeCategory ?? ""), new XElement("TypeName", ItemTypeName ?? ""), ParametersXml(Parameters))
                .Save(System.IO.Path.Combine(FullName, ITEM_FILE));
        }

        /// <summary>The parameters as a file keeps them: a Parameter element (name, type, value) each, of those a text holds.</summary>
        internal static XElement ParametersXml(IPropertySet parameters)
        {
            XElement xml = new XElement("Parameters");
            if (parameters != null)
            {
                object names, values;
                parameters.GetAllProperties(out names, out values);
                object[] n = (object[])names, v = (object[])values;
                for (int i = 0; i < n.Length; i++)
                    if (v[i] == null || v[i] is string || v[i].GetType().IsPrimitive || v[i] is Enum)
                        xml.Add(new XElement("Parameter", new XAttribute("Name", n[i]), new XAttribute("Type", v[i] == null ? "" : v[i].GetType().FullName), Convert.ToString(v[i], CultureInfo.InvariantCulture)));
            }
            return xml;
        }

        /// <summary>Reads back into the set the parameters ParametersXml wrote.</summary>
        internal static void ReadParameters(XElement xml, IPropertySet parameters)
        {
            foreach (XElement p in xml.Elements())
            {
                Type type = Type.GetType((string)p.Attribute("Type")) ?? typeof(string);
                parameters.SetProperty((string)p.Attribute("Name"), type.IsEnum ? Enum.Parse(type, p.Value) : Convert.ChangeType(p.Value, type, CultureInfo.InvariantCulture));
            }
        }

        private void Load(string itemFile)
        {
            XElement item = XElement.Load(itemFile);
            Comments = (string)item.Element("Comments");
            ItemTypeCategory = (string)item.Element("Category");
            ItemTypeName = (string)item.Element("TypeName");
            ReadParameters(item.Element("Parameters"), Parameters);
        }
    }

    /// <summary>An analysis item: a folder with the layer file of its main layer (Name.lyr).</summary>
    public class BAMultiLayerItem : BAFolderItem, IBAMultiLayerItem
    {
        public BAMultiLayerItem(BAFolder folder, string path) : base(folder, path) { }

        public string MainLayerPath { get { return System.IO.Path.Combine(FullName, Name + ".lyr"); } }

        /// <summary>Whether the map reloads the item's layers (their data changed).</summary>
        public bool PendingReloadLayers { get; set; }

        /// <summary>Writes the item, and its main layer file (naming the feature class beside it) when it has none.</summary>
        public override void Save()
        {
            base.Save();
            if (!File.Exists(MainLayerPath))
                File.WriteAllLines(MainLayerPath, new[] { System.IO.Path.Combine(FullName, Name + ".csv"), Name });
        }

        /// <summary>The main layer, as the catalog shows it.</summary>
        public object MainLayer { get { return new GxLayerClass { Layer = dalraRa.Common.DBUtilities.OpenLayerFile(MainLayerPath) }; } }
    }

    /// <summary>A PCA (smart variables) result: a folder with its clusters file (Clusters.vcd), its reports, and the
    /// wizard parameters it was made with.</summary>
    public class BASmartVariablesItem : BAFolderItem
    {
        public const string DefaultName = "Smart Variables";
        private readonly dalraRa.Common.SessionParameters m_metadata = new dalraRa.Common.SessionParameters();

        public BASmartVariablesItem(BAFolder folder, string path) : base(folder, path) { }

        public string VCDPath { get { return System.IO.Path.Combine(FullName, "Clusters.vcd"); } }
        public string StatisticalReportPath { get { return System.IO.Path.Combine(FullName, "Statistical report"); } }
        public string DemographicReportPath { get { return System.IO.Path.Combine(FullName, "Demographic report"); } }

        /// <summary>The wizard parameters (and comments) the result was made with, saved with the item.</summary>
        public object Metadata
        {
            get
            {
                if (m_metadata.Parameters == null)
                    m_metadata.Parameters = Parameters;
                return m_metadata;
            }
        }

        public override void Save()
        {
            Parameters = m_metadata.Parameters ?? Parameters;
            base.Save();
        }
    }

    public class BAModelParametersItem : BAFolderItem
    {
        public BAModelParametersItem(BAFolder folder, string path) : base(folder, path) { }
        public object Metadata { get; set; }
    }

    public class BASegStudyTemplateItem : BAFolderItem
    {
        public BASegStudyTemplateItem(BAFolder folder, string path) : base(folder, path) { }
        public object Metadata { get; set; }
    }

    /// <summary>A report of a project's reports folder: a folder with the report file and its ReportMetadata.xml.</summary>
    public static class BA9RepositoryUtilities
    {
        /// <summary>The names of the repository's report templates of that type.</summary>
        public static string[] GetReportTemplates(string type)
        {
            return BARepository.Default.ReportTemplatesFolder.Children.OfType<BAReportTemplateItem>()
                .Where(t => (t.Metadata.Type ?? "Custom") == type).Select(t => t.Name).ToArray();
        }

        /// <summary>The business report templates (those that list the businesses of a layer).</summary>
        public static string[] GetBusinessReportTemplates(ESRI.ArcGIS.Geodatabase.IDataset businessLayer)
        {
            return GetReportTemplates("Business");
        }
    }

    /// <summary>A report template of the repository: a folder holding its files and its description (template.xml).</summary>
    public class BAReportTemplateItem : BAFolderItem, IBAReportTemplateItem
    {
        public BAReportTemplateItem(BAFolder folder, string path) : base(folder, path)
        {
            Metadata = ReportingRuntime.ReportTemplateMetadata.Load(path) ?? new ReportingRuntime.ReportTemplateMetadata { Name = Name };
        }

        public ReportingRuntime.ReportTemplateMetadata Metadata { get; private set; }

        /// <summary>The template's title, kept in its template.xml.</summary>
        public override string Comments
        {
            get { return Metadata.Title; }
            set
            {
                Metadata.Title = value;
                Metadata.Serialize(FullName);
            }
        }

        public string DisplayName { get { return string.IsNullOrEmpty(Metadata.Title) ? Name : Metadata.Title; } }
        public string DisplayCategory { get { return Metadata.Category ?? ""; } }
    }

    public class BAReportItem : BAFolderItem, IBAReportItem
    {
        public BAReportItem(BAFolder folder, string path) : base(folder, path) { }

        public static BAReportItem Create(string path)
        {
            return new BAReportItem(null, path);
        }

        public ReportingRuntime.ReportMetadata Metadata
        {
            get
            {
                try { return ReportingRuntime.ReportMetadata.Deserialize(FullName); }
                catch (IOException) { return null; }
            }
        }

        /// <summary>The report file the metadata names.</summary>
        public string ReportFilename
        {
            get
            {
                ReportingRuntime.ReportMetadata m = Metadata;
                return m == null ? null : System.IO.Path.Combine(FullName, m.Report.FileName);
            }
        }

        public string ReportPath { get { return FullName; } }
        public string ReportFolder { get { return FullName; } }
        protected override object PersistentMetadata { get { return Metadata; } }
    }

    /// <summary>Edits a multi-layer item's name and comments.</summary>
    public class MultiLayerProperties : dalraRa.Common.NameCommentsDialog
    {
        private IBAMultiLayerItem m_item;

        public MultiLayerProperties() : base("", "") { }

        public IBAMultiLayerItem BAMultiLayerItem
        {
            get { return m_item; }
            set { m_item = value; }
        }

        public bool AutoChangeItem { get; set; }
        public bool IsDirty { get { return m_item == null || ItemName != m_item.Name || ItemComments != m_item.Comments; } }
        public string Comments { get { return ItemComments; } }
    }
}

namespace dalraRa.Repository
{
    /// <summary>A report pattern: a folder of the data set's patterns folder, described by its template.xml (title,
    /// category, and the fields of its table); preview.bmp is its picture.</summary>
    public class BATemplatePatternItem : IBATemplatePatternItem3
    {
        private readonly ReportingRuntime.ReportTemplateMetadata m_metadata;

        protected BATemplatePatternItem(string name, string baseName, string fullName)
        {
            DisplayName = name;
            BaseName = baseName;
            FullPath = fullName;
            m_metadata = ReportingRuntime.ReportTemplateMetadata.Load(fullName) ?? new ReportingRuntime.ReportTemplateMetadata { Name = name };
        }

        public string DisplayName { get; private set; }
        public string BaseName { get; private set; }
        public string FullPath { get; set; }
        public virtual string Title { get { return string.IsNullOrEmpty(m_metadata.Title) ? DisplayName : m_metadata.Title; } }
        public virtual string Description { get { return Title; } }
        public virtual int FieldsCount { get { return m_metadata.DataTableInfos.Sum(t => t.Fields.Count); } }
        public virtual string PatternCategory { get { return m_metadata.Category; } }

        public virtual int Bitmap
        {
            get
            {
                using (var bitmap = new System.Drawing.Bitmap(System.IO.Path.Combine(FullPath, "preview.bmp")))
                    return bitmap.GetHbitmap().ToInt32();
            }
        }

        /// <summary>The pattern in the folder; a folder that is no pattern (no template.xml) is refused.</summary>
        public static BATemplatePatternItem Create(string folder)
        {
            if (!File.Exists(System.IO.Path.Combine(folder, ReportingRuntime.ReportTemplateMetadata.FILE_NAME)))
                throw new ArgumentException("Not a report pattern: " + folder);
            string name = System.IO.Path.GetFileName(folder.TrimEnd(System.IO.Path.DirectorySeparatorChar));
            return new BATemplatePatternItem(name, name, folder);
        }
    }

    /// <summary>The repository's report templates folder.</summary>
    public class BAReportTemplatesFolder : BAFolder
    {
        internal BAReportTemplatesFolder(string parent, BAProject project) : base(parent, "Report Templates", project, (f, p) => new BAReportTemplateItem(f, p)) { }
    }
}
