// Stand-in for the product's own .NET framework (dalraRa.Common): the wizard page base classes and their life
// cycle. The wizard calls Init the first time the page is shown (later, ReadWizardParams), OnLoad and OnActivate each
// time it is shown, OnNext (the page's own check, whose base saves the page) before leaving it forward, then SavePage
// again, which writes the page's state into the wizard parameters and its results into the result properties;
// OnBack (whose base keeps the page's state in the wizard parameters) before leaving it back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using IApplication = ESRI.ArcGIS.Framework.IApplication;
using BAInterfaces;

namespace dalraRa.Common
{
    /// <summary>The wizard as its pages see it.</summary>
    public interface IWizard
    {
        BaseWizardPage CurrentPage { get; }
        void EnableNext(bool enable);
        void EnableFinish(bool enable);
    }

    /// <summary>A page property kept in the wizard parameters under "PageName.Property".</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WizardParamPropertyAttribute : Attribute
    {
        public WizardParamPropertyAttribute() { }
        public WizardParamPropertyAttribute(string customName) { CustomName = customName; }

        public object DefaultValue { get; set; }

        /// <summary>The name the value is kept under instead of "PageName.Property" (shared by pages).</summary>
        public string CustomName { get; set; }

        /// <summary>The page's other parameters this one is set after (the filter of a layer after the layer).</summary>
        public string[] Dependencies { get; set; }
    }

    /// <summary>A page property handed to Execute in the result properties, under LinkedTo (or its own name).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResultPropertyAttribute : Attribute
    {
        public ResultPropertyAttribute() { }
        public ResultPropertyAttribute(string linkedTo) { LinkedTo = linkedTo; }

        public string LinkedTo { get; set; }
    }

    /// <summary>A result property that later pages read too, under LinkedTo.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SharedResultPropertyAttribute : ResultPropertyAttribute
    {
    }

    /// <summary>A link of the page tree: the page that follows when the wizard property equals the value.</summary>
    public class WizardBranch
    {
        public IBA9WizardPage Page;
        public string PropertyName;
        public object Value;

        public bool IsConditional { get { return !string.IsNullOrEmpty(PropertyName); } }

        /// <summary>Whether the property — the page's own value as it stands now, where the page is given and keeps it,
        /// else read from the wizard parameters (else the results) — equals the value;
        /// enums and numbers compare by number.</summary>
        public bool Holds(IPropertySet wizardParams, IPropertySet results, BaseWizardPage page = null)
        {
            object actual;
            if (page == null || !page.TryGetWizardParam(PropertyName, out actual))
            {
                try { actual = wizardParams.GetProperty(PropertyName); }
                catch
                {
                    try { actual = results.GetProperty(PropertyName); }
                    catch { return false; }
                }
            }
            if (actual == null || Value == null)
                return actual == Value;
            if ((actual is Enum || actual is IConvertible && !(actual is string)) && (Value is Enum || Value is IConvertible && !(Value is string)))
            {
                try { return Convert.ToDecimal(actual) == Convert.ToDecimal(Value); }
                catch (FormatException) { }
            }
            return string.Equals(Convert.ToString(actual, System.Globalization.CultureInfo.InvariantCulture),
                Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }

    [ToolboxItem(false)]
    /// <summary>Where a wizard page reads earlier pages' results with ref; BaseWizardPage adds the read with out
    /// (C# cannot hold both overloads in one class, and the pages call both).</summary>
    public abstract class WizardPageResults : UserControl
    {
        /// <summary>A result written by an earlier page; throws when no page wrote it.</summary>
        protected abstract object GetResultProperty(string name);

        /// <summary>Reads a result of an earlier page of the given type; false (the value left as it is) when there is none.</summary>
        protected bool TryGetResultProperty<T>(string name, ref T value)
        {
            object v;
            try { v = GetResultProperty(name); }
            catch (System.Runtime.InteropServices.COMException) { return false; }
            if (v is T)
                value = (T)v;
            return v is T;
        }
    }

    public class BaseWizardPage : WizardPageResults, IBA9WizardPage2
    {
        /// <summary>Stands for a page in the tree until the wizard reaches it, then creates it.</summary>
        public class LightWeightPageDelegate : IBA9WizardPage
        {
            private BaseWizardPage m_page;
            private readonly List<WizardBranch> m_branches = new List<WizardBranch>();

            public LightWeightPageDelegate(Type pageType) { PageType = pageType; }

            public Type PageType { get; private set; }
            public string Caption { get; set; }
            public string PageName { get { return m_page != null ? m_page.PageName : PageType.Name; } set { Page.PageName = value; } }
            public IBA9Component Owner { get; set; }
            public bool IsCreated { get { return m_page != null; } }
            public List<WizardBranch> Branches { get { return m_page != null ? m_page.Branches : m_branches; } }

            public void AddPage(IBA9WizardPage page, string propertyName, object propertyValue)
            {
                Branches.Add(new WizardBranch { Page = page, PropertyName = propertyName, Value = propertyValue });
            }

            public BaseWizardPage Page
            {
                get
                {
                    if (m_page == null)
                    {
                        m_page = (BaseWizardPage)Activator.CreateInstance(PageType);
                        m_page.Caption = Caption;
                        m_page.Owner = Owner;
                        m_page.Branches.AddRange(m_branches);
                    }
                    return m_page;
                }
            }
        }

        private readonly List<WizardBranch> m_branches = new List<WizardBranch>();

        /// <summary>The pages that may follow this one.</summary>
        public List<WizardBranch> Branches { get { return m_branches; } }

        /// <summary>The component whose wizard holds the page.</summary>
        public IBA9Component Owner { get; set; }

        public void AddPage(IBA9WizardPage page, string propertyName, object propertyValue)
        {
            m_branches.Add(new WizardBranch { Page = page, PropertyName = propertyName, Value = propertyValue });
        }

        protected IApplication m_application;
        protected IPropertySet m_wizardParams;
        protected IPropertySet m_resultProperties;
        private string m_pageName;
        private string m_hint;

        public BaseWizardPage()
        {
            Size = new Size(480, 330);
        }

        /// <summary>The page's name in the wizard's property sets; the class name unless the component names it.</summary>
        public string PageName
        {
            get { return m_pageName ?? GetType().Name; }
            set { m_pageName = value; }
        }

        public string Caption { get; set; }

        public virtual string Hint
        {
            get { return m_hint; }
            set { m_hint = value; }
        }

        /// <summary>The wizard window's size and place, as a resizable page keeps them (none kept yet on the first launch).</summary>
        protected int MinWizardWidth { get; set; }
        protected int MinWizardHeight { get; set; }
        protected int InitialWidth { get; set; }
        protected int InitialHeight { get; set; }
        protected int InitialTop { get; set; }
        protected int InitialLeft { get; set; }
        protected bool FirstWizardLaunch { get { return MinWizardWidth == 0; } }

        /// <summary>The wizard showing the page; a page not in a wizard yet (set up by another page) has its calls to
        /// the wizard ignored.</summary>
        public IWizard Wizard
        {
            get { return m_wizard ?? NoWizard.Instance; }
            set { m_wizard = value; }
        }
        private IWizard m_wizard;

        private sealed class NoWizard : IWizard
        {
            public static readonly NoWizard Instance = new NoWizard();
            public BaseWizardPage CurrentPage { get { return null; } }
            public void EnableNext(bool enable) { }
            public void EnableFinish(bool enable) { }
        }

        /// <summary>Whether the page is shown again because the user came back to it.</summary>
        protected internal bool GoPreviousPage { get; internal set; }

        /// <summary>Moves the wizard on (or back) from this page once the page has been shown, as if the user had.</summary>
        protected void GoNextInternally() { MoveInternally(true); }

        protected void GoBackInternally() { MoveInternally(false); }

        private void MoveInternally(bool next)
        {
            BAManagedWizardImpl wizard = Wizard as BAManagedWizardImpl;
            if (wizard != null && wizard.IsHandleCreated)
                wizard.BeginInvoke(new Func<bool>(next ? (Func<bool>)wizard.Next : wizard.Back));
        }

        /// <summary>Whether the page is walked in the wizard's Manage branch (its values then go under "Manage.").</summary>
        public bool ManageBranch { get; set; }

        public IPropertySet WizardParams { get { return m_wizardParams; } }
        public IPropertySet ResultProperties { get { return m_resultProperties; } }

        public virtual void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            m_application = application as IApplication;
            m_wizardParams = wizardParams;
            m_resultProperties = resultProperties;
            ReadWizardParams();
        }

        /// <summary>Sets each [WizardParamProperty] from the wizard parameters: the stored value, else the default; a
        /// property with neither that can be null is set to the page's own value (what its getter gives, null where the
        /// getter throws), so its setter runs and the page keeps its own choice.</summary>
        protected internal virtual void ReadWizardParams()
        {
            IPropertySet wizardParams = m_wizardParams;
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                WizardParamPropertyAttribute a = (WizardParamPropertyAttribute)Attribute.GetCustomAttribute(p, typeof(WizardParamPropertyAttribute));
                if (a == null || !p.CanWrite)
                    continue;
                object value = a.DefaultValue;
                try { value = wizardParams.GetProperty(a.CustomName ?? PageName + "." + p.Name); }
                catch { }
                if (value != null)
                    p.SetValue(this, ConvertTo(value, p.PropertyType), null);
                else if (!p.PropertyType.IsValueType || Nullable.GetUnderlyingType(p.PropertyType) != null)
                    p.SetValue(this, OwnValue(p), null);
            }
        }

        private object OwnValue(PropertyInfo p)
        {
            try { return p.CanRead ? p.GetValue(this, null) : null; }
            catch (TargetInvocationException) { return null; }
        }

        /// <summary>Called each time the page is shown, before it is activated: the page reads back what it kept in the
        /// wizard parameters (ReadFromPropertySet).</summary>
        public virtual bool OnLoad()
        {
            ReadFromPropertySet(m_wizardParams);
            return true;
        }

        /// <summary>Called when the wizard closes, for every page it showed.</summary>
        public virtual void OnUnload() { }
        public virtual bool OnActivate() { return true; }

        /// <summary>The page's own check before it is left forward; the page is saved first (the pages check, after
        /// base.OnNext(), what their WriteToPropertySet sets).</summary>
        public virtual bool OnNext()
        {
            SavePage();
            return true;
        }

        /// <summary>The page's own step before it is left back; its state is kept in the wizard parameters (not its
        /// results), to be read back when it is shown again.</summary>
        public virtual bool OnBack()
        {
            WriteToPropertySet(m_wizardParams);
            WriteWizardParams();
            WriteProperties(false);
            return true;
        }

        /// <summary>The page Back returns to, where the page names one (a page reached from several); null: the one before.</summary>
        public virtual IBA9WizardPage QueryBackPage() { return null; }

        /// <summary>Writes the page's state and results: what the wizard does after OnNext and on Finish. What the page
        /// keeps reaches the results too (components read the options the pages keep from their results); a result of
        /// the same name wins.</summary>
        public void SavePage()
        {
            WriteToPropertySet(m_wizardParams);
            if (m_resultProperties != m_wizardParams)
                WriteToPropertySet(m_resultProperties);
            WriteResults(m_resultProperties);
            WriteWizardParams();
            WriteResults();
            WriteProperties(true);
        }

        /// <summary>Writes the [WizardParamProperty] values, and the [ResultProperty] ones where asked.</summary>
        private void WriteProperties(bool results)
        {
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead)
                    continue;
                WizardParamPropertyAttribute w = (WizardParamPropertyAttribute)Attribute.GetCustomAttribute(p, typeof(WizardParamPropertyAttribute));
                if (m_wizardParams != null && w != null)
                    m_wizardParams.SetProperty(w.CustomName ?? PageName + "." + p.Name, p.GetValue(this, null));
                ResultPropertyAttribute r = (ResultPropertyAttribute)Attribute.GetCustomAttribute(p, typeof(ResultPropertyAttribute));
                if (results && r != null && m_resultProperties != null)
                    m_resultProperties.SetProperty(r.LinkedTo ?? p.Name, p.GetValue(this, null));
            }
        }

        /// <summary>Whether the trees of field pages show as trees (else as lists), shared by all pages.</summary>
        public static bool m_blIsTreeView = true;

        /// <summary>Whether the wizard may be resized while the page shows.</summary>
        public virtual bool IsSizeable { get { return false; } }

        /// <summary>The online credits display; none, as the portal is not signed in.</summary>
        public CreditsWindow CreditsDisplay { get { return null; } }

        /// <summary>The page that follows this one as things stand now.</summary>
        public BaseWizardPage QueryNextPage()
        {
            WizardBranch branch = m_branches.FirstOrDefault(b => b.IsConditional && b.Holds(m_wizardParams, m_resultProperties))
                ?? m_branches.FirstOrDefault(b => !b.IsConditional);
            if (branch == null)
                return null;
            LightWeightPageDelegate d = branch.Page as LightWeightPageDelegate;
            return d != null ? d.Page : (BaseWizardPage)branch.Page;
        }

        /// <summary>The current value of the page's [WizardParamProperty] kept under the name (or named so on the page itself), if it has one.</summary>
        public bool TryGetWizardParam(string name, out object value)
        {
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                WizardParamPropertyAttribute w = (WizardParamPropertyAttribute)Attribute.GetCustomAttribute(p, typeof(WizardParamPropertyAttribute));
                if (w != null && p.CanRead && (string.Equals(w.CustomName ?? PageName + "." + p.Name, name, StringComparison.OrdinalIgnoreCase) || p.Name == name))
                {
                    value = p.GetValue(this, null);
                    return true;
                }
            }
            value = null;
            return false;
        }

        /// <summary>The layers the page works on that need a spatial index built first.</summary>
        public virtual IEnumerable<ESRI.ArcGIS.Carto.IFeatureLayer> GetLayersWithoutSpatialIndex()
        {
            return new ESRI.ArcGIS.Carto.IFeatureLayer[0];
        }

        /// <summary>Whether the layer lacks the spatial index its feature class needs (the stand-in's need none).</summary>
        protected bool IsSpatialIndexRequired(ESRI.ArcGIS.Carto.IFeatureLayer layer)
        {
            return false;
        }

        protected virtual void WriteWizardParams() { }
        protected virtual void WriteResults() { }

        protected virtual void ReadFromPropertySet(IPropertySet propertySet) { }
        protected virtual void WriteToPropertySet(IPropertySet propertySet) { }
        protected virtual void WriteResults(IPropertySet propertySet) { }

        protected override object GetResultProperty(string name)
        {
            return m_resultProperties.GetProperty(name);
        }

        /// <summary>Reads a result of an earlier page of the given type; false (and the default) when there is none.</summary>
        protected bool TryGetResultProperty<T>(string name, out T value)
        {
            value = default(T);
            return TryGetResultProperty(name, ref value);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt32(value));
            if (value is Enum)
                value = Convert.ToInt32(value);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A page with a fixed hint and picture on its left and its own controls on the right.</summary>
    [ToolboxItem(false)]
    public class BaseStaticTextImagePage : BaseWizardPage
    {
        protected GroupBox groupBox;
        protected PictureBox bitmapPicBox;
        protected Label hintLabel;

        public BaseStaticTextImagePage()
        {
            Utilities.InitUICulture();
            groupBox = new GroupBox { Location = new Point(3, 3), Size = new Size(190, 320), FlatStyle = FlatStyle.Popup, TabStop = false, Name = "groupBox" };
            bitmapPicBox = new PictureBox { Location = new Point(6, 16), Size = new Size(176, 140), SizeMode = PictureBoxSizeMode.Zoom, Name = "bitmapPicBox" };
            hintLabel = new Label { Location = new Point(6, 164), Size = new Size(176, 150), Name = "hintLabel" };
            groupBox.Controls.Add(bitmapPicBox);
            groupBox.Controls.Add(hintLabel);
            Controls.Add(groupBox);
        }

        public override string Hint
        {
            get { return hintLabel.Text; }
            set { hintLabel.Text = RMW.ReplaceCustAndStoreToAlias(value); }
        }

        /// <summary>The page's picture.</summary>
        public Image Image
        {
            get { return bitmapPicBox.Image; }
            set { bitmapPicBox.Image = value; }
        }

        public override bool OnLoad()
        {
            if (bitmapPicBox.Image == null)
                bitmapPicBox.Image = UtilitiesDesktop.GetWizardPageImage(this);
            return base.OnLoad();
        }
    }
}
