// Stand-in for the product's own .NET framework (dalraRa.Repository): BA projects kept on disk. The repository is
// a folder with one folder per project; a project holds folders of items, and an item is a file in one of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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

        /// <summary>The report templates shared by all projects.</summary>
        public BAFolder ReportTemplatesFolder { get { return new BAFolder(Root, "Report Templates", null); } }

        IBAProject IBARepository.GetProject(string name) { return GetProject(name); }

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

        public IBAReportsFolder ReportsFolder { get { return GetFolder("Reports"); } }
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

    public class BAFolder : IBAReportsFolder
    {
        public BAFolder(BAProject project, string name) : this(project.Path, name, project) { }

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

        public IEnumerable<BAFolderItem> Children
        {
            get
            {
                return Directory.GetFileSystemEntries(Path).OrderBy(p => p)
                    .Select(p => new BAFolderItem(this, p));
            }
        }
    }

    public class BAFolderItem : IBAFolderItem, IGxObject
    {
        public BAFolderItem(BAFolder folder, string path)
        {
            ParentFolder = folder;
            FullName = path;
            Parameters = new PropertySetClass();
        }

        public BAFolder ParentFolder { get; private set; }
        public IBAFolder Folder { get { return ParentFolder; } }
        public BAProject Project { get { return ParentFolder == null ? null : ParentFolder.Project; } }
        public BAProject Parent { get { return Project; } }
        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileNameWithoutExtension(FullName); } }
        public bool IsValid { get { return File.Exists(FullName) || Directory.Exists(FullName); } }
        public virtual string Comments { get; set; }
        public IPropertySet Parameters { get; private set; }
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
