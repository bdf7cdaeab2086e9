/*
 * Lets the user pick a report pattern from a category tree and a BDS dataset from a layer combo,
 * then writes those choices into the wizard's property set. In create mode, OnLoad fills
 * m_patterns once, from the repository's summary templates and the template patterns folder. It
 * then builds the grid and restores or defaults the row selection. Each grid row's UserData is
 * either the category tag or an int index into m_patterns. In manage mode the grid is emptied, and
 * the template being changed is read from the result property "Item" on Back and Next.
 * UpdateEnable allows Next only when a dataset, and in create mode a pattern row, is selected;
 * BASummaryTemplatePatternItem wraps a repository summary template as a pattern with a lazily made
 * preview bitmap.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using dalraRa.Repository;
using dalraRa.Common;
using BAInterfaces;

using ESRI.ArcGIS.ArcMapUI;

namespace dalraRa.Reports
{
  /// <summary>
	/// Summary description for PatternSelectPage.
	/// </summary>
  [ComVisible(true), Guid("AE191887-E5CF-4d96-B29F-2D931896C2E7")]
	public class PatternSelectPage : BaseWizardPage
	{
    /// <summary>
    /// UserData given to category rows; pattern rows hold an int index instead, so every reader
    /// compares UserData.ToString() with this tag to tell the two apart.
    /// </summary>
    private const string c_categoryTag="Category";
    /// <summary>
    /// Display name of the pattern for which c1FlexGrid1_SelChange forces the editor checkbox on
    /// and disables it.
    /// </summary>
    private const string c_blankReportName = "Blank Report";
    /// <summary>
    /// Template being modified in manage mode, taken from result property "Item"; it supplies the
    /// logo path and the item name and comments for later pages.
    /// </summary>
    private BAReportTemplateItem m_reportTemplate;
    /// <summary>
    /// Stack shared with other wizard pages; OnNext leaves it holding only this page.
    /// </summary>
    private Stack m_ParentPagesStack;
    private static string HintPattern = RMW.GetStr("IDS_SELECT_PATTERN_HINT_PATTERN", typeof(PatternSelectPage));

    /// <summary>
    /// Name supplied by the wizard; OnLoad selects it in the combo, or fills it with the first
    /// geolayer when it is null or empty.
    /// </summary>
    private string m_selectedDatasetName;
    /// <summary>
    /// Never null, because the setter maps null to ""; the getter overwrites it whenever the combo
    /// has a dataset selected.
    /// </summary>
    private string m_selectedBDS = "";
    /// <summary>
    /// Display name of the chosen pattern; OnLoad compares it with each pattern's DisplayName to
    /// restore the selection.
    /// </summary>
    private string m_selectedName;
    private C1.Win.C1FlexGrid.C1FlexGrid c1FlexGrid1;
    private System.Windows.Forms.CheckBox chkEditor;
    /// <summary>
    /// Raised while FillPatternsCtrl rebuilds the grid so that SelChange events fired by adding
    /// rows are ignored.
    /// </summary>
    private bool m_disableEvents = false;
    /// <summary>
    /// Grid rows refer to these patterns by position, so the list order must not change after the
    /// grid is filled.
    /// </summary>
    private PatternWizardUtilities.PatternItemCollection m_patterns;
    private System.Windows.Forms.GroupBox groupBox;
    private System.Windows.Forms.PictureBox bitmapPicBox;
    private System.Windows.Forms.Label desLabel;
    private System.Windows.Forms.Label lstlabel;
    private System.Windows.Forms.Label bdsLabel;
    private dalraRa.Controls.Controls.LayersComboboxCtrl cmbBDS;
    private System.ComponentModel.Container components = null;

    public PatternSelectPage()
    {
      Common.Utilities.InitUICulture();
      InitializeComponent();
      m_patterns = new PatternWizardUtilities.PatternItemCollection();
    }

    [WizardParamProperty(CustomName="ParentPages")]
    public Stack ParentPages
    {
      set { m_ParentPagesStack = value; }
      get { return m_ParentPagesStack; }
    }

    [WizardParamProperty(CustomName="ReturnToEditor")]
    public bool BackToEditor
    {
      get { return false; }
    }

    /// <summary>
    /// The setter stores the wizard's value for OnLoad, but the getter reads the live combo
    /// selection, so the two can differ before OnLoad runs.
    /// </summary>
    [WizardParamProperty]
    public string SelectedDatasetName
    {
      set { m_selectedDatasetName = value; }
      get { return cmbBDS.SelectedName; }
    }

    [WizardParamProperty]
    public string SelectedBDS
    {
      get
      {
        // The path is derived from the selected dataset whenever there is one; the stored value is
        // returned only when nothing is selected.
        if (cmbBDS.SelectedDataset != null)
          m_selectedBDS = GetBDSFileName(cmbBDS.SelectedDataset);

        return m_selectedBDS;
      }
      set
      {
        if (value == null )
        {
          m_selectedBDS = "";
          return;
        }
                
        m_selectedBDS = value; 
      }
    }

    [WizardParamProperty]
    public string SelectedPatternName
    {
      get { return m_selectedName;}
      set { m_selectedName = value; }
    }

    /// <summary>
    /// Reads and writes the checkbox directly, so the value survives only as long as the control's
    /// state.
    /// </summary>
    [WizardParamProperty(DefaultValue = true)]
    public bool UseEditor
    {
      get
      {
        return chkEditor.Checked;
      }
      set
      {
        chkEditor.Checked = value;
      }
    }

    #region Overrides
    public override bool OnLoad()
    {
      // Reset before base.OnLoad runs, so the matching loop below uses only the value
      // m_selectedName holds after that call.
      m_selectedName = null;

      bool result = base.OnLoad (); 
			
      // Restricts the combo to BDS entries before the application is set and the list is read.
      cmbBDS.Filter = (short)BAInterfaces.enumBALayersFilter.AsBDS;
      cmbBDS.Application = m_application;

      if ((m_selectedDatasetName == null) || ( "" == m_selectedDatasetName ))
      {
        // GeolayerOnly is added only to pick a default entry, and the subtraction below removes
        // the bit that was added just above.
        cmbBDS.Filter |= (short)BAInterfaces.enumBALayersFilter.GeolayerOnly;
        if (cmbBDS.ListCount > 0)
        {
          cmbBDS.SelectedIndex = 0;
          m_selectedDatasetName = cmbBDS.SelectedName;
        }
        cmbBDS.Filter -= (short)BAInterfaces.enumBALayersFilter.GeolayerOnly;
      }

      // A layer opened from the stored BDS path is added to the combo, so a file-based BDS can be
      // reselected; this is null when the path is empty or cannot be opened.
      ESRI.ArcGIS.Carto.ILayer layer = BDSLayerFromFileName(m_selectedBDS);
      if( layer != null )
      {
        cmbBDS.AddLayer(layer);
      }
      cmbBDS.SelectedName = m_selectedDatasetName;

      if (ManageBranch)
      { // clear pattern list
        // Manage mode shows no pattern list; Next then depends only on the dataset.
        c1FlexGrid1.Rows.Count = 0; 
      }
      else
      {
        LoadPatterns();

        int iSelect = -1; 
        for (int i = 0; i < m_patterns.Count; i++)
        {
          // No break, so the last pattern with a matching name wins.
          if( m_patterns[i].DisplayName == m_selectedName)
          {
            iSelect = i;
          }
        }

        //
        //select the specified row by default
        //
        if( iSelect >= 0 )
        { 
          for (int i = 0; i < c1FlexGrid1.Rows.Count; i++)
          {
            // "as int?" gives null for category rows, whose UserData is a string, so they never
            // match.
            int? index = c1FlexGrid1.Rows[i].UserData as int?;
            if (index == iSelect && index.HasValue)
            {
              c1FlexGrid1.Select(i, 0, true);
            }
          }
        }
        else if (c1FlexGrid1.Rows.Count > 1)
        { // to select first pattern
          // Row 0 is the first category row written by FillPatternsCtrl, so row 1 is the first
          // pattern.
          c1FlexGrid1.Select(1, 0, true);
        }
      }

      UpdateEnable();      
      return result;
    }

    public override bool OnBack()
    {
      // Refreshes the template so that WriteResults, which runs on leaving the page, can still
      // read its logo.
      if (ManageBranch)
        m_reportTemplate = GetResultProperty("Item") as BAReportTemplateItem;

      return base.OnBack ();
    }

    public override bool OnNext()
    {
      m_ParentPagesStack.Clear();
      m_ParentPagesStack.Push(this);

      if (ManageBranch)
      {
        // Manage mode cannot go on without a template to modify, so a missing or wrongly typed
        // "Item" throws.
        m_reportTemplate = GetResultProperty("Item") as BAReportTemplateItem;
        if (m_reportTemplate == null)
        {
          throw new BAException("Object of report template being modifying is null");
        }
      }

      return base.OnNext ();
    }

    /// <summary>
    /// Writes Selected_Pattern, Selected_BDS and Logo_Path, and clears the field and group choices
    /// when the editor will be used.
    /// </summary>
    protected override void WriteResults (ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
    {
      if (propertySet == null)
      {
        return;
      }

      if (ManageBranch)
      {
        if (!String.IsNullOrEmpty(m_selectedName))
        {
          // In manage mode the pattern is rebuilt from a folder under the patterns folder named
          // after m_selectedName; it is written only when that folder exists.
          string templateName = Path.Combine(Utilities.GetTemplatePatternsFolderName(), m_selectedName);
          if (Directory.Exists(templateName))
          {
            IBATemplatePatternItem p = BATemplatePatternItem.Create(templateName);
            propertySet.SetProperty("Selected_Pattern", p);
          }
        }
      }
      else
      {
        C1.Win.C1FlexGrid.CellRange selectedRange = c1FlexGrid1.Selection;
        //
        //Convert the selected row to the index of Pattern
        //
        if (selectedRange.TopRow >= 0)
        {
          C1.Win.C1FlexGrid.Row node = (C1.Win.C1FlexGrid.Row)c1FlexGrid1.Rows[c1FlexGrid1.Selection.TopRow];
          object userData = node.UserData;
          // Category rows are skipped, so Selected_Pattern is then left untouched.
          if (userData.ToString() != c_categoryTag)
          {
            int iPatt = (int)userData;
            propertySet.SetProperty("Selected_Pattern", m_patterns[iPatt]);
          }
        }
      }

      string sBDS = "";
      if(cmbBDS.SelectedDataset != null)
      {
        sBDS = GetBDSFileName(cmbBDS.SelectedDataset);
      }
  
      // Written even when no dataset is selected, as "".
      propertySet.SetProperty("Selected_BDS", sBDS);

      if (chkEditor.Checked)
      {
        // Using the editor resets any earlier field and group choices to null.
        propertySet.SetProperty("Selected_Fields", null);
        propertySet.SetProperty("Template_Groups", null);
      }

      // Logo_Path defaults to ""; in manage mode a non-empty logo file name is joined to the
      // template folder, for example folder "T" with "logo.png" gives "T\logo.png".
      propertySet.SetProperty("Logo_Path", "");
      if (ManageBranch)
      {
        if (m_reportTemplate != null)
        {
          string str = m_reportTemplate.Metadata.TemplateInfo.LogoFileName;
          if ("" != str)
          {
            str = Path.Combine(m_reportTemplate.Metadata.FolderPath, str);
            propertySet.SetProperty("Logo_Path", str);
          }
        }
      }
    }


    protected override void WriteWizardParams()
    {
      base.WriteWizardParams();

      // Passes the modified template's name, and its title as comments, to later wizard pages.
      if (this.ManageBranch && m_reportTemplate != null)
      {
        m_wizardParams.SetProperty("ItemName", m_reportTemplate.Name);
        m_wizardParams.SetProperty("ItemComments", m_reportTemplate.Metadata.TemplateInfo.Title);
      }
    }

    #endregion //Overrides

    #region LayerSelector events

    private void c1FlexGrid1_SelChange(object sender,EventArgs e)
    {
      if (m_disableEvents)
      {
        return;
      }

      C1.Win.C1FlexGrid.CellRange selectedRange = c1FlexGrid1.Selection;
      //
      //Convert the selected row to the index of Pattern
      //
      if (selectedRange.TopRow >= 0)
      {
        C1.Win.C1FlexGrid.Row node = (C1.Win.C1FlexGrid.Row)c1FlexGrid1.Rows[c1FlexGrid1.Selection.TopRow];
        object userData = node.UserData;
        // A pattern row updates the name, the editor checkbox, the preview and the Next button.
        if (userData.ToString() != c_categoryTag)
        {
          int iPatt = (int)userData;
          m_selectedName = m_patterns[iPatt].DisplayName;
          if ((string)m_selectedName == c_blankReportName)
          {
            // Blank Report requires the editor, so the checkbox is forced on and locked.
            chkEditor.Checked = true;
            chkEditor.Enabled = false;
          }
          else
          {
            chkEditor.Enabled = true;
          }
          DisplayPatternInfo(iPatt);
          UpdateEnable();
        }
        else
        {
          //select next if select category
          c1FlexGrid1.Select(node.Index + 1, 0, true);
        }
      }
    }

    private void cmbBDS_OnSelectedDatasetChanged(object sender, System.EventArgs e)
    {      
      // The dataset choice is half of what UpdateEnable checks.
      UpdateEnable();
    }

    #endregion  //LayerSelector events

    #region Supporting functions
    

    /// <summary>
    /// Opens a .bds file as a feature layer. For "dir\sales.bds", "dir" is opened as a BDS
    /// workspace and the class "sales.bds" is opened in it, giving a layer named "sales". Any
    /// exception, an empty path included, returns null.
    /// </summary>
    private ESRI.ArcGIS.Carto.ILayer BDSLayerFromFileName(string filename)
    {
      try
      {   
        string path = Path.GetDirectoryName(filename);
        string name = Path.GetFileNameWithoutExtension(filename);

        ESRI.ArcGIS.Geodatabase.IWorkspaceFactory workspaceFactory= new BDSLib.BDSWorkspaceFactoryClass();
        // The page's window handle is passed as an int for the workspace factory's window
        // parameter.
        ESRI.ArcGIS.Geodatabase.IFeatureWorkspace workspace = (ESRI.ArcGIS.Geodatabase.IFeatureWorkspace)workspaceFactory.OpenFromFile(path, this.Handle.ToInt32());
        if (workspace == null)
          return null;

        ESRI.ArcGIS.Geodatabase.IFeatureClass clazz = workspace.OpenFeatureClass(Path.GetFileName(filename));
        if (clazz == null)
          return null;

        ESRI.ArcGIS.Carto.IFeatureLayer layer = new ESRI.ArcGIS.Carto.FeatureLayerClass();
        layer.FeatureClass = clazz;
        layer.Name = name;

        return (ESRI.ArcGIS.Carto.ILayer)layer;
      }
      catch
      {
        return null;
      }
    }

    private void DisplayPatternInfo(int index)
    {
      // Load pattern preview

      if (m_patterns[index] is BASummaryTemplatePatternItem)
      {
        // Summary patterns show the localized hint formatted with their display name; other
        // patterns show their title.
        this.desLabel.Text = String.Format(HintPattern, m_patterns[index].DisplayName);
      }
      else
      {
        this.desLabel.Text = m_patterns[index].Title;
      }
            
      try
      {
        // Bitmap is a GDI handle stored as an int; any failure to turn it into an image shows a
        // blank 50x50 bitmap instead.
        Bitmap bitmap = Image.FromHbitmap(new IntPtr( m_patterns[index].Bitmap ));
        this.bitmapPicBox.Image = bitmap;
      }
      catch
      {
        this.bitmapPicBox.Image = new Bitmap(50, 50);
      }
    }

    private void LoadPatterns()
    {
      // Runs only once per page instance unless an earlier failure cleared the list.
      if (m_patterns.Count != 0)
        return;

      try
      {
        string sPatternsFolder = Utilities.GetTemplatePatternsFolderName();
        // Read before the repository loop, so a missing patterns folder aborts the whole load.
        string[] patterns = Directory.GetDirectories(sPatternsFolder);

        if (BARepository.Default.ReportTemplatesFolder is BAReportTemplatesFolder reportTemplatesFolder)
        {
          // get patterns from repository.
          foreach (ESRI.ArcGIS.Catalog.IGxObject obj in reportTemplatesFolder.Children)
          {
            if (obj is BAReportTemplateItem item)
            {
              // Only valid summary templates of the 2007 version are offered, and they are listed
              // before the folder patterns.
              if (item.IsValid
                && item.Metadata.TemplateInfo.Type == esriBAReportTemplateType.esriSummaryType
                && item.Metadata.TemplateInfo.Version == esriBAReportTemplateVersion.enumBAReportTemplateVersion2007)
              {
                BATemplatePatternItem p = BASummaryTemplatePatternItem.Create(item);
                m_patterns.Add(p);
              }
            }
          }
        }
        
        for (int pattIndex = 0; pattIndex < patterns.Length; pattIndex++)
        {
          try
          {
            // Folders that fail to load as patterns are skipped without a message.
            IBATemplatePatternItem p = BATemplatePatternItem.Create(patterns[pattIndex]);
            m_patterns.Add(p);
          }
          catch
          {
          }
        }

        FillPatternsCtrl();
      }
      catch (Exception e)
      {
        // On any other failure the list is emptied and the localized error is shown with the
        // exception text.
        m_patterns.Clear();
        Utilities.ShowMessage(this.Handle, RMW.GetStr("IDS_CANT_LOAD_TEMPLATE", this) + e.Message, 0);
      }
    }


    private void FillPatternsCtrl()
    {
      try
      {
        // Redraw and events are switched off for the rebuild and restored in finally, even if
        // adding rows throws.
        c1FlexGrid1.Redraw = false;
        m_disableEvents = true;

        //
        //Clear the Flex Control
        //
        C1.Win.C1FlexGrid.RowCollection nodes = c1FlexGrid1.Rows;
        C1.Win.C1FlexGrid.ColCollection cols = c1FlexGrid1.Cols;
        if (nodes.Count > 0)
        {
          nodes.RemoveRange(0, nodes.Count);
        }

        string sCategory = RMW.GetStr("IDS_DEFAULT_PATTERN_CATEGORY", this);
        Hashtable htRecentNodes = new Hashtable();

        // Fill patterns control
        int index = c1FlexGrid1.Cols["TemplateNameColumn"].Index;
        for (int i = 0; i < m_patterns.Count; i++)
        {
          string str = m_patterns[i].Title;
          IBATemplatePatternItem3 p3 = m_patterns[i] as IBATemplatePatternItem3;
          string category = p3.PatternCategory;
          // Patterns with no category, such as summary templates whose PatternCategory is null,
          // are grouped under "Standard Reports".
          if (category == null || category == string.Empty)
            category = "Standard Reports";
          
          //
          //Find the category 
          //
          C1.Win.C1FlexGrid.Node recentNode = null;
          try
          {
            recentNode = (C1.Win.C1FlexGrid.Node)htRecentNodes[category];
          }
          catch
          {
          }
          // A category row is created the first time its name appears and is then reused through
          // the hashtable.
          if (recentNode == null)
          {
            C1.Win.C1FlexGrid.Row row = c1FlexGrid1.Rows.Add();
            row[0] = category;
            row.UserData = c_categoryTag;
            row.IsNode = true;
            recentNode = row.Node;
            htRecentNodes.Add(category, recentNode);
          }

          //
          //Add the template into current category
          //
          C1.Win.C1FlexGrid.Node node = recentNode.AddNode(C1.Win.C1FlexGrid.NodeTypeEnum.LastSibling, null);
          C1.Win.C1FlexGrid.Row row2 = node.Row;
          // The pattern's position in m_patterns, so the pattern at position 2 gets UserData 2.
          row2.UserData = i;
          row2[index] = str;
        }
      }
      finally
      {
        c1FlexGrid1.Redraw = true;
        m_disableEvents = false;
      }
    }


    private string GetBDSFileName(ESRI.ArcGIS.Geodatabase.IDataset bds)
    {
      string result = "";
      
      // Is the dataset is feature layer?
      if(bds is ESRI.ArcGIS.Carto.IFeatureLayer)
      {
        // A feature layer is unwrapped to its feature class so that Workspace and Name belong to
        // the dataset.
        bds = ((ESRI.ArcGIS.Carto.IFeatureLayer) bds).FeatureClass as ESRI.ArcGIS.Geodatabase.IDataset;
      }


      // Workspace "data" and name "stores" give "data\stores"; the extension is then set to
      // ".bds", giving "data\stores.bds".
      result = Path.Combine(bds.Workspace.PathName,bds.Name);

      result = Path.ChangeExtension(result,".bds");
      
      return result;
    }

    private void UpdateEnable()
    {
      // In create mode, no selection or a category row disables Next; in manage mode only the
      // dataset is checked.
      bool bEnable = true;

      // Check pattern

      if (!ManageBranch)
      {
        // For create pattern mode only
        C1.Win.C1FlexGrid.CellRange selectedRange = c1FlexGrid1.Selection;
        { 
          if (selectedRange.TopRow >= 0)
          {
            C1.Win.C1FlexGrid.Row node = (C1.Win.C1FlexGrid.Row)c1FlexGrid1.Rows[c1FlexGrid1.Selection.TopRow];
            if (node.UserData.ToString() == c_categoryTag)
            {
              bEnable = false;
            }
          }
          else
          {
            bEnable = false;
          }
        }
      }
      // Check BDS

      if(cmbBDS.SelectedDataset != null && bEnable == true)
        Wizard.EnableNext(true);
      else 
        Wizard.EnableNext(false);
    }
    
    #endregion //Supporting functions
        
        
    #region Windows Form Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatternSelectPage));
        this.groupBox = new System.Windows.Forms.GroupBox();
        this.desLabel = new System.Windows.Forms.Label();
        this.bitmapPicBox = new System.Windows.Forms.PictureBox();
        this.lstlabel = new System.Windows.Forms.Label();
        this.cmbBDS = new dalraRa.Controls.Controls.LayersComboboxCtrl();
        this.bdsLabel = new System.Windows.Forms.Label();
        this.chkEditor = new System.Windows.Forms.CheckBox();
        this.c1FlexGrid1 = new C1.Win.C1FlexGrid.C1FlexGrid();
        this.groupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
        this.SuspendLayout();
        // 
        // groupBox
        // 
        this.groupBox.Controls.Add(this.desLabel);
        this.groupBox.Controls.Add(this.bitmapPicBox);
        this.groupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        resources.ApplyResources(this.groupBox, "groupBox");
        this.groupBox.Name = "groupBox";
        this.groupBox.TabStop = false;
        // 
        // desLabel
        // 
        resources.ApplyResources(this.desLabel, "desLabel");
        this.desLabel.Name = "desLabel";
        // 
        // bitmapPicBox
        // 
        resources.ApplyResources(this.bitmapPicBox, "bitmapPicBox");
        this.bitmapPicBox.Name = "bitmapPicBox";
        this.bitmapPicBox.TabStop = false;
        // 
        // lstlabel
        // 
        resources.ApplyResources(this.lstlabel, "lstlabel");
        this.lstlabel.Name = "lstlabel";
        // 
        // cmbBDS
        // 
        this.cmbBDS.BDSOnTop = false;
        this.cmbBDS.CanOpenFromFile = true;
        this.cmbBDS.DatasetType = ((dalraRa.Common.DatasetTypes)(1));
        this.cmbBDS.ExclusionItems = null;
        this.cmbBDS.ExpandGroupLayers = true;
        this.cmbBDS.FileType = 0;
        this.cmbBDS.Filter = 0;
        this.cmbBDS.HelpID = 0;
        this.cmbBDS.LayerComboName = null;
        resources.ApplyResources(this.cmbBDS, "cmbBDS");
        this.cmbBDS.Name = "cmbBDS";
        this.cmbBDS.NoneItemText = null;
        this.cmbBDS.SelectedIndex = -1;
        this.cmbBDS.SelectedPath = null;
        this.cmbBDS.ShowNoneValue = false;
        this.cmbBDS.OnSelectedDatasetChanged += new dalraRa.Controls.Controls.LayersComboboxCtrl.SelectedDatasetChanged(this.cmbBDS_OnSelectedDatasetChanged);
        // 
        // bdsLabel
        // 
        resources.ApplyResources(this.bdsLabel, "bdsLabel");
        this.bdsLabel.Name = "bdsLabel";
        // 
        // chkEditor
        // 
        resources.ApplyResources(this.chkEditor, "chkEditor");
        this.chkEditor.Name = "chkEditor";
        this.chkEditor.UseVisualStyleBackColor = true;
        // 
        // c1FlexGrid1
        // 
        this.c1FlexGrid1.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
        this.c1FlexGrid1.AllowEditing = false;
        this.c1FlexGrid1.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
        resources.ApplyResources(this.c1FlexGrid1, "c1FlexGrid1");
        this.c1FlexGrid1.ExtendLastCol = true;
        this.c1FlexGrid1.Name = "c1FlexGrid1";
        this.c1FlexGrid1.Rows.Count = 0;
        this.c1FlexGrid1.Rows.DefaultSize = 17;
        this.c1FlexGrid1.Rows.Fixed = 0;
        this.c1FlexGrid1.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
        this.c1FlexGrid1.StyleInfo = resources.GetString("c1FlexGrid1.StyleInfo");
        this.c1FlexGrid1.Tree.Column = 0;
        this.c1FlexGrid1.SelChange += new System.EventHandler(this.c1FlexGrid1_SelChange);
        // 
        // PatternSelectPage
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.c1FlexGrid1);
        this.Controls.Add(this.chkEditor);
        this.Controls.Add(this.bdsLabel);
        this.Controls.Add(this.cmbBDS);
        this.Controls.Add(this.lstlabel);
        this.Controls.Add(this.groupBox);
        this.Name = "PatternSelectPage";
        this.groupBox.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

  }

  /// <summary>
  /// Presents a repository summary report template as a pattern item; the template supplies the
  /// title and description, and preview.bmp in its folder supplies the preview.
  /// </summary>
  internal class BASummaryTemplatePatternItem : BATemplatePatternItem
  {
    const string previewImageFileName = "preview.bmp";

    BAReportTemplateItem item;
    /// <summary>
    /// Cached GDI handle, created on the first Bitmap read and released with DeleteObject in the
    /// finalizer.
    /// </summary>
    IntPtr bitmap = IntPtr.Zero;

    // Constructor
    private BASummaryTemplatePatternItem(string name, string baseName, string fullName) :
      base(name, baseName, fullName ) { }

    // destructor
    ~BASummaryTemplatePatternItem()
    {
      if (bitmap != IntPtr.Zero)
        Win32.DeleteObject(bitmap);
    }
   
    #region Interface implementation

    public override string Description
    {

      // Localized format string filled with the template's title.
      get { return String.Format(dalraRa.Common.RMW.GetStr("IDS_CUSTOMIZABLE", this), this.item.Metadata.TemplateInfo.Title); }
    }

    public override string Title
    {
      get{return this.item.Metadata.TemplateInfo.Title;}
    }

    public override int FieldsCount
    {
      // -1 is returned because the field count is not taken from the template.
      get{return -1;}
    }

    public override int Bitmap
    {
      get
      {
        if (bitmap == IntPtr.Zero)
        {
          // GetHbitmap makes a separate GDI bitmap, so the handle stays valid after bm is
          // disposed.
          using (Bitmap bm = new Bitmap(Path.Combine(this.FullPath, previewImageFileName)))
            bitmap = bm.GetHbitmap();
        }

        return ((IntPtr)bitmap).ToInt32();
      }
    }

    #endregion

    #region Class Overrides
    public override string PatternCategory
    {
      get
      {
        // Null sends these items to the default category in FillPatternsCtrl.
        return null;
      }
    }
    #endregion

    #region Class Factory

    static public BATemplatePatternItem Create(dalraRa.Repository.BAReportTemplateItem item)
    {
      // Name and baseName are both the last segment of the item's FullName; FullPath comes from
      // the item, which locates preview.bmp.
      string fullPath = item.FullName;
      string name = Path.GetFileName(fullPath);
      string baseName = name;

      BASummaryTemplatePatternItem pattern = new BASummaryTemplatePatternItem(name, baseName, fullPath){ FullPath = item.FullPath, item = item};

      return pattern;
    }



    #endregion
  }




}
