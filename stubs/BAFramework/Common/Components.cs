// Stand-in for the product's own .NET framework (dalraRa.Common): the component base class with its page tree,
// and the wizard that walks it (BAManagedWizardImpl, no UI; WizardDialog, its window with Back / Next / Finish / Cancel).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using ESRI.ArcGIS.esriSystem;
using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace dalraRa.Common
{
    public abstract partial class BaseComponent : IBA9Component, IBA9ComponentInfo, IDisposable
    {
        protected IApplication m_application;
        protected IPropertySet m_wizardParams;
        protected IPropertySet m_resultProperties;
        protected BaseWizardPage m_firstWizardPage;
        /// <summary>The property set Init was handed (the wizard's parameters).</summary>
        protected IPropertySet m_propertySet { get { return m_wizardParams; } }
        private readonly List<IBA9WizardPage> m_rootPages = new List<IBA9WizardPage>();

        /// <summary>The first pages of the wizard (the first that holds is shown).</summary>
        public IList<IBA9WizardPage> RootPages { get { return m_rootPages; } }

        public IPropertySet WizardParams { get { return m_wizardParams; } }

        /// <summary>The results the wizard gathers for Execute; the wizard hands them over when it starts.</summary>
        public IPropertySet ResultProperties
        {
            get { return m_resultProperties; }
            set { m_resultProperties = value; }
        }

        /// <summary>Reads a result of the wizard of the given type; false when there is none.</summary>
        protected bool TryGetProperty<T>(string name, ref T value)
        {
            return TryGetProperty(name, m_resultProperties, ref value);
        }

        protected bool TryGetProperty<T>(string name, IPropertySet propertySet, ref T value)
        {
            object v;
            try { v = propertySet.GetProperty(name); }
            catch (System.Runtime.InteropServices.COMException) { return false; }
            if (!(v is T))
                return false;
            value = (T)v;
            return true;
        }

        /// <summary>Makes the analysis extent feature class of an analysis item (AnalysisExtent.csv in its folder):
        /// the BA extension's analysis extent, or no feature when there is none.</summary>
        public static ESRI.ArcGIS.Geodatabase.IFeatureClass CreateAnalysisExtentFeatureClass(IBAMultiLayerItem item)
        {
            return CreateAnalysisExtentFeatureClass(System.IO.Path.GetDirectoryName(item.MainLayerPath));
        }

        public static ESRI.ArcGIS.Geodatabase.IFeatureClass CreateAnalysisExtentFeatureClass(string folder)
        {
            string path = System.IO.Path.Combine(folder, "AnalysisExtent.csv");
            ESRI.ArcGIS.Geometry.IEnvelope e = Utilities.GetCurrentAnalysisExtent() == null ? null : Utilities.GetCurrentAnalysisExtent().Envelope;
            System.IO.File.WriteAllText(path, "ID,SHAPE\n" + (e == null ? "" : string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "1,\"POLYGON (({0} {1}, {2} {1}, {2} {3}, {0} {3}, {0} {1}))\"\n", e.XMin, e.YMin, e.XMax, e.YMax)));
            return new ESRI.ArcGIS.Geodatabase.FeatureClassCsv(path);
        }

        protected void ExecuteGPFunction(ESRI.ArcGIS.Geoprocessing.IGPFunction function, IArray parameters)
        {
            ExecuteGPFunction(null, function, parameters);
        }

        /// <summary>Whether the component is left out of the BA menus.</summary>
        public virtual bool HideFromUI { get { return false; } }

        public virtual int Init(object application, IPropertySet propertySet)
        {
            m_application = application as IApplication;
            m_wizardParams = propertySet ?? new PropertySetClass();
            m_rootPages.Clear();
            return 0;
        }

        public abstract void Execute(IPropertySet resultProperties, IPropertySet wizardParams);

        public IBA9WizardPage AddPage(IBA9WizardPage page, IBA9WizardPage parent, string caption)
        {
            return AddPage(page, parent, caption, "", null);
        }

        /// <summary>Puts the page in the tree after <paramref name="parent"/> (first, when null), followed when the
        /// wizard property equals the value.</summary>
        public IBA9WizardPage AddPage(IBA9WizardPage page, IBA9WizardPage parent, string caption, string propertyName, object propertyValue)
        {
            BaseWizardPage p = page as BaseWizardPage;
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            if (p != null)
            {
                p.Caption = caption;
                if (p.Owner == null)
                    p.Owner = this;
            }
            else if (d != null)
            {
                d.Caption = caption;
                d.Owner = this;
            }
            if (parent == null)
                m_rootPages.Add(page);
            else
                parent.AddPage(page, propertyName, propertyValue);
            return page;
        }

        /// <summary>Sets a result of the wizard.</summary>
        public void SetProperty(string name, object value)
        {
            if (m_resultProperties != null)
                m_resultProperties.SetProperty(name, value);
        }

        /// <summary>The property of the set; a BAException tells that no page wrote it.</summary>
        public object GetProperty(string name, IPropertySet propertySet)
        {
            try { return propertySet.GetProperty(name); }
            catch (System.Runtime.InteropServices.COMException e) { throw new BAException(e.Message); }
        }

        /// <summary>A result of the wizard.</summary>
        public object GetProperty(string name)
        {
            return m_resultProperties.GetProperty(name);
        }

        /// <summary>Where the wizard starts: the root pages (the first that holds), else the page the component names first.</summary>
        public IEnumerable<IBA9WizardPage> StartPages
        {
            get { return m_rootPages.Count > 0 ? (IEnumerable<IBA9WizardPage>)m_rootPages : new IBA9WizardPage[] { m_firstWizardPage }; }
        }

        public IBA9WizardPage FirstWizardPage { get { return StartPages.First(); } }

        /// <summary>The window with the online credits a run spent, where the component makes one.</summary>
        public CreditsWindow CreditsWindow { get; set; }

        /// <summary>Runs a GP tool with its parameters; its errors are thrown.</summary>
        protected void ExecuteGPFunction(ITrackCancel trackCancel, ESRI.ArcGIS.Geoprocessing.IGPFunction function, IArray parameters)
        {
            ESRI.ArcGIS.Geodatabase.IGPMessages messages = new ESRI.ArcGIS.Geodatabase.GPMessagesClass();
            function.Execute(parameters, trackCancel, new ESRI.ArcGIS.Geoprocessing.GPEnvironmentManagerClass(), messages);
            GPFunctionUtilities.CheckMessages(messages);
        }

        public abstract string Name { get; }
        public abstract string Caption { get; }
        public virtual string Hint { get { return ""; } }
        public virtual string Category { get { return ""; } }
        public virtual string Subcategory { get { return ""; } }
        public virtual string ParentGUID { get { return ""; } }
        public virtual uint Index { get { return 0; } }
        public virtual int Bitmap { get { return 0; } }
        public virtual int LoadBitmap { get { return 0; } }
        public virtual int WizardBitmap { get { return 0; } }
        public virtual int LargeBitmap { get { return 0; } }
        public virtual string DefaultItemName { get { return null; } }
        public virtual bool Enabled { get { return true; } }

        public virtual void Dispose() { }
    }

    /// <summary>The wizard: its window shows a page above Back / Next / Finish / Cancel; it walks the component's
    /// page tree, runs a page's own check before leaving it, follows the branch whose property holds, and on Finish
    /// gathers the visited pages' values and runs Execute. Start, Next, Back and Finish also run without the window.</summary>
    public class BAManagedWizardImpl : Form, IWizard
    {
        private readonly BaseComponent m_component;
        private readonly object m_application;
        private readonly List<BaseWizardPage> m_history = new List<BaseWizardPage>();
        private readonly HashSet<BaseWizardPage> m_initialized = new HashSet<BaseWizardPage>();
        private readonly Panel m_pagePanel = new Panel { Location = new Point(0, 0), Size = new Size(496, 340) };
        private readonly Button m_back = new Button { Text = "< Back", Location = new Point(170, 350), Name = "backButton", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button m_next = new Button { Text = "Next >", Location = new Point(250, 350), Name = "nextButton", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button m_finish = new Button { Text = "Finish", Location = new Point(330, 350), Name = "finishButton", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button m_cancel = new Button { Text = "Cancel", Location = new Point(410, 350), Name = "cancelButton", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private bool m_nextEnabled, m_finishEnabled;

        public BAManagedWizardImpl(BaseComponent component, object application, IPropertySet wizardParams)
        {
            m_component = component;
            m_application = application;
            WizardParams = wizardParams ?? new PropertySetClass();
            ResultProperties = new PropertySetClass();
            component.ResultProperties = ResultProperties;
            component.Init(application, WizardParams);

            Text = component.Caption;
            ClientSize = new Size(496, 384);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { m_pagePanel, m_back, m_next, m_finish, m_cancel });
            CancelButton = m_cancel;
            m_back.Click += (s, e) => Back();
            m_next.Click += (s, e) => Next();
            m_finish.Click += (s, e) => FinishFromButton();
        }

        public IPropertySet WizardParams { get; private set; }
        public IPropertySet ResultProperties { get; private set; }
        public BaseWizardPage CurrentPage { get { return m_history.Count == 0 ? null : m_history[m_history.Count - 1]; } }
        public IEnumerable<BaseWizardPage> VisitedPages { get { return m_history; } }

        /// <summary>What Execute threw, if it failed.</summary>
        public Exception Error { get; private set; }

        public bool CanGoBack { get { return m_history.Count > 1; } }
        public bool CanGoNext { get { return m_nextEnabled && HasNextPage; } }
        /// <summary>Whether Finish can be pressed: the page lets the user on (its check holds), and it is the last page or
        /// has made Finish available.</summary>
        public bool CanFinish { get { return m_nextEnabled && (m_finishEnabled || !HasNextPage); } }

        /// <summary>Whether a page follows the current one: a branch that always does, or may (its property is written
        /// when the page is left), or whose property — one of the page's own values — holds now.</summary>
        private bool HasNextPage
        {
            get
            {
                object value;
                return CurrentPage != null && CurrentPage.Branches.Any(b => !b.IsConditional
                    || !CurrentPage.TryGetWizardParam(b.PropertyName, out value) || b.Holds(WizardParams, ResultProperties, CurrentPage));
            }
        }

        public void EnableNext(bool enable) { m_nextEnabled = enable; UpdateView(); }
        public void EnableFinish(bool enable) { m_finishEnabled = enable; UpdateView(); }

        /// <summary>Shows the wizard; what kept it from showing its first page (a page Mono cannot load) is thrown.</summary>
        public new DialogResult ShowDialog()
        {
            DialogResult result = base.ShowDialog();
            if (m_startError != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(m_startError).Throw();
            return result;
        }

        private Exception m_startError;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try { Start(); }
            catch (Exception ex) when (Modal)
            {
                m_startError = ex;
                DialogResult = DialogResult.Abort;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (BaseWizardPage page in m_initialized)
                page.OnUnload();
            base.OnFormClosed(e);
        }

        public void Start()
        {
            m_history.Clear();
            Show(Choose(m_component.StartPages.Select(p => new WizardBranch { Page = p })));
        }

        /// <summary>Runs the page's check, keeps its values and shows the page that follows; false when refused.</summary>
        public bool Next()
        {
            if (!CanGoNext || !Leave())
                return false;
            BaseWizardPage next = Choose(CurrentPage.Branches, CurrentPage);
            if (next == null)
                return false;
            Show(next);
            return true;
        }

        public bool Back()
        {
            if (!CanGoBack || !CurrentPage.OnBack())
                return false;
            m_history.RemoveAt(m_history.Count - 1);
            CurrentPage.GoPreviousPage = true;
            Enter(CurrentPage);
            return true;
        }

        /// <summary>Runs the page's check, gathers every visited page's values and runs Execute; false when refused.</summary>
        public bool Finish()
        {
            if (!CanFinish || !Leave())
                return false;
            foreach (BaseWizardPage page in m_history)
                page.SavePage();
            m_component.Execute(ResultProperties, WizardParams);
            return true;
        }

        private void FinishFromButton()
        {
            try
            {
                if (Finish())
                    DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Error = ex;
                MsgUtilities.ShowErrorMessage(Handle, ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : ""));
                DialogResult = DialogResult.Abort;
            }
        }

        private bool Leave()
        {
            if (!CurrentPage.OnNext())
                return false;
            CurrentPage.SavePage();
            return true;
        }

        private BaseWizardPage Choose(IEnumerable<WizardBranch> branches, BaseWizardPage from = null)
        {
            List<WizardBranch> all = branches.ToList();
            WizardBranch chosen = all.FirstOrDefault(b => b.IsConditional && b.Holds(WizardParams, ResultProperties, from))
                ?? all.FirstOrDefault(b => !b.IsConditional);
            if (chosen == null)
                return null;
            BaseWizardPage.LightWeightPageDelegate d = chosen.Page as BaseWizardPage.LightWeightPageDelegate;
            return d != null ? d.Page : (BaseWizardPage)chosen.Page;
        }

        private void Show(BaseWizardPage page)
        {
            if (page == null)
                return;
            m_history.Add(page);
            page.Wizard = this;
            page.GoPreviousPage = false;
            Enter(page);
        }

        /// <summary>Shows the page: set up the first time, else its wizard values read back; then loaded and activated.</summary>
        private void Enter(BaseWizardPage page)
        {
            if (m_initialized.Add(page))
            {
                page.CreateControl();
                page.Init(m_application, WizardParams, ResultProperties);
            }
            else
                page.ReadWizardParams();
            m_nextEnabled = true;
            m_finishEnabled = false;
            UpdateView();
            page.OnLoad();
            page.OnActivate();
            UpdateView();
        }

        private void UpdateView()
        {
            BaseWizardPage page = CurrentPage;
            if (page != null && (m_pagePanel.Controls.Count == 0 || m_pagePanel.Controls[0] != page))
            {
                m_pagePanel.Controls.Clear();
                page.Location = new Point(8, 8);
                m_pagePanel.Controls.Add(page);
                m_pagePanel.Size = new Size(Math.Max(496, page.Width + 16), Math.Max(340, page.Height + 10));
                ClientSize = new Size(m_pagePanel.Width, m_pagePanel.Height + 44);
                if (!string.IsNullOrEmpty(page.Caption))
                    Text = page.Caption;
            }
            m_back.Enabled = CanGoBack;
            m_next.Enabled = CanGoNext;
            m_finish.Enabled = CanFinish;
        }
    }
}
