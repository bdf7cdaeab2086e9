/*
 * Lets the user choose what happens to generated reports (view, print, export, deferring as a
 * named task, inserting a map, adding data and a stitching mode) and packs the choices into a
 * bit-flag integer stored as "ReportCreationActions". Init reads UseStitchOptions to pick which
 * controls are visible and where the rows sit, so that property takes effect only if set before
 * Init. OnLoad reads result properties to enable or disable options, then calls
 * UpdateEnableStatus, which the check box handlers also call to refresh the defer controls and the
 * wizard's Next button. UpdateActionsValue rebuilds m_actions from the controls, while the
 * ActionsValue setter pushes flags back into them. Two flags, m_cancelEvents and m_skipUpdate,
 * stop these paths from re-entering each other while controls are being changed.
 */
namespace dalraRa.Reports
{
  using System;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  using dalraRa.Common;
  using dalraRa.CommonPages;
  using dalraRa.BaseReports;

  /// <summary>
  /// Wizard page that selects actions performed on created reports.
  /// </summary>
  [ComVisible(true)]
  [Guid("0270C406-9F1F-46ea-9FE3-39011B574956")]
  public class QuickReportActionsPageCR : BaseDynamicTextImagePage
  {
    // constants used for accommodating with Stitch options present/absent
    private const int LABEL1_TOP_NO_STITCH = 16;
    private const int VIEW_TOP_NO_STITCH = 40;
    private const int EXPORT_TOP_NO_STITCH = 64;
    private const int PRINT_TOP_NO_STITCH = 88;
    /// <summary>
    /// In the no-stitch layout the rows are 24 apart, except for a 40 gap between cbCreateSingle at
    /// 112 and the insert-map row at 152.
    /// </summary>
    private const int SINGLE_FILE_NO_STITCH = 112;
    private const int INSERT_MAP_NO_STITCH = 152;
    private const int ADD_DATA_NO_STITCH = 176;

    /// <summary>
    /// With stitch options the rows move down (label1 from 16 to 124) and are spaced 20 apart;
    /// there is no single-file row because cbCreateSingle is hidden in this mode.
    /// </summary>
    private const int LABEL1_TOP_STITCH = 124;
    private const int VIEW_TOP_STITCH = 144;
    private const int EXPORT_TOP_STITCH = 164;
    private const int PRINT_TOP_STITCH = 184;
    private const int INSERT_MAP_STITCH = 204;
    private const int ADD_DATA_STITCH = 224;

    #region Class Private Fields

    /// <summary>
    /// Set through AllowAddData; Init and OnLoad use it to decide whether chkAddReportData is
    /// visible.
    /// </summary>
    protected bool m_allowAddData;
    /// <summary>
    /// Bit flags rebuilt by UpdateActionsValue: 0x01 chkView, 0x02 chkPrint, 0x04 chkExport, 0x08
    /// optCreateByType, 0x10 chkDeferTask, 0x20 chkAddReportData, 0x40 optCreateSingle, 0x80
    /// optStitchByTA.
    /// </summary>
    protected int m_actions;
    private bool m_useStitchOptions = false;
    /// <summary>
    /// Holds the deferred task name while txtDeferredName is disabled or cleared, so re-checking
    /// defer puts the typed name back.
    /// </summary>
    private string m_deferredTaskName;
    protected bool m_allowTaskDeferring = false;
    /// <summary>
    /// Loaded from "FORCE DEFER" in OnLoad; when true, chkDeferTask is forced checked and both it
    /// and the name box are disabled.
    /// </summary>
    protected bool m_modifyDefer = false;
    /// <summary>
    /// Re-entrancy guard: set while code changes control states, so the change handlers do not call
    /// UpdateEnableStatus recursively.
    /// </summary>
    private bool m_cancelEvents = false;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox chkView;
    private System.Windows.Forms.CheckBox chkPrint;
    private System.Windows.Forms.CheckBox chkExport;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.RadioButton optNoStitch;
    private System.Windows.Forms.RadioButton optStitchByTA;
    private System.Windows.Forms.CheckBox chkDeferTask;
    private System.Windows.Forms.Label lblDeferredTaskName;
    private System.Windows.Forms.TextBox txtDeferredName;
    private System.Windows.Forms.CheckBox chkInsertMap;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.CheckBox chkAddReportData;
    private System.Windows.Forms.RadioButton optCreateSingle;
    private System.Windows.Forms.RadioButton optCreateByType;
    private System.Windows.Forms.CheckBox cbCreateSingle;
    protected System.Windows.Forms.ErrorProvider errorProvider1;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// True only inside the ActionsValue setter; without it, each Checked assignment there would
    /// fire a handler that rebuilds m_actions from half-applied controls.
    /// </summary>
    private bool m_skipUpdate;
    /// <summary>
    /// Read from "Existing Deferred Task Name" in OnLoad; when non-empty and m_modifyDefer is set,
    /// it overrides every other source in the DeferedTaskName setter.
    /// </summary>
    protected string m_existingDeferredTaskName = "";
    /// <summary>
    /// OnLoad combines this with m_allowAddData to set the final visibility of chkAddReportData.
    /// </summary>
    private bool m_showAddAnalysisDataBackControls = true;

    #endregion

    #region Class Constructor

    /// <summary>
    /// Initializes a new instance of the QuickReportActionsPageCR class.
    /// </summary>
    public QuickReportActionsPageCR()
    {
      dalraRa.Common.Utilities.InitUICulture();
      // This call is required by the Windows Form Designer.
      InitializeComponent();
    }

    #endregion

    #region Overriden Class Methods

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null) 
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickReportActionsPageCR));
			this.label1 = new System.Windows.Forms.Label();
			this.chkView = new System.Windows.Forms.CheckBox();
			this.chkPrint = new System.Windows.Forms.CheckBox();
			this.chkExport = new System.Windows.Forms.CheckBox();
			this.optNoStitch = new System.Windows.Forms.RadioButton();
			this.optStitchByTA = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.chkDeferTask = new System.Windows.Forms.CheckBox();
			this.lblDeferredTaskName = new System.Windows.Forms.Label();
			this.txtDeferredName = new System.Windows.Forms.TextBox();
			this.chkInsertMap = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkAddReportData = new System.Windows.Forms.CheckBox();
			this.optCreateSingle = new System.Windows.Forms.RadioButton();
			this.optCreateByType = new System.Windows.Forms.RadioButton();
			this.cbCreateSingle = new System.Windows.Forms.CheckBox();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// chkView
			// 
			resources.ApplyResources(this.chkView, "chkView");
			this.chkView.Name = "chkView";
			this.chkView.CheckedChanged += new System.EventHandler(this.chkView_CheckedChanged);
			// 
			// chkPrint
			// 
			resources.ApplyResources(this.chkPrint, "chkPrint");
			this.chkPrint.Name = "chkPrint";
			this.chkPrint.CheckedChanged += new System.EventHandler(this.chkPrint_CheckedChanged);
			// 
			// chkExport
			// 
			resources.ApplyResources(this.chkExport, "chkExport");
			this.chkExport.Name = "chkExport";
			this.chkExport.CheckedChanged += new System.EventHandler(this.chkExport_CheckedChanged);
			// 
			// optNoStitch
			// 
			resources.ApplyResources(this.optNoStitch, "optNoStitch");
			this.optNoStitch.Name = "optNoStitch";
			// 
			// optStitchByTA
			// 
			resources.ApplyResources(this.optStitchByTA, "optStitchByTA");
			this.optStitchByTA.Name = "optStitchByTA";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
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
			this.chkInsertMap.Checked = true;
			this.chkInsertMap.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkInsertMap, "chkInsertMap");
			this.chkInsertMap.Name = "chkInsertMap";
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
			// chkAddReportData
			// 
			resources.ApplyResources(this.chkAddReportData, "chkAddReportData");
			this.chkAddReportData.Name = "chkAddReportData";
			// 
			// optCreateSingle
			// 
			resources.ApplyResources(this.optCreateSingle, "optCreateSingle");
			this.optCreateSingle.Name = "optCreateSingle";
			this.optCreateSingle.TabStop = true;
			this.optCreateSingle.UseVisualStyleBackColor = true;
			// 
			// optCreateByType
			// 
			resources.ApplyResources(this.optCreateByType, "optCreateByType");
			this.optCreateByType.Name = "optCreateByType";
			this.optCreateByType.TabStop = true;
			this.optCreateByType.UseVisualStyleBackColor = true;
			// 
			// cbCreateSingle
			// 
			resources.ApplyResources(this.cbCreateSingle, "cbCreateSingle");
			this.cbCreateSingle.Name = "cbCreateSingle";
			this.cbCreateSingle.UseVisualStyleBackColor = true;
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// QuickReportActionsPageCR
			// 
			this.Controls.Add(this.optCreateByType);
			this.Controls.Add(this.optCreateSingle);
			this.Controls.Add(this.cbCreateSingle);
			this.Controls.Add(this.chkAddReportData);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.chkInsertMap);
			this.Controls.Add(this.chkExport);
			this.Controls.Add(this.chkPrint);
			this.Controls.Add(this.chkView);
			this.Controls.Add(this.optStitchByTA);
			this.Controls.Add(this.optNoStitch);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Name = "QuickReportActionsPage";
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.optNoStitch, 0);
			this.Controls.SetChildIndex(this.optStitchByTA, 0);
			this.Controls.SetChildIndex(this.chkView, 0);
			this.Controls.SetChildIndex(this.chkPrint, 0);
			this.Controls.SetChildIndex(this.chkExport, 0);
			this.Controls.SetChildIndex(this.chkInsertMap, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.chkAddReportData, 0);
			this.Controls.SetChildIndex(this.cbCreateSingle, 0);
			this.Controls.SetChildIndex(this.optCreateSingle, 0);
			this.Controls.SetChildIndex(this.optCreateByType, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion

    #region Public Properties

    /// <summary>
    /// Sets whether adding data is allowed
    /// </summary>
    public bool AllowAddData
    {
      // Read in Init and again in OnLoad, so it affects chkAddReportData only if set before those
      // run.
      set { m_allowAddData = value; }
    }

    /// <summary>
    /// Sets whether task deferring is allowed
    /// </summary>
    public bool AllowTaskDeferring
    {
      // When false, the DeferTask and DeferedTaskName setters clear the defer check box and name,
      // and UpdateEnableStatus disables chkDeferTask.
      set { m_allowTaskDeferring = value; }
    }

    /// <summary>
    /// Gets/ or sets whether to generate single file
    /// </summary>
    [WizardParamProperty(DefaultValue = false)]
    [SharedResultProperty(LinkedTo="RepSingleFile")]
    public bool GenerateSingleFile
    {
      get { return cbCreateSingle.Checked; }
      // Setting true on a disabled box leaves it unchecked, for example after OnLoad has found a
      // single boundary and only one template.
      set { cbCreateSingle.Checked = value && cbCreateSingle.Enabled; }
    }

    /// <summary>
    /// Gets/ or sets whether to insert map to report
    /// </summary>
    [WizardParamProperty(DefaultValue = true)]
    [SharedResultProperty(LinkedTo = "ReportInsertMap")]
    public bool InsertMap
    {
      get { return chkInsertMap.Checked; }
      set { chkInsertMap.Checked = value; }
    }

    /// <summary>
    /// Gets/ or sets whether to add data to boundary result
    /// </summary>
    [WizardParamProperty(DefaultValue = false)]
    public bool AddDataToBoundary
    {
		get 
		{ 
			// A disabled box always reads as false, even if it was left checked.
			if(!chkAddReportData.Enabled)
				return false;
			return chkAddReportData.Checked;
		}
		set { chkAddReportData.Checked = value; }
    }

    /// <summary>
    /// Gets/ or sets report creation action flags
    /// </summary>
    [WizardParamProperty(DefaultValue = 0x01)]
    public int ActionsValue
    {
      get 
      {
        // Refreshes m_actions from the controls first; e.g. view and export checked with no stitch
        // option gives 0x01 | 0x04 = 0x05.
        UpdateActionsValue();
        return this.m_actions;
      }
      set
      {
        // Example: 0x86 checks print, export and stitch by TA. The 0x10 and 0x20 bits are stored
        // in m_actions but are not applied to any control here.
        m_skipUpdate = true;
        m_actions = value;

        chkView.Checked = (m_actions & 0x01) != 0;
        chkPrint.Checked = (m_actions & 0x02) != 0;
        chkExport.Checked = (m_actions & 0x04) != 0;
        optCreateSingle.Checked = (m_actions & 0x40) != 0;
        optCreateByType.Checked = (m_actions & 0x08) != 0;
        optStitchByTA.Checked = (m_actions & 0x80) != 0;
        // If none of the three stitch-mode bits is set, optNoStitch is selected as the fallback.
        if (!optStitchByTA.Checked && !optCreateSingle.Checked && !optCreateByType.Checked)
          optNoStitch.Checked = true;
        m_skipUpdate = false;
      }
    }

    /// <summary>
    /// Gets/ or sets whether needs to defer task
    /// </summary>
    [WizardParamProperty(DefaultValue = false)]
    [SharedResultProperty(LinkedTo="DeferTask")]
    public bool DeferTask
    {
      get { return chkDeferTask.Checked; }
      set 
      { 
        // A stored "DeferTask" result property takes priority over value; value is used only if
        // reading or casting that property throws.
        if(m_allowTaskDeferring)
        {
          try
          {
            this.chkDeferTask.Checked = (bool)GetResultProperty("DeferTask");
          }
          catch
          {
            this.chkDeferTask.Checked = value;
          }
        }
        else
          chkDeferTask.Checked = false;
      }
    }

    /// <summary>
    /// Gets/ or sets deferred task name
    /// </summary>
    [WizardParamProperty(DefaultValue = "")]
    [SharedResultProperty(LinkedTo="Deferred Task Name")]
    public string DeferedTaskName
    {
      get { return txtDeferredName.Text; }
      set 
      {
        // When an existing deferred task is being modified, its stored name wins over both value
        // and the result properties.
        if (m_modifyDefer && m_existingDeferredTaskName != "")
        {
          txtDeferredName.Text = m_existingDeferredTaskName;
          m_deferredTaskName = m_existingDeferredTaskName;
          return;
        }

        if(m_allowTaskDeferring)
        {
          // The name is looked up in order: "Deferred Task Name", then "ItemName" if the first is
          // missing or empty, then value. An empty first name is turned into an exception so the
          // lookup falls through to the next source.
          try
          {
            m_deferredTaskName = (string)this.GetResultProperty("Deferred Task Name");
            if (m_deferredTaskName == "")
              throw new Exception();
          }
          catch
          {
            try
            {
              m_deferredTaskName = (string)this.GetResultProperty("ItemName");
            }
            catch
            {
              this.txtDeferredName.Text = value;
              this.m_deferredTaskName = value;
            }
          }
          // Spaces and underscores are then stripped, replacing the text just set; e.g. "My_Task
          // 1" becomes "MyTask1", which passes the name check in UpdateEnableStatus.
          if (txtDeferredName.Enabled)
            txtDeferredName.Text = m_deferredTaskName;
          String str = m_deferredTaskName.Replace("_", "");
          str = str.Replace(" ", "");
          txtDeferredName.Text = str;
          m_deferredTaskName = str;
        }
        else
        {
          txtDeferredName.Text = "";
          m_deferredTaskName = "";
        }
      }
    }

    #endregion

    #region Overriden Public Method

    /// <summary>
    /// Initializes the page
    /// </summary>
    /// <param name="application">the host application</param>
    /// <param name="wizardParams">The parameters loaded into the wizard</param>
    /// <param name="resultProperties">Result properties</param>
    public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
    {
      base.Init(application, wizardParams, resultProperties);
      
      // Initial visibility only; OnLoad recomputes it together with
      // ShowAddAnalysisDataBackControls.
      chkAddReportData.Visible = m_allowAddData;

      // Without stitch options, the stitch radio buttons are hidden and cbCreateSingle carries the
      // single-file choice; with them, optCreateSingle replaces cbCreateSingle and the rows move
      // down.
      if (!m_useStitchOptions)
      {
        // Hide radio buttons with stitch options
        optStitchByTA.Visible = false;
        optNoStitch.Visible = false;
        label2.Visible = false;
        optCreateByType.Visible = false;
        optCreateSingle.Visible = false;

        label1.Top = LABEL1_TOP_NO_STITCH;
        chkView.Top = VIEW_TOP_NO_STITCH;
        chkExport.Top = EXPORT_TOP_NO_STITCH;
        chkPrint.Top = PRINT_TOP_NO_STITCH;
        cbCreateSingle.Top = SINGLE_FILE_NO_STITCH;
        chkInsertMap.Top = INSERT_MAP_NO_STITCH;
        chkAddReportData.Top = ADD_DATA_NO_STITCH;

      }
      else
      {
        // Display options with Stitch options
        optStitchByTA.Visible = true;
        optNoStitch.Visible = true;
        optCreateByType.Visible = true;
        optCreateSingle.Visible = true;
        label2.Visible = true;

        cbCreateSingle.Visible = false;

        label1.Top = LABEL1_TOP_STITCH;
        chkView.Top = VIEW_TOP_STITCH;
        chkExport.Top = EXPORT_TOP_STITCH;
        chkPrint.Top = PRINT_TOP_STITCH;
        chkInsertMap.Top = INSERT_MAP_STITCH;
        chkAddReportData.Top = ADD_DATA_STITCH;
      }

      // Called after visibility is settled, with the same mode flag, so the hint and image setup
      // follows the chosen layout.
      AssignHintsAndImagesToRadioButtons(m_useStitchOptions);
    }

    /// <summary>
    /// On Load - update controls
    /// </summary>
    public override bool OnLoad()
    {
      // The single-output choice is enabled if the boundary is not single or more than one
      // template is selected; a missing or mistyped property counts as false. Example:
      // IsBoundarySingle true with two templates still enables it.
      bool enable = false;
      try { enable |= !((bool)GetResultProperty("IsBoundarySingle")); }
      catch { enable |= false; }
      try
      { enable |= ((string[])GetResultProperty("SelectedReportTemplates")).Length > 1; }
      catch { enable |= false; }

      if (!m_useStitchOptions)
        cbCreateSingle.Enabled = enable;
      else
        optCreateSingle.Enabled = enable;

      // If these properties are missing, there is no forced defer and the existing name is empty,
      // which DeferedTaskName treats as no override.
      try { m_modifyDefer = (bool)GetResultProperty("FORCE DEFER"); }
      catch { m_modifyDefer = false; }

      try
      {
        m_existingDeferredTaskName = (string)GetResultProperty("Existing Deferred Task Name");
      }
      catch { m_existingDeferredTaskName = ""; }

      bool ret = base.OnLoad();

      // This read is not wrapped in a try block, so OnLoad needs "SelectedReportTemplates" to be
      // present.
      String[] reports = (String[])GetResultProperty("SelectedReportTemplates");

      // Adding data needs exactly one template whose name does not start with "*"; e.g. ["*A"] or
      // ["A","B"] both disable and uncheck the box.
      chkAddReportData.Enabled = (reports.Length == 1 && (!reports[0].StartsWith("*")));
      if (!chkAddReportData.Enabled)
      {
        chkAddReportData.Checked = false;
      }

      // With no installed printers, print is unchecked and disabled, so the 0x02 bit cannot be set
      // from the UI.
      if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count <= 0)
      {
        if (chkPrint.Checked)
          chkPrint.Checked = false;
        chkPrint.Enabled = false;
      }

      // Insert map is checked whenever it is enabled, so any earlier InsertMap value is overridden
      // on each load.
      chkInsertMap.Enabled = IsAnyMapSupportingReport();
      chkInsertMap.Checked = chkInsertMap.Enabled;

		chkAddReportData.Visible = m_allowAddData && m_showAddAnalysisDataBackControls;

      // Runs last so the Next button and the defer controls reflect every state set above.
      UpdateEnableStatus();
      return ret;
    }

    /// <summary>
    /// On Back
    /// </summary>
    public override bool OnBack() { WriteResults(); return base.OnBack(); }
    #endregion
    #region Overriden Protected Method

    /// <summary>
    /// Writes out the results
    /// </summary>
    /// <param name="propertySet">Property set that contains information about wizard results</param>
    protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
    {
      // A null set is ignored.
      if (propertySet == null)
        return;

      // Flags are recomputed first, so the stored value matches the controls rather than a stale
      // m_actions.
      UpdateActionsValue();
      propertySet.SetProperty("ReportCreationActions", this.m_actions);
    }

    #endregion

    #region Class Event Handlers

    /// <summary>
    /// Handles chkView checked changed event
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event arguments</param>
    private void chkView_CheckedChanged(object sender, System.EventArgs e)
    {
      // Skipped while code is changing controls; otherwise each view, print or export toggle
      // re-evaluates whether Next is allowed.
      if (m_cancelEvents)
        return;
      UpdateEnableStatus();
    }

    /// <summary>
    /// Handles chkPrint checked changed event
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event arguments</param>
    private void chkPrint_CheckedChanged(object sender, System.EventArgs e)
    {
      if (m_cancelEvents)
        return;
      UpdateEnableStatus();
    }
    
    /// <summary>
    /// Handles chkExport checked changed event
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event arguments</param>
    private void chkExport_CheckedChanged(object sender, System.EventArgs e)
    {
      if (m_cancelEvents)
        return;
      UpdateEnableStatus();
    }

    /// <summary>
    /// Handles chkDeferTask checked changed event
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event arguments</param>
    private void chkDeferTask_CheckedChanged(object sender, System.EventArgs e)
    {
      if (m_cancelEvents)
        return;
      // The guard is set so the Checked changes below do not trigger nested UpdateEnableStatus
      // calls.
      m_cancelEvents = true;
      if (chkDeferTask.Checked)
      {
        // Takes a snapshot of m_actions; the else branch restores the three action check boxes
        // from it.
        UpdateActionsValue();
        txtDeferredName.Enabled = true;
        txtDeferredName.Text = m_deferredTaskName;
      }
      else
      {
        chkExport.Enabled = true;
        chkPrint.Enabled = true;
        chkView.Enabled = true;
        // Example: a snapshot of 0x05 rechecks export and view and clears print.
        chkExport.Checked = (m_actions & 0x04) != 0;
        chkPrint.Checked = (m_actions & 0x02) != 0;
        chkView.Checked = (m_actions & 0x01) != 0;
        errorProvider1.Clear();

      }
      // The guard is cleared before the call, because UpdateEnableStatus returns at once while it
      // is set.
      m_cancelEvents = false;
      UpdateEnableStatus();
    }

    /// <summary>
    /// Handles text changed event of the deferred name text box
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event arguments</param>
    private void txtDeferredName_TextChanged(object sender, System.EventArgs e)
    {
      if (m_cancelEvents)
        return;
      UpdateEnableStatus();
    }
    #endregion

    #region Class Private Methods

    /// <summary>
    /// Checks map templates to see if any map is capable of insering report in layout
    /// </summary>
    /// <returns>true if there is a map that have insert report in layout attribute enabled</returns>
    protected bool IsAnyMapSupportingReport()
    {
      try
      { 
        String[] reportFileNames = null;
        // A missing template list means no map support.
        try { reportFileNames = (String[])GetResultProperty("SelectedReportTemplates"); }
        catch {}
        if (reportFileNames == null)
          return false;

        BAInterfaces.IBAReportTemplatesFolder reportsFolder = dalraRa.Repository.BARepository.Default.ReportTemplatesFolder;
        dalraRa.Repository.BAReportTemplateItem reportMasterItem;
        // Returns true at the first template whose metadata allows map insertion. A template that
        // fails to load or cast is skipped, and any other failure returns false.
        for (int i = 0; i < reportFileNames.Length; i++)
        {
          try
          {
            reportMasterItem = (dalraRa.Repository.BAReportTemplateItem)((BAInterfaces.IBAFolder)reportsFolder).GetItem(reportFileNames[i], "");
            if (reportMasterItem.Metadata.MapInfo.Insert)
              return true;
          }
          catch {}
        }
      }
      catch {}

      return false;
    }

    /// <summary>
    /// Updates accessibilty status of controls
    /// </summary>
    protected void UpdateEnableStatus()
    {
      if (m_cancelEvents)
        return;

      // Setting the guard makes the Checked and Text changes below skip their handlers.
      m_cancelEvents = true;

      // Update check box chkDeferTask
      chkDeferTask.Enabled = (m_allowTaskDeferring && !m_modifyDefer);
      // Under forced defer the box stays checked; its own handler is suppressed by the guard.
      if (m_modifyDefer)
        chkDeferTask.Checked = true;

      // The typed text is saved before the box may be disabled and cleared below.
      if (txtDeferredName.Enabled)
        m_deferredTaskName = txtDeferredName.Text;

      // Update deffered task name label and text box
      txtDeferredName.Enabled = chkDeferTask.Checked && (!m_modifyDefer);
      lblDeferredTaskName.Enabled = txtDeferredName.Enabled;

      // Set proper text for defered task name text box
      if (chkDeferTask.Checked)
      {
        txtDeferredName.Text = m_deferredTaskName;
        bool nameIncorrect = false;
        // A name with a space or underscore gets an error icon and blocks Next; an empty name also
        // blocks Next.
        if (txtDeferredName.Text.Contains(" ") || txtDeferredName.Text.Contains("_"))
          nameIncorrect = true;
        if(nameIncorrect)
        {
          errorProvider1.SetError(this.txtDeferredName, RMW.GetStr("IDS_BATCH_TASK_INCORRECT_NAME_MESSAGE",this));
        }
        else
        {
          errorProvider1.Clear();
        }
        this.Wizard.EnableNext(txtDeferredName.Text != string.Empty && !nameIncorrect);
      }
      else
      {
        // When not deferring, the name is cleared and Next needs at least one action bit; e.g. all
        // boxes unchecked with only no-stitch selected gives 0 and disables Next.
        txtDeferredName.Text = "";
        UpdateActionsValue();
        this.Wizard.EnableNext(m_actions != 0);
      }

      m_cancelEvents = false;
    }

    /// <summary>
    /// Updates m_actions field
    /// </summary>
    protected void UpdateActionsValue()
    {
      // Skipped while the ActionsValue setter is applying flags.
      if (m_skipUpdate) return;

      // m_actions is rebuilt from zero, so bits set through ActionsValue outside those below do
      // not survive this call.
      m_actions = 0x00000000;

      if (chkView.Checked)
        m_actions |= 0x01;

      if (chkPrint.Checked)
        m_actions |= 0x02;

      if (chkExport.Checked)
        m_actions |= 0x04;

      if (chkDeferTask.Checked)
        m_actions |= 0x10;

      // The add-data bit 0x20 needs the box to be both enabled and checked.
      if (chkAddReportData.Enabled && AddDataToBoundary)
        m_actions |= 0x20;

      // The stitch modes exclude one another: 0x80 wins over 0x40, which wins over 0x08;
      // optNoStitch adds no bit.
      if (optStitchByTA.Checked)
        m_actions |= 0x80;
      else if (optCreateSingle.Checked)
        m_actions |= 0x40;
      else if (optCreateByType.Checked)
        m_actions |= 0x08;
    }

    /// <summary>
    /// Submits radio buttons to hint images
    /// </summary>
    private void AssignHintsAndImagesToRadioButtons(bool useStitchOptions)
    {
      System.Drawing.Bitmap bmp = null;
      // Called first so each Init starts with no radio buttons registered.
      base.UnsubmitAllRadioButtons();
      try
      {
        // The owner's wizard bitmap is preferred; if the owner lacks the interface or the
        // conversion throws, an embedded bitmap for the current mode is used.
        BAInterfaces.IBA9ComponentInfo cmpInfo = this.Owner as BAInterfaces.IBA9ComponentInfo;
        if (cmpInfo != null)
          bmp = System.Drawing.Image.FromHbitmap(new IntPtr(cmpInfo.WizardBitmap));
      }
      catch { bmp = null; }
      if (!useStitchOptions)
      {
        // With no stitch radio buttons shown, a hidden, disabled placeholder is added straight to
        // the base lists with one hint, and index 0 is selected, so the base page still has one
        // image and hint to show.
        RadioButton dummyRadioButton = new RadioButton();
        dummyRadioButton.Visible = false;
        dummyRadioButton.Enabled = false;
        if (bmp == null)
          bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Single_Layer.bmp"));
        m_Names.Add("");
        m_Hints.Add(RMW.GetStr("IDS_SINGLE_LAYER_OUTPUT_NAME_HINT", this));
        m_Bitmaps.Add(bmp);
        m_managingControls.Add(dummyRadioButton);
        CurrentItemIndex = 0;
      }
      else
      {
        if (bmp == null)
          bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Multiple_Layers.bmp"));
        // All four options share one image and differ only in their hint text.
        base.SubmitRadioButtonToImage(this.optNoStitch, "", RMW.GetStr("IDS_INDIV_REPORTS_OPT_HINT",this), bmp);
        base.SubmitRadioButtonToImage(this.optStitchByTA, "", RMW.GetStr("IDS_STITCH_BY_TA_OPT_HINT",this), bmp);
        base.SubmitRadioButtonToImage(this.optCreateByType, "", RMW.GetStr("IDS_STITCH_BY_REPORT_TYPE_OPT_HINT",this), bmp);
        base.SubmitRadioButtonToImage(this.optCreateSingle, "", RMW.GetStr("IDS_CREATE_SINGLE_REPORT_OPT_HINT",this), bmp);
      }
    }

    #endregion

    #region Properties
    /// <summary>
    /// Read by Init and OnLoad; it must be set before Init to choose the layout.
    /// </summary>
    public bool UseStitchOptions
    {
      set { m_useStitchOptions = value; }
    }

    /// <summary>
    /// Used only in OnLoad, where it is combined with AllowAddData.
    /// </summary>
    public bool ShowAddAnalysisDataBackControls
    {
      get { return m_showAddAnalysisDataBackControls; }
      set { m_showAddAnalysisDataBackControls = value; }
    }
    #endregion
  }
}
