/*
 * A wizard page where the user picks one or more report templates in a two-sided multi-selector,
 * plus either a report style and advanced output options or a data layer, depending on
 * GlobalProperties.EnableCrystalReports. OnLoad first decides between business-layer mode and
 * data-layer mode, then fills the shared m_templates collection. That collection takes installed
 * templates from the repository, Fusion templates from the report templates folder, and online
 * templates that arrive later from background tasks. Each change to the selection is copied into
 * SelectedTemplates, which is published as a shared wizard result. Next is enabled only while
 * something is selected. Changing the data layer, either in the combo or in the advanced options
 * dialog, rebuilds the list and restores earlier selections by template name.
 */
using System.ComponentModel;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using dalraRa.Shared;
using dalraRa.SharedControls;
using dalraRa.Reports.ReportTemplates.PortalReports;
using System.Runtime.InteropServices;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using dalraRa.Common;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using dalraRa.ReportingRuntime;
using dalraRa.Repository;
using ESRI.ArcGIS.Carto;
using dalraRa.ReportTemplates;
using dalraRa.Controls;
using UserItem = dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection.UserItem;
using ungeneric = System.Collections.Generic;
using System.IO;
using dalraRa.BAOClient;
using ReportResources = dalraRa.Reports.res.localization;
using reslocalization=dalraRa.Reports.res.localization;
using GEClient = dalraRa.Common.GEClient;

namespace dalraRa.Reports
{
    /// <summary>
    /// Selects the report style and the template
    /// </summary>
    [ComVisible(true),
      Guid("A5D88FCD-7D04-48d6-AA19-2FC077CAA736")]
    public class SelectTemplatesPage : Common.BaseWizardPage
    {
        /// <summary>
        /// One entry in the selector. Name is the key used for matching and for the published
        /// selection, and it is null for "loading" or error placeholder rows. Text is what the user
        /// sees, and Category is the category path the item is grouped under.
        /// </summary>
        private class TemplateItem : INotifyPropertyChanged, IFilterInfo
        {
            public TemplateItem(string name, string text, params string[] category)
            {
                Name = name;
                _text = text;
                Category = category;
            }

            public string[] Category { get; private set; }
            string _text;
            public string Text
            {
                get { return _text; }
                set
                {
                    _text = value;
                    // Raising PropertyChanged lets a placeholder that is already shown be
                    // relabelled in place, for example to an error message.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Text"));
                }
            }

            public string Name { get; private set; }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Filtering by alias matches the displayed text. Keywords and the explicitly
            /// implemented IFilterInfo.Category both return null, so neither adds any filter terms.
            /// </summary>
            public string Alias { get { return Text; } }

            public string[] Keywords { get { return null; } }

            /// <summary>
            /// The explicit interface member hides the public string[] Category from IFilterInfo
            /// only. The categorizer still groups items by the array.
            /// </summary>
            string IFilterInfo.Category { get { return null; } }
        }

        /// <summary>
        /// Gives the selector each item's category path and display text. An item can be chosen
        /// only when its Name is not null, so placeholder rows stay visible but cannot be selected.
        /// </summary>
        private class Categorizer : ViewCategorizer
        {
            public override object[] GetCategory(object item)
            {
                // A direct cast: every object in m_templates is a TemplateItem. Any other item
                // type would throw InvalidCastException.
                return ((TemplateItem)item).Category;
            }

            public override object GetItemView(object item)
            {
                var ti = item as TemplateItem;
                if (ti != null)
                    return ti.Text;
                return item;
            }

            public override bool IsItemEnabled(object item)
            {
                return ((TemplateItem)item).Name != null;
            }
        }

        /// <summary>
        /// Set while LoadReportTemplates rebuilds the selector's selection. Without it, each Clear
        /// or Add would fire SelectionChanged and overwrite SelectedTemplates with a partial list.
        /// </summary>
        private bool m_updatingSelection;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbList;
        private System.Windows.Forms.RadioButton rbTree;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label reportStyleLabel;
        private dalraRa.Controls.ReportStylesComboBox reportStyleComboBox;
        private System.Windows.Forms.Button btnAdvancedOptions;
        private dalraRa.Controls.Controls.LayersComboboxCtrl cbData;
        /// <summary>
        /// Empty name and path mean no data layer is chosen. In that case LoadReportTemplates asks
        /// for templates with an empty path.
        /// </summary>
        private string m_BDSLayerName = "";
        private string m_BDSLayerPath = "";
        /// <summary>
        /// Bound to the selector as AvailableItems, so every Add or Remove on this collection shows
        /// up in the list at once. LoadReportTemplates clears it before each rebuild.
        /// </summary>
        private ObservableCollection<TemplateItem> m_templates = new ObservableCollection<TemplateItem>();
        protected System.Windows.Forms.Label label3;
        private System.Windows.Forms.Integration.ElementHost multiSelectorHost;
        MultiSelector multiSelector;

        private IContainer components;
        /// <summary>
        /// -1 and empty values act as "not set" sentinels. The matching property setters replace
        /// them with values read from the global properties.
        /// </summary>
        private string m_exportPath = "";
        private int m_exportFormat = -1;
        private string m_printerName = "";
        private bool m_collateCopies = true;
        private short m_numOfCopies = 1;
        private IFeatureLayer m_BDSLayer;
        private int m_exportDataFormat = -1;
        /// <summary>
        /// Set in OnLoad when a template lookup returns nothing. OnActivate reads it to warn the
        /// user.
        /// </summary>
        bool m_noTemplatesAvailable;
        bool m_noBDSLayersInMap;
        /// <summary>
        /// True when the BusinessLayer result property holds a feature layer. Templates then come
        /// from that layer, online templates are not loaded, and the data controls are disabled.
        /// </summary>
        bool m_busReportMode;
        IFeatureLayer m_busLayer;

        public SelectTemplatesPage()
        {
            Common.Utilities.InitUICulture();

            InitializeComponent();
            m_blIsTreeView = true;

            // Both key selectors use Name, so a selected item can be matched against a freshly
            // built TemplateItem with the same name.
            multiSelector.Categorizer = new Categorizer();
            multiSelector.AvailableItems = m_templates;
            multiSelector.AvailableItemKeySelector = item => ((TemplateItem)item).Name;
            multiSelector.SelectedItemKeySelector = item => ((TemplateItem)item).Name;

            multiSelector.Icon = dalraRa.Controls.ControlUtilities.GetRepositoryItemIcon("dalraRa.Repository.res.BusinessGenericReportTemplate16.png");
            multiSelector.SelectionChanged += multiSelector_SelectionChanged;

            // Crystal mode shows the style combo and the advanced options button. Otherwise the
            // data layer label and combo are shown instead.
            label3.Visible = !GlobalProperties.EnableCrystalReports;
            cbData.Visible = !GlobalProperties.EnableCrystalReports;
            btnAdvancedOptions.Visible = GlobalProperties.EnableCrystalReports;
            reportStyleComboBox.Visible = GlobalProperties.EnableCrystalReports;
        }

        void multiSelector_SelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// Copies the selector's current selection into SelectedTemplates in selector order. For
        /// example, selecting items named "A" and "*B" gives ["A", "*B"]. It then refreshes the
        /// Next button and, when a credits display exists, the credit estimate.
        /// </summary>
        void OnSelectionChanged()
        {
            // Skips the update during a programmatic rebuild. LoadReportTemplates calls this
            // method itself once the rebuild is done.
            if (m_updatingSelection)
                return;

            SelectedTemplates = new string[multiSelector.SelectedItems.Count];
            for (var i = 0; i < SelectedTemplates.Length; i++)
                SelectedTemplates[i] = ((TemplateItem)multiSelector.SelectedItems[i]).Name;

            UpdateEnableStatus();
            if (CreditsDisplay!=null)
                ShowCreditsAsync();
        }

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region [ Windows Form Designer generated code ]
        /// <summary>
        /// This code is used by the Forms Designer.
        /// <para>Use the Forms Designer to modify this method.</para>
        /// <para>Do not modify this method with the Windows code editor.</para>
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTemplatesPage));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.rbList = new System.Windows.Forms.RadioButton();
            this.rbTree = new System.Windows.Forms.RadioButton();
            this.reportStyleLabel = new System.Windows.Forms.Label();
            this.btnAdvancedOptions = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.multiSelectorHost = new System.Windows.Forms.Integration.ElementHost();
            this.multiSelector = new dalraRa.Controls.MultiSelector();
            this.cbData = new dalraRa.Controls.Controls.LayersComboboxCtrl();
            this.reportStyleComboBox = new dalraRa.Controls.ReportStylesComboBox();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "report.JPG");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rbList
            // 
            resources.ApplyResources(this.rbList, "rbList");
            this.rbList.Name = "rbList";
            this.rbList.CheckedChanged += new System.EventHandler(this.rbList_CheckedChanged);
            // 
            // rbTree
            // 
            resources.ApplyResources(this.rbTree, "rbTree");
            this.rbTree.Checked = true;
            this.rbTree.Name = "rbTree";
            this.rbTree.TabStop = true;
            this.rbTree.CheckedChanged += new System.EventHandler(this.rbTree_CheckedChanged);
            // 
            // reportStyleLabel
            // 
            resources.ApplyResources(this.reportStyleLabel, "reportStyleLabel");
            this.reportStyleLabel.BackColor = System.Drawing.Color.Transparent;
            this.reportStyleLabel.Name = "reportStyleLabel";
            // 
            // btnAdvancedOptions
            // 
            resources.ApplyResources(this.btnAdvancedOptions, "btnAdvancedOptions");
            this.btnAdvancedOptions.Name = "btnAdvancedOptions";
            this.btnAdvancedOptions.Click += new System.EventHandler(this.btnAdvancedOptions_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // multiSelectorHost
            // 
            resources.ApplyResources(this.multiSelectorHost, "multiSelectorHost");
            this.multiSelectorHost.Name = "multiSelectorHost";
            this.multiSelectorHost.Child = this.multiSelector;
            // 
            // cbData
            // 
            this.cbData.BDSOnTop = false;
            this.cbData.CanOpenFromFile = false;
            this.cbData.DatasetType = ((dalraRa.Common.DatasetTypes)(((dalraRa.Common.DatasetTypes.DataComponent | dalraRa.Common.DatasetTypes.StandardLayer)
                        | dalraRa.Common.DatasetTypes.StandardTables)));
            this.cbData.ExclusionItems = null;
            this.cbData.ExpandGroupLayers = true;
            this.cbData.FileType = 0;
            this.cbData.Filter = 0;
            this.cbData.HelpID = 0;
            this.cbData.LayerComboName = null;
            resources.ApplyResources(this.cbData, "cbData");
            this.cbData.Name = "cbData";
            this.cbData.NoneItemText = null;
            this.cbData.SelectedIndex = -1;
            this.cbData.SelectedPath = null;
            this.cbData.ShowNoneValue = false;
            this.cbData.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cbData_OnSelectedDatasetChanged);
            // 
            // reportStyleComboBox
            // 
            resources.ApplyResources(this.reportStyleComboBox, "reportStyleComboBox");
            this.reportStyleComboBox.DisplayMember = "Alias";
            this.reportStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.reportStyleComboBox.FormattingEnabled = true;
            this.reportStyleComboBox.Name = "reportStyleComboBox";
            this.reportStyleComboBox.Selected = null;
            // 
            // SelectTemplatesPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.multiSelectorHost);
            this.Controls.Add(this.cbData);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnAdvancedOptions);
            this.Controls.Add(this.reportStyleComboBox);
            this.Controls.Add(this.rbTree);
            this.Controls.Add(this.rbList);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.reportStyleLabel);
            this.Name = "SelectTemplatesPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region [ Public Properties ]

        /// <summary>
        /// Template names published as the SelectedReportTemplates result. Names that start with
        /// "*" are online templates (see OnlineSelectedTemplates).
        /// </summary>
        [Common.WizardParamProperty]
        [Common.SharedResultProperty(LinkedTo = "SelectedReportTemplates")]
        public string[] SelectedTemplates { get; set; }

        /// <summary>
        /// The getter reports the list radio button. The setter switches the selector's display
        /// mode but leaves the radio buttons unchanged.
        /// </summary>
        [Common.WizardParamProperty(DefaultValue = false)]
        public bool ViewTypeList
        {
            get { return rbList.Checked; }
            set
            {
                var m = value ? CategorizedViewMode.Flat : CategorizedViewMode.Tree;
                multiSelector.LeftMode = m;
                multiSelector.RightMode = m;
            }
        }

        [Common.WizardParamProperty]
        [Common.SharedResultProperty(LinkedTo = "ReportStyle")]
        public string ReportStyle
        {
            get { return reportStyleComboBox.Selected; }
            set { reportStyleComboBox.Selected = value; }
        }

        /// <summary>
        /// The default "&lt;Unknown&gt;" means "use the ExportPath global property". A missing or
        /// non-string property becomes an empty string, and any other value is stored as given.
        /// </summary>
        [Common.WizardParamProperty(DefaultValue = "<Unknown>")]
        [Common.SharedResultProperty(LinkedTo = "ReportExportPath")]
        public string ExportPath
        {
            get { return m_exportPath; }
            set
            {
                if (value == "<Unknown>")
                {
                    BAInterfaces.IBA9Properties iba9Prop = Common.Utilities.GetBAExtension() as BAInterfaces.IBA9Properties;
                    BAInterfaces.IBA9PropertySet pPropSet = iba9Prop.GlobalProperties;
                    m_exportPath = pPropSet.GetProperty("ExportPath") as string;
                    if (m_exportPath == null)
                        m_exportPath = string.Empty;
                }
                else
                {
                    m_exportPath = value;
                }
            }
        }

        /// <summary>
        /// -1 means "read the ExportFormat global property". If that property is missing or not
        /// parseable, Int32.Parse throws and the catch stores 0.
        /// </summary>
        [Common.WizardParamProperty(DefaultValue = -1)]
        [Common.SharedResultProperty(LinkedTo = "ReportExportFormat")]
        public int ExportFormat
        {
            get { return m_exportFormat; }
            set
            {
                if (value != -1)
                {
                    m_exportFormat = value;
                }
                else
                {
                    try
                    {
                        BAInterfaces.IBA9Properties iba9Prop = Common.Utilities.GetBAExtension() as BAInterfaces.IBA9Properties;
                        BAInterfaces.IBA9PropertySet pPropSet = iba9Prop.GlobalProperties;
                        m_exportFormat = Int32.Parse(pPropSet.GetProperty("ExportFormat") as string);
                    }
                    catch
                    {
                        m_exportFormat = 0;  //.rtf
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as ExportFormat: -1 means read the global ExportDataFormat property, and any
        /// failure falls back to 0.
        /// </summary>
        [Common.SharedResultProperty(LinkedTo="ReportExportDataFormat")]
        [Common.WizardParamProperty(DefaultValue = -1)]
        public int ExportDataFormat
        {
            get { return m_exportDataFormat; }
            set
            {
                if (value != -1)
                {
                    m_exportDataFormat = value;
                }
                else
                {
                    try
                    {
                        BAInterfaces.IBA9Properties iba9Prop = Common.Utilities.GetBAExtension() as BAInterfaces.IBA9Properties;
                        BAInterfaces.IBA9PropertySet pPropSet = iba9Prop.GlobalProperties;
                        m_exportDataFormat = Int32.Parse(pPropSet.GetProperty("ExportDataFormat") as string);
                    }
                    catch { m_exportDataFormat = 0; }
                }
            }
        }

        /// <summary>
        /// An empty name is replaced by the PrinterName global property. There is no try block
        /// here, so a failed lookup or a non-string value throws out of the setter.
        /// </summary>
        [Common.WizardParamProperty(DefaultValue = "")]
        [Common.SharedResultProperty(LinkedTo="PrinterName")]
        public string PrinterName
        {
            get { return m_printerName; }
            set
            {
                m_printerName = value;
                if (m_printerName == "")
                {
                    BAInterfaces.IBA9Properties iba9Prop = Common.Utilities.GetBAExtension() as BAInterfaces.IBA9Properties;
                    BAInterfaces.IBA9PropertySet pPropSet = iba9Prop.GlobalProperties;
                    m_printerName = (string)pPropSet.GetProperty("PrinterName");
                }
            }
        }

        /// <summary>
        /// Typed as object so that null can mean "read the CollateCopies global property", falling
        /// back to true. A non-null value must be a boxed bool, or the cast throws.
        /// </summary>
        [Common.WizardParamProperty]
        [Common.SharedResultProperty(LinkedTo="CollateCopies")]
        public object CollateCopies
        {
            get { return m_collateCopies; }
            set
            {
                if (value == null)
                {
                    try
                    {
                        BAInterfaces.IBA9Properties iba9Prop = Common.Utilities.GetBAExtension() as BAInterfaces.IBA9Properties;
                        BAInterfaces.IBA9PropertySet pPropSet = iba9Prop.GlobalProperties;
                        m_collateCopies = Boolean.Parse(pPropSet.GetProperty("CollateCopies") as string);
                    }
                    catch
                    {
                        m_collateCopies = true;
                    }
                }
                else
                {
                    m_collateCopies = (bool)value;
                }
            }
        }

        /// <summary>
        /// 0 means "read the NumOfCopies global property". A missing or unparseable value falls
        /// back to 1 copy.
        /// </summary>
        [Common.SharedResultProperty(LinkedTo="NumberOfCopies")]
        [Common.WizardParamProperty(DefaultValue = (short)0)]
        public short NumOfCopies
        {
            get { return m_numOfCopies; }
            set
            {
                if (value == 0)
                {
                    try
                    {
                        BAInterfaces.IBA9Properties iba9Prop = Common.Utilities.GetBAExtension() as BAInterfaces.IBA9Properties;
                        BAInterfaces.IBA9PropertySet pPropSet = iba9Prop.GlobalProperties;
                        m_numOfCopies = Int16.Parse(pPropSet.GetProperty("NumOfCopies") as string);
                    }
                    catch
                    {
                        m_numOfCopies = 1;
                    }
                }
                else
                {
                    m_numOfCopies = value;
                }
            }
        }

        /// <summary>
        /// Assigned only when the advanced options dialog is accepted in data-layer mode. Until
        /// then it stays null.
        /// </summary>
        [Common.SharedResultProperty(LinkedTo = "DataLayer")]
        public IFeatureLayer BDSLayer { get { return m_BDSLayer; } }

        [Common.WizardParamProperty(DefaultValue = "")]
        public string BDSLayerName { get { return m_BDSLayerName; } set { m_BDSLayerName = value; } }

        [Common.WizardParamProperty(DefaultValue = "")]
        [Common.SharedResultProperty(LinkedTo = "DataLayerPath")]
        public string BDSLayerPath { get { return m_BDSLayerPath; } set { m_BDSLayerPath = value; } }

        #endregion

        /// <summary>
        /// Reapplies the report style visibility after base initialisation, alongside the
        /// visibility set in the constructor.
        /// </summary>
        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            reportStyleLabel.Visible = GlobalProperties.EnableCrystalReports;
            reportStyleComboBox.Visible = GlobalProperties.EnableCrystalReports;
        }

        /// <summary>
        /// Warnings are shown only in data-layer mode with online reports off, because in those
        /// cases an empty list is the user's only template source. Activation continues either way.
        /// </summary>
        public override bool OnActivate()
        {
            if (!m_busReportMode && !ReportFrameworkUtilities.LoadOnlineReports)
            {
                if (m_noBDSLayersInMap)
                {
                    MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_MSG_NO_BDS_LAYERS", typeof(SelectTemplatesPage)), MessageBoxIcon.Exclamation);
                }
                else if (m_noTemplatesAvailable)
                {
                    MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_ERR_CANT_GET_TEMPLATES_FOR_BDS", typeof(SelectTemplatesPage)), MessageBoxIcon.Exclamation);
                }
            }
            return base.OnActivate();
        }

        bool m_insideOnLoad;

        CancellationTokenSource m_portalConnectionTS;
        /// <summary>
        /// Order matters here: business mode must be known before templates are loaded. The
        /// templates must be loaded before the lock decision. The combo is configured last, while
        /// m_insideOnLoad keeps its change handler from reloading everything again.
        /// </summary>
        public override bool OnLoad()
        {
            m_insideOnLoad = true;
            try
            {
                var ret = base.OnLoad();

                m_busLayer = null;
                // A missing BusinessLayer result property may throw. That case is treated the same
                // as no business layer.
                try
                {
                    m_busLayer = GetResultProperty("BusinessLayer") as IFeatureLayer;
                }
                catch { }

                m_busReportMode = m_busLayer != null;

                if (!m_busReportMode)
                {
                    var idProv = new BA9UnmanagedTools.BA9AppRefProviderClass();
                    var extension = idProv.application;

                    m_noTemplatesAvailable = false;

                    // With no layer path passed in, the default dataset's file becomes the layer
                    // path and name, but only when a dataset is available. The .Result call blocks
                    // until the default is known.
                    if (string.IsNullOrEmpty(m_BDSLayerPath))
                    {
                        if (DatasetUtilities.IsDatasetAvailable)
                        {
                            var bds = new DesktopBdsService().GetDefaultBds().Result.GetDesktopReference();
                            m_BDSLayerPath = bds.BdsFile;
                            m_BDSLayerName = DesktopBdsReference.GetBdsReferenceName(bds);
                        }
                    }
                }

                LoadReportTemplates();
                // An empty list locks the page only when online reports are off. The flag is set
                // always in business mode, but in data-layer mode only when a path existed, so
                // having no layer at all causes no warning.
                if (m_templates.Count == 0 && !ReportFrameworkUtilities.LoadOnlineReports)
                {
                    if (!m_busReportMode)
                    {
                        if (!string.IsNullOrEmpty(m_BDSLayerPath))
                            m_noTemplatesAvailable = true;
                    }
                    else
                    {
                        m_noTemplatesAvailable = true;
                    }

                    LockAllControls(true);
                }
                else
                {
                    LockAllControls(false);
                }

                // Setting the radio buttons fires their CheckedChanged handlers, which apply the
                // matching tree or flat mode to the selector.
                rbTree.Checked = m_blIsTreeView;
                rbList.Checked = !rbTree.Checked;

                // Fusion templates are added after the emptiness check, so they neither prevent
                // nor undo the lock.
                AddFusionTemplates();

                label3.Enabled = !m_busReportMode;
                cbData.Enabled = !m_busReportMode;
                // The combo is configured only in data-layer mode without Crystal reports, which
                // is also the only case where it is visible and enabled.
                if (!m_busReportMode && !GlobalProperties.EnableCrystalReports)
                {
                    cbData.Application = m_application;
                    cbData.DatasetType = DatasetTypes.AllDataComponents;
                    cbData.Filter = (int)(Filter.FILTER_FILETYPE_FGDB | Filter.FILTER_FILETYPE_SHAPEFILE | Filter.FILTER_FILETYPE_MDB);
                    cbData.ExpandGroupLayers = true;
                    cbData.SelectDefaultHierarchy();

                    var pIdProv = Common.Utilities.GetBAExtension(m_application) as BAInterfaces.IBAExtension;
                    var appProp = pIdProv as BAInterfaces.IBA9Properties;
                    BAInterfaces.IBA9PropertySet datasetProp = null;

                    if (appProp != null)
                    {
                        var globalProp = appProp.GlobalProperties;
                        if (DatasetUtilities.IsDatasetAvailable)
                        {
                            datasetProp = appProp.get_DatasetProperties(DatasetUtilities.CurrentDataset.ID);
                        }
                    }

                    // The preferred layer is the passed-in name. Failing that, it is the dataset's
                    // DefaultBDSLayer property.
                    var defName = m_BDSLayerName;
                    if (defName == null || defName.Length == 0)
                    {
                        if (datasetProp != null)
                            defName = (string)datasetProp.GetProperty("DefaultBDSLayer");
                    }

                    if (!string.IsNullOrEmpty(defName))
                    {
                        // If the requested name is not in the combo, the selected name will differ
                        // after assignment, so the first entry is chosen instead.
                        cbData.SelectedName = defName;
                        if (cbData.SelectedName != defName)
                            cbData.SelectedIndex = 0;
                    }
                    else
                    {
                        cbData.SelectedIndex = 0;
                    }
                }

                ShowCreditsAsync();

                return ret;
            }
            finally
            {
                // The flag is cleared even if loading throws, so later user changes in the combo
                // still reach their handler.
                m_insideOnLoad = false;
            }
        }

        /// <summary>
        /// Going back resets the credit estimate to zero reports.
        /// </summary>
        public override bool OnBack()
        {
            if (CreditsDisplay != null)
                CreditsDisplay.UpdateResultAsync(new GEClient.CreditConsumptionParameters { ReportCount = 0 });

            return base.OnBack();
        }

        /// <summary>
        /// Estimates credits as online selected templates × boundaries. For example, 2 online
        /// templates and 3 boundaries give 6. With no Boundaries result, the multiplier is 1 and
        /// the estimate is 2.
        /// </summary>
        void ShowCreditsAsync()
        {
            if (CreditsDisplay == null)
                return;

            object[] boundaries;
            m_resultProperties.TryGetProperty("Boundaries", out boundaries);

            var multiplier = -1;
            if (boundaries == null)
                multiplier = 1;
            else
                multiplier = boundaries.Length;

            CreditsDisplay.ShowAsync(new GEClient.CreditConsumptionParameters { ReportCount = OnlineSelectedTemplates.Length * multiplier });
        }

        /// <summary>
        /// Only names that start with "*" count as online templates here. Installed and Fusion
        /// templates are left out of the credit estimate.
        /// </summary>
        string[] OnlineSelectedTemplates
        {
            get { return SelectedTemplates.Where(name => name.StartsWith("*")).ToArray(); }
        }


        /// <summary>
        /// Scans each subfolder of the report templates folder for a header whose Type is "Fusion".
        /// It adds only templates with at most one layer parameter. Callers run it after
        /// LoadReportTemplates has cleared the list, so repeated calls do not pile up duplicates.
        /// </summary>
        private void AddFusionTemplates()
        {
            var byCountry = new List<FusionReportMetaHeader>();

            foreach (var dir in Directory.EnumerateDirectories(Common.Utilities.GetReportTemplatesFolderPath()))
            {
                var header = FusionReportMetaHeader.FromDirectory(dir);
                if (header != null && header.Type == "Fusion")
                {
                    byCountry.Add(header);
                }
            }

            foreach (var h in byCountry)
            {
                var meta = FusionReportMeta.Deserialize(h.Directory, h.FileName);
                var parameters = meta.Parameters;
                int layerParamsCount = parameters.Count(x => x is LayerParameter);

                //We don't want to have to worry about hierarchies right now
                if (layerParamsCount <= 1)
                {
                    // The header name serves as both the selection key and the display text.
                    var item = new TemplateItem(h.Name, h.Name, h.Category);
                    m_templates.Add(item);
                }
            }
        }

        /// <summary>
        /// Adds the item only if no existing entry has the same Name.
        /// </summary>
        void Addtemplate(TemplateItem ti)
        {
            if (!m_templates.Any(x => x.Name == ti.Name))
                m_templates.Add(ti);
        }

        /// <summary>
        /// Cancelling the token makes pending online loads return without touching m_templates
        /// after the page is unloaded.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();

            if (m_portalConnectionTS != null)
                m_portalConnectionTS.Cancel();
        }

        private void rbList_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateMode();
        }

        private void rbTree_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateMode();
        }

        /// <summary>
        /// Both radio buttons call this, so one click runs it twice (once for the button being
        /// cleared and once for the one being checked). Both runs set the same mode.
        /// </summary>
        void UpdateMode()
        {
            var m = rbList.Checked ? CategorizedViewMode.Flat : CategorizedViewMode.Tree;
            multiSelector.LeftMode = m;
            multiSelector.RightMode = m;
        }

        /// <summary>
        /// The dialog gets copies of the current output settings, which are read back only on OK.
        /// In data-layer mode, a different layer name from the dialog also triggers a full template
        /// reload.
        /// </summary>
        private void btnAdvancedOptions_Click(object sender, System.EventArgs e)
        {
            try
            {
                AdvancedOptionsDlg advancedOptionsDlg = new AdvancedOptionsDlg();
                advancedOptionsDlg.Application = m_application;
                advancedOptionsDlg.DataLayerName = m_BDSLayerName;
                advancedOptionsDlg.EnableDataLayerControls = !m_busReportMode;
                advancedOptionsDlg.ExportPath = m_exportPath;
                advancedOptionsDlg.ExportFormat = m_exportFormat;
                advancedOptionsDlg.ExportDataFormat = m_exportDataFormat;
                advancedOptionsDlg.PrinterName = m_printerName;
                advancedOptionsDlg.CollateCopies = m_collateCopies;
                advancedOptionsDlg.NumberOfCopies = m_numOfCopies;
                if (advancedOptionsDlg.ShowDialog() == DialogResult.OK)
                {
                    m_exportPath = advancedOptionsDlg.ExportPath;
                    m_exportFormat = advancedOptionsDlg.ExportFormat;
                    m_exportDataFormat = advancedOptionsDlg.ExportDataFormat;
                    m_printerName = advancedOptionsDlg.PrinterName;
                    m_collateCopies = advancedOptionsDlg.CollateCopies;
                    m_numOfCopies = advancedOptionsDlg.NumberOfCopies;

                    if (!m_busReportMode)
                    {
                        m_BDSLayer = advancedOptionsDlg.DataLayer;
                        // With no layer chosen, the name and path are cleared and the method
                        // returns without reloading, so the current list stays as it is.
                        if (m_BDSLayer == null)
                        {
                            m_BDSLayerName = "";
                            m_BDSLayerPath = "";
                            return;
                        }

                        if (m_BDSLayerName != m_BDSLayer.Name)
                        {
                            // m_BDSLayerName is still the old name at this point, so a null old
                            // name clears both values instead of taking the new layer.
                            if (m_BDSLayerName != null)
                            {
                                m_BDSLayerName = m_BDSLayer.Name;
                                m_BDSLayerPath = dalraRa.Common.DBUtilities.GetFeatureClassPath(m_BDSLayer.FeatureClass);
                            }
                            else
                            {
                                m_BDSLayerName = "";
                                m_BDSLayerPath = "";
                            }

                            LoadReportTemplates();
                            if (m_templates.Count == 0)
                            {
                                Common.Utilities.ShowMessage(RMW.GetStr("IDS_ERR_CANT_GET_TEMPLATES_FOR_BDS", typeof(SelectTemplatesPage)));
                                LockAllControls(true);
                            }
                            else
                            {
                                LockAllControls(false);
                            }
                            AddFusionTemplates();
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Next is enabled only while at least one item is selected.
        /// </summary>
        protected void UpdateEnableStatus()
        {
            Wizard.EnableNext(multiSelector.SelectedItems.Count > 0);
        }
        /// <summary>
        /// Rebuilds the installed-template list for the current mode. It restores any earlier
        /// selection whose name still exists, starts the online loads, and finally republishes the
        /// selection.
        /// </summary>
        private void LoadReportTemplates()
        {
            // Previously selected names are remembered before the list is cleared. A null
            // SelectedTemplates counts as no selection.
            var selectedNames = new HashSet<string>(SelectedTemplates ?? new string[0]);
            var selectedItems = new List<TemplateItem>(selectedNames.Count);

            m_templates.Clear();

            string[] reportTemplateNames = null;
            // Always get Installed report templates
            if (m_busReportMode)
            {
                // In business mode, templates come from the business layer's dataset. Otherwise
                // they come from the current layer path.
                reportTemplateNames = BA9RepositoryUtilities.GetBusinessReportTemplates(m_busLayer as IDataset);
            }
            else
            {
                reportTemplateNames = ReportFrameworkUtilities.GetReportTemplates(m_BDSLayerPath);
            }
            var rf = BARepository.Default.ReportTemplatesFolder as BAInterfaces.IBAFolder;
            for (var li = 0; li < reportTemplateNames.Length; li++)
            {
                var name = reportTemplateNames[li];
                // The display name and category come from the matching item in the repository's
                // report templates folder.
                var ri = rf.GetItem(name, "") as BAInterfaces.IBAReportTemplateItem;
                var item = new TemplateItem(name, ri.DisplayName, ri.DisplayCategory);
                m_templates.Add(item);

                if (selectedNames.Contains(name))
                    selectedItems.Add(item);
            }

            // Suppresses OnSelectionChanged while the selection is cleared and refilled one item
            // at a time.
            m_updatingSelection = true;
            multiSelector.SelectedItems.Clear();
            foreach (var item in selectedItems)
                multiSelector.SelectedItems.Add(item);

            m_updatingSelection = false;

            if (!m_busReportMode)
            {
                // Cancels any earlier online load before starting a new one. The old tasks check
                // the token after their await and return without adding stale items to the rebuilt
                // list.
                if (m_portalConnectionTS != null)
                    m_portalConnectionTS.Cancel();
                LoadOnlineReports();
                
            }

            // Republishes the selection, so names that no longer exist for the new layer drop out
            // of SelectedTemplates.
            OnSelectionChanged();
            UpdateEnableStatus();
        }

        /// <summary>
        /// Locking disables the selector and the view-mode radios. Unlocking also recomputes Next,
        /// while locking leaves the Next button as it was.
        /// </summary>
        void LockAllControls(bool lockAll)
        {
            multiSelector.IsEnabled = !lockAll;

            rbTree.Enabled = !lockAll;
            rbList.Enabled = !lockAll;

            if (!lockAll)
            {
                UpdateEnableStatus();
            }
        }

        /// <summary>
        /// Shows a disabled "loading" row, fetches online templates on the thread pool, then swaps
        /// the row for one item per template. On failure, the row is relabelled with the error,
        /// unless the load was already cancelled.
        /// </summary>
        private async Task LoadAGOTemplates(CancellationToken ct)
        {
            var item = new TemplateItem(null, ReportResources.IDS_LOADING, ReportResources.IDS_ESRI_REPORTS);
            m_templates.Add(item);

            ReportTemplateInfo[] templateInfos = null;
            try
            {
                templateInfos = await Task.Run(() => GEClient.GeoenrichmentReports.GetReportTemplates());
            }
            catch (Exception e)
            {
                if (!ct.IsCancellationRequested)
                {
                    item.Text = "Error: " + e.Message;
                    // The placeholder is kept with its new text, and the selector is asked to
                    // reset its item view.
                    multiSelector.ResetItemsView();
                }
                return;
            }

            // A cancelled load returns here. The placeholder it added was already removed by the
            // Clear in the reload that cancelled it.
            if (ct.IsCancellationRequested)
                return;

            m_templates.Remove(item);

            if (templateInfos != null)
            {
                foreach (var info in templateInfos)
                {
                    var dataset = info.Dataset;
                    var path = OnlineReportsBuilder.GetFullOnlineTemplateName(info);
                    // Each online template gets its full online name as its key, its title as its
                    // text, and the online reports category.
                    var ti = new TemplateItem(path, info.Title, ReportResources.IDS_ESRI_REPORTS);
                    m_templates.Add(ti);
                }
            }
        }

        [Common.SharedResultProperty(LinkedTo = "CachedPortalTemplates")]
        public IList<UserItem> PortalTemplates { get; private set; }

        /// <summary>
        /// Adds two disabled "loading" rows, one for the user's own reports and one for shared
        /// reports, and fetches portal templates. Only templates whose hierarchy the default
        /// country supports are kept. On success, both rows are replaced by the filtered items.
        /// </summary>
        private async Task LoadPortalTemplates(CancellationToken ct)
        {
            var item = new TemplateItem(null, ReportResources.IDS_LOADING, ReportResources.IDS_MY_REPORTS);
            var itemSharedPortal = new TemplateItem(null, ReportResources.IDS_LOADING, ReportResources.IDS_SHARED_PORTAL_REPORTS);
            m_templates.Add(item);
            m_templates.Add(itemSharedPortal);

            try
            {
                var pc = new PortalConnection();
                PortalTemplates = await pc.GetSharedReportTemplatesAsync(new SearchParameters());
            }
            catch (Exception e)
            {
                // On failure, only the shared-reports row shows the error. PortalTemplates keeps
                // its earlier value, which may be null.
                if (!ct.IsCancellationRequested)
                {
                    itemSharedPortal.Text = "Error: " + e.Message;
                    multiSelector.ResetItemsView();
                }
            }

            if (ct.IsCancellationRequested)
                return;

            if (PortalTemplates != null)
            {
                var myUserName = AGOUtilities.AGOUserName;
                var templatesToAdd = PortalTemplates
                    .Where(portalItem => ReportingRuntime.TemplateProperties.IsHierarchySupported(GEClient.Geoenrichment.DefaultCountryInfo, new GEClient.GEHierarchy { id = GEClient.Geoenrichment.GetCountryHierarchy }, portalItem))
                    .Select(portalItem =>
                        {
                            // Templates owned by someone else go under the shared category with
                            // the owner's name as a second level. The user's own templates go
                            // under the my-reports category.
                            if (portalItem.owner != myUserName)
                                return CreateTemplateItem(portalItem, ReportResources.IDS_SHARED_PORTAL_REPORTS, portalItem.owner);
                            else
                                return CreateTemplateItem(portalItem, ReportResources.IDS_MY_REPORTS);
                        }
                        );

                m_templates.Remove(itemSharedPortal);
                m_templates.Remove(item);

                // The Select query is lazy and is evaluated here, when the items are added.
                m_templates.AddRange(templatesToAdd);
            }
        }
        /// <summary>
        /// Builds an item keyed by the full online template name and labelled with the portal
        /// title, under the given category path.
        /// </summary>
        static TemplateItem CreateTemplateItem(UserItem portalHeader, params string[] categories)
        {
            var templateName = OnlineReportsBuilder.GetFullOnlineTemplateName(portalHeader);
            return new TemplateItem(templateName, portalHeader.title, categories);
        }

        /// <summary>
        /// Does nothing unless online reports are enabled. The portal and online loads both share
        /// one new token and run concurrently. They are not awaited, so this method returns before
        /// either one finishes.
        /// </summary>
        private void LoadOnlineReports()
        {
            if (!ReportFrameworkUtilities.LoadOnlineReports)
                return;

            m_portalConnectionTS = new CancellationTokenSource();
            var ct = m_portalConnectionTS.Token;

            if (GEClient.Geoenrichment.SupportSharedTemplates)
                LoadPortalTemplates(ct);

            LoadAGOTemplates(ct);
        }

        /// <summary>
        /// Ignored during OnLoad, which selects a combo entry itself. In business mode the combo is
        /// disabled and nothing is reloaded.
        /// </summary>
        private void cbData_OnSelectedDatasetChanged(object sender, EventArgs e)
        {
            if (m_insideOnLoad)
                return;

            if (!m_busReportMode)
            {
                m_BDSLayerPath = cbData.SelectedPath;
                // An empty selected path clears both values and leaves the template list
                // unchanged.
                if (string.IsNullOrEmpty(m_BDSLayerPath))
                {
                    m_BDSLayerName = "";
                    m_BDSLayerPath = "";
                    return;
                }

                var defName = cbData.SelectedName;
                // Reloads only when the layer name actually changes. A null old name clears both
                // values instead of taking the new name.
                if (m_BDSLayerName != defName)
                {
                    if (m_BDSLayerName != null)
                    {
                        m_BDSLayerName = defName;
                    }
                    else
                    {
                        m_BDSLayerName = "";
                        m_BDSLayerPath = "";
                    }

                    // The same reload, lock and Fusion sequence as after the advanced options
                    // dialog. The user is told when the new layer has no templates.
                    LoadReportTemplates();
                    if (m_templates.Count == 0)
                    {
                        dalraRa.Common.Utilities.ShowMessage(RMW.GetStr("IDS_ERR_CANT_GET_TEMPLATES_FOR_BDS", typeof(SelectTemplatesPage)));
                        LockAllControls(true);
                    }
                    else
                    {
                        LockAllControls(false);
                    }
                    AddFusionTemplates();
                }
            }
        }
    }
}
