/*
 * Runs a wizard page where the user moves layer fields and summarization variables between an
 * available list and a selected list, drawn either as two ListViews or as two grids used as trees
 * (category rows at level 1, field rows at level 2). ReadFromPropertySet loads the saved selection
 * string and the layers. OnLoad then calls InitRestoreState, which builds m_allFields and splits
 * it into m_selectedFields and m_availableFields, and RefillLists draws whichever view is active.
 * Add and remove handlers move FSFields objects between the two lists and redraw, then
 * UpdateControls refreshes the buttons, the count label, the Next button and the credit estimate.
 * WriteToPropertySet and WriteResults save the selection as a string, and OnNext checks the
 * selection rules before the wizard moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BAInterfaces;
using C1.Win.C1FlexGrid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using dalraRa.Analysis.res;
using dalraRa.Common;
using dalraRa.Common.GEClient;
using dalraRa.Controls;
using dalraRa.Controls.Controls;
using dalraRa.Controls.GPControls;
using dalraRa.GpFunctions;
using dalraRa.Shared;
using dalraRa.SharedControls;
using BDSLib;
using System.Collections;

namespace dalraRa.Analysis
{
    /// <summary>
    /// SelectSummarizationsPage
    /// </summary>
    [ComVisible(true), Guid("0FA70CC7-1A4A-4b18-AB44-3C07D7AD8A48")]
    public class SelectSummarizationsPage : BaseWizardPage
    {
        #region fields

        /// <summary>
        /// Active Layer
        /// </summary>
        private IFeatureLayer m_fieldsLayer;
        /// <summary>
        /// Read from the page's saved ".PCAFSListView" property as the strings true or false; it
        /// falls back to false when the property is missing or unreadable.
        /// </summary>
        private bool m_ActiveLV;
        /// <summary>
        /// Layer taken from the FindSimilarBDSID result. When it is set, and neither a local
        /// dataset nor online data is in use, OnNext opens a reader on it to check the base type of
        /// each selected summarization.
        /// </summary>
        private IFeatureLayer m_bdsFL;
        /// <summary>
        /// Serialized selection. ReadFromPropertySet loads it, InitRestoreState turns it back into
        /// FSFields, WriteToPropertySet rebuilds it from m_selectedFields, and WriteResults
        /// publishes it. WriteResults therefore publishes the value from the last
        /// WriteToPropertySet call.
        /// </summary>
        private string m_selectedPrev;
        /// <summary>
        /// Number of visible fields already on the overlay layer. MaxSelectedVariablesCount
        /// subtracts it from the workspace field limit. It is 0 whenever the layer or its fields
        /// cannot be read.
        /// </summary>
        private int m_FieldCount;
        /// <summary>
        /// When true, OnNext requires a non-empty selection and runs the banned-field and
        /// apportionment checks, and UpdateEnabledStatus disables Next once the count passes
        /// MaxSelectedVariablesCount.
        /// </summary>
        private bool m_limitFieldCount;
        /// <summary>
        /// Fields of the overlay layer. OnLoad sets it only when BanExistingFields is true and the
        /// overlay layer exists. GetBadFields reports any selected field whose name is found in it.
        /// </summary>
        private ESRI.ArcGIS.Geodatabase.IFields m_bannedFields;
        /// <summary>
        /// Set by the write-only BanExistingFields property and read once in OnLoad.
        /// </summary>
        private bool m_banExistingFields;
        /// <summary>
        /// Layer from the FindSimilarMSLayer result. OnLoad clears it when it is the same object as
        /// m_fieldsLayer. HaveUnmatchedFields checks selected layer fields against its fields.
        /// </summary>
        private IFeatureLayer m_masterSitesLayer;
        /// <summary>
        /// True only when signed in with an organizational account and online data is preferred. It
        /// chooses country summarizations over data collection variables in InitRestoreState and
        /// turns off the apportionment check in OnNext.
        /// </summary>
        private bool m_useOnlineData;

        /// <summary>
        /// the LimitFieldCount property sets the limit number of selected fields
        /// </summary>
        public bool LimitFieldCount
        {
            // Only the page and derived pages can read the flag; the setter is public so the
            // hosting wizard can switch the limit on.
            protected get
            {
                return m_limitFieldCount;
            }
            set
            {
                m_limitFieldCount = value;
            }
        }


        /// <summary>
        /// gets the number limit of selected fields , that can be set in MaxFieldsNumber property
        /// </summary>
        public int MaxFieldsNumber { get; set; }

        /// <summary>
        /// Write-only switch. It has to be set before OnLoad, which is where the overlay layer's
        /// fields become the banned set.
        /// </summary>
        public bool BanExistingFields
        {
            set { m_banExistingFields = value; }
        }

        /// <summary>
        /// True for the whole of OnLoad. When OnLoad sets the radio buttons, LV2TVChanged sees this
        /// flag and only swaps visibility. The real fill then happens once, in RefillLists, after
        /// the lists are rebuilt.
        /// </summary>
        private bool m_insideOnLoad = false;

        /// <summary>
        /// Guards SelectionChanged against reentry while it changes item and row selection in the
        /// four views.
        /// </summary>
        bool m_selectionChangedInProgress = false;

        /// <summary>
        /// When true, SelectionChanged extends any selection to the whole category of each selected
        /// field. OnLoad resets it to false, and then SelectionChanged only refreshes the enabled
        /// states.
        /// </summary>
        bool SelectWholeCategories { get; set; }

        /// <summary>
        /// Stop flag for FillTV during filter changes. FillTV clears it before pumping messages. If
        /// a newer filter event runs a complete FillTV during that pump, that run sets the flag at
        /// its end. The older run then sees it set and returns, leaving the newer result on screen.
        /// </summary>
        private bool m_exitFillTV = false;
        /// <summary>
        /// True while fieldsFilter_FilterChanged refills the lists. It turns on message pumping and
        /// the stop check inside FillTV, and it decides which branch of FillTV restores the cursor
        /// and the buttons.
        /// </summary>
        private bool m_insideFilterChanged = false;

        /// <summary>
        /// Computed in OnLoad. It is true only when credit display is switched on globally, a
        /// CreditsDisplay exists, online data is in use, and the overlay feature count is not
        /// negative.
        /// </summary>
        protected bool m_showCredits;

        /// <summary>
        /// Feature count of the overlay layer, read only for online data with credit display on.
        /// UpdateControls multiplies it by the selected count to estimate credits. A failure while
        /// reading it resets it to 0, which hides the estimate.
        /// </summary>
        private int m_overlayFeatureCount = 0;
        #endregion

        #region properties
        /// <summary>
        /// Key under which WriteToPropertySet stores the selection count. Like the page's other
        /// keys, it is prefixed with PageName so several pages can share one property set.
        /// </summary>
        public string PropertyName_NumberOfSelectedFields
        {
            get { return PageName + ".PCAFSNumberOfSelectedFields"; }
        }

        #endregion

        #region controls and aux fields
        /// <summary>
        /// Fields currently chosen, kept in the order the user added them. ItemAdd appends to it
        /// and ItemRemove removes from it. FillLV orders the selected ListView by this list, and
        /// the saved selection string is built from it.
        /// </summary>
        private ArrayList m_selectedFields = new ArrayList();
        /// <summary>
        /// Fields not chosen. The tree view draws the available grid from this list. FillLV instead
        /// derives the available ListView from m_allFields, leaving out anything that matches a
        /// selected key.
        /// </summary>
        private ArrayList m_availableFields = new ArrayList();
        /// <summary>
        /// Master list of all layer fields followed by all variables, rebuilt by InitRestoreState.
        /// If it is empty, OnActivate shows a warning and OnLoad keeps Next disabled.
        /// </summary>
        private ArrayList m_allFields = new ArrayList();

        // for sorting of the controls
        private ArrayList m_availItems = new ArrayList();
        /// <summary>
        /// Together with m_availItems, holds the ListViewItems that FillLV builds. SwapDataLV then
        /// moves each list into its control in one batch instead of adding items one by one.
        /// </summary>
        private ArrayList m_selItems = new ArrayList();

        /// <summary>
        /// Category name mapped to its first-seen position in m_allFields. InitParentRow uses it so
        /// category rows in the grids appear in the same order as in the list view. For example,
        /// categories met as X, Y, X map to X=0 and Y=1.
        /// </summary>
        Dictionary<string, int> m_catName2Position = new Dictionary<string, int>();
        /// <summary>
        /// Field key mapped to its first-seen position in m_allFields. It is built next to the
        /// category map in InitRestoreState and looked up by key in FillTV.
        /// </summary>
        Dictionary<string, int> m_itemName2Position = new Dictionary<string, int>();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectSummarizationsPage()
        {
            // The tree-view flag is static, so constructing any page of this type resets it to
            // tree view for all of them. OnLoad sets the radio buttons from it, and
            // rbTree_CheckedChanged writes the user's choice back.
            BaseWizardPage.m_blIsTreeView = true;
            // Runs before InitializeComponent, which applies texts and layout through
            // ComponentResourceManager.
            Utilities.InitUICulture();
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the resources associated with the page.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is null until InitializeComponent creates the container, so the check
            // avoids disposing nothing.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSummarizationsPage));
            this.cmTreeMenuAvailable = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.expandAllToolInAvailable = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllInAvailable = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnAddAll = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnRemoveAll = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmTreeMenuSelected = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.expandAllInSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllInSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.rbTree = new System.Windows.Forms.RadioButton();
            this.rbList = new System.Windows.Forms.RadioButton();
            this.lvAvailableFields = new System.Windows.Forms.ListView();
            this.clAvailField = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.clAvailRepName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.lvSelectedFields = new System.Windows.Forms.ListView();
            this.lvSelField = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.lvSelReportName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tvAvailable = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.tvSelected = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.fieldsListsControl1 = new dalraRa.Controls.Controls.FieldsListsControl();
            this.fieldsFilter = new dalraRa.SharedControls.FieldsFilterCtrl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.selectedVariablesCountLabel = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.cmTreeMenuAvailable.SuspendLayout();
            this.cmTreeMenuSelected.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tvAvailable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tvSelected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // cmTreeMenuAvailable
            // 
            this.cmTreeMenuAvailable.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllToolInAvailable,
            this.collapseAllInAvailable});
            this.cmTreeMenuAvailable.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cmTreeMenuAvailable, "cmTreeMenuAvailable");
            // 
            // expandAllToolInAvailable
            // 
            this.expandAllToolInAvailable.Name = "expandAllToolInAvailable";
            resources.ApplyResources(this.expandAllToolInAvailable, "expandAllToolInAvailable");
            this.expandAllToolInAvailable.Click += new System.EventHandler(this.expandAllInAvailable_Click);
            // 
            // collapseAllInAvailable
            // 
            this.collapseAllInAvailable.Name = "collapseAllInAvailable";
            resources.ApplyResources(this.collapseAllInAvailable, "collapseAllInAvailable");
            this.collapseAllInAvailable.Click += new System.EventHandler(this.collapseAllInAvailable_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnAddAll
            // 
            resources.ApplyResources(this.btnAddAll, "btnAddAll");
            this.btnAddAll.Name = "btnAddAll";
            this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnRemoveAll
            // 
            resources.ApplyResources(this.btnRemoveAll, "btnRemoveAll");
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cmTreeMenuSelected
            // 
            this.cmTreeMenuSelected.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllInSelected,
            this.collapseAllInSelected});
            this.cmTreeMenuSelected.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cmTreeMenuSelected, "cmTreeMenuSelected");
            // 
            // expandAllInSelected
            // 
            this.expandAllInSelected.Name = "expandAllInSelected";
            resources.ApplyResources(this.expandAllInSelected, "expandAllInSelected");
            this.expandAllInSelected.Click += new System.EventHandler(this.expandAllInSelected_Click);
            // 
            // collapseAllInSelected
            // 
            this.collapseAllInSelected.Name = "collapseAllInSelected";
            resources.ApplyResources(this.collapseAllInSelected, "collapseAllInSelected");
            this.collapseAllInSelected.Click += new System.EventHandler(this.collapseAllInSelected_Click);
            // 
            // rbTree
            // 
            resources.ApplyResources(this.rbTree, "rbTree");
            this.rbTree.Name = "rbTree";
            this.toolTip.SetToolTip(this.rbTree, resources.GetString("rbTree.ToolTip"));
            this.rbTree.CheckedChanged += new System.EventHandler(this.rbTree_CheckedChanged);
            // 
            // rbList
            // 
            resources.ApplyResources(this.rbList, "rbList");
            this.rbList.Checked = true;
            this.rbList.Name = "rbList";
            this.rbList.TabStop = true;
            this.toolTip.SetToolTip(this.rbList, resources.GetString("rbList.ToolTip"));
            this.rbList.CheckedChanged += new System.EventHandler(this.rbList_CheckedChanged);
            // 
            // lvAvailableFields
            // 
            resources.ApplyResources(this.lvAvailableFields, "lvAvailableFields");
            this.lvAvailableFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clAvailField,
            this.clAvailRepName});
            this.lvAvailableFields.FullRowSelect = true;
            this.lvAvailableFields.GridLines = true;
            this.lvAvailableFields.Name = "lvAvailableFields";
            this.lvAvailableFields.UseCompatibleStateImageBehavior = false;
            this.lvAvailableFields.View = System.Windows.Forms.View.Details;
            this.lvAvailableFields.SelectedIndexChanged += new System.EventHandler(this.lvAvailableFields_SelectedIndexChanged);
            this.lvAvailableFields.Click += new System.EventHandler(this.lvAvailableFields_Click);
            this.lvAvailableFields.DoubleClick += new System.EventHandler(this.lvAvailableFields_DoubleClick);
            this.lvAvailableFields.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvAvailableFields_KeyUp);
            // 
            // clAvailField
            // 
            resources.ApplyResources(this.clAvailField, "clAvailField");
            // 
            // clAvailRepName
            // 
            resources.ApplyResources(this.clAvailRepName, "clAvailRepName");
            // 
            // lvSelectedFields
            // 
            resources.ApplyResources(this.lvSelectedFields, "lvSelectedFields");
            this.lvSelectedFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvSelField,
            this.lvSelReportName});
            this.lvSelectedFields.FullRowSelect = true;
            this.lvSelectedFields.GridLines = true;
            this.lvSelectedFields.Name = "lvSelectedFields";
            this.lvSelectedFields.UseCompatibleStateImageBehavior = false;
            this.lvSelectedFields.View = System.Windows.Forms.View.Details;
            this.lvSelectedFields.SelectedIndexChanged += new System.EventHandler(this.lvSelectedFields_SelectedIndexChanged);
            this.lvSelectedFields.Click += new System.EventHandler(this.lvSelectedFields_Click);
            this.lvSelectedFields.DoubleClick += new System.EventHandler(this.lvSelectedFields_DoubleClick);
            this.lvSelectedFields.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvSelectedFields_KeyUp);
            // 
            // lvSelField
            // 
            resources.ApplyResources(this.lvSelField, "lvSelField");
            // 
            // lvSelReportName
            // 
            resources.ApplyResources(this.lvSelReportName, "lvSelReportName");
            // 
            // tvAvailable
            // 
            this.tvAvailable.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.tvAvailable.AllowEditing = false;
            this.tvAvailable.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
            this.tvAvailable.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            resources.ApplyResources(this.tvAvailable, "tvAvailable");
            this.tvAvailable.ContextMenuStrip = this.cmTreeMenuAvailable;
            this.tvAvailable.ExtendLastCol = true;
            this.tvAvailable.Name = "tvAvailable";
            this.tvAvailable.Rows.Count = 1;
            this.tvAvailable.Rows.DefaultSize = 17;
            this.tvAvailable.Rows.Fixed = 0;
            this.tvAvailable.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
            this.tvAvailable.StyleInfo = resources.GetString("tvAvailable.StyleInfo");
            this.tvAvailable.Tree.Column = 0;
            this.tvAvailable.Click += new System.EventHandler(this.tvAvailableFields_Click);
            this.tvAvailable.DoubleClick += new System.EventHandler(this.tvAvailableFields_DoubleClick);
            this.tvAvailable.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvAvailableFields_KeyUp);
            // 
            // tvSelected
            // 
            this.tvSelected.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.tvSelected.AllowEditing = false;
            this.tvSelected.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
            this.tvSelected.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            resources.ApplyResources(this.tvSelected, "tvSelected");
            this.tvSelected.ContextMenuStrip = this.cmTreeMenuSelected;
            this.tvSelected.ExtendLastCol = true;
            this.tvSelected.Name = "tvSelected";
            this.tvSelected.Rows.Count = 1;
            this.tvSelected.Rows.DefaultSize = 17;
            this.tvSelected.Rows.Fixed = 0;
            this.tvSelected.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
            this.tvSelected.StyleInfo = resources.GetString("tvSelected.StyleInfo");
            this.tvSelected.Tree.Column = 0;
            this.tvSelected.Click += new System.EventHandler(this.tvSelectedFields_Click);
            this.tvSelected.DoubleClick += new System.EventHandler(this.tvSelectedFields_DoubleClick);
            this.tvSelected.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvSelectedFields_KeyUp);
            // 
            // fieldsListsControl1
            // 
            resources.ApplyResources(this.fieldsListsControl1, "fieldsListsControl1");
            this.fieldsListsControl1.Name = "fieldsListsControl1";
            // 
            // fieldsFilter
            // 
            resources.ApplyResources(this.fieldsFilter, "fieldsFilter");
            this.fieldsFilter.FilterString = "";
            this.fieldsFilter.MatchCase = false;
            this.fieldsFilter.Name = "fieldsFilter";
            this.fieldsFilter.FilterChanged += new dalraRa.SharedControls.FieldsFilterCtrl.OnFilterChanged(this.fieldsFilter_FilterChanged);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tvAvailable);
            this.splitContainer1.Panel1.Controls.Add(this.fieldsFilter);
            this.splitContainer1.Panel1.Controls.Add(this.lvAvailableFields);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.selectedVariablesCountLabel);
            this.splitContainer1.Panel2.Controls.Add(this.fieldsListsControl1);
            this.splitContainer1.Panel2.Controls.Add(this.rbList);
            this.splitContainer1.Panel2.Controls.Add(this.rbTree);
            this.splitContainer1.Panel2.Controls.Add(this.btnAddAll);
            this.splitContainer1.Panel2.Controls.Add(this.tvSelected);
            this.splitContainer1.Panel2.Controls.Add(this.lvSelectedFields);
            this.splitContainer1.Panel2.Controls.Add(this.btnRemoveAll);
            this.splitContainer1.Panel2.Controls.Add(this.btnAdd);
            this.splitContainer1.Panel2.Controls.Add(this.btnRemove);
            // 
            // selectedVariablesCountLabel
            // 
            resources.ApplyResources(this.selectedVariablesCountLabel, "selectedVariablesCountLabel");
            this.selectedVariablesCountLabel.Name = "selectedVariablesCountLabel";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SelectSummarizationsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SelectSummarizationsPage";
            this.cmTreeMenuAvailable.ResumeLayout(false);
            this.cmTreeMenuSelected.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tvAvailable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tvSelected)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnAddAll;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnRemoveAll;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The two ListViews and the two grids show the same data in two forms. LV2TVChanged shows
        /// one pair and hides the other, and rbList.Checked tells the handlers which pair is
        /// active.
        /// </summary>
        private System.Windows.Forms.ListView lvAvailableFields;
        private System.Windows.Forms.ListView lvSelectedFields;
        private System.Windows.Forms.ColumnHeader clAvailField;
        private System.Windows.Forms.ColumnHeader clAvailRepName;
        private System.Windows.Forms.ColumnHeader lvSelField;
        private System.Windows.Forms.ColumnHeader lvSelReportName;
        private System.Windows.Forms.RadioButton rbTree;
        private System.Windows.Forms.RadioButton rbList;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ContextMenuStrip cmTreeMenuAvailable;
        private System.Windows.Forms.ToolStripMenuItem expandAllToolInAvailable;
        private System.Windows.Forms.ContextMenuStrip cmTreeMenuSelected;
        private System.Windows.Forms.ToolStripMenuItem expandAllInSelected;
        /// <summary>
        /// Grids used as trees: Tree.Column is 0, there are no fixed rows and selection works like
        /// a ListBox. Level 1 rows are categories whose UserData holds the layer type. Level 2 rows
        /// are fields whose UserData holds their FSFields.
        /// </summary>
        private C1.Win.C1FlexGrid.C1FlexGrid tvAvailable;
        private C1.Win.C1FlexGrid.C1FlexGrid tvSelected;
        private dalraRa.SharedControls.FieldsFilterCtrl fieldsFilter;
        private System.Windows.Forms.ToolStripMenuItem collapseAllInAvailable;
        private System.Windows.Forms.ToolStripMenuItem collapseAllInSelected;
        private dalraRa.Controls.Controls.FieldsListsControl fieldsListsControl1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label selectedVariablesCountLabel;
        private System.Windows.Forms.ErrorProvider errorProvider;
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool OnActivate()
        {
            // Check for problems
            bool blRet = base.OnActivate();

            // An empty master list means InitRestoreState found no fields or variables, so the
            // user gets the resource warning.
            if (this.m_allFields.Count == 0)
            {
                MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_UNABLETOGETAPPROFIELDSMSG", this), (int)MessageBoxIcon.Exclamation);
                LockAllControls(true);
            }

            // Unlocking ends in SelectionChanged, which sets each button and the Next button from
            // the real selection rather than leaving them all enabled.
            LockAllControls(false);
            return blRet;
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool OnLoad()
        {
            try
            {
                // Set before anything else so that setting the radio buttons below cannot trigger
                // a premature refill. The finally block clears it even when the method returns
                // false early.
                m_insideOnLoad = true;

                if (Logger.IsCategoryEnabled("LogExecutionTime"))
                {
                    Logger.TraceUnconditionally(Name + " started at " + System.DateTime.Now.ToLongTimeString());
                }

                bool blReturn = base.OnLoad();

                // Nothing has been loaded yet, so Next starts disabled. UpdateEnabledStatus
                // enables it later once the selection is valid.
                if ((m_allFields.Count == 0) && (m_selectedFields.Count == 0))
                {
                    // Disable the next button to force 
                    // refresh the layers
                    Wizard.EnableNext(false);
                }

                try
                {
                    // Both grids are emptied before InitRestoreState rebuilds the lists, so no row
                    // keeps an FSFields object from an earlier load.
                    if ((tvAvailable.Rows != null) && (tvAvailable.Rows.Count > 0))
                        tvAvailable.Rows.RemoveRange(0, tvAvailable.Rows.Count);
                    if ((tvSelected.Rows != null) && (tvSelected.Rows.Count > 0))
                        tvSelected.Rows.RemoveRange(0, tvSelected.Rows.Count);

                    InitRestoreState();
                }
                catch (BAUserInfoException ex)
                {
                    // A user-facing error shows its message and stops the load with false. Any
                    // other exception is ignored, and loading continues with whatever lists were
                    // built.
                    MessageBox.Show(ex.Message, RMW.GetStrAsIs("IDS_BA", this), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                catch
                {
                }

                // Setting the radio buttons can raise rbTree_CheckedChanged. Because
                // m_insideOnLoad is set, that handler only toggles visibility.
                rbTree.Checked = BaseWizardPage.m_blIsTreeView;
                rbList.Checked = !rbTree.Checked;

                //
                // Special case: Find Similar Sites: ban fields the overlay layer already has
                //
                if (m_banExistingFields)
                {
                    // The overlay layer's field collection becomes the banned set. OnNext offers
                    // to remove selected fields whose names already exist on that layer.
                    IFeatureLayer overlaidFeatureLayer = GetResultProperty("SO.OverlayLayer") as IFeatureLayer;
                    if (overlaidFeatureLayer != null)
                    {
                        m_bannedFields = overlaidFeatureLayer.FeatureClass.Fields;
                    }
                }

                m_masterSitesLayer = null;
                try
                {
                    // A missing result property is ignored, and the master layer stays null.
                    m_masterSitesLayer = GetResultProperty("FindSimilarMSLayer") as IFeatureLayer;
                }
                catch
                {
                }

                // This is reference equality. Comparing a layer with itself would never find
                // unmatched fields, so that case is treated as having no master layer.
                if (m_masterSitesLayer == m_fieldsLayer)
                {
                    // master sites layer and fields layer are identical
                    m_masterSitesLayer = null;
                }

                bool useOnlineData = false;
                try
                {
                    m_overlayFeatureCount = 0;
                    // If UseOnlineData is missing or not a bool, the cast throws and the catch
                    // sets the count to 0. useOnlineData stays false in that case, so credits stay
                    // hidden.
                    useOnlineData = (bool)GetResultProperty("UseOnlineData");
                    if (useOnlineData && GlobalProperties.DisplayCreditsConsumption)
                    {
                        var overlayedFeatureLayer = (IGeoFeatureLayer)GetResultProperty("SO.OverlayLayer");
                        m_overlayFeatureCount = Utilities.GetFeatureCount(overlayedFeatureLayer, (bool)GetResultProperty("SO.SelectedFeatresOnly"));
                    }
                }
                catch{
                    m_overlayFeatureCount = 0;
                }
                // For example, online data with credit display on and 120 overlay features gives
                // true, while a feature count of -1 gives false. A null CreditsDisplay always
                // gives false, so UpdateControls never dereferences it.
                m_showCredits = GlobalProperties.DisplayCreditsConsumption && CreditsDisplay != null && useOnlineData != false && !(m_overlayFeatureCount < 0);

                SelectWholeCategories = false;
                // Fills whichever view the radio buttons now select. Before this call the grids
                // were cleared and the ListViews still held the previous contents.
                RefillLists();

                // Update combos
                UpdateControls();

                // Choosing a saved list replaces the whole selection through SelectFieldList.
                // Saving a list hands the current selected names to the list control.
                fieldsListsControl1.onChangeIndex += new FieldsListsControl.MyHandler(fieldsListsControl1_onChangeIndex);
                fieldsListsControl1.onSaveUserList += new FieldsListsControl.MyHandler(fieldsListsControl1_onSaveUserList);

                if (m_limitFieldCount)
                {
                    // The label shows the computed maximum. For example, with a file geodatabase
                    // workspace, no MaxFieldsNumber and 10 existing fields, it shows 256 - 10 - 1
                    // = 245.
                    label1.Text = string.Format(localization.IDS_SELECT_FIELDS_TO_USE_WITH_LIMIT, MaxSelectedVariablesCount);
                }
                // Widens the left panel so the instruction label fits, and only then sets the
                // panel minimum sizes.
                if (splitContainer1.SplitterDistance < label1.Size.Width)
                {
                    splitContainer1.SplitterDistance = label1.Size.Width;
                }
                splitContainer1.Panel1MinSize = 250;
                splitContainer1.Panel2MinSize = 280;

                if (Logger.IsCategoryEnabled("LogExecutionTime"))
                {
                    Logger.TraceUnconditionally(Name + " finished at " + System.DateTime.Now.ToLongTimeString());
                }

                return blReturn;
            }
            finally
            {
                m_insideOnLoad = false;
            }
        }

        public override bool IsSizeable
        {
            get { return true; }
        }

        void fieldsListsControl1_onSaveUserList()
        {
            // Names are added in the order they appear in m_selectedFields, so the saved list
            // keeps the user's order.
            IArray arr = new ArrayClass();
            foreach (FSFields fs in m_selectedFields)
            {
                arr.Add(fs.Name);
            }
            fieldsListsControl1.SetListSelectedFields = arr;
        }

        /// <summary>
        /// Replaces the selection with a saved list. It removes everything, marks the visible
        /// fields that match the list, runs the add handler, and then overwrites m_selectedFields
        /// with the matched fields so the order follows the list. A null list is ignored. Any
        /// exception is swallowed and leaves whatever state had been reached.
        /// </summary>
        protected void SelectFieldList(BAInterfaces.IFieldList newList)
        {
            if (newList != null)
            {
                using (WaitCursor wc = new WaitCursor())
                {
                    try
                    {
                        // Only the list's visible fields are used for matching.
                        IArray listFields = newList.ListVisibleFields;

                        // Unselect everything
                        btnRemoveAll_Click(this, null);

                        // Select the fields in the list
                        List<dalraRa.Common.FSFields> newSelectedFields = ControlUtilities.SelectVisibleFields(
                            listFields, rbList.Checked, lvAvailableFields, tvAvailable);

                        // Add them
                        btnAdd_Click(this, null);

                        // Fix the list (for not allow the dynamics from this elementes)
                        m_selectedFields.Clear();
                        // The add handler has already moved the rows and updated
                        // m_availableFields. This replacement only sets which fields count as
                        // selected and in what order.
                        m_selectedFields.AddRange(newSelectedFields);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the user picks another list in the list control. The list the control returns
        /// can be null, and SelectFieldList then does nothing.
        /// </summary>
        void fieldsListsControl1_onChangeIndex()
        {
            // Get the selected custom list
            BAInterfaces.IFieldList newSL = fieldsListsControl1.CurrentFieldList;
            // Change from it
            this.SelectFieldList(newSL);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="propertySet"></param>
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            // A null set leaves every field as it is.
            if (propertySet == null)
                return;

            // Each property is read in its own try block, so a missing key only resets that one
            // value: an empty selection string, list view off, or no fields layer.
            try
            {
                // Fields selected on previous
                m_selectedPrev = (string)propertySet.GetProperty(PageName + ".PCAFSSelectedFields");
            }
            catch
            {
                m_selectedPrev = "";
            }

            try
            {
                // Activated List view
                m_ActiveLV = (((string)propertySet.GetProperty(PageName + ".PCAFSListView")) == "true") ?
                    true : false;
            }
            catch
            {
                m_ActiveLV = false;
            }

            try
            {
                // Get the active layer
                m_fieldsLayer = (IFeatureLayer)propertySet.GetProperty("FSSelectedFieldsLayer");
            }
            catch
            {
                m_fieldsLayer = null;
            }

            // When the property set holds no layer, the FindSimilarSitesLayer result is used
            // instead.
            if (m_fieldsLayer == null)
            {
                try
                {
                    m_fieldsLayer = GetResultProperty("FindSimilarSitesLayer") as IFeatureLayer;
                }
                catch
                {
                    m_fieldsLayer = null;
                }
            }

            // Get the BDS Layer
            try
            {
                // A missing or non-layer result leaves no reader layer, and OnNext then skips the
                // apportionment check.
                m_bdsFL = GetResultProperty("FindSimilarBDSID") as IFeatureLayer;
            }
            catch
            {
                m_bdsFL = null;
            }

            // Count fields previously selected
            try
            {
                // Counts the visible fields of the overlay layer. The MaxSelectedVariablesCount
                // example: 20 existing fields lower the default limit of 1024 to 1003. Any failure
                // gives 0.
                IFeatureLayer flActive = GetResultProperty("SO.OverlayLayer") as IFeatureLayer;
                m_FieldCount = UtilitiesDesktop.GetVisibleFieldsCount(flActive as ESRI.ArcGIS.Geodatabase.ITableFields);
            }
            catch
            {
                m_FieldCount = 0;
            }

            try
            {
                // Any exception from the sign-in or preference check counts as offline.
                m_useOnlineData = AGOUtilities.SignedInWithOrganizationalAccount 
                    && GlobalProperties.PreferOnlineData;
            }
            catch
            {
                m_useOnlineData = false;
            }
        }

        /// <summary>
        /// true when a selected non-demographic field is missing in the master sites layer
        /// </summary>
        [ResultProperty, WizardParamProperty]
        public bool HaveUnmatchedFields
        {
            // With no master layer the answer is false. Otherwise demographic variables are
            // skipped, and the first selected layer field that FindField cannot find in the master
            // layer returns true. For example, one selected field "Sales" that is missing there
            // makes the property true.
            get
            {
                if (m_masterSitesLayer != null)
                {
                    ESRI.ArcGIS.Geodatabase.IFields masterFields = m_masterSitesLayer.FeatureClass.Fields;
                    foreach (FSFields field in m_selectedFields)
                    {
                        if (!field.IsDemoField && masterFields.FindField(field.Name) == -1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            set
            {
            }
        }

        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            try
            {
                // A null set is ignored. The try block also swallows any failure in serialization
                // or in SetProperty.
                if (propertySet == null)
                    return;

                // Create a string with with selected fields
                m_selectedPrev = GPFindSimilarFieldsOrdinaryCtrl.ConvertToString(m_selectedFields);

                propertySet.SetProperty(PageName + ".PCAFSSelectedFields", m_selectedPrev);
                // The count is stored only when the string could be built. The count is the number
                // of entries in m_selectedFields, e.g. 4 for four chosen fields.
                if (m_selectedPrev != null)
                {
                    propertySet.SetProperty(PropertyName_NumberOfSelectedFields, m_selectedFields.Count);
                }

                // Stored as the strings "true" and "false", matching the string comparison in
                // ReadFromPropertySet.
                if (rbList.Checked)
                    propertySet.SetProperty(PageName + ".PCAFSListView", "true");
                else
                    propertySet.SetProperty(PageName + ".PCAFSListView", "false");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Publishes the string from the last WriteToPropertySet call, so that call has to run
        /// first for the result to match the current selection.
        /// </summary>
        protected override void WriteResults(IPropertySet propertySet)
        {
            if (propertySet == null)
            {
                return;
            }

            // Saved under the FindSimilarFields result key, which later pages read.
            propertySet.SetProperty("FindSimilarFields", m_selectedPrev);
        }

        public override bool OnBack()
        {
            // Going back resets the credit estimate to zero variables, so no stale cost stays on
            // display.
            if (CreditsDisplay != null)
            {
                CreditsDisplay.UpdateResultAsync(
                    new CreditConsumptionParameters()
                    {
                        VariableCount = 0
                    });
            }
            return base.OnBack();
        }

        /// <summary>
        /// Starts from the base result and can only turn it false. An empty selection or any banned
        /// field keeps the page open. The apportionment notice is only a message and does not
        /// change the result.
        /// </summary>
        public override bool OnNext()
        {
            bool success = base.OnNext();
            // The credits progressor is hidden whether or not the page is left.
            CreditsSlidingPopupHelper.HideProgressor();

            if (m_limitFieldCount)
            {
                if (m_selectedFields.Count == 0)
                {
                    // The warning is shown, but the checks below still run.
                    MsgUtilities.ShowMessage(Handle, RMW.GetStr("IDS_SELECTSUMM", this), (int)MessageBoxIcon.Exclamation);
                    success = false;
                }

                // The banned-field check runs only when m_bannedFields was set in OnLoad.
                // Otherwise the list is empty.
                List<FSFields> badFields = GetBadFields();
                if (badFields.Count > 0)
                {
                    string info = "";
                    bool moreItems = false;
                    int l = -1;
                    // At most five aliases are listed, each on its own line, with "..." after them
                    // when there are more. For example, 7 bad fields show five names and then the
                    // ellipsis.
                    if (badFields.Count > 5)
                    {
                        moreItems = true;
                        l = 5;
                    }
                    else
                    {
                        l = badFields.Count;
                    }
                    for (int i = 0; i < l; i++)
                    {
                        info += "\n";
                        info += badFields[i].Alias;
                    }
                    info += "\n";
                    if (moreItems)
                    {
                        info += "...\n";
                    }

                    string message = RMW.GetStr("IDS_BADFIELDS", this);
                    // The resource text contains literal backslash-n pairs. They are turned into
                    // real newlines before the alias list is inserted as the format argument.
                    message = message.Replace("\\n", "\n");
                    message = string.Format(message, info);
                    // Yes selects every selected entry that has a banned name, in any category,
                    // and runs the remove handler. The page still stays open, so the user sees
                    // what was removed.
                    if (MsgUtilities.ShowMessage(Handle, message, (int)MessageBoxButtons.YesNo | (int)MessageBoxIcon.Question) == (int)DialogResult.Yes)
                    {
                        // The HashSet drops repeated names, so each banned name is checked once
                        // however many categories hold it.
                        var namesSet = new HashSet<string>();
                        foreach (string name in badFields
                                .Select(a => a.Name))
                        {
                            if (!namesSet.Contains(name))
                            {
                                namesSet.Add(name);
                            }
                        }
                        // we need to select all fields in all categories with the required names
                        if (rbList.Checked)
                        {
                            // Items without a banned name are deselected, so only the banned ones
                            // are removed.
                            foreach (ListViewItem item in lvSelectedFields.Items)
                            {
                                var field = (FSFields)item.Tag;
                                item.Selected = namesSet.Contains(field.Name);
                            }
                            // don't forget to packed _selected_ items!
                            UpdateSelection(lvSelectedFields);
                        }
                        else
                        {
                            // Only level 2 rows hold FSFields, so category rows are left as they
                            // are.
                            for (int i = 0; i < tvSelected.Rows.Count; i++)
                            {
                                Row row = tvSelected.Rows[i];
                                if (row.Node.Level == 2)
                                {
                                    var field = (FSFields)row.UserData;
                                    row.Selected = namesSet.Contains(field.Name);
                                }
                            }
                        }
                        // The remove handler reads neither sender nor args, so nulls work here.
                        btnRemove_Click(null, null);
                    }
                    // Even after Yes, the page stays open so the user can review the selection
                    // before pressing Next again.
                    success = false;
                }
                else if (!DatasetUtilities.IsDatasetAvailable 
                          && !m_useOnlineData 
                          && m_bdsFL != null)
                {  
                    // A null reader skips the check.
                    IBDSReader bdsReader = Utilities.GetBDSReader(m_bdsFL);
                    if (bdsReader != null)
                    {
                        var apportionmentHash = new HashSet<string>();
                        foreach (FSFields field in m_selectedFields)
                        {
                            // FindSummarization returns a negative position for names that are not
                            // summarizations in this reader, so plain layer fields are skipped.
                            int sumPos = ((IBDSSummarizations)bdsReader.Summarizations).FindSummarization(field.Name);
                            if (sumPos >= 0)
                            {
                                IBDSSummarization summarization = ((IBDSSummarizations)bdsReader.Summarizations).GetSum(sumPos);
                                // Collects the alias of each selected summarization whose base
                                // type is set and is neither geometry nor none. The HashSet keeps
                                // each alias once.
                                if (summarization.BaseType != GPSpatialOverlay.BASE_TYPE_GEOM 
                                    && summarization.BaseType != GPSpatialOverlay.BASE_TYPE_NONE 
                                    && !string.IsNullOrEmpty(summarization.BaseType))
                                {
                                    apportionmentHash.Add(summarization.Alias);
                                }
                            }
                        }
                        int l = apportionmentHash.Count;
                        if (l > 0)
                        {
                            // Aggregate runs only when the set is not empty and joins up to five
                            // aliases with newlines. For example, 8 aliases show five names and
                            // then "...".
                            string info = apportionmentHash.Take(5).Aggregate((string x, string y) => x + "\n" + y);
                            if (l > 5)
                            {
                                info += "\n...";
                            }
                            // Only a notice. success keeps its value, so the wizard still moves
                            // on.
                            MsgUtilities.ShowMessage(Handle,
                                string.Format(localization.IDS_IGNORE_APPORTIONMENT_METHOD, info),
                                (int)MessageBoxIcon.Exclamation);
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// del functions ///
        /// </summary>
        #region

        private void tvAvailableFields_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Tree-view select events recompute the button states through SelectionChanged, like
            // the click and key handlers below.
            SelectionChanged();
        }

        private void tvSelectedFields_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectionChanged();
        }

        /// <summary>
        /// Click and key-up in any of the four views lead to SelectionChanged, which keeps Add and
        /// Remove enabled only while something is selected.
        /// </summary>
        private void tvAvailableFields_Click(object sender, EventArgs e)
        {
            SelectionChanged();
        }

        private void lvSelectedFields_Click(object sender, EventArgs e)
        {
            SelectionChanged();
        }

        private void lvAvailableFields_Click(object sender, EventArgs e)
        {
            SelectionChanged();
        }

        private void tvSelectedFields_Click(object sender, EventArgs e)
        {
            SelectionChanged();
        }

        private void lvAvailableFields_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void lvSelectedFields_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void lvSelectedFields_KeyUp(object sender, KeyEventArgs e)
        {
            SelectionChanged();
        }

        private void lvAvailableFields_KeyUp(object sender, KeyEventArgs e)
        {
            SelectionChanged();
        }

        /// <summary>
        /// The two radio buttons share a container, so checking either one raises this handler
        /// through rbTree's change. It records the mode in the shared static flag and swaps the
        /// views. rbList's own handler stays empty.
        /// </summary>
        private void rbTree_CheckedChanged(object sender, EventArgs e)
        {
            BaseWizardPage.m_blIsTreeView = rbTree.Checked;
            LV2TVChanged(!BaseWizardPage.m_blIsTreeView);
        }

        private void rbList_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After moving the rows, focus goes through btnAdd and ends on btnAddAll.
        /// </summary>
        private void tvAvailableFields_DoubleClick(object sender, EventArgs e)
        {
            btnAdd_Click(sender, e);
            btnAdd.Focus();
            btnAddAll.Focus();
        }

        /// <summary>
        /// After moving the rows, focus goes through btnRemove and ends on btnRemoveAll.
        /// </summary>
        private void tvSelectedFields_DoubleClick(object sender, EventArgs e)
        {
            btnRemove_Click(sender, e);
            btnRemove.Focus();
            btnRemoveAll.Focus();
        }

        private void lvAvailableFields_DoubleClick(object sender, EventArgs e)
        {
            btnAdd_Click(sender, e);
        }

        private void lvSelectedFields_DoubleClick(object sender, EventArgs e)
        {
            btnRemove_Click(sender, e);
        }

        /// <summary>
        /// Per-node action that PerformAction applies to each queued field node. The Node overloads
        /// of ItemAdd and ItemRemove match it.
        /// </summary>
        private delegate void ItemsModifications(Node child);

        /// <summary>
        /// Move item (child and all its children) from one parent to another
        /// </summary>
        /// <param name="childFrom">Child to move to</param>
        /// <param name="parentTo">Children from parent</param>
        /// <param name="removeNode">Remove old child node - true/false</param>
        private void MoveItem(Row childFrom, Row parentTo, bool removeNode)
        {
            // Copies a field row as a new level 2 node under parentTo, keeping the caption and the
            // FSFields. If removeNode is true, it then deletes the source. When the source was its
            // category's only child, the category row is removed instead, which also takes the
            // child, so no empty category stays behind. A null row or node returns without change.
            try
            {
                if (childFrom == null || childFrom.Node == null)
                    return;
            }
            catch
            {
                return;
            }
            Node parentFrom = childFrom.Node.GetNode(NodeTypeEnum.Parent);

            Node tmpChild = null;
            // The caption and UserData are copied before the source is removed, because the new
            // node does not share the old row.
            tmpChild = parentTo.Node.AddNode(NodeTypeEnum.LastChild, childFrom.Node.Data);
            tmpChild.Row.IsNode = true;
            tmpChild.Level = 2;
            tmpChild.Row.TextAlign = TextAlignEnum.LeftTop;
            tmpChild.Row.UserData = childFrom.UserData;
            tmpChild.EnsureVisible();

            if (removeNode)
            {
                Node parent = childFrom.Node.GetNode(NodeTypeEnum.Parent);
                // For example, if the category has one child the category row goes, and if it has
                // three only the field row goes.
                if (parent.Children == 1)
                    parent.RemoveNode();
                else
                    childFrom.Node.RemoveNode();
            }
        }

        /// <summary>
        /// Looks for an existing level 1 row whose caption equals the field's DisplayName and whose
        /// UserData equals its layer type, so categories with the same name but different layer
        /// types stay apart. If none is found, InitParentRow inserts a new row at its ordered
        /// position.
        /// </summary>
        private Row CreateParent(C1FlexGrid tv, FSFields item)
        {
            Row p = null;
            // go through all first level items
            for (int i = 0; i < tv.Rows.Count; i++)
            {
                Row r = tv.Rows[i];
                if (r.Node != null &&
                    (r.Node.Level == 1)
                    && r.Node.Data.ToString() == item.DisplayName
                    && (enumLayerType)r.UserData == item.LayerType)
                {
                    p = r;
                    break;
                }
            }
            if (p == null)
            {
                p = InitParentRow(item, tv);
                p.IsNode = true;
                Node pNode = p.Node;
                pNode.Level = 1;
                pNode.Data = item.DisplayName;
                p.UserData = item.LayerType;
            }
            return p;
        }

        private void ItemAdd(Node child)
        {
            // Moves the row into tvSelected under its category, then shifts the FSFields from the
            // available list to the selected list. Appending keeps the order in which fields were
            // added.
            MoveItem(child.Row, CreateParent(tvSelected, child.Row.UserData as FSFields), true);
            m_selectedFields.Add((FSFields)child.Row.UserData);
            m_availableFields.Remove((FSFields)child.Row.UserData);
        }

        private void ItemRemove(Node child)
        {
            // The mirror of the tree add: the row goes back under its category in tvAvailable, and
            // the FSFields moves from the selected list to the available list.
            MoveItem(child.Row, CreateParent(tvAvailable, child.Row.UserData as FSFields), true);
            m_selectedFields.Remove((FSFields)child.Row.UserData);
            m_availableFields.Add((FSFields)child.Row.UserData);
        }

        private void ItemAdd(FSFields itemObj)
        {
            // List-view variant. Only the two lists change, and the caller redraws through FillLV.
            // ArrayList.Remove drops the first equal element and does nothing when there is none.
            m_selectedFields.Add(itemObj);
            m_availableFields.Remove(itemObj);
        }

        private void ItemRemove(FSFields itemObj)
        {
            m_selectedFields.Remove(itemObj);
            m_availableFields.Add(itemObj);
        }

        /// <summary>
        /// Builds a work queue before changing anything, because moving rows changes the collection
        /// being scanned. A level 2 row is queued on its own when its category row is not selected.
        /// A category row queues all its children. The Contains checks stop a field being queued
        /// twice when both it and its category are in items. Redraw is off for the whole run and
        /// restored in finally.
        /// </summary>
        private void PerformAction(RowCollection items, ItemsModifications function)
        {
            tvSelected.Redraw = false;
            tvAvailable.Redraw = false;
            try
            {
                if (items.Count == 0)
                    return;

                ArrayList processedItems = new ArrayList();

                // calculating the number of selected rows
                int iCountOfSelected = 0;
                // With no row selected, as in Add All and Remove All after DropSelection, the
                // count is 0. Field rows are then taken only through their category rows, which
                // still covers every field once.
                for (int j = 0; j < items.Count; j++)
                {
                    if (items[j].Selected)
                        iCountOfSelected++;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    Node node = items[i].Node;
                    if (node.Level == 2)
                    {
                        Node parNode = node.GetNode(NodeTypeEnum.Parent);
                        // a child is processed on its own only if its parent node is not selected and some rows are selected
                        if ((!parNode.Row.Selected && (iCountOfSelected != 0)) && (!processedItems.Contains(node)))
                            processedItems.Add(node);
                    }
                    else
                    {
                        // a parent node brings all its child items
                        for (Node nChild = node.GetNode(NodeTypeEnum.FirstChild); nChild != null; nChild = nChild.GetNode(NodeTypeEnum.NextSibling))
                            // make sure that the children of the parent node are added to the processing queue
                            if (!processedItems.Contains(nChild))
                                processedItems.Add(nChild);
                    }
                }
                // The queued actions run only after the scan, so removing nodes cannot upset the
                // loop above.
                foreach (Node node in processedItems)
                    function(node);

                // Column 0 is resized in both grids because rows were moved in both.
                tvAvailable.AutoSizeCol(0);
                tvSelected.AutoSizeCol(0);
            }
            catch
            {
            }
            finally
            {
                tvAvailable.Redraw = true;
                tvSelected.Redraw = true;
            }
        }

        /// <summary>
        /// An index past the end selects the last item, e.g. index 7 with 5 items selects item 4.
        /// An empty view selects nothing.
        /// </summary>
        private void SelectIndex(int indexToSelect)
        {
            if (rbList.Checked)
            {
                if (lvAvailableFields.Items.Count > indexToSelect)
                {
                    lvAvailableFields.SelectedIndices.Clear();
                    lvAvailableFields.Items[indexToSelect].Selected = true;
                    lvAvailableFields.Select();
                    lvAvailableFields.EnsureVisible(indexToSelect);
                }
                else
                    if (lvAvailableFields.Items.Count > 0)
                    {
                        lvAvailableFields.SelectedIndices.Clear();
                        lvAvailableFields.Items[lvAvailableFields.Items.Count - 1].Selected = true;
                        lvAvailableFields.Select();
                        lvAvailableFields.EnsureVisible(lvAvailableFields.Items.Count - 1);
                    }
            }
            else
            {
                if (tvAvailable.Rows.Count > indexToSelect)
                    this.tvAvailable.Select(indexToSelect, 0);
                else
                    if (tvAvailable.Rows.Count > 0)
                        this.tvAvailable.Select(tvAvailable.Rows.Count - 1, 0);
            }
        }

        /// <summary>
        /// Returns -1 when nothing is selected, otherwise the first selected index in the active
        /// available view.
        /// </summary>
        private int GetSelectedIndex()
        {
            int indexOfItemToSelect = -1;
            if (rbList.Checked)
            {
                if (lvAvailableFields.SelectedIndices.Count > 0)
                    indexOfItemToSelect = lvAvailableFields.SelectedIndices[0];
            }
            else
            {
                if (tvAvailable.Rows.Selected.Count > 0)
                    indexOfItemToSelect = tvAvailable.Rows.Selected[0].Index;
            }

            return indexOfItemToSelect;
        }

        /// <summary>
        /// Remembers the first selected available position, moves the selection, and then selects
        /// the position before it, or 0. For example, adding item 3 leaves item 2 selected and
        /// adding item 0 leaves item 0 selected, so the user can keep adding from the same place.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            int indexOfItemToSelect = GetSelectedIndex();
            if (rbList.Checked)
            {
                foreach (ListViewItem lvItem in lvAvailableFields.SelectedItems)
                {
                    ItemAdd(lvItem.Tag as FSFields);
                }
                // FillLV rebuilds both ListViews from the updated lists, so the filter and the
                // selection order are applied again.
                FillLV();
            }
            else
            {
                // Tree mode moves whole categories or single fields according to what is selected.
                PerformAction(tvAvailable.Rows.Selected, ItemAdd);
            }
            if (indexOfItemToSelect == -1) indexOfItemToSelect = 0;
            else if (indexOfItemToSelect > 0) --indexOfItemToSelect;
            SelectIndex(indexOfItemToSelect);
            UpdateControls();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // The position to restore is always taken from lvSelectedFields, in both view modes.
            int indexOfItemToSelect = -1;
            if (lvSelectedFields.SelectedIndices.Count > 0)
                indexOfItemToSelect = lvSelectedFields.SelectedIndices[0];

            if (rbList.Checked)
            {
                foreach (ListViewItem lvItem in lvSelectedFields.SelectedItems)
                {
                    ItemRemove(lvItem.Tag as FSFields);
                }
            }
            else
            {
                PerformAction(tvSelected.Rows.Selected, ItemRemove);
            }
            // Runs in both modes, so the hidden ListViews also match the lists.
            FillLV();
            // The index steps back one. Index 0 or 1 ends in the final branch, which selects the
            // first remaining item. For example, removing item 4 selects item 3.
            if (indexOfItemToSelect > 0)
                indexOfItemToSelect -= 1;

            if (indexOfItemToSelect > 0)
            {
                lvSelectedFields.SelectedIndices.Clear();
                if (lvSelectedFields.Items.Count > indexOfItemToSelect)
                {
                    lvSelectedFields.Items[indexOfItemToSelect].Selected = true;
                    lvSelectedFields.Select();
                    lvSelectedFields.EnsureVisible(indexOfItemToSelect);
                }
                else if (lvSelectedFields.Items.Count > 0)
                {
                    lvSelectedFields.Items[0].Selected = true;
                    lvSelectedFields.Select();
                    lvSelectedFields.EnsureVisible(0);
                }
            }
            else if (lvSelectedFields.Items.Count > 0)
            {
                lvSelectedFields.Items[0].Selected = true;
                lvSelectedFields.Select();
                lvSelectedFields.EnsureVisible(0);
            }
            UpdateControls();
        }

        /// <summary>
        /// Clears the selection on every row in the given collection.
        /// </summary>
        void DropSelection(RowCollection rows)
        {
            foreach (Row r in rows)
            {
                r.Selected = false;
            }
        }

        private void btnAddAll_Click(object sender, EventArgs e)
        {
            // Only items that pass the filter are in lvAvailableFields, so Add All moves just the
            // filtered fields. The tree branch behaves the same way because tvAvailable is filled
            // with the filter on.
            if (rbList.Checked)
            {
                foreach (ListViewItem lvItem in lvAvailableFields.Items)
                {
                    ItemAdd(lvItem.Tag as FSFields);
                }
                FillLV();
            }
            else
            {
                //for supporting the rows after reordering (they are in the selected state even when they are moved to the Uncategorized category)
                DropSelection(tvSelected.Rows.Selected);
                DropSelection(tvAvailable.Rows.Selected);
                // Passing every row with nothing selected makes PerformAction collect fields only
                // through their category rows.
                PerformAction(tvAvailable.Rows, ItemAdd);
            }
            UpdateControls();
        }

        private void btnRemoveAll_Click(object sender, EventArgs e)
        {
            // Everything shown in the selected list is moved back. In list mode the selected list
            // is not filtered, so every selected field returns.
            if (rbList.Checked)
            {
                foreach (ListViewItem lvItem in lvSelectedFields.Items)
                {
                    ItemRemove(lvItem.Tag as FSFields);
                }
                FillLV();
            }
            else
            {
                //for supporting the rows after reordering (they are in the selected state even when they are moved to the Uncategorized category)
                DropSelection(tvSelected.Rows.Selected);
                DropSelection(tvAvailable.Rows.Selected);
                // Every row is passed with nothing selected, so PerformAction removes every field
                // through its category row.
                PerformAction(tvSelected.Rows, ItemRemove);
            }
            UpdateControls();
        }

        private void PerformExpandingAll(C1FlexGrid tv, bool expand)
        {
            // Sets the expanded state on every row's node. Field rows have no children, so only
            // the category rows visibly change.
            for (int i = 0; i < tv.Rows.Count; i++)
            {
                tv.Rows[i].Node.Expanded = expand;
            }
        }

        private void expandAllInSelected_Click(object sender, EventArgs e)
        {
            PerformExpandingAll(tvSelected, true);
        }

        private void collapseAllInSelected_Click(object sender, EventArgs e)
        {
            PerformExpandingAll(tvSelected, false);
        }

        private void collapseAllInAvailable_Click(object sender, EventArgs e)
        {
            PerformExpandingAll(tvAvailable, false);
        }

        private void expandAllInAvailable_Click(object sender, EventArgs e)
        {
            PerformExpandingAll(tvAvailable, true);
        }

        /// <summary>
        /// Shared refresh after any change. It updates the button and Next states, the count label,
        /// and the row heights at high DPI. It also updates the credit estimate, which is the
        /// selected count times the overlay feature count; for example, 4 variables on 250 features
        /// shows 1000.
        /// </summary>
        private void UpdateControls()
        {
            SelectionChanged();
            selectedVariablesCountLabel.Text = string.Format(localization.IDS_SELECTED_VARIABLES_COUNT, m_selectedFields.Count);
            // A vertical DPI above 96 means text is scaled up, so tree rows are resized to fit it.
            // The list view needs no resizing.
            if (BaseWizardPage.m_blIsTreeView && (CreateGraphics().DpiY > 96))
            {
                tvAvailable.AutoSizeRows();
                tvSelected.AutoSizeRows();
            }
            // No estimate is shown for an empty selection or a zero feature count. m_showCredits
            // already ensures CreditsDisplay is not null.
            if (m_selectedFields.Count > 0 && m_overlayFeatureCount > 0 && m_showCredits)
            {
                CreditsDisplay.ShowAsync(new CreditConsumptionParameters() 
                { VariableCount = m_selectedFields.Count * m_overlayFeatureCount });
            }
        }
        #endregion

        /// <summary>
        /// helper functions ///
        /// </summary>
        #region

        private void RefillLists()
        {
            // Only the visible view is rebuilt. LV2TVChanged fills the other view when the user
            // switches.
            if (rbList.Checked)
                FillLV();
            else
            {
                FillTV(m_availableFields, tvAvailable, true, true);
                FillTV(m_selectedFields, tvSelected, false, false);
            }
            SelectionChanged();
        }

        /// <summary>
        /// Rebuilds both ListViews from m_allFields. A field whose key matches a selected field
        /// becomes a selected item built from that selected instance. Any other field is listed as
        /// available only if it passes the filter. The selected items are then put in
        /// m_selectedFields order. Any exception is swallowed, and the controls keep their last
        /// swapped contents.
        /// </summary>
        private void FillLV()
        {
            lvSelectedFields.BeginUpdate();
            lvAvailableFields.BeginUpdate();
            try
            {
                m_availItems.Clear();
                m_selItems.Clear();

                ArrayList alSelectedItems = new ArrayList();
                bool blIsSelected;

                // The minimum keyword length is refreshed before filtering, so a changed setting
                // takes effect on each rebuild.
                FilterInfo.MinFilterLengthToCheckKeyword = Utilities.GetFilterMinLengthForKeywords();
                string key;
                foreach (FSFields item in m_allFields)
                {
                    key = item.GetKey();
                    blIsSelected = false;

                    ListViewItem lvItem = new ListViewItem();
                    // check selected
                    foreach (FSFields selField in m_selectedFields)
                    {
                        // Matching is by GetKey, not by reference, so a restored selection can
                        // match fields from a fresh m_allFields.
                        if (selField.GetKey() == key)
                        {
                            lvItem.Text = selField.DisplayName;
                            lvItem.SubItems.Add(selField.ToString());
                            lvItem.Tag = selField;
                            blIsSelected = true;
                            alSelectedItems.Add(lvItem);
                            break;
                        }
                    }

                    // Not selected
                    if (!blIsSelected && fieldsFilter.CheckFilter(item))
                    {
                        lvItem.Text = item.DisplayName;
                        lvItem.SubItems.Add(item.ToString());
                        lvItem.Tag = item;

                        // Fields the filter rejects do not appear in the available list, but stay
                        // in m_availableFields.
                        m_availItems.Add(lvItem);
                    }
                }

                // Order as m_selectedFields
                foreach (FSFields field in m_selectedFields)
                {
                    // Second pass: walks m_selectedFields in order and takes the first built item
                    // whose FSFields has the same Name, so the list shows the order in which
                    // fields were added.
                    for (int i = 0; i < alSelectedItems.Count; i++)
                    {
                        if (((FSFields)((ListViewItem)alSelectedItems[i]).Tag).Name == field.Name)
                        {
                            m_selItems.Add(alSelectedItems[i]);
                            break;
                        }
                    }
                }

                // Refresh the lists
                SwapDataLV(m_selItems, lvSelectedFields);
                SwapDataLV(m_availItems, lvAvailableFields);
            }
            catch
            {
            }
            finally
            {
                lvSelectedFields.EndUpdate();
                lvAvailableFields.EndUpdate();
            }
        }

        /// <summary>
        /// Copies the items into an array and replaces the control's contents in one AddRange
        /// between BeginUpdate and EndUpdate.
        /// </summary>
        private void SwapDataLV(ArrayList list, ListView lv)
        {
            ListViewItem[] itemList = new ListViewItem[list.Count];
            list.CopyTo(itemList);
            lv.BeginUpdate();
            lv.Items.Clear();
            lv.Items.AddRange(itemList);
            lv.EndUpdate();
        }

        /// <summary>
        /// Creates a category row at its ordered place. It walks the rows, skips field rows, and
        /// inserts before the first category whose position is larger; if there is none, it
        /// appends. For example, with positions A=0, B=1, C=2 and only A and C present, a new B is
        /// inserted at C's row index. The map is keyed by category name and looked up with
        /// DisplayName.
        /// </summary>
        Row InitParentRow(FSFields item, C1FlexGrid tv)
        {
            Row parentRow = null;
            int itemOrder = m_catName2Position[item.DisplayName];
            int siblingOrder = 0;
            bool rowFound = false;
            foreach (Row r in tv.Rows)
            {
                if (r.Node.Level != 2)
                {
                    siblingOrder = m_catName2Position[(string)r.Node.Data];
                    if (siblingOrder > itemOrder)
                    {
                        siblingOrder = r.Index;
                        rowFound = true;
                        break;
                    }
                }
            }
            if (rowFound)
            {
                parentRow = tv.Rows.Insert(siblingOrder);
            }
            else
            {
                parentRow = tv.Rows.Add();
            }
            parentRow.TextAlign = TextAlignEnum.LeftTop;
            return parentRow;
        }

        /// <summary>
        /// Used by FillTV to block the move buttons while a grid is rebuilt.
        /// </summary>
        private void EnableButtons(bool enable)
        {
            btnAdd.Enabled = enable;
            btnAddAll.Enabled = enable;
            btnRemove.Enabled = enable;
            btnRemoveAll.Enabled = enable;
        }

        /// <summary>
        /// Clears the grid and rebuilds it from the list in the list's order. Each field that
        /// passes the filter, when useFilter is true, goes under a category row created the first
        /// time its Category is seen. If collapse is true, every node is folded at the end. A wait
        /// cursor is shown and the buttons are disabled during the work. Exceptions are swallowed.
        /// </summary>
        void FillTV(ArrayList list, C1FlexGrid tv, bool useFilter, bool collapse)
        {
            IMouseCursor mouse = new MouseCursor();
            tv.Redraw = false;
            try
            {
                Application.UseWaitCursor = true;
                mouse.SetCursor(2);

                EnableButtons(false);

                tv.Rows.RemoveRange(0, tv.Rows.Count);
                Hashtable catHash = new Hashtable();
                FilterInfo.MinFilterLengthToCheckKeyword = Utilities.GetFilterMinLengthForKeywords();
                //  we will put items into the tree in the same order as they are filled in GetFilterFields
                foreach (FSFields item in list)
                {
                    // Filter Field
                    if (!useFilter || fieldsFilter.CheckFilter(item))
                    {
                        // During filter typing it pumps messages so a newer filter event can start
                        // a full refill. If that refill has finished by the time DoEvents returns,
                        // this older pass stops.
                        if (m_insideFilterChanged)
                        {
                            m_exitFillTV = false;
                            Application.DoEvents();
                            if (m_exitFillTV) return;
                        }
                        Row catRow = null;
                        Node catNode = null;
                        // catHash maps each Category to its node. Fields of a category that was
                        // already seen in this pass reuse that node instead of getting a second
                        // category row.
                        if (catHash[item.Category] == null)
                        {
                            catRow = InitParentRow(item, tv);
                            catRow.IsNode = true;
                            catNode = catRow.Node;
                            catNode.Level = 1;
                            catNode.Data = item.DisplayName;
                            catRow.UserData = item.LayerType;

                            catHash[item.Category] = catNode;
                        }
                        else
                        {
                            catNode = (Node)catHash[item.Category];
                            catRow = catNode.Row;
                        }
                        Node subNode = null;
                        {
                            int pos = m_itemName2Position[item.GetKey()];
                            Node sibling = catRow.Node.GetNode(NodeTypeEnum.FirstChild);
                            // Adds the field after the category node and sets it to level 2, which
                            // places it under that category in the tree.
                            subNode = catNode.AddNode(NodeTypeEnum.NextSibling, item.ToString());
                            subNode.Row.UserData = item;
                            subNode.Row.TextAlign = TextAlignEnum.LeftTop;
                            subNode.Row.IsNode = true;
                            subNode.Level = 2;
                        }
                    }
                }
                // The available grid is folded to its categories, while the selected grid stays
                // expanded.
                if (collapse)
                {
                    foreach (Row r in tv.Rows)
                    {
                        r.Node.Collapsed = true;
                    }
                }
                tv.AutoSizeCol(0);

                // When the filter caused this fill, reaching the end sets the stop flag, so an
                // older interrupted pass that resumes after DoEvents returns without drawing more.
                if (m_insideFilterChanged)
                {
                    m_exitFillTV = true;
                    Application.UseWaitCursor = false;
                    mouse.SetCursor(0);
                    EnableButtons(true);
                }
            }
            catch
            {
            }
            finally
            {
                // Redraw is always turned back on, even when the stop check returned early.
                tv.Redraw = true;
                if (!m_insideFilterChanged)
                {
                    Application.UseWaitCursor = false;
                    mouse.SetCursor(0);
                    EnableButtons(false);
                }
            }
        }

        /// <summary>
        /// Rebuilds m_allFields, with layer fields first and then variables, followed by the two
        /// position maps. It then restores the selection from m_selectedPrev and makes every other
        /// field available. This order fixes the category and item order that both views use.
        /// </summary>
        void InitRestoreState()
        {
            m_availableFields.Clear();
            IEnumerable<Variable> summarizationsFromCountry = null;
            if (m_useOnlineData)
            {
                CountryInfo country = Geoenrichment.DefaultCountryInfo;
                if (country == null)
                {
                    // Unusual case, AGO is not set properly
                    // So we prefer to hide summarizations
                    summarizationsFromCountry = Enumerable.Empty<Variable>();
                }
                // PERFORMANCE ISSUE!
                // Get only the needed columns
                summarizationsFromCountry = Geoenrichment.GetAllCountrySummarizations(country,
                   new string[] { "id", "alias", "hideInDataBrowser" }, false, true);
            }
            else
            {
                // Offline, the variables come from the data collection helper instead of the
                // country summarizations.
                summarizationsFromCountry = DataCollectionHelper.GetVariables();
            }

            m_allFields = GPFindSimilarFieldsOrdinaryCtrl.GetLayerFields(m_fieldsLayer);
            foreach (var variable in summarizationsFromCountry)
            {
                // Each variable becomes a demographic FSFields of the summarization layer type,
                // with its category used as both Category and DisplayName.
                m_allFields.Add(new FSFields()
                {
                    Alias = variable.Alias,
                    Category = variable.Category,
                    DisplayName = variable.Category,
                    IsDemoField = true,
                    Name = variable.Name,
                    LayerType = enumLayerType.Sum
                });
            }

            // Positions are numbered in first-seen order, so a repeated category or key keeps its
            // first position.
            int i = 0;
            //  make the tree order to be the same as the list order
            foreach (FSFields field in m_allFields)
            {
                if (!m_catName2Position.ContainsKey(field.Category))
                    m_catName2Position.Add(field.Category, i++);
            }
            i = 0;
            foreach (FSFields field in m_allFields)
            {
                if (!m_itemName2Position.ContainsKey(field.GetKey()))
                    m_itemName2Position.Add(field.GetKey(), i++);
            }
            // Restore selected fields on the array
            GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(m_selectedPrev, m_allFields, ref m_selectedFields);

            // Available fields
            foreach (FSFields field in m_allFields)
            {
                // Every field that is not in the restored selection becomes available.
                if (!m_selectedFields.Contains(field))
                    m_availableFields.Add(field);
            }
        }

        /// <summary>
        /// Shows the ListViews and hides the grids when lvActive is true, and the reverse when it
        /// is false. Outside OnLoad it then refills the view that became visible and refreshes the
        /// controls, so the new view matches the current lists.
        /// </summary>
        private void LV2TVChanged(bool lvActive)
        {
            lvAvailableFields.Visible = lvActive;
            lvSelectedFields.Visible = lvActive;
            tvAvailable.Visible = !lvActive;
            tvSelected.Visible = !lvActive;

            if (m_insideOnLoad)
                return;

            if (!lvActive)
            {
                FillTV(m_availableFields, tvAvailable, true, true);
                FillTV(m_selectedFields, tvSelected, false, false);
            }
            else
            {
                FillLV();
            }

            UpdateControls();
        }

        /// <summary>
        /// this method keeps the selected status in synchronized state (when all children of a parent is selected then the parent is selected too)
        /// </summary>
        protected void SelectionChanged()
        {
            // Reentry returns at once. Otherwise the category sync runs when it is switched on,
            // and the enabled states are then always refreshed.
            if (m_selectionChangedInProgress) return;
            m_selectionChangedInProgress = true;
            try
            {
                if (SelectWholeCategories)
                {
                    if (rbTree.Checked)
                    {
                        UpdateSelection(tvAvailable);
                        UpdateSelection(tvSelected);
                    }
                    else
                    {
                        UpdateSelection(lvAvailableFields);
                        UpdateSelection(lvSelectedFields);
                    }
                }
            }
            finally
            {
                m_selectionChangedInProgress = false;
            }
            // Runs after the guard is released, so buttons and Next are updated even when the
            // category sync is off.
            UpdateEnabledStatus();
        }

        /// <summary>
        /// Two passes: first collect the categories of the selected items, then select every
        /// unselected item in those categories. For example, selecting one field of a five-field
        /// category selects all five. Deselection never spreads to other items.
        /// </summary>
        static void UpdateSelection(ListView lv)
        {
            var parentSelected = new HashSet<string>();
            foreach (ListViewItem item in lv.Items)
            {
                if (item.Selected)
                {
                    var field = (FSFields)item.Tag;
                    if (! parentSelected.Contains(field.Category))
                    {
                        parentSelected.Add(field.Category);
                    }
                }
            }
            lv.BeginUpdate();
            try
            {
                foreach (ListViewItem item in lv.Items)
                {
                    var field = (FSFields)item.Tag;
                    if (parentSelected.Contains(field.Category) && ! item.Selected)
                    {
                        item.Selected = true;
                    }
                }
            }
            finally
            {
                lv.EndUpdate();
            }
        }

        /// <summary>
        /// Tree version. A selected field row or a selected category row marks its category. Every
        /// marked category row and all its children are then selected, with redraw paused.
        /// </summary>
        static void UpdateSelection(C1FlexGrid tv)
        {
            var parentSelected = new HashSet<string>();
            for (int i = 0; i < tv.Rows.Count; i++)
            {
                Row row = tv.Rows[i];
                if (row.Selected)
                {
                    if (row.Node.Level == 2)
                    {
                        var field = (FSFields)row.UserData;
                        if (!parentSelected.Contains(field.Category))
                        {
                            parentSelected.Add(field.Category);
                        }
                    }
                    else if (row.Node.Level == 1)
                    {
                        var category = (string)row.Node.Data;
                        if (!parentSelected.Contains(category))
                        {
                            parentSelected.Add(category);
                        }
                    }
                }
            }
            // Redraw is paused only for the second pass, which is the one that changes selection.
            tv.Redraw = false;
            try
            {
                for (int i = 0; i < tv.Rows.Count; i++)
                {
                    Row row = tv.Rows[i];
                    if (row.Node.Level == 1)
                    {
                        string category = (string)row.Node.Data;
                        if (parentSelected.Contains(category))
                        {
                            row.Selected = true;
                            for (Node child = row.Node.GetNode(NodeTypeEnum.FirstChild); child != null; child = child.GetNode(NodeTypeEnum.NextSibling))
                            {
                                child.Row.Selected = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                tv.Redraw = true;
            }
        }

        private void UpdateEnabledStatus()
        {
            // Remove All depends on the selection count, while the other three buttons depend on
            // what the active view shows and has selected.
            int count = this.m_selectedFields.Count;
            bool enabledSelectAllButton = false;
            bool enabledSelectButton = false;
            bool enabledUnSelectButton = false;
            if (rbTree.Checked)
            {
                enabledSelectAllButton = tvAvailable.Rows.Count > 0;
                enabledSelectButton = tvAvailable.Rows.Selected.Count > 0;
                enabledUnSelectButton = tvSelected.Rows.Selected.Count > 0;
            }
            else
            {
                enabledSelectAllButton = lvAvailableFields.Items.Count > 0;
                enabledSelectButton = lvAvailableFields.SelectedItems.Count > 0;
                enabledUnSelectButton = lvSelectedFields.SelectedItems.Count > 0;
            }
            btnRemoveAll.Enabled = count > 0;
            btnAddAll.Enabled = enabledSelectAllButton;
            btnAdd.Enabled = enabledSelectButton;
            btnRemove.Enabled = enabledUnSelectButton;

            bool fit = true;
            string errorText = "";
            // Next is enabled only when the selection is not empty and, if limiting is on, the
            // count is within the limit. For example, 300 fields against a maximum of 245 puts the
            // error on the count label and disables Next. An empty error text clears the error
            // icon.
            if (count == 0)
            {
                fit = false;
            }
            else if (m_limitFieldCount)
            {
                int maxCount = MaxSelectedVariablesCount;
                if (count > maxCount)
                {
                    fit = false;
                    errorText = string.Format(localization.IDS_GPERRORTOOMANYFIELDS, count, maxCount);
                }
            }
            errorProvider.SetError(selectedVariablesCountLabel, errorText);
            Wizard.EnableNext(fit);
        }

        /// <summary>
        /// Takes MaxFieldsNumber when it is positive. Otherwise the limit is 256 for a file
        /// geodatabase, 32767 for a personal geodatabase, and 1024 for any other workspace. The
        /// existing visible fields plus one more are then subtracted; for example, 1024 - 20 - 1 =
        /// 1003.
        /// </summary>
        protected int MaxSelectedVariablesCount
        {
            get
            {
                var wsType = DBUtilities.GetCurrentWorkspaceType();
                int maxFields = 1024;
                if (MaxFieldsNumber > 0) maxFields = MaxFieldsNumber;
                else if (wsType == DBUtilities.WorkspaceType.FileGDB)
                {
                    maxFields = 256;
                }
                else if (wsType == DBUtilities.WorkspaceType.PersonalGDB)
                {
                    maxFields = 32767;
                }
                return maxFields - m_FieldCount - 1;
            }
        }

        /// <summary>
        /// Enables or disables every list, grid, radio button and move button at once.
        /// </summary>
        private void LockAllControls(bool lockAll)
        {
            lvAvailableFields.Enabled = !lockAll;
            lvSelectedFields.Enabled = !lockAll;

            tvAvailable.Enabled = !lockAll;
            tvSelected.Enabled = !lockAll;

            rbTree.Enabled = !lockAll;
            rbList.Enabled = !lockAll;

            btnAdd.Enabled = !lockAll;
            btnAddAll.Enabled = !lockAll;
            btnRemove.Enabled = !lockAll;
            btnRemoveAll.Enabled = !lockAll;
            // Unlocking sets each control's real enabled state through SelectionChanged instead of
            // leaving every button on.
            if (!lockAll) SelectionChanged();
        }

        /// <summary>
        /// Find banned fields those are already overlayed to the master site layer (Find Similar Sites)
        /// </summary>
        /// <returns></returns>
        private List<FSFields> GetBadFields()
        {
            // Returns an empty list when no banned fields were set. Matching is by field name
            // only, so a selected variable whose name equals an overlay field is also reported.
            List<FSFields> arrBadFields = new List<FSFields>();

            if (m_bannedFields != null)
            {
                for (int i = 0; i < m_selectedFields.Count; i++)
                {
                    object obj = m_selectedFields[i];
                    FSFields field = obj as FSFields;
                    if (field != null && m_bannedFields.FindField(field.Name) >= 0)
                    {
                        arrBadFields.Add(field);
                    }
                }
            }

            return arrBadFields;
        }
        #endregion

        /// <summary>
        /// The flag is set around the refill so FillTV can pump messages and give way to a newer
        /// filter change. The finally block clears it even when the refill throws.
        /// </summary>
        private void fieldsFilter_FilterChanged(object sender, EventArgs e)
        {
            m_insideFilterChanged = true;
            try
            {
                RefillLists();
            }
            catch
            {
            }
            finally
            {
                m_insideFilterChanged = false;
            }
        }
    }
}
