// Stand-in for the product's own .NET framework (dalraRa.Common): the analysis component base with its project
// items and name page, category objects, Find Similar's field types, and the component processes that run the
// analyses' scripts on the geoprocessing engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Repository;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace dalraRa.Common
{
    /// <summary>How Find Similar compares sites; the pages write one pair of names, the component reads the other.</summary>
    public enum FindSimilarWay
    {
        PrincipalComponents = 0,
        StandartCalculation = 1,
        FSWPrincipalComponent = PrincipalComponents,
        FSWOrdinary = StandartCalculation
    }

    /// <summary>Where a Find Similar field comes from: the sites layer, or the BA data (summed over the site).</summary>
    public enum enumLayerType { Foreground = 0, Sum = 1 }

    public enum TaskTypes { FindSimilar = 0, SpatialOverlay = 1, DesireLines = 2, NewStores = 3, PCAClasses = 4, GPTool = 5, Report = 6, Reports = Report, GPFunction = GPTool }

    /// <summary>A field Find Similar compares sites on, and the tolerance (percent) the ordinary way allows.</summary>
    public class FSFields : dalraRa.SharedControls.IFilterInfo
    {
        string dalraRa.SharedControls.IFilterInfo.Text { get { return ToString(); } }

        public FSFields() { Prc = 10; }

        public string Name { get; set; }
        public string Alias { get; set; }
        public string Category { get; set; }
        public string DisplayName { get; set; }
        public bool IsDemoField { get; set; }
        public double Prc { get; set; }
        public enumLayerType LayerType { get; set; }

        public string LayerTypeToString()
        {
            return LayerType == enumLayerType.Foreground ? "FOREGROUND" : "SUM";
        }

        /// <summary>The field's key in a saved selection: its kind and name.</summary>
        public string GetKey()
        {
            return LayerTypeToString() + ":" + Name;
        }

        public override string ToString() { return Alias ?? Name; }
    }

    public class FieldsPair
    {
        public string LeftField { get; set; }
        public string RightField { get; set; }
    }

    /// <summary>Pairs of a sites layer's field and the master sites layer's field that stands for it, written
    /// "left=right" a line each.</summary>
    public class FSFieldsMap
    {
        private readonly List<FieldsPair> m_pairs = new List<FieldsPair>();

        public int Count { get { return m_pairs.Count; } }
        public FieldsPair this[int index] { get { return m_pairs[index]; } }

        public void AddFieldsPair(string left, string right)
        {
            int i = FindByLeftField(left);
            if (i >= 0)
                m_pairs.RemoveAt(i);
            m_pairs.Add(new FieldsPair { LeftField = left, RightField = right });
        }

        public void RemoveAt(int index) { m_pairs.RemoveAt(index); }

        public int FindByLeftField(string left)
        {
            return m_pairs.FindIndex(p => string.Equals(p.LeftField, left, StringComparison.OrdinalIgnoreCase));
        }

        public string GetAsText()
        {
            return string.Join(Environment.NewLine, m_pairs.Select(p => p.LeftField + "=" + p.RightField));
        }

        public void SetAsText(string text)
        {
            m_pairs.Clear();
            foreach (string line in (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    AddFieldsPair(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }
    }

    /// <summary>A demographic variable of the BA data.</summary>
    public class Variable
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Category { get; set; }
        /// <summary>Whether reports may show the variable.</summary>
        public bool CanBeUsedInReports { get; set; }
        public int Decimals { get; set; }
        public ESRI.ArcGIS.Geodatabase.esriFieldType? FieldType { get; set; }
        public double IndexBase { get; set; }
        public string Derivative { get; set; }
        public string DataCollection { get; set; }
        public string Percentage { get; set; }
    }

    /// <summary>The BA data's variables: the numeric fields of the map's BA data store layer (the layer whose BA
    /// metadata says "BDS").</summary>
    public static class DataCollectionHelper
    {
        public static IEnumerable<Variable> GetVariables(string dataCollection = null)
        {
            IFeatureLayer bds = Utilities.GetBDSLayer();
            if (bds == null)
                return Enumerable.Empty<Variable>();
            IFields fields = bds.FeatureClass.Fields;
            return Enumerable.Range(0, fields.FieldCount).Select(fields.get_Field).Where(DBUtilities.IsFieldNumeric)
                .Select(f => new Variable { Name = f.Name, Alias = f.AliasName, Category = bds.Name }).ToList();
        }
    }

    public static class FeatureClassExtensions
    {
        /// <summary>Whether any feature passes the filter.</summary>
        public static bool AnyFeatures(this IFeatureClass featureClass, IQueryFilter filter)
        {
            return featureClass.FeatureCount(filter) > 0;
        }
    }

    /// <summary>Whether the user is signed in to the online portal: the portal stand-in never is.</summary>
    public static class AGOUtilities
    {
        public static bool SignedInWithOrganizationalAccount { get { return false; } }
        public static bool SignedIn { get { return false; } }

        /// <summary>The signed-in user's name: nobody is signed in.</summary>
        public static string AGOUserName { get { return null; } }
    }

    /// <summary>Shows the wait cursor while it lives.</summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor m_previous = Cursor.Current;
        public WaitCursor() { Cursor.Current = Cursors.WaitCursor; }
        public void Dispose() { Cursor.Current = m_previous; }
    }

    public class BAComponentExecutedEventArgs : EventArgs
    {
        public BAComponentExecutedEventArgs(IGeoProcessorResult result) { GPResult = result; }
        public IGeoProcessorResult GPResult { get; private set; }
    }

    /// <summary>A script of an analysis and its parameters, run on the geoprocessing engine by the BA extension's
    /// component processor.</summary>
    public class BAComponentProcess
    {
        public BAComponentProcess(string scriptName, IVariantArray parameters)
        {
            ScriptName = scriptName;
            Parameters = parameters;
        }

        /// <summary>A run whose output needs personal geodatabase tables (mdb): it runs the same way here.</summary>
        public BAComponentProcess(string scriptName, IVariantArray parameters, bool needsMdb) : this(scriptName, parameters) { }

        public string ScriptName { get; private set; }
        public IVariantArray Parameters { get; private set; }

        public event EventHandler<BAComponentExecutedEventArgs> ComponentExecuted;

        public IGeoProcessorResult Run()
        {
            IGeoProcessorResult result = dalraRa.GpFunctions.GPScriptEngine.Run(ScriptName, Parameters);
            if (ComponentExecuted != null)
                ComponentExecuted(this, new BAComponentExecutedEventArgs(result));
            return result;
        }
    }

    public class BAComponentProcessor : IBAComponentProcessor, IBAComponentProcessorEvents
    {
        public event Action<IGeoProcessorResult> GPToolDialogClosed;

        public void Execute(object process)
        {
            IGeoProcessorResult result = ((BAComponentProcess)process).Run();
            if (GPToolDialogClosed != null)
                GPToolDialogClosed(result);
        }
    }

    public static class MultiLayerItemUtilities
    {
        /// <summary>The item's main layer, read from its layer file.</summary>
        public static ESRI.ArcGIS.Carto.ILayer GetItemMainLayer(IBAMultiLayerItem item)
        {
            return DBUtilities.OpenLayerFile(item.MainLayerPath);
        }

        /// <summary>Adds the item's main layer to the focus map; false when its layer file cannot be read.</summary>
        public static bool AddItemToMap(IBAFolderItem item, IApplication application)
        {
            ILayer layer = null;
            return AddItemToMap(item, application, ref layer);
        }

        /// <summary>Adds the item's main layer to the focus map and hands it back; false when its layer file cannot be read.</summary>
        public static bool AddItemToMap(IBAFolderItem item, IApplication application, ref ILayer addedLayer)
        {
            IBAMultiLayerItem ml = item as IBAMultiLayerItem;
            if (ml == null || !File.Exists(ml.MainLayerPath))
                return false;
            string fcPath = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(ml.MainLayerPath);
            FeatureLayerClass layer = new FeatureLayerClass { Name = item.Name };
            if (File.Exists(fcPath))
                layer.FeatureClass = new FeatureClassCsv(fcPath);
            IMxDocument doc = application == null ? null : application.Document as IMxDocument;
            if (doc != null)
                doc.FocusMap.AddLayer(layer);
            addedLayer = layer;
            return true;
        }

        public static bool AddItemToMap(string itemName, IBAFolder folder, IApplication application)
        {
            return AddItemToMap(new BAMultiLayerItem((BAFolder)folder, Path.Combine(folder.Path, itemName)), application);
        }

        public static void DeleteItem(string itemName, IBAFolder folder, IApplication application)
        {
            string path = Path.Combine(folder.Path, itemName);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
    }

    /// <summary>A category of the analysis tree (its caption, hint, picture and place).</summary>
    public class BaseCategoryObject : IBA9ComponentInfo
    {
        protected uint INDEX;
        protected string CATEGORY = "";
        protected string NAME = "";
        protected string SUBCATEGORY = "";
        protected string BITMAP_ID = "";
        protected string PGUID = "";
        protected string HINT = "";
        protected string CAPTION = "";

        public uint Index { get { return INDEX; } }
        public string Category { get { return CATEGORY; } }
        public string Name { get { return NAME; } }
        public string Subcategory { get { return SUBCATEGORY; } }
        public int WizardBitmap { get { return 0; } }
        public string ParentGUID { get { return PGUID; } }
        public string Hint { get { return HINT; } }
        public string Caption { get { return CAPTION; } }
        public string BitmapResource { get { return BITMAP_ID; } }

        /// <summary>Whether the category can be used now.</summary>
        public virtual bool Enabled { get { return true; } }
    }

    /// <summary>Putting a run off as a task of the project, for components of every kind.</summary>
    public abstract partial class BaseComponent
    {
        protected Bitmap LoadImage(string resourceName)
        {
            Stream s = GetType().Assembly.GetManifestResourceStream(resourceName);
            return s == null ? new Bitmap(16, 16) : new Bitmap(s);
        }

        /// <summary>The component whose wizard holds this one's pages (the Run Reports wizard), if any.</summary>
        public BaseComponent ParentComponent { get; set; }

        /// <summary>Keeps the report options of a put-off run with its task, for when it runs.</summary>
        protected void SetReportValuesForDeferExecution(string taskName, IPropertySet resultProperties, bool isAnalysis)
        {
            object actions;
            try { actions = resultProperties.GetProperty("ReportCreationActions"); }
            catch (System.Runtime.InteropServices.COMException) { actions = 0; }
            BAFolder tasks = ((BAProject)Utilities.GetActiveProject(m_application)).GetFolder("Tasks");
            BAFolderItem task = new BAFolderItem(tasks, Path.Combine(tasks.Path, taskName));
            task.Parameters.SetProperty("ReportCreationActions", Convert.ToInt32(actions));
            task.Save();
        }

        /// <summary>Puts the run off as a task of the project's Tasks folder.</summary>
        protected IBADeferredTaskItem DeferTask(IBAProject project, string taskName, string itemName, TaskTypes type, string componentGuid,
            IGPFunction function, IArray parameters, bool executeOnline)
        {
            BAFolder tasks = ((BAProject)project).GetFolder("Tasks");
            DeferredTaskItem task = new DeferredTaskItem(tasks, Path.Combine(tasks.Path, taskName));
            task.Parameters.SetProperty("ItemName", itemName);
            task.Parameters.SetProperty("TaskType", type.ToString());
            task.Parameters.SetProperty("Component", componentGuid);
            task.Save();
            return task;
        }

        private class DeferredTaskItem : BAFolderItem, IBADeferredTaskItem
        {
            public DeferredTaskItem(BAFolder folder, string path) : base(folder, path) { }

            public void AddOutputToDisplay(string toolName, string parameterName)
            {
                Parameters.SetProperty("Output", toolName + "." + parameterName);
                Save();
            }
        }
    }

    public abstract class BaseAnalysisComponent : BaseComponent
    {

        /// <summary>The name page's values: the item's name and comments, whether (and as which task) it is put off,
        /// and whether its report is viewed.</summary>
        protected void GetBaseParams(IPropertySet resultProperties, out string itemName, out string comments, out bool deferTask, out string taskName, out bool viewReport)
        {
            itemName = (string)GetProperty("ItemName", resultProperties);
            comments = Read(resultProperties, "ItemComments", "");
            deferTask = Read(resultProperties, "DeferTask", false);
            taskName = Read(resultProperties, "Deferred Task Name", "");
            viewReport = (Convert.ToInt32(Read<object>(resultProperties, "ReportCreationActions", 0)) & 1) != 0;
        }

        private static T Read<T>(IPropertySet properties, string name, T fallback)
        {
            try
            {
                object v = properties.GetProperty(name);
                return v is T ? (T)v : fallback;
            }
            catch (System.Runtime.InteropServices.COMException) { return fallback; }
        }

        /// <summary>Makes the analysis item in the folder: its folder, and the layer file of its main layer, whose
        /// feature class the analysis writes beside it.</summary>
        protected IBAFolderItem CreateAnalysisItem(string itemName, IBAFolder folder)
        {
            BAMultiLayerItem item = new BAMultiLayerItem((BAFolder)folder, Path.Combine(folder.Path, itemName));
            Directory.CreateDirectory(item.FullName);
            File.WriteAllLines(item.MainLayerPath, new[] { Path.Combine(item.FullName, itemName + ".csv"), itemName });
            return item;
        }

        /// <summary>Adds the page that names the analysis after <paramref name="parent"/>.</summary>
        protected IBA9WizardPage AddNamePage(IBA9WizardPage parent, bool allowCreatingReport, bool allowDefer, string caption)
        {
            AnalysisNamePage page = new AnalysisNamePage();
            page.AllowCreatingReport = allowCreatingReport;
            return AddPage(page, parent, caption);
        }

    }

    /// <summary>A component whose result is a study item (a report or a segmentation study). Studies need the
    /// segmentation licence, which Init checks unless the component skips it.</summary>
    public abstract class StudyItemBase : BaseAnalysisComponent
    {
        protected uint INDEX;
        protected string HINT = "";
        protected string CAPTION = "";
        protected string BITMAP_ID = "";

        /// <summary>Whether Init leaves out the segmentation licence check.</summary>
        protected bool SkipSegmentationLicenseCheck { get; set; }

        public override string Caption { get { return CAPTION; } }
        public override string Hint { get { return HINT; } }

        public override int Init(object application, IPropertySet propertySet)
        {
            if (!SkipSegmentationLicenseCheck && !LicenseManager.IsLicensed(LicenseManager.SEGMENTATION))
                throw new BAUserInfoException("The segmentation module is not licensed.");
            return base.Init(application, propertySet);
        }
    }

    /// <summary>Stand-in for the product's licence server: it grants nothing.</summary>
    public static class LicenseManager
    {
        public const string SEGMENTATION = "Segmentation";

        public static bool IsLicensed(string module)
        {
            return false;
        }
    }

    /// <summary>The page that names the item a component makes: a name the items folder does not hold yet, and comments.</summary>
    public class BaseNamePage : BaseStaticTextImagePage
    {
        /// <summary>Whether the page offers to put the run off as a batch task (it does not here).</summary>
        public bool AllowTaskDeferring { get; set; }

        /// <summary>Whether the page names a New Store (mean store center) analysis.</summary>
        public bool FromMeanStore { get; set; }

        protected Label label1 = new Label { Location = new Point(204, 8), Size = new Size(268, 18), Text = "Name:" };
        protected TextBox txtName = new TextBox { Location = new Point(204, 28), Size = new Size(250, 20), Name = "txtName" };
        protected Label label2 = new Label { Location = new Point(204, 58), Size = new Size(268, 18), Text = "Comments:" };
        protected TextBox txtComments = new TextBox { Location = new Point(204, 78), Size = new Size(250, 60), Multiline = true, Name = "txtComments" };
        protected CheckBox cbCreateReports = new CheckBox { Location = new Point(204, 148), Size = new Size(268, 22), Text = "Create a report", Name = "cbCreateReports" };
        protected ErrorProvider errorProvider1 = new ErrorProvider();
        protected string MSG_ITEM_ALLREADY_EXISTS = "An item with this name already exists.";
        private bool m_subTreeLoaded;

        public BaseNamePage()
        {
            Controls.AddRange(new Control[] { label1, txtName, label2, txtComments, cbCreateReports });
            errorProvider1.ContainerControl = this;
            cbCreateReports.Visible = false;
            cbCreateReports.CheckedChanged += (s, e) => { if (Wizard != null) UpdateEnabledStatus(); };
            txtName.TextChanged += (s, e) => UpdateEnabledStatus();
            SpecializeDialog();
        }

        public bool AllowCreatingReport
        {
            get { return m_allowCreatingReport; }
            set { m_allowCreatingReport = cbCreateReports.Visible = value; }
        }

        private bool m_allowCreatingReport;

        [WizardParamProperty]
        [ResultProperty(LinkedTo = "ItemName")]
        public string ItemName
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }

        [ResultProperty(LinkedTo = "ItemComments")]
        public string ItemComments
        {
            get { return txtComments.Text; }
        }

        [WizardParamProperty]
        [ResultProperty(LinkedTo = "CreateReports")]
        public bool CreateReport
        {
            get { return m_allowCreatingReport && cbCreateReports.Checked; }
            set { cbCreateReports.Checked = value; }
        }

        protected virtual void SpecializeDialog() { }
        protected virtual IBAFolder ItemsFolder(IBAProject project) { return null; }
        protected virtual void DefferedSubTreeLoading() { }
        public virtual bool HasChildPages() { return false; }

        /// <summary>Adds a page after this one, loaded when the page is first shown.</summary>
        protected void AddPageInternally(BaseWizardPage page, string propertyName, object value)
        {
            page.Owner = Owner;
            page.Caption = Caption;
            AddPage(page, propertyName, value);
        }

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            if (!m_subTreeLoaded)
            {
                m_subTreeLoaded = true;
                DefferedSubTreeLoading();
            }
        }

        public override bool OnLoad()
        {
            bool result = base.OnLoad();
            if (string.IsNullOrEmpty(txtName.Text) || Exists(txtName.Text))
                txtName.Text = DefaultName();
            UpdateEnabledStatus();
            return result;
        }

        private IBAFolder Folder
        {
            get
            {
                try { return ItemsFolder(Utilities.GetActiveProject(m_application)); }
                catch (Exception) { return null; }
            }
        }

        private bool Exists(string name)
        {
            IBAFolder folder = Folder;
            return folder != null && (Directory.Exists(Path.Combine(folder.Path, name)) || File.Exists(Path.Combine(folder.Path, name)));
        }

        private string DefaultName()
        {
            string name;
            TryGetResultProperty("DefaultName", out name);
            if (string.IsNullOrEmpty(name) && Owner is BaseComponent)
                name = ((BaseComponent)Owner).DefaultItemName;
            if (string.IsNullOrEmpty(name))
                name = "Analysis";
            return Folder == null ? name : IOUtilitiesDesktop.GetDefaultName(Folder, name);
        }

        /// <summary>Refuses an empty or invalid name, and one the items folder holds already.</summary>
        protected virtual void UpdateEnabledStatus()
        {
            string name = txtName.Text.Trim();
            string error = name.Length == 0 ? RMW.GetStr("IDS_PLEASE_SPECIFY_NAME", this)
                : !IOUtilities.IsValidFileName(name) ? RMW.GetStr("IDS_INVALID_NAME", this)
                : Exists(name) ? MSG_ITEM_ALLREADY_EXISTS : "";
            errorProvider1.SetError(txtName, error);
            if (Wizard != null)
                Wizard.EnableNext(error.Length == 0);
        }
    }

    /// <summary>Names a smart variables (PCA) result: an item of the active project's Smart Variables folder.</summary>
    public class SmartVariablesNamePage : BaseNamePage
    {
        protected override void SpecializeDialog()
        {
            MSG_ITEM_ALLREADY_EXISTS = "Smart variables with this name already exist in the project.";
            label1.Text = "Name of the smart variables:";
        }

        protected override IBAFolder ItemsFolder(IBAProject project)
        {
            return ((BAProject)project).SmartVariablesFolder;
        }
    }

    /// <summary>Names an analysis: an item of the active project's Analyses folder.</summary>
    public class AnalysisNamePage : BaseNamePage
    {
        protected override void SpecializeDialog()
        {
            MSG_ITEM_ALLREADY_EXISTS = GPFunctionUtilities.MGS_ERROR_ANALYSIS_ALREADY_EXIST;
            label1.Text = "Analysis name:";
        }

        protected override IBAFolder ItemsFolder(IBAProject project)
        {
            return project.AnalysesFolder;
        }
    }
}
