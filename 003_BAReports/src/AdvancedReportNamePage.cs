/*
 * Runs a wizard page that collects a report's name and title, what to do with the finished report
 * (view, export, print), and whether to queue the report as a deferred batch task, then writes
 * those choices into the wizard's result properties. Init picks one of two layouts depending on
 * whether Crystal Reports is enabled, fills the export format combo, and resolves the project
 * folder and deferred-task storage. ReadFromPropertySet restores the data layer, export and
 * printer settings saved under keys prefixed with the page name, falling back to dataset and
 * global properties. WriteToPropertySet saves these settings back under the same keys. The text
 * and check box handlers put messages into the ErrorProvider, and UpDateEnable lets the wizard go
 * to the next page only while the name and task boxes have no error.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;

using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.Controls.Controls;
using dalraRa.ReportingRuntime;

using BAInterfaces;

namespace dalraRa.Reports
{
    /// <summary>
    /// Defines report name and title, output options.
    /// </summary>
    [Guid("A68CA394-C70B-43a7-A717-FDB16034141B")]
    [ComVisible(true)]
    public class AdvancedReportNamePage : BaseStaticTextImagePage
    {
        /// <summary>
        /// Top positions used only in the Crystal Reports layout, where Init moves the name, title
        /// and View controls to them; the other layout keeps the positions from the resources.
        /// </summary>
        readonly int LABEL2_CR_TOP = 16;
        readonly int REPORT_NAME_CR_TOP = 32;
        readonly int LABEL3_CR_TOP = 64;
        readonly int REPORT_TITLE_CR_TOP = 80;
        readonly int VIEW_CR_TOP = 106;

        /// <summary>
        /// Project folder that report names are checked against; it stays empty when no folder
        /// resolves, and Path.Combine then returns just the name.
        /// </summary>
        private string m_reportsFolder = "";

        /// <summary>
        /// Name and feature class path identify the chosen BDS layer, and m_BDSLayer holds the
        /// matching layer found in the focus map.
        /// </summary>
        private string m_BDSLayerName = "";
        private string m_BDSLayerPath = "";
        private IFeatureLayer m_BDSLayer;

        /// <summary>
        /// Export and print settings read in ReadFromPropertySet, edited through the options dialog
        /// and written out by WriteResults; m_exportFormat is a format index for
        /// ReportFrameworkUtilities.IndexToFormat.
        /// </summary>
        private string m_exportPath = "";
        private int m_exportFormat;
        private string m_printerName = "";
        private bool m_collateCopies = true; 
        private short m_numOfCopies = 1;

        /// <summary>
        /// Used to reject a task name that already exists; it is null when the active project could
        /// not be reached, and then only empty names are rejected.
        /// </summary>
        private IBADeferredTasksStorage m_taskStorage;

        private AdvancedOptionsDlg m_optionsDialog;

        /// <summary>
        /// m_actions is rebuilt from the three check boxes on every change and is the value
        /// ReportActions returns; m_storedActions holds what ReportActions was set to and reaches
        /// the check boxes only in OnLoad.
        /// </summary>
        private ReportCreationActions m_actions;
        private ReportCreationActions m_storedActions;
        
        /// <summary>
        /// Base name handed in through LastBaseName; OnLoad compares it with the current base to
        /// decide whether to clear the name and title.
        /// </summary>
        private string m_lastBaseName;
        protected IBAFolder m_folder;
        /// <summary>
        /// When not null, DefaultReportName returns this value instead of generating a name.
        /// </summary>
        private string m_defaultReportName;

        /// <summary>
        /// Chooses the result keys in WriteResults: ReportName/ReportTitle when true,
        /// ItemName/ItemComments otherwise.
        /// </summary>
        public bool UsedExternally;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ErrorProvider EP;
        private System.Windows.Forms.TextBox txtTaskName;
        private System.Windows.Forms.CheckBox chBatchTask;
        private System.Windows.Forms.CheckBox chView;
        private System.Windows.Forms.CheckBox chExport;
        private System.Windows.Forms.CheckBox chPrint;
        private System.Windows.Forms.Button btnOptions;
        private System.Windows.Forms.TextBox txtReportName;
        private System.Windows.Forms.ComboBox cbExportFormat;
        private ReportFormatsControl reportFormats;
        private System.Windows.Forms.TextBox txtReportTitle;
        private System.Windows.Forms.GroupBox batchGroupBox;
        private System.ComponentModel.IContainer components;

        public AdvancedReportNamePage()
        {
            // Runs before InitializeComponent, whose ApplyResources calls load resources for the
            // current UI culture.
            Utilities.InitUICulture();

            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedReportNamePage));
            this.EP = new System.Windows.Forms.ErrorProvider(this.components);
            this.txtReportName = new System.Windows.Forms.TextBox();
            this.txtReportTitle = new System.Windows.Forms.TextBox();
            this.txtTaskName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chBatchTask = new System.Windows.Forms.CheckBox();
            this.chView = new System.Windows.Forms.CheckBox();
            this.chExport = new System.Windows.Forms.CheckBox();
            this.chPrint = new System.Windows.Forms.CheckBox();
            this.btnOptions = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.batchGroupBox = new System.Windows.Forms.GroupBox();
            this.cbExportFormat = new System.Windows.Forms.ComboBox();
            this.reportFormats = new dalraRa.Controls.Controls.ReportFormatsControl();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EP)).BeginInit();
            this.batchGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // EP
            // 
            this.EP.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.EP.ContainerControl = this;
            resources.ApplyResources(this.EP, "EP");
            // 
            // txtReportName
            // 
            this.EP.SetIconAlignment(this.txtReportName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtReportName.IconAlignment"))));
            resources.ApplyResources(this.txtReportName, "txtReportName");
            this.txtReportName.Name = "txtReportName";
            this.txtReportName.TextChanged += new System.EventHandler(this.txtReportName_TextChanged);
            // 
            // txtReportTitle
            // 
            this.EP.SetIconAlignment(this.txtReportTitle, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtReportTitle.IconAlignment"))));
            resources.ApplyResources(this.txtReportTitle, "txtReportTitle");
            this.txtReportTitle.Name = "txtReportTitle";
            this.txtReportTitle.TextChanged += new System.EventHandler(this.txtReportTitle_TextChanged);
            // 
            // txtTaskName
            // 
            resources.ApplyResources(this.txtTaskName, "txtTaskName");
            this.txtTaskName.Name = "txtTaskName";
            this.txtTaskName.TextChanged += new System.EventHandler(this.txtTaskName_TextChanged);
            this.txtTaskName.EnabledChanged += new System.EventHandler(this.txtTaskName_EnabledChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chBatchTask
            // 
            resources.ApplyResources(this.chBatchTask, "chBatchTask");
            this.chBatchTask.Name = "chBatchTask";
            this.chBatchTask.CheckedChanged += new System.EventHandler(this.chBatchTask_CheckedChanged);
            // 
            // chView
            // 
            resources.ApplyResources(this.chView, "chView");
            this.chView.Name = "chView";
            this.chView.CheckedChanged += new System.EventHandler(this.reportActions_CheckedChanged);
            // 
            // chExport
            // 
            resources.ApplyResources(this.chExport, "chExport");
            this.chExport.Name = "chExport";
            this.chExport.CheckedChanged += new System.EventHandler(this.reportActions_CheckedChanged);
            // 
            // chPrint
            // 
            resources.ApplyResources(this.chPrint, "chPrint");
            this.chPrint.Name = "chPrint";
            this.chPrint.CheckedChanged += new System.EventHandler(this.reportActions_CheckedChanged);
            // 
            // btnOptions
            // 
            resources.ApplyResources(this.btnOptions, "btnOptions");
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // batchGroupBox
            // 
            this.batchGroupBox.Controls.Add(this.txtTaskName);
            this.batchGroupBox.Controls.Add(this.label1);
            this.batchGroupBox.Controls.Add(this.chBatchTask);
            resources.ApplyResources(this.batchGroupBox, "batchGroupBox");
            this.batchGroupBox.Name = "batchGroupBox";
            this.batchGroupBox.TabStop = false;
            // 
            // cbExportFormat
            // 
            this.cbExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExportFormat.FormattingEnabled = true;
            resources.ApplyResources(this.cbExportFormat, "cbExportFormat");
            this.cbExportFormat.Name = "cbExportFormat";
            this.cbExportFormat.SelectedIndexChanged += new System.EventHandler(this.cbExportFormat_SelectedIndexChanged);
            // 
            // reportFormats
            // 
            resources.ApplyResources(this.reportFormats, "reportFormats");
            this.reportFormats.Formats = new string[] {
                "pdf",
                "xlsx",
                "s.xlsx",
                "html"};
            this.reportFormats.Name = "reportFormats";
            this.reportFormats.StitchReport = false;
            // 
            // AdvancedReportNamePage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.reportFormats);
            this.Controls.Add(this.batchGroupBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtReportTitle);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtReportName);
            this.Controls.Add(this.btnOptions);
            this.Controls.Add(this.chPrint);
            this.Controls.Add(this.chView);
            this.Controls.Add(this.chExport);
            this.Controls.Add(this.cbExportFormat);
            this.Name = "AdvancedReportNamePage";
            this.Controls.SetChildIndex(this.cbExportFormat, 0);
            this.Controls.SetChildIndex(this.chExport, 0);
            this.Controls.SetChildIndex(this.chView, 0);
            this.Controls.SetChildIndex(this.chPrint, 0);
            this.Controls.SetChildIndex(this.btnOptions, 0);
            this.Controls.SetChildIndex(this.txtReportName, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.txtReportTitle, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.batchGroupBox, 0);
            this.Controls.SetChildIndex(this.reportFormats, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EP)).EndInit();
            this.batchGroupBox.ResumeLayout(false);
            this.batchGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Sets up the layout, folder, task storage and export format list before the page is
        /// shown.
        /// </summary>
        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);

            // With Crystal Reports, the print, export and options controls are shown and
            // ReportFormats is hidden; otherwise only ReportFormats and the View box remain for
            // output choices.
            if (GlobalProperties.EnableCrystalReports)
            {
                reportFormats.Visible = false;

                btnOptions.Visible = true;
                chPrint.Visible = true;
                cbExportFormat.Visible = true;
                chExport.Visible = true;

                label2.Top = LABEL2_CR_TOP;
                txtReportName.Top = REPORT_NAME_CR_TOP;
                label3.Top = LABEL3_CR_TOP;
                txtReportTitle.Top = REPORT_TITLE_CR_TOP;
                chView.Top = VIEW_CR_TOP;
            }
            else
            {
                reportFormats.Visible = true;

                btnOptions.Visible = false;
                chPrint.Visible = false;
                cbExportFormat.Visible = false;
                chExport.Visible = false;
            }

            // The Folder getter resolves and caches the folder; its path is what name validation
            // combines with.
            m_folder = Folder;

            if (m_folder != null)
            {
                m_reportsFolder = m_folder.Path;
            }

            // Any failure reaching the active project leaves the storage null instead of ending
            // Init.
            try
            {
                m_taskStorage = Utilities.GetBAExtension().ActiveProject.DeferredTasksStorage;
            }
            catch (Exception)
            {
                m_taskStorage = null;
            }

            // export format combo items
            if (cbExportFormat.Items.Count > 0)
            {
                // Cleared first so that a repeated Init does not add the formats twice.
                cbExportFormat.Items.Clear();
            }
            for (int i = 0; i < ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT; i++)
            {
                ExportFormatDescription eformat = ReportFrameworkUtilities.IndexToFormat(i);
                // Formats with an empty display name are skipped, so combo positions need not
                // equal format indices; UpdateCBExportFormat therefore finds items by display
                // name.
                if (eformat.DisplayName.Length > 0)
                {
                    cbExportFormat.Items.Add(eformat);
                }
            }

            UpdateCBExportFormat();
        }

        /// <summary>
        /// Resolves the folder from the namespace of the owner's type: segmentation owners get
        /// SegmentationAnalysesFolder, and reports, analysis, modeling and trade-area owners get
        /// ReportsFolder. Other owners or any exception leave it null, and because only a non-null
        /// value is cached, the lookup runs again on the next access.
        /// </summary>
        public IBAFolder Folder
        {
            get
            {
                if (m_folder == null)
                try
                {
                    Type ownerType = Owner.GetType();
                    string ownerNamespace = ownerType.Namespace;
                    if (ownerNamespace.StartsWith("dalraRa.BA9Segmentation"))
                        m_folder = Utilities.GetBAExtension().ActiveProject.SegmentationAnalysesFolder as IBAFolder;
                    else
                    if (ownerNamespace.StartsWith("dalraRa.Reports") ||
                        ownerNamespace.StartsWith("dalraRa.Analysis") ||
                        ownerNamespace.StartsWith("dalraRa.Modeling") ||
                        ownerNamespace.StartsWith("dalraRa.TradeArea"))
                        m_folder = Utilities.GetBAExtension().ActiveProject.ReportsFolder as IBAFolder;
                }
                catch (Exception)
                {
                }
                return m_folder;
            }
        }

        #region IPage Implementation

        /// <summary>
        /// Fills the name, title and actions in order: the name is cleared if the base changed,
        /// then defaulted, then the title defaults to the name, and validation runs last so it sees
        /// the final text.
        /// </summary>
        public override bool OnLoad()
        {
            bool result = base.OnLoad();

            // Example: a last base of "Sales Report" against a current base of "Market Report"
            // clears both boxes, and the next steps refill them from the new default.
            if (m_lastBaseName != DefaultReportNameBase)
            {
                ReportName = null;
                ReportTitle = null;
            }

            // True for an empty name or one whose folder already exists, so a taken name is
            // replaced by a fresh default.
            if (DefaultReportNameRequired(txtReportName.Text))
            {
                txtReportName.Text = DefaultReportName;
            }
            if (txtReportTitle.Text == "")
            {
                txtReportTitle.Text = txtReportName.Text;
            }

            // Setting Checked raises reportActions_CheckedChanged when the state changes, which
            // rebuilds m_actions from the boxes.
            chView.Checked = (m_storedActions & ReportCreationActions.View) > 0;
            chExport.Checked = (m_storedActions & ReportCreationActions.Export) > 0;
            chPrint.Checked = (m_storedActions & ReportCreationActions.Print) > 0;

            UpdateEnabledStatus();
            UpdateCBExportFormat();

            return result;
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            // A null property set is ignored.
            if (propertySet == null)
                return;

            if (!UsedExternally)
            {
                propertySet.SetProperty("ItemName", txtReportName.Text);
                propertySet.SetProperty("ItemComments", txtReportTitle.Text);
            }
            else
            {
                propertySet.SetProperty("ReportName", txtReportName.Text);
                propertySet.SetProperty("ReportTitle", txtReportTitle.Text);
            }
            propertySet.SetProperty("Deferred Task Name", txtTaskName.Text);
            // Written as the enum value, while the ReportActions property exposes it as an int.
            propertySet.SetProperty("ReportCreationActions", m_actions);
            propertySet.SetProperty("DeferTask", chBatchTask.Checked);
            propertySet.SetProperty("DataLayer", m_BDSLayer);
            propertySet.SetProperty("ReportExportPath", m_exportPath);
            propertySet.SetProperty("ReportExportFormat", m_exportFormat);
            propertySet.SetProperty("PrinterName", m_printerName);
            propertySet.SetProperty("CollateCopies", m_collateCopies);
            propertySet.SetProperty("NumberOfCopies", m_numOfCopies);
        }

        /// <summary>
        /// Each saved value is read under PageName plus a key; a missing or unparsable value falls
        /// back to a default. The whole body sits in a try with an empty catch, so a failure part
        /// way through leaves the later fields at their earlier values.
        /// </summary>
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            try
            {
                base.ReadFromPropertySet(propertySet);

                IBA9Properties baprops = Utilities.GetBAExtension() as IBA9Properties;
                IBA9PropertySet globalppts = baprops.GlobalProperties;
                IBA9PropertySet datasetprops = baprops.get_DatasetProperties(DatasetUtilities.CurrentDataset.ID);

                // get BDS layer
                try
                {
                    m_BDSLayerName = (string)propertySet.GetProperty(PageName + ".SelectedLayerName");
                }
                catch
                {
                    m_BDSLayerName = "";
                }
                try
                {
                    m_BDSLayerPath = (string)propertySet.GetProperty(PageName + ".SelectedLayerPath");
                }
                catch
                {
                    m_BDSLayerPath = "";
                }
                // If either the name or the path is missing, both are taken from the current
                // dataset's default BDS layer.
                if (m_BDSLayerName == "" || m_BDSLayerPath == "")
                {
                    m_BDSLayerName = datasetprops.GetProperty("DefaultBDSLayer").ToString();
                    m_BDSLayerPath = datasetprops.GetProperty("DefaultBDSLayerPath").ToString();
                }
				
                // get export path
                try
                {
                    m_exportPath = (string)propertySet.GetProperty(PageName + ".ExportPath");
                }
                catch
                {
                    m_exportPath = "";
                }
                // An empty saved path falls back to the global ExportPath, and a missing global
                // value becomes an empty string.
                if (m_exportPath == "")
                {
                    m_exportPath = globalppts.GetProperty("ExportPath") as string;
                    if (m_exportPath == null)
                        m_exportPath = string.Empty;
                }

                // get export format
                try
                {
                    // The format is stored as a string; a page value that fails to parse falls
                    // back to the global value and then to 0, and the range is checked later in
                    // UpdateCBExportFormat.
                    m_exportFormat = int.Parse(propertySet.GetProperty(PageName + ".ExportFormat") as string);
                }
                catch
                {
                    try
                    {
                        m_exportFormat = int.Parse(globalppts.GetProperty("ExportFormat") as string);
                    }
                    catch
                    {
                        m_exportFormat = 0;
                    }
                }

                // print parameters
                try
                {
                    m_printerName = (string)propertySet.GetProperty(PageName + ".PrinterName");
                }
                catch
                {
                    m_printerName = "";
                }
                try
                {
                    m_collateCopies = bool.Parse((string)propertySet.GetProperty(PageName + ".CollateCopies"));
                }
                catch
                {
                    m_collateCopies = true;
                }
                try
                {
                    m_numOfCopies = short.Parse((string)propertySet.GetProperty(PageName + ".NumOfCopies"));
                }
                catch
                {
                    m_numOfCopies = 1;
                }

                // Without a saved printer, all three print settings come from the global
                // properties, replacing the collate and copy values just read.
                if (m_printerName == "")
                {
                    m_printerName = (string)globalppts.GetProperty("PrinterName");
                    try
                    {
                        m_collateCopies = bool.Parse((string)globalppts.GetProperty("CollateCopies"));
                    }
                    catch
                    {
                        m_collateCopies = true;
                    }
                    try
                    {
                        m_numOfCopies = short.Parse((string)globalppts.GetProperty("NumOfCopies"));
                    }
                    catch
                    {
                        m_numOfCopies = 1;
                    }
                }

                // Lists the feature layers of the focus map, with recursion so layers nested in
                // groups are included. Among BDS layers, one matching both the saved name and path
                // wins; otherwise the first BDS layer found is used. Name and path are then reset
                // from the chosen layer, or emptied if the map has no BDS layer.
                IBA9AppRefProvider aprefp = new BA9UnmanagedTools.BA9AppRefProviderClass();
                IApplication app = aprefp.application as IApplication;
                IMxDocument doc = app.Document as IMxDocument;
                IMap map = doc.FocusMap;
                UID uid = new UIDClass();
                uid.Value = "{6CA416B1-E160-11D2-9F4E-00C04F6BC78E}";	//Feature layer GUID
                IEnumLayer enumLayer = map.get_Layers(uid, true);
                ILayer layer;
                IFeatureLayer firstBDSLayer = null;
                m_BDSLayer = null;
                while ((layer = enumLayer.Next()) != null)
                {
                    if (Utilities.IsLayerBDS(layer))
                    {
                        if (firstBDSLayer == null) 
                        {
                            firstBDSLayer = layer as IFeatureLayer;
                        }

                        string fclPath = DBUtilities.GetFeatureClassPath((layer as IFeatureLayer).FeatureClass);
                        if (layer.Name == m_BDSLayerName && fclPath == m_BDSLayerPath)
                        {
                            m_BDSLayer = layer as IFeatureLayer;
                            break;
                        }
                    }
                }
                if (m_BDSLayer == null)
                {
                    m_BDSLayer = firstBDSLayer;
                }
                if (m_BDSLayer != null)
                {
                    m_BDSLayerName = m_BDSLayer.Name;
                    m_BDSLayerPath = DBUtilities.GetFeatureClassPath(m_BDSLayer.FeatureClass);
                }
                else
                {
                    m_BDSLayerName = "";
                    m_BDSLayerPath = "";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the numeric and boolean settings as strings, which is the form
        /// ReadFromPropertySet parses back.
        /// </summary>
        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            try
            {
                base.WriteToPropertySet(propertySet);

                propertySet.SetProperty(PageName + ".SelectedLayerName", m_BDSLayerName);
                propertySet.SetProperty(PageName + ".SelectedLayerPath", m_BDSLayerPath);
                propertySet.SetProperty(PageName + ".ExportPath", m_exportPath);
                propertySet.SetProperty(PageName + ".ExportFormat", m_exportFormat.ToString());
                propertySet.SetProperty(PageName + ".PrinterName", m_printerName);
                propertySet.SetProperty(PageName + ".CollateCopies", m_collateCopies.ToString());
                propertySet.SetProperty(PageName + ".NumOfCopies", m_numOfCopies.ToString());

                IBA9Properties baprops = Utilities.GetBAExtension() as IBA9Properties;
                IBA9PropertySet globalppts = baprops.GlobalProperties;
            }
            catch
            {
            }
        }

        #endregion IPage Implementation

        /// <summary>
        /// Enables or disables the whole batch group, meaning the check box and the task name box
        /// together.
        /// </summary>
        public bool BatchOptionEnabled
        {
            get
            {
                return batchGroupBox.Enabled;
            }
            set
            {
                batchGroupBox.Enabled = value;
            }
        }

        /// <summary>
        /// Passes straight through to the ReportFormats control.
        /// </summary>
        [SharedResultProperty(LinkedTo = "ReportFormats")]
        [WizardParamProperty]
        public string[] ReportFormats
        {
            get
            {
                return reportFormats.Formats;
            }
            set
            {
                reportFormats.Formats = value;
            }
        }

        [WizardParamProperty]
        public string ReportName
        {
            get
            {
                return txtReportName.Text;
            }
            set
            {
                txtReportName.Text = value;
            }
        }

        /// <summary>
        /// The getter returns the current base name while the setter records the last one, so a
        /// value saved from one run and passed back in lets OnLoad detect a changed base.
        /// </summary>
        [WizardParamProperty]
        public string LastBaseName
        {
            get
            {
                return DefaultReportNameBase;
            }
            set
            {
                m_lastBaseName = value;
            }
        }

        [WizardParamProperty]
        public string ReportTitle
        {
            get
            {
                return txtReportTitle.Text;
            }
            set
            {
                txtReportTitle.Text = value;
            }
        }

        [WizardParamProperty(DefaultValue="")]
		public string TaskName
		{
			get
			{
				return txtTaskName.Text;
			}
			set
			{
				txtTaskName.Text = value;
			}
		}

        /// <summary>
        /// The getter returns the live flags built from the check boxes; the setter only stores a
        /// value that OnLoad applies to the boxes.
        /// </summary>
        [WizardParamProperty(DefaultValue = (int)ReportCreationActions.View)]
        public int ReportActions
		{
			get
			{
				return (int)m_actions;
			}
			set
			{
                m_storedActions = (ReportCreationActions)value;
			}
		}

		/// <summary>
		/// Setting Checked enables or disables the task name box through
		/// chBatchTask_CheckedChanged.
		/// </summary>
		[WizardParamProperty]
		public bool BatchTask
		{
			get
			{
				return chBatchTask.Checked;
			}
			set
			{
                chBatchTask.Checked = value;
			}
		}

/// <summary>
/// Rebuilds the flags from scratch; for example, View and Export checked give View|Export. The
/// format combo is usable only while Export is checked.
/// </summary>
void reportActions_CheckedChanged(object sender, System.EventArgs e) 
{
    m_actions = 0;
    m_actions |= chView.Checked ? ReportCreationActions.View : ReportCreationActions.None;
    m_actions |= chExport.Checked ? ReportCreationActions.Export : ReportCreationActions.None;
    m_actions |= chPrint.Checked ? ReportCreationActions.Print : ReportCreationActions.None;
    cbExportFormat.Enabled = chExport.Checked;
    UpDateEnable();
}

/// <summary>
/// The dialog is created once and reused; if creating it throws, a message is shown and no setting
/// changes.
/// </summary>
private void btnOptions_Click(object sender, System.EventArgs e)
{
    if (m_optionsDialog == null)
    {
        try
        {
            m_optionsDialog = new AdvancedOptionsDlg();
        }
        catch (Exception ex)
        {
            Utilities.ShowMessage(this.Handle, RMW.GetStr("IDS_CANT_SHOW", this) + "\n" + UtilitiesDesktop.GetErrorMessage(ex), MessageBoxIcon.None);
            m_optionsDialog = null;
            return;
        }
    }

    // Current settings are pushed into the dialog, the dialog is shown modally over the
    // application window, and then the values are read back.
    m_optionsDialog.Application = m_application;
    m_optionsDialog.DataLayerName = m_BDSLayerName;
    m_optionsDialog.ExportPath = m_exportPath;
    m_optionsDialog.ExportFormat = m_exportFormat;
    m_optionsDialog.PrinterName = m_printerName;
    m_optionsDialog.CollateCopies = m_collateCopies;
    m_optionsDialog.NumberOfCopies = m_numOfCopies;

    m_optionsDialog.ShowDialog(new WindowObject(m_application.hWnd));

    m_exportPath = m_optionsDialog.ExportPath;
    m_exportFormat = m_optionsDialog.ExportFormat;
    UpdateCBExportFormat();
    m_printerName = m_optionsDialog.PrinterName;
    m_collateCopies = m_optionsDialog.CollateCopies;
    m_numOfCopies = m_optionsDialog.NumberOfCopies;

    // A null layer from the dialog clears the name and path; a layer with a different name
    // replaces both the name and the path.
    m_BDSLayer = m_optionsDialog.DataLayer;
    if (m_BDSLayer != null)
    {
        if (m_BDSLayerName != m_BDSLayer.Name)
        {
            if (m_BDSLayerName != null)
            {
                m_BDSLayerName = m_BDSLayer.Name;
                m_BDSLayerPath = DBUtilities.GetFeatureClassPath(m_BDSLayer.FeatureClass);
            }
            else
            {
                m_BDSLayerName = "";
                m_BDSLayerPath = "";
            }
        }
    }
    else
    {
        m_BDSLayerName = "";
        m_BDSLayerPath = "";
    }
}

/// <summary>
/// Checks run in order, and the first failure sets the message: empty name, then a name that makes
/// Path.Combine throw, then an invalid file name, then an existing folder. Every branch ends by
/// refreshing the Next button, and nothing is checked unless this page is the wizard's current
/// page.
/// </summary>
private void txtReportName_TextChanged(object sender, System.EventArgs e)
{
    if (Wizard == null ||
        Wizard.CurrentPage != this)
    {
        return;
    }

    // TrimEnd with an empty array trims white space, so a name of only spaces counts as empty.
    if (txtReportName.Text.TrimEnd(new char[] { }) == "")
    {
        EP.SetError(txtReportName, RMW.GetStr("IDS_PLEASE_SPECIFY_REPORT", this));
        UpDateEnable();
    }
    else
    {
        string folderPath = "";
        try
        {
            folderPath = Path.Combine(m_reportsFolder, txtReportName.Text);
        }
        catch (ArgumentException)
        {
            EP.SetError(txtReportName, RMW.GetStr("IDS_INVALID_REPORT", this));
            UpDateEnable();
            return;
        }
        if (!IOUtilities.IsValidFileName(txtReportName.Text))
        {
            EP.SetError(txtReportName, RMW.GetStr("IDS_INVALID_REPORT", this));
            UpDateEnable();
            return;
        }
        // Example: a name "Sales" is taken when the folder "Sales" already exists under the
        // reports folder.
        if (Directory.Exists(folderPath))
        {
            EP.SetError(txtReportName, RMW.GetStr("IDS_REPORT_WITH_THIS_NAME", this));
            UpDateEnable();
        }
        else
        {
            EP.SetError(txtReportName, "");
            UpDateEnable();
        }
    }
}

/// <summary>
/// The title is not validated; a change only refreshes the Next button.
/// </summary>
private void txtReportTitle_TextChanged(object sender, System.EventArgs e)
{
    if (Wizard == null ||
        Wizard.CurrentPage != this)
    {
        return;
    }
    UpDateEnable();
}

private void chBatchTask_CheckedChanged(object sender, System.EventArgs e)
{
    // Changing Enabled raises txtTaskName_EnabledChanged, which revalidates or clears the task
    // name error.
    txtTaskName.Enabled = chBatchTask.Checked;
}

private void txtTaskName_TextChanged(object sender, System.EventArgs e)
{
    // An empty name is rejected first; a duplicate is checked only when task storage is available.
    if (txtTaskName.Text == "")
        EP.SetError(txtTaskName, RMW.GetStr("IDS_PLEASE_SPECIFY_TASK", this));
    else if (m_taskStorage != null && m_taskStorage.ItemExists(txtTaskName.Text))
        EP.SetError(txtTaskName, RMW.GetStr("IDS_TASK_WITH_THIS_NAME", this));
    else
        EP.SetError(txtTaskName, "");

    UpDateEnable();
}

/// <summary>
/// A disabled task name box has its error cleared so it cannot block Next; an enabled box is
/// validated again.
/// </summary>
private void txtTaskName_EnabledChanged(object sender, System.EventArgs e)
{
    if (chBatchTask.Checked)
    {
        txtTaskName_TextChanged(txtTaskName, new System.EventArgs());
    }
    else
    {
        EP.SetError(txtTaskName, "");
        UpDateEnable();
    }
}

private void UpDateEnable()
{
    // Next is allowed only when both the name and the task name have no error message; the title
    // never gets one.
    Wizard.EnableNext(EP.GetError(txtReportName) == "" && EP.GetError(txtTaskName) == "");
}

/// <summary>
/// Runs the handlers again so the error messages, Next button and task box state match text that
/// OnLoad just set.
/// </summary>
protected void UpdateEnabledStatus()
{
    txtReportName_TextChanged(txtReportName, new System.EventArgs());
    txtReportTitle_TextChanged(txtReportTitle, new System.EventArgs());
    chBatchTask_CheckedChanged(chBatchTask, new System.EventArgs());
}

/// <summary>
/// Returns true for an empty name or one whose folder exists. It returns false when combining
/// throws, so an invalid name is kept and validation reports it.
/// </summary>
protected bool DefaultReportNameRequired(string currentName)
{
    if (currentName == "")
    {
        return true;
    }

    string folderPath = "";
    try
    {
        folderPath = Path.Combine(m_reportsFolder, currentName);
    }
    catch (ArgumentException)
    {
        return false;
    }
    if (Directory.Exists(folderPath))
    {
        return true;
    }
    return false;
}

/// <summary>
/// Tries sources in order: the DefaultReportName result property, the owner's DefaultItemName, the
/// owner's subcategory and caption, the first selected report template, and finally "Report".
/// Example: an empty subcategory with the caption "Summary" gives " Summary", which is trimmed to
/// "Summary".
/// </summary>
protected virtual string DefaultReportNameBase
{
    get
    {
        string result;
        TryGetResultProperty<string>("DefaultReportName", out result);
        if (string.IsNullOrEmpty(result) && Owner != null && Owner is IBA9ComponentInfo)
        {
            string defaultItemName = ((BaseComponent)Owner).DefaultItemName;
            if (!string.IsNullOrEmpty(defaultItemName))
            {
                result = defaultItemName;
            }
            else
                try
                {
                    IBA9ComponentInfo compInfo = (IBA9ComponentInfo)Owner;
                    result = compInfo.Subcategory + " " + compInfo.Caption;
                    result = result.Trim();
                }
                catch {}
        }
        try
        {
            if (string.IsNullOrEmpty(result))
                result = ((string[])GetResultProperty("SelectedReportTemplates"))[0];
        }
        catch { }

        if (string.IsNullOrEmpty(result))
            result = "Report";

        return result;
    }
}

/// <summary>
/// Any exception while generating the name yields an empty string.
/// </summary>
public string DefaultReportName
{
    get
    {
        try
        {
            return m_defaultReportName != null ? m_defaultReportName : IOUtilitiesDesktop.GetDefaultName(
                m_folder, DefaultReportNameBase);
        }
        catch
        {

        }
        return "";
    }
    set
    {
        m_defaultReportName = value;
    }
}

protected void UpdateCBExportFormat()
{
    if (this.cbExportFormat.Items.Count > 0)
    {
        // An index outside the supported range is reset to 0 before the lookup.
        if (m_exportFormat < 0 || m_exportFormat >= ReportingRuntime.ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT)
            m_exportFormat = 0;

        ExportFormatDescription eformat = ReportFrameworkUtilities.IndexToFormat(m_exportFormat);
        // The item is matched by display name because skipped formats shift the combo positions.
        int index = cbExportFormat.FindStringExact(eformat.DisplayName);
        cbExportFormat.SelectedIndex = index;
    }
}

private void cbExportFormat_SelectedIndexChanged(object sender, EventArgs e)
{
    // Stores the chosen format's number back, so the combo and the options dialog share one value.
    ExportFormatDescription eformat = (ExportFormatDescription)cbExportFormat.SelectedItem;
    m_exportFormat = eformat.num;
}
    }
}
