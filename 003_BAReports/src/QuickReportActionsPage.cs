/*
 * A wizard page where the user picks what happens after quick reports are built: view them, insert
 * a map, add report data, defer the work as a named task, combine (stitch) several reports into
 * fewer outputs, and choose output formats and a report style. OnLoad reads the selected templates
 * from the shared result properties and decides which options are enabled. UpdateActionsValue
 * packs the checked options into the m_actions bit mask, and WriteResults stores it as
 * "ReportCreationActions". UpdateEnableStatus checks the deferred task name and turns the wizard's
 * Next button on or off. The m_cancelEvents flag stops the control event handlers from re-entering
 * one another.
 */
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using dalraRa.Common;
using dalraRa.Repository;
using dalraRa.ReportTemplates.PortalReports;
using dalraRa.ReportingRuntime;
using System.Linq;
using dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection;
using BAInterfaces;

namespace dalraRa.Reports
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("03AB6283-801B-4045-A118-C83C557336A6")]
    public class QuickReportActionsPage : dalraRa.CommonPages.BaseDynamicTextImagePage
    {
        /// <summary>
        /// Deferred task name read from "Existing Deferred Task Name" in OnLoad. When m_modifyDefer
        /// is set, the DeferedTaskName setter uses this name in place of any other.
        /// </summary>
        protected string m_existingDeferredTaskName = "";
        protected bool m_allowAddData = false;
        /// <summary>
        /// Bit mask of the chosen actions, built by UpdateActionsValue: 1 view, 8 by-type option,
        /// 16 defer, 32 add data, 64 single option, 128 stitch-by-TA option.
        /// </summary>
        protected int m_actions = 0;
        private bool m_useStitchOptions = false;
        /// <summary>
        /// Last deferred task name. It keeps the user's text while the text box is disabled, so the
        /// name can be restored when deferring is turned back on.
        /// </summary>
        private string m_deferredTaskName;
        protected bool m_allowTaskDeferring = false;
        /// <summary>
        /// Set from the "FORCE DEFER" result property. When true, deferring is forced on and the
        /// name is locked.
        /// </summary>
        protected bool m_modifyDefer = false;
        /// <summary>
        /// Re-entrancy guard. Handlers return at once while UpdateEnableStatus or
        /// chkDeferTask_CheckedChanged are changing controls themselves.
        /// </summary>
        private bool m_cancelEvents = false;
        /// <summary>
        /// Set only while the ActionsValue setter runs, so checkbox events cannot rebuild m_actions
        /// from half-updated controls.
        /// </summary>
        private bool m_skipUpdate = false;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Top position of the style label when the single-file checkbox is shown in place of the
        /// stitch group, scaled by DPI. For example, 128 px at 96 DPI becomes 192 px at 144 DPI.
        /// </summary>
        private int reportStylesLabelTopStich
        {
            get { return (int)(128 * DpiFactor); }
        }
        private int reportStylesComboTopStich
        {
            get { return (int)(146 * DpiFactor); }
        }

        private System.Windows.Forms.RadioButton optCreateByType;
        private System.Windows.Forms.RadioButton optCreateSingle;
        private System.Windows.Forms.CheckBox cbCreateSingle;
        private System.Windows.Forms.CheckBox chkAddReportData;
        private GroupBox groupBox1;
        private CheckBox chkDeferTask;
        private Label lblDeferredTaskName;
        private TextBox txtDeferredName;
        private CheckBox chkInsertMap;
        private CheckBox chkView;
        private RadioButton optStitchByTA;
        private RadioButton optNoStitch;
        private GroupBox gbMultipleLayerOpt;
        protected ErrorProvider errorProvider1;
        private dalraRa.Controls.ReportStylesComboBox reportStyleComboBox;
        private Label reportStyleLabel;
        private dalraRa.Controls.Controls.ReportFormatsControl reportFormats;
        private bool m_showAddAnalysisDataBackControls = true;

        /// <summary>
        /// Scale of the screen's vertical DPI against 96. For example, 120 DPI gives 1.25.
        /// </summary>
        private double DpiFactor
        {
          get 
          {
            return this.CreateGraphics().DpiY / 96.0;
          }
        }

        public QuickReportActionsPage()
        {
            InitializeComponent();

            // Above 96 DPI, the right-hand controls are moved to 10 px right of the base page's
            // groupBox. Checkboxes are also moved down 5 px, and the deferral group grows to fit.
            if (CreateGraphics().DpiY > 96)
            {
                Control[] Controls = new Control[] {
                    reportFormats, chkAddReportData, chkInsertMap, chkView, cbCreateSingle, gbMultipleLayerOpt, 
                    reportStyleLabel, reportStyleComboBox, groupBox1
                };
                foreach (Control control in Controls)
                {
                    control.Left = groupBox.Right + 10;
                    if (control is CheckBox)
                        control.Top += 5;
                }
                groupBox1.Height += 5;

                lblDeferredTaskName.Top += 3;
                txtDeferredName.Top = lblDeferredTaskName.Bottom + 1;
            }
            // Off until a caller turns it on. Init reads this value, so it must be set before Init
            // runs.
            ShowReportStyle = false;
        }


        /// <summary>
        /// Sets whether the add report data checkbox is shown
        /// </summary>
        public bool AllowAddData
        {
            set 
            { 
                m_allowAddData = value;
            }
        }


        public bool AllowTaskDeferring
        {
            set { m_allowTaskDeferring = value; }
        }


        [SharedResultProperty(LinkedTo = "RepSingleFile"), WizardParamProperty(DefaultValue = false)]
        public bool GenerateSingleFile
        {
            get { return this.cbCreateSingle.Checked; }
            set 
            {
                // The box is only checked when it is enabled. If OnLoad has disabled single-file
                // output, a stored true value is dropped.
                this.cbCreateSingle.Checked = value && this.cbCreateSingle.Enabled; 
            }
        }

        [WizardParamProperty(DefaultValue = true), SharedResultProperty(LinkedTo = "ReportInsertMap")]
        public bool InsertMap
        {
            get { return this.chkInsertMap.Checked; }
            set { this.chkInsertMap.Checked = value; }
        }

        [WizardParamProperty(DefaultValue = false)]
        public bool AddDataToBoundary
        {
            // Reports false whenever OnLoad has disabled the box, even if it is still checked.
            get 
            { 
                if (!this.chkAddReportData.Enabled)
                {
                    return false;
                }
                return this.chkAddReportData.Checked; 
            }
            set { this.chkAddReportData.Checked = value; }
        }

        [WizardParamProperty(DefaultValue = 1)]
        public int ActionsValue
        {
            get 
            {
                // The getter rebuilds m_actions from the controls before returning it, so it
                // always reflects the current UI.
                UpdateActionsValue();
                return m_actions; 
            }
            set 
            { 
                // m_skipUpdate stops chkView's change event from reaching UpdateActionsValue and
                // overwriting the incoming mask before the radio buttons are set from it.
                m_skipUpdate = true;
                m_actions = value;
                this.chkView.Checked = (m_actions & 1) != 0 && chkView.Enabled;
                this.UpdateRadioButtons();
                m_skipUpdate = false;
            }
        }

        /// <summary>
        /// Update radio buttons
        /// </summary>
        private void UpdateRadioButtons()
        {
            // Each stitch option is checked only if its bit is set and OnLoad left it enabled. If
            // none ends up checked, optNoStitch is chosen, so the group always has a selection.
            this.optCreateSingle.Checked = this.optCreateSingle.Enabled && (m_actions & 64) != 0;
            this.optCreateByType.Checked = this.optCreateByType.Enabled && (m_actions & 8) != 0;           
            this.optStitchByTA.Checked = this.optStitchByTA.Enabled && (m_actions & 128) != 0;

            if (!optStitchByTA.Checked && !optCreateSingle.Checked && !optCreateByType.Checked)
                optNoStitch.Checked = true;
        }

        [SharedResultProperty(LinkedTo = "DeferTask"), WizardParamProperty(DefaultValue = false)]
        public bool DeferTask
        {
            get { return this.chkDeferTask.Checked; }
            set 
            {
                // When deferring is allowed, the shared "DeferTask" result takes priority over the
                // incoming value. The value is used only if reading or casting that result throws.
                // When deferring is not allowed, the box is always cleared.
                if (m_allowTaskDeferring)
                {
                    try
                    {
                        this.chkDeferTask.Checked = (Boolean)(this.GetResultProperty("DeferTask"));
                    }
                    catch
                    {
                        this.chkDeferTask.Checked = value;
                    }
                }
                else this.chkDeferTask.Checked = false;
            }
        }


        [SharedResultProperty(LinkedTo = "Deferred Task Name"), WizardParamProperty(DefaultValue = "")]
        public string DeferedTaskName
        {
            get { return this.txtDeferredName.Text; }
            set 
            {
                // When an existing task is being modified, its name is used as-is and the cleanup
                // below is skipped.
                if (m_modifyDefer && m_existingDeferredTaskName != "")
                {
                    txtDeferredName.Text = m_existingDeferredTaskName;
                    m_deferredTaskName = m_existingDeferredTaskName;
                    return;
                }

                // The name comes from the first that works: a non-empty "Deferred Task Name"
                // result, then the "ItemName" result, then the incoming value. The name is then
                // cleaned. For example, "My_Task – A" becomes "MyTask-A": underscores and spaces
                // are removed and the en dash becomes a hyphen. Those characters would otherwise
                // fail the check in UpdateEnableStatus.
                if (m_allowTaskDeferring)
                {
                    try
                    {
                        m_deferredTaskName = (string)(this.GetResultProperty("Deferred Task Name"));
                        if (m_deferredTaskName == "") throw new Exception();
                    }
                    catch
                    {
                        try
                        {
                            m_deferredTaskName = (string)(this.GetResultProperty("ItemName"));
                        }
                        catch
                        {
                            txtDeferredName.Text = value;
                            m_deferredTaskName = value;
                        }
                    }

                    if (txtDeferredName.Enabled) txtDeferredName.Text = m_deferredTaskName;
                    string tempName = m_deferredTaskName.Replace("_", "");
                    tempName = tempName.Replace(" ", "").Replace("–", "-");
                    txtDeferredName.Text = tempName;
                    m_deferredTaskName = tempName;
                }
                else
                {
                    txtDeferredName.Text = "";
                    m_deferredTaskName = "";
                }
            }
        }

        [WizardParamProperty(), SharedResultProperty(LinkedTo = "ReportStyle")]
        public string ReportStyle
        {
            get { return reportStyleComboBox.Selected; }
            set { reportStyleComboBox.Selected = value; }
        }

        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties)
        {
            // Visibility is set here from AllowAddData, UseStitchOptions and ShowReportStyle, so
            // those properties must be set before Init.
            base.Init(application, wizardParams, resultProperties);
            this.chkAddReportData.Visible = m_allowAddData;
            this.gbMultipleLayerOpt.Visible = m_useStitchOptions;
            this.cbCreateSingle.Visible = !m_useStitchOptions;            
            reportStyleLabel.Visible = ShowReportStyle;
            reportStyleComboBox.Visible = ShowReportStyle;
            // When the stitch group is hidden, the style label and combo move up to the fixed
            // DPI-scaled rows.
            if (!m_useStitchOptions && ShowReportStyle)
            {
                reportStyleLabel.Top = reportStylesLabelTopStich;
                reportStyleComboBox.Top = reportStylesComboTopStich;
            }
            AssignHintsAndImagesToRadioButtons(m_useStitchOptions);
        }

        public override bool OnLoad()
        {
            // A missing or wrongly typed result falls back to "not forced" and an empty name. Both
            // values are read before base.OnLoad, so any property setter that runs during the base
            // load already sees them.
            try { m_modifyDefer = ((Boolean)(GetResultProperty("FORCE DEFER"))); }
            catch { m_modifyDefer = false; }

            try { m_existingDeferredTaskName = ((string)(GetResultProperty("Existing Deferred Task Name"))); }
            catch { m_existingDeferredTaskName = ""; }

            bool ret = (base.OnLoad());
            string[] reportTemplateNames = (string[])GetResultProperty("SelectedReportTemplates");
            // Add-data is offered only for exactly one non-online template. When the count is not
            // 1, the && stops before index 0 is read, so an empty array is safe here.
            chkAddReportData.Enabled = reportTemplateNames.Length == 1 && !OnlineReportsBuilder.IsOnlineTemplateName(reportTemplateNames[0]);

            if (chkAddReportData.Enabled == false)
            {
                chkAddReportData.Checked = false;
            }

            bool supportsSingleFile = false;
            int numOnlineTemplateNames = 0;
            string templatesFolder = Utilities.GetReportTemplatesFolderPath();
            // Counts online template names, plus local templates whose metadata type is "Fusion",
            // together in numOnlineTemplateNames. Later checks treat only the rest as local
            // templates.
            foreach (string reportTemplateName in reportTemplateNames)
            {
                if (OnlineReportsBuilder.IsOnlineTemplateName(reportTemplateName))
                {
                    numOnlineTemplateNames++;
                    continue;
                }

                string reportTemplateMetaDataFolder = System.IO.Path.Combine(templatesFolder, reportTemplateName);

                dalraRa.ReportTemplates.FusionReportMetaHeader md = dalraRa.ReportTemplates.FusionReportMetaHeader.FromDirectory(reportTemplateMetaDataFolder);
                if (md.Type == "Fusion")
                {
                    numOnlineTemplateNames++;
                }
            }

            // Example: 2 templates, neither online, gives 0 < 1, so single-file is supported
            // because there is more than one template. With one local template, 0 < 0 is false,
            // and the option stays off.
            if (numOnlineTemplateNames < (reportTemplateNames.Length - 1))
            {
                try
                {
                    //Disable single spreadsheet for Boundary Building reports
                    supportsSingleFile |= !(Boolean)GetResultProperty("IsBoundarySingle");
                }
                catch
                {
                    supportsSingleFile = supportsSingleFile;
                }

                try
                {
                    //Multiple report types
                    supportsSingleFile |= (reportTemplateNames.Length > 1);
                }
                catch
                {
                    supportsSingleFile = supportsSingleFile;
                }
            }
            // Single-file output also needs a dataset to be available.
            cbCreateSingle.Enabled = supportsSingleFile & DatasetUtilities.IsDatasetAvailable;
            chkInsertMap.Enabled = IsAnyMapSupportingReport();
            // The map option is checked exactly when it is enabled, so any earlier choice is
            // replaced on every load.
            chkInsertMap.Checked = chkInsertMap.Enabled;

            chkAddReportData.Visible = m_allowAddData && m_showAddAnalysisDataBackControls;

            if (!m_useStitchOptions)
            {
                reportFormats.StitchReport = this.cbCreateSingle.Checked;
            }

            IEnumerable<string> formatsIntersection = null;
            // Builds the formats that every online template can produce. For each template, the
            // standard list is tried first, then the cached portal template list. For example,
            // {pdf, xlsx} and {pdf, html} leave {pdf}.
            var templates = reportTemplateNames.Where(x => OnlineReportsBuilder.IsOnlineTemplateName(x));
            if (templates != null)
            {
                foreach (var templateName in templates)
                {
                    string[] availibleFormats;
                    if (!OnlineReportsBuilder.TryGetAvailableFormatsForStdTemplate(templateName, out availibleFormats))
                    {
                        var portalTemplates = (IList<UserItem>)GetResultProperty("CachedPortalTemplates");
                        availibleFormats = OnlineReportsBuilder.GetAvailableFormatsForPortalTemplate(templateName, portalTemplates);
                    }

                    if (formatsIntersection == null)
                    {
                        formatsIntersection = new List<string>( availibleFormats );
                    }
                    else
                    {
                        formatsIntersection = formatsIntersection.Intersect(availibleFormats);
                    }
                }
            }
            if (formatsIntersection != null)
            {
                // The result is further limited to formats in SupportedFormats. With no online
                // templates the intersection stays null, and the available formats are set to
                // null.
                formatsIntersection = formatsIntersection.Intersect(
                    ReportFormatDescriptions.SupportedFormats.Cast<FormatDescription>().Select( x => x.HtmlExtType));

                reportFormats.AvailableFormats = formatsIntersection.ToArray();
            }
            else
            {
                reportFormats.AvailableFormats = null;
            }

            groupBox1.Enabled = DatasetUtilities.IsDatasetAvailable;

            //Disable options for multiple data source
            int countOfTemplatesWithMultipleBoundaries = 1;
            Object[] boundaries;
            if (TryGetResultProperty("Boundaries", out boundaries)
                && boundaries != null)
            {
                countOfTemplatesWithMultipleBoundaries = boundaries.Length;
            }

            int numOfTemplates = reportTemplateNames.Length - numOnlineTemplateNames;
            this.optStitchByTA.Enabled = numOfTemplates > 1;
            // Example: 1 local template with 3 boundaries gives 3 > 1, so the single option is
            // enabled while stitch-by-TA stays disabled.
            this.optCreateSingle.Enabled = numOfTemplates * countOfTemplatesWithMultipleBoundaries > 1;

            // Radio buttons are restored from m_actions first, because UpdateEnableStatus can
            // rebuild m_actions from those same buttons.
            UpdateRadioButtons();
            UpdateEnableStatus();

            if (this.CreditsDisplay != null)
                this.CreditsDisplay.ShowLastResultsAsync();

            return ret;
        }

        public override bool OnBack()
        {
            // Results are saved before going back, so the choices survive a return to this page.
            this.WriteResults();
            return base.OnBack();
        }

        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null)
                return;

            // m_actions is rebuilt from the controls, then saved as "ReportCreationActions". A
            // null property set is ignored.
            UpdateActionsValue();
            propertySet.SetProperty("ReportCreationActions", m_actions);
        }

        private void chkView_CheckedChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents) return;
            UpdateEnableStatus();
        }

        private void chkDeferTask_CheckedChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents) return;
            // The flag blocks the handlers triggered by the changes below. It is cleared before
            // UpdateEnableStatus, which would otherwise return at once.
            m_cancelEvents = true;

            if (chkDeferTask.Checked)
            {
                // Stores the current actions before the name box is enabled and given the saved
                // name.
                UpdateActionsValue();
                txtDeferredName.Enabled = true;
                txtDeferredName.Text = m_deferredTaskName;
            }
            else
            {
                chkView.Enabled = true;
                // Turning deferring off makes view available again and restores it from bit 1 of
                // the stored mask.
                chkView.Checked = (m_actions & 1) != 0 && chkView.Enabled;
                this.errorProvider1.Clear();
            }

            m_cancelEvents = false;
            UpdateEnableStatus();
        }

        private void txtDeferredName_TextChanged(object sender, EventArgs e)
        {
            if (m_cancelEvents) return;
            UpdateEnableStatus();
        }

        private void cbCreateSingle_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the format control's stitch mode in step with the single-file checkbox.
            reportFormats.StitchReport = cbCreateSingle.Checked;
        }

        private void optCreateSingle_CheckedChanged(object sender, EventArgs e)
        {
            // Each stitching option switches the format control to stitch mode. Only optNoStitch
            // switches it back off.
            if (optCreateSingle.Checked)
                reportFormats.StitchReport = true;
        }

        private void optCreateByType_CheckedChanged(object sender, EventArgs e)
        {
            if (optCreateByType.Checked)
                reportFormats.StitchReport = true;
        }

        private void optStitchByTA_CheckedChanged(object sender, EventArgs e)
        {
            if (optStitchByTA.Checked)
                reportFormats.StitchReport = true;
        }

        private void optNoStitch_CheckedChanged(object sender, EventArgs e)
        {
            if (optNoStitch.Checked)
                reportFormats.StitchReport = false;
        }

        protected bool IsAnyMapSupportingReport()
        {
            // All failures here give false. If one template cannot be read, it is skipped and the
            // next is tried. The method returns true as soon as any template's metadata asks for a
            // map to be inserted.
            try
            {
                string[] reportTemplateNames = null;
                try { reportTemplateNames = (string[])GetResultProperty("SelectedReportTemplates"); }
                catch { }

                if (reportTemplateNames == null) return false;

                BAInterfaces.IBAReportTemplatesFolder reportTemplatesFolder = BARepository.Default.ReportTemplatesFolder;

                for (int i = 0; i < reportTemplateNames.Length; i++)
                {
                    try
                    {
                        BAReportTemplateItem template = (BAReportTemplateItem)reportTemplatesFolder.GetItem(reportTemplateNames[i], "");

                        if (template.Metadata.MapInfo.Insert) 
                        {
                            return true;
                        }
                    }
                    catch { }
                }
            }
            catch { }

            return false;
        }

        protected void UpdateEnableStatus()
        {
            if (m_cancelEvents) return;
            m_cancelEvents = true;
            // Deferring can be toggled only when it is allowed and not forced. A forced defer is
            // always checked.
            chkDeferTask.Enabled = m_allowTaskDeferring && !m_modifyDefer;
            if (m_modifyDefer) chkDeferTask.Checked = true;

            // The text is read while the box is still enabled, before it may be disabled, so the
            // user's edits are kept in m_deferredTaskName.
            if (txtDeferredName.Enabled) m_deferredTaskName = txtDeferredName.Text;
            txtDeferredName.Enabled = chkDeferTask.Checked && !m_modifyDefer;
            lblDeferredTaskName.Enabled = chkDeferTask.Checked && !m_modifyDefer;
            if (chkDeferTask.Checked)
            {
                if (m_deferredTaskName == null) m_deferredTaskName = "";
                txtDeferredName.Text = m_deferredTaskName;

                bool isNameIncorrect = false;
                // Names with spaces, dots, underscores, brackets, path or wildcard characters,
                // quotes or an en dash are rejected. For example, "Task 1" fails because of its
                // space.
                if (m_deferredTaskName.IndexOfAny(new char[] { ' ', '.', '_', '(', ')', '[', ']', '*', '\\', '/', '|', ':', '\"', '?', '>', '<', '–' }) >= 0)
                {
                    isNameIncorrect = true;
                }

                bool isCorrectName = false;
                if (isNameIncorrect)
                {
                    errorProvider1.SetError(txtDeferredName, RMW.GetStr("IDS_BATCH_TASK_INCORRECT_NAME_MESSAGE", this));
                }
                else
                {
                    IBADeferredTasksStorage deferredTasksStorage = Utilities.GetActiveProject(m_application).DeferredTasksStorage;
                    // A valid name must also be new in the active project's deferred task storage.
                    // The exception is an existing task being modified.
                    if (!m_modifyDefer && deferredTasksStorage.ItemExists(txtDeferredName.Text))
                    {
                        errorProvider1.SetError(txtDeferredName, RMW.GetStr("IDS_BATCH_TASK_ALREADY_EXISTS", this));
                    }
                    else
                    {
                        this.errorProvider1.Clear();
                        isCorrectName = true;
                    }
                }

                // Next is enabled only for a non-empty name that passed both checks.
                this.Wizard.EnableNext((txtDeferredName.Text != String.Empty) && isCorrectName);
            }
            else
            {
                // Without deferring, the name is cleared, the actions are rebuilt and Next is
                // always enabled.
                txtDeferredName.Text = "";
                UpdateActionsValue();
                this.Wizard.EnableNext(true);
            }

            m_cancelEvents = false;
        }

        protected void UpdateActionsValue()
        {
            // Does nothing while ActionsValue is applying a mask.
            if (m_skipUpdate) return;

            this.m_actions = 0;
            if (chkView.Checked)
                this.m_actions |= 1;
            if (chkDeferTask.Checked)
                this.m_actions |= 16;

            if (chkAddReportData.Enabled && (this.AddDataToBoundary))
                this.m_actions |= 32;

            // Only one stitch bit is ever set. They are checked in the order 128, 64, 8, and the
            // method returns at the first match.
            if (optStitchByTA.Checked)
            {
                this.m_actions |= 128;
                return;
            }

            if (optCreateSingle.Checked)
            {
                this.m_actions |= 64;
                return;
            }

            if (optCreateByType.Checked)
                this.m_actions |= 8;
        }

        private void AssignHintsAndImagesToRadioButtons(bool useStitchOptions)
        {
            Bitmap bmp = null;

            // Clears any earlier registrations, so calling Init again does not duplicate entries.
            base.UnsubmitAllRadioButtons();

            try
            {
                IBA9ComponentInfo cmpInfo = this.Owner as IBA9ComponentInfo;
                if (cmpInfo != null)
                {
                    // The owner's wizard bitmap is used if it can be loaded. Otherwise an embedded
                    // resource bitmap is used.
                    bmp = Image.FromHbitmap((IntPtr)cmpInfo.WizardBitmap);
                }
            }
            catch
            {
                bmp = null;
            }


            if (!useStitchOptions)
            {
                // Without stitch options, a single hidden, disabled radio button is registered
                // with the single-layer hint and selected at index 0, so the page still has one
                // image and hint entry.
                RadioButton rb = new RadioButton();
                rb.Visible = false;
                rb.Enabled = false;

                if (bmp == null)
                {
                    bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Single_Layer.bmp"));
                }

                m_Names.Add(""); m_Hints.Add(RMW.GetStr("IDS_SINGLE_LAYER_OUTPUT_NAME_HINT", this)); m_Bitmaps.Add(bmp); m_managingControls.Add(rb);

                this.CurrentItemIndex = 0;
            }
            else
            {
                if (bmp == null)
                {
                    bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Multiple_Layers.bmp"));
                }

                // With stitch options, each of the four choices gets its own hint and they all
                // share one bitmap.
                this.SubmitRadioButtonToImage(this.optNoStitch, "", RMW.GetStr("IDS_INDIV_REPORTS_OPT_HINT", this), bmp);
                this.SubmitRadioButtonToImage(this.optStitchByTA, "", RMW.GetStr("IDS_STITCH_BY_TA_OPT_HINT", this), bmp);
                this.SubmitRadioButtonToImage(this.optCreateByType, "", RMW.GetStr("IDS_STITCH_BY_REPORT_TYPE_OPT_HINT", this), bmp);
                this.SubmitRadioButtonToImage(this.optCreateSingle, "", RMW.GetStr("IDS_CREATE_SINGLE_REPORT_OPT_HINT", this), bmp);
            }
        }
        /// <summary>
        /// Gets or sets whether to show the report style UI.
        /// </summary>
        public bool ShowReportStyle { get; set; }

        /// <summary>
        /// Read by Init and OnLoad to choose between the stitch group and the single-file checkbox,
        /// so it must be set before Init.
        /// </summary>
        public bool UseStitchOptions
        {
            set { this.m_useStitchOptions = value; }
        }

        /// <summary>
        /// Works together with AllowAddData: OnLoad shows the add-data box only when both are true.
        /// </summary>
        public bool ShowAddAnalysisDataBackControls
        {
            get { return m_showAddAnalysisDataBackControls; }
            set { m_showAddAnalysisDataBackControls = value; }
        }

        [WizardParamProperty(), SharedResultProperty(LinkedTo = "ReportFormats")]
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

        private void reportFormats_OnFormatsChanged()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: builds and lays out the controls and wires up their event handlers. It
        /// sets the default formats and a checked map box, and OnLoad later resets these from the
        /// selected templates.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickReportActionsPage));
            this.optCreateByType = new System.Windows.Forms.RadioButton();
            this.optCreateSingle = new System.Windows.Forms.RadioButton();
            this.cbCreateSingle = new System.Windows.Forms.CheckBox();
            this.chkAddReportData = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkDeferTask = new System.Windows.Forms.CheckBox();
            this.lblDeferredTaskName = new System.Windows.Forms.Label();
            this.txtDeferredName = new System.Windows.Forms.TextBox();
            this.chkInsertMap = new System.Windows.Forms.CheckBox();
            this.chkView = new System.Windows.Forms.CheckBox();
            this.optStitchByTA = new System.Windows.Forms.RadioButton();
            this.optNoStitch = new System.Windows.Forms.RadioButton();
            this.gbMultipleLayerOpt = new System.Windows.Forms.GroupBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.reportStyleComboBox = new dalraRa.Controls.ReportStylesComboBox();
            this.reportStyleLabel = new System.Windows.Forms.Label();
            this.reportFormats = new dalraRa.Controls.Controls.ReportFormatsControl();
            this.groupBox1.SuspendLayout();
            this.gbMultipleLayerOpt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // optCreateByType
            // 
            resources.ApplyResources(this.optCreateByType, "optCreateByType");
            this.optCreateByType.Name = "optCreateByType";
            this.optCreateByType.TabStop = true;
            this.optCreateByType.UseVisualStyleBackColor = true;
            this.optCreateByType.CheckedChanged += new System.EventHandler(this.optCreateByType_CheckedChanged);
            // 
            // optCreateSingle
            // 
            resources.ApplyResources(this.optCreateSingle, "optCreateSingle");
            this.optCreateSingle.Name = "optCreateSingle";
            this.optCreateSingle.TabStop = true;
            this.optCreateSingle.UseVisualStyleBackColor = true;
            this.optCreateSingle.CheckedChanged += new System.EventHandler(this.optCreateSingle_CheckedChanged);
            // 
            // cbCreateSingle
            // 
            resources.ApplyResources(this.cbCreateSingle, "cbCreateSingle");
            this.cbCreateSingle.Name = "cbCreateSingle";
            this.cbCreateSingle.UseVisualStyleBackColor = true;
            this.cbCreateSingle.CheckedChanged += new System.EventHandler(this.cbCreateSingle_CheckedChanged);
            // 
            // chkAddReportData
            // 
            resources.ApplyResources(this.chkAddReportData, "chkAddReportData");
            this.chkAddReportData.Name = "chkAddReportData";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkDeferTask);
            this.groupBox1.Controls.Add(this.lblDeferredTaskName);
            this.groupBox1.Controls.Add(this.txtDeferredName);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // chkDeferTask
            // 
            resources.ApplyResources(this.chkDeferTask, "chkDeferTask");
            this.chkDeferTask.Name = "chkDeferTask";
            this.chkDeferTask.CheckedChanged += new System.EventHandler(this.chkDeferTask_CheckedChanged);
            // 
            // lblDeferredTaskName
            // 
            resources.ApplyResources(this.lblDeferredTaskName, "lblDeferredTaskName");
            this.lblDeferredTaskName.Name = "lblDeferredTaskName";
            // 
            // txtDeferredName
            // 
            resources.ApplyResources(this.txtDeferredName, "txtDeferredName");
            this.txtDeferredName.Name = "txtDeferredName";
            this.txtDeferredName.TextChanged += new System.EventHandler(this.txtDeferredName_TextChanged);
            // 
            // chkInsertMap
            // 
            resources.ApplyResources(this.chkInsertMap, "chkInsertMap");
            this.chkInsertMap.Checked = true;
            this.chkInsertMap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInsertMap.Name = "chkInsertMap";
            // 
            // chkView
            // 
            resources.ApplyResources(this.chkView, "chkView");
            this.chkView.Name = "chkView";
            this.chkView.CheckedChanged += new System.EventHandler(this.chkView_CheckedChanged);
            // 
            // optStitchByTA
            // 
            resources.ApplyResources(this.optStitchByTA, "optStitchByTA");
            this.optStitchByTA.Name = "optStitchByTA";
            this.optStitchByTA.CheckedChanged += new System.EventHandler(this.optStitchByTA_CheckedChanged);
            // 
            // optNoStitch
            // 
            resources.ApplyResources(this.optNoStitch, "optNoStitch");
            this.optNoStitch.Name = "optNoStitch";
            this.optNoStitch.CheckedChanged += new System.EventHandler(this.optNoStitch_CheckedChanged);
            // 
            // gbMultipleLayerOpt
            // 
            this.gbMultipleLayerOpt.Controls.Add(this.optStitchByTA);
            this.gbMultipleLayerOpt.Controls.Add(this.optCreateByType);
            this.gbMultipleLayerOpt.Controls.Add(this.optNoStitch);
            this.gbMultipleLayerOpt.Controls.Add(this.optCreateSingle);
            resources.ApplyResources(this.gbMultipleLayerOpt, "gbMultipleLayerOpt");
            this.gbMultipleLayerOpt.Name = "gbMultipleLayerOpt";
            this.gbMultipleLayerOpt.TabStop = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // reportStyleComboBox
            // 
            this.reportStyleComboBox.DisplayMember = "Alias";
            this.reportStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.reportStyleComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.reportStyleComboBox, "reportStyleComboBox");
            this.reportStyleComboBox.Name = "reportStyleComboBox";
            this.reportStyleComboBox.Selected = "Screen";
            // 
            // reportStyleLabel
            // 
            resources.ApplyResources(this.reportStyleLabel, "reportStyleLabel");
            this.reportStyleLabel.Name = "reportStyleLabel";
            // 
            // reportFormats
            // 
            resources.ApplyResources(this.reportFormats, "reportFormats");
            this.reportFormats.Formats = new string[] { "pdf", "xlsx", "s.xlsx", "html" };
            this.reportFormats.Name = "reportFormats";
            this.reportFormats.StitchReport = false;
            this.reportFormats.OnFormatsChanged += new dalraRa.Controls.Controls.FormatsChanged(this.reportFormats_OnFormatsChanged);
            // 
            // QuickReportActionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.reportFormats);
            this.Controls.Add(this.reportStyleLabel);
            this.Controls.Add(this.reportStyleComboBox);
            this.Controls.Add(this.gbMultipleLayerOpt);
            this.Controls.Add(this.cbCreateSingle);
            this.Controls.Add(this.chkAddReportData);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.chkInsertMap);
            this.Controls.Add(this.chkView);
            this.Name = "QuickReportActionsPage";
            this.Controls.SetChildIndex(this.chkView, 0);
            this.Controls.SetChildIndex(this.chkInsertMap, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.chkAddReportData, 0);
            this.Controls.SetChildIndex(this.cbCreateSingle, 0);
            this.Controls.SetChildIndex(this.gbMultipleLayerOpt, 0);
            this.Controls.SetChildIndex(this.reportStyleComboBox, 0);
            this.Controls.SetChildIndex(this.reportStyleLabel, 0);
            this.Controls.SetChildIndex(this.reportFormats, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbMultipleLayerOpt.ResumeLayout(false);
            this.gbMultipleLayerOpt.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
