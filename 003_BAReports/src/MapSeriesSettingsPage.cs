/*
 * A wizard page that gathers the settings for a map series run. These are which boundary features
 * to use (all, the current selection, one chosen feature, or grouped by a field), whether to
 * create reports, and whether to export images with a format, folder and resolution. OnLoad needs
 * the layer and the stored settings to be assigned through the properties first. It pushes them
 * into the controls, fills the single-feature list from the layer and sets which controls are
 * enabled. After that, each control handler writes back into its field and calls
 * UpdateEnabledStatus, which also drives the wizard's Next and Finish buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing.Imaging;
using System.Collections;

using BAInterfaces;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;

using dalraRa.Controls;

using dalraRa.Common;
using dalraRa.CommonPages;
using dalraRa.ReportingRuntime;

namespace dalraRa.Reports
{
  [ComVisible(true)]
  [Guid("684743bf-571a-45c7-bcad-ad44bfcdec4c")]
	public class MapSeriesSettingsPage : BaseStaticTextImagePage
	{
    /// <summary>
    /// The ways of choosing boundaries. OnLoad maps each value to one radio button, and each radio
    /// handler maps back.
    /// </summary>
    public enum BoundarySelectionOptions
    {
      bsoAllFeatures,
      bsoSelectedFeatures,
      bsoPolygonalFeature,
      bsoGroupByField
    }
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.RadioButton optUseAllFeatures;
    private System.Windows.Forms.RadioButton optUseSelectedFeature;
    private System.Windows.Forms.RadioButton optSelectByID;
    private System.Windows.Forms.ComboBox polygonalFeatureCombo;
    private System.Windows.Forms.RadioButton optGroupByField;
    private dalraRa.Controls.GPControls.TVCombobox tvComboField;
    private System.Windows.Forms.CheckBox cbCreateReports;
    private System.Windows.Forms.CheckBox cbExportToImageFiles;
    private System.Windows.Forms.TextBox tbImageFilesFolder;
    private System.Windows.Forms.Button btnOutputFolder;
    private System.Windows.Forms.FolderBrowserDialog OutputFolderDialog;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cmbImageFormat;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.NumericUpDown resolutionUpDown;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public MapSeriesSettingsPage()
    {
      //
      // Required for Windows Form Designer support
      //
      Utilities.InitUICulture();
      InitializeComponent();

      // Each item's name is the upper-cased ImageFormat name, such as "JPEG", which matches the
      // ImageFilesFormat default. OnLoad and the resolution table both key on these names.
      cmbImageFormat.Items.Add(new ListItem(ImageFormat.Jpeg.ToString().ToUpper(), 0));
      cmbImageFormat.Items.Add(new ListItem(ImageFormat.Bmp.ToString().ToUpper(), 0));
      cmbImageFormat.Items.Add(new ListItem(ImageFormat.Gif.ToString().ToUpper(), 0));
      cmbImageFormat.Items.Add(new ListItem(ImageFormat.Emf.ToString().ToUpper(), 0));
      cmbImageFormat.Items.Add(new ListItem(ImageFormat.Png.ToString().ToUpper(), 0));
      cmbImageFormat.Items.Add(new ListItem(ImageFormat.Tiff.ToString().ToUpper(), 0));
      cmbImageFormat.ValueMember = "Name";
      cmbImageFormat.DisplayMember = "Name";

      // Items show "OID: title" text and keep the feature OID as Value, which SingleFeatureOID
      // reads back.
      polygonalFeatureCombo.ValueMember = "Value";
      polygonalFeatureCombo.DisplayMember = "Name";

      Image = new Bitmap(GetType().Assembly.GetManifestResourceStream("dalraRa.Reports.res.Reports_Map_Layout_Report_Series.bmp"));
    }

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
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapSeriesSettingsPage));
      this.tbImageFilesFolder = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.cmbImageFormat = new System.Windows.Forms.ComboBox();
      this.cbCreateReports = new System.Windows.Forms.CheckBox();
      this.optUseAllFeatures = new System.Windows.Forms.RadioButton();
      this.polygonalFeatureCombo = new System.Windows.Forms.ComboBox();
      this.optSelectByID = new System.Windows.Forms.RadioButton();
      this.optUseSelectedFeature = new System.Windows.Forms.RadioButton();
      this.cbExportToImageFiles = new System.Windows.Forms.CheckBox();
      this.btnOutputFolder = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.OutputFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.optGroupByField = new System.Windows.Forms.RadioButton();
      this.tvComboField = new dalraRa.Controls.GPControls.TVCombobox();
      this.label2 = new System.Windows.Forms.Label();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.resolutionUpDown = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.resolutionUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // hintLabel
      // 
      resources.ApplyResources(this.hintLabel, "hintLabel");
      // 
      // tbImageFilesFolder
      // 
      resources.ApplyResources(this.tbImageFilesFolder, "tbImageFilesFolder");
      this.tbImageFilesFolder.Name = "tbImageFilesFolder";
      this.tbImageFilesFolder.TextChanged += new System.EventHandler(this.tbImageFilesFolder_TextChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // cmbImageFormat
      // 
      this.cmbImageFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.cmbImageFormat, "cmbImageFormat");
      this.cmbImageFormat.Name = "cmbImageFormat";
      this.cmbImageFormat.SelectedIndexChanged += new System.EventHandler(this.cmbImageFormat_SelectionChanged);
      // 
      // cbCreateReports
      // 
      resources.ApplyResources(this.cbCreateReports, "cbCreateReports");
      this.cbCreateReports.Name = "cbCreateReports";
      this.cbCreateReports.CheckedChanged += new System.EventHandler(this.cbCreateReports_CheckedChanged);
      // 
      // optUseAllFeatures
      // 
      resources.ApplyResources(this.optUseAllFeatures, "optUseAllFeatures");
      this.optUseAllFeatures.Checked = true;
      this.optUseAllFeatures.Name = "optUseAllFeatures";
      this.optUseAllFeatures.TabStop = true;
      this.optUseAllFeatures.UseVisualStyleBackColor = true;
      this.optUseAllFeatures.CheckedChanged += new System.EventHandler(this.optUseAllFeatures_CheckedChanged);
      // 
      // polygonalFeatureCombo
      // 
      this.polygonalFeatureCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.polygonalFeatureCombo, "polygonalFeatureCombo");
      this.polygonalFeatureCombo.Name = "polygonalFeatureCombo";
      // 
      // optSelectByID
      // 
      resources.ApplyResources(this.optSelectByID, "optSelectByID");
      this.optSelectByID.Name = "optSelectByID";
      this.optSelectByID.CheckedChanged += new System.EventHandler(this.optSelectByID_CheckedChanged);
      // 
      // optUseSelectedFeature
      // 
      resources.ApplyResources(this.optUseSelectedFeature, "optUseSelectedFeature");
      this.optUseSelectedFeature.Name = "optUseSelectedFeature";
      this.optUseSelectedFeature.CheckedChanged += new System.EventHandler(this.optUseSelectedFeature_CheckedChanged);
      // 
      // cbExportToImageFiles
      // 
      resources.ApplyResources(this.cbExportToImageFiles, "cbExportToImageFiles");
      this.cbExportToImageFiles.Name = "cbExportToImageFiles";
      this.cbExportToImageFiles.CheckedChanged += new System.EventHandler(this.cbExportToImageFiles_CheckedChanged);
      // 
      // btnOutputFolder
      // 
      resources.ApplyResources(this.btnOutputFolder, "btnOutputFolder");
      this.btnOutputFolder.Name = "btnOutputFolder";
      this.btnOutputFolder.Click += new System.EventHandler(this.btnOutputFolder_Click);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // optGroupByField
      // 
      resources.ApplyResources(this.optGroupByField, "optGroupByField");
      this.optGroupByField.Name = "optGroupByField";
      this.optGroupByField.CheckedChanged += new System.EventHandler(this.optGroupByField_CheckedChanged);
      // 
      // tvComboField
      // 
      resources.ApplyResources(this.tvComboField, "tvComboField");
      this.tvComboField.Fields = null;
      this.tvComboField.FieldsFilter = BAInterfaces.tvComboBoxFieldsFilters.LongField;
      this.tvComboField.Name = "tvComboField";
      this.tvComboField.NoneFieldPresent = false;
      this.tvComboField.SelectedFieldName = "";
      this.tvComboField.SelectedIndex = -1;
      this.tvComboField.SelectedName = "";
      this.tvComboField.ShowBDSSummarizations = false;
      this.tvComboField.ShowSummarizations = false;
      this.tvComboField.Variables = null;
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // resolutionUpDown
      // 
      resources.ApplyResources(this.resolutionUpDown, "resolutionUpDown");
      this.resolutionUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
      this.resolutionUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.resolutionUpDown.Name = "resolutionUpDown";
      this.resolutionUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.resolutionUpDown.ValueChanged += new System.EventHandler(this.resolutionUpDown_ValueChanged);
      // 
      // MapSeriesSettingsPage
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.resolutionUpDown);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.btnOutputFolder);
      this.Controls.Add(this.tvComboField);
      this.Controls.Add(this.optGroupByField);
      this.Controls.Add(this.cbExportToImageFiles);
      this.Controls.Add(this.optUseAllFeatures);
      this.Controls.Add(this.cbCreateReports);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.polygonalFeatureCombo);
      this.Controls.Add(this.optSelectByID);
      this.Controls.Add(this.optUseSelectedFeature);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.tbImageFilesFolder);
      this.Controls.Add(this.cmbImageFormat);
      this.Name = "MapSeriesSettingsPage";
      this.Controls.SetChildIndex(this.cmbImageFormat, 0);
      this.Controls.SetChildIndex(this.tbImageFilesFolder, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.optUseSelectedFeature, 0);
      this.Controls.SetChildIndex(this.optSelectByID, 0);
      this.Controls.SetChildIndex(this.polygonalFeatureCombo, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.cbCreateReports, 0);
      this.Controls.SetChildIndex(this.optUseAllFeatures, 0);
      this.Controls.SetChildIndex(this.cbExportToImageFiles, 0);
      this.Controls.SetChildIndex(this.optGroupByField, 0);
      this.Controls.SetChildIndex(this.tvComboField, 0);
      this.Controls.SetChildIndex(this.btnOutputFolder, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.resolutionUpDown, 0);
      ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.resolutionUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
		#endregion
    /// <summary>
    /// Backs BoundarySelectionWay; OnLoad reads it, and the radio handlers keep it in step with the
    /// checked button.
    /// </summary>
    MapSeriesSettingsPage.BoundarySelectionOptions m_boundarySelectionWay;
    IFeatureLayer m_featureLayer;
    string m_titleFieldName;
    /// <summary>
    /// Written only by the SingleFeatureOID setter and used by RefillPolygonalFeaturesCombo to
    /// preselect that feature.
    /// </summary>
    int m_singleFeatureOID;
    string m_groupFieldName;

    bool m_createReport;
    bool m_exportToImageFiles;
    string m_imageFilesFolder;
    string m_imageFormat;
    double m_imageFormatResolution;

    /// <summary>
    /// Maps a format name to its resolution. OnLoad seeds it with each format's default, and user
    /// edits replace the entry for the current format, so switching formats brings back the value
    /// last used for each one.
    /// </summary>
    Hashtable m_imageFormat2Resolution = new Hashtable();
    [ResultProperty(LinkedTo="FeaturesToUse")]
    [WizardParamProperty(DefaultValue=BoundarySelectionOptions.bsoAllFeatures)]
    public BoundarySelectionOptions BoundarySelectionWay
    {
      get { return m_boundarySelectionWay; }
      set { m_boundarySelectionWay = value; }
    }

  	/// <summary>
  	/// The getter reads the live combo selection, not the stored field, and returns -1 when nothing
  	/// is selected.
  	/// </summary>
  	[ResultProperty(LinkedTo="FeatureOID")]
    [WizardParamProperty]
    public int SingleFeatureOID
    {
      get 
      {
        int index = polygonalFeatureCombo.SelectedIndex;
        if (index<0)
          return -1; //No selected/default index
        else
          return ((ListItem)polygonalFeatureCombo.Items[index]).Value; 
      }
      set { m_singleFeatureOID = value; }
    }

    /// <summary>
    /// The getter returns null when no field is selected in the field combo.
    /// </summary>
    [ResultProperty(LinkedTo="FieldName")]
    [WizardParamProperty]
    public string GroupByFieldName
    {
      get 
      {
        int index = tvComboField.SelectedIndex;
        if (index<0)
          return null;
        else
          return tvComboField.SelectedName;
      }
      set { m_groupFieldName = value; }
    }

		[WizardParamProperty]
    public IFeatureLayer FeatureLayer
    {
      get { return m_featureLayer; }
	  // The assigned value is not used; the layer is taken from the result property named
	  // BoundaryLayer.
	  set { m_featureLayer = GetResultProperty("BoundaryLayer") as IFeatureLayer; }
    }
		[WizardParamProperty]
    public string TitleFieldName
    {
      get { return m_titleFieldName; }
	  // The assigned value is not used; the name is taken from the result property named
	  // IdFieldName.
	  set { m_titleFieldName = GetResultProperty("IdFieldName") as string; }
    }

    [ResultProperty(LinkedTo="CreateReports")]
    [WizardParamProperty(DefaultValue=true)]
    public bool CreateReport
    {
      get { return m_createReport; }
      set { m_createReport = value; }
    }

    [WizardParamProperty(DefaultValue=false)]
    [ResultProperty(LinkedTo="ExportToImages")]
    public bool ExportToImageFiles
    {
      get { return m_exportToImageFiles; }
      set { m_exportToImageFiles = value; }
    }

    [WizardParamProperty(DefaultValue="JPEG")]
    [ResultProperty(LinkedTo="ImageFormat")]
    public string ImageFilesFormat
    {
      get { return m_imageFormat; }
      set { m_imageFormat = value; }
    }
    /// <summary>
    /// A value of zero tells OnLoad to use the default resolution of the chosen format.
    /// </summary>
    [ResultProperty(LinkedTo="ImageFormatResolution")]
    public double ImageFormatResolution
    {
      get { return m_imageFormatResolution; }
      set { m_imageFormatResolution = value; }
    }

    [WizardParamProperty(DefaultValue="")]
    [ResultProperty(LinkedTo="ImagesFolder")]
    public string ImageFilesFolder
    {
      get { return m_imageFilesFolder; }
      set { m_imageFilesFolder = value; }
    }


    public override bool OnLoad()
    {
      bool retval = base.OnLoad();

      // Any value not listed falls through to the all-features button.
      switch (m_boundarySelectionWay)
      {
        case BoundarySelectionOptions.bsoAllFeatures:
        default:
          optUseAllFeatures.Checked = true;
          break;
        
        case BoundarySelectionOptions.bsoSelectedFeatures:
          optUseSelectedFeature.Checked = true;
          break;

        case BoundarySelectionOptions.bsoPolygonalFeature:
          optSelectByID.Checked = true;
          break;
        case BoundarySelectionOptions.bsoGroupByField:
          optGroupByField.Checked = true;
          break;
      }

      cbCreateReports.Checked = m_createReport;
      cbExportToImageFiles.Checked = m_exportToImageFiles;
      tbImageFilesFolder.Text = m_imageFilesFolder;
      // Searches backward for the stored format name, and ends at index 0 when nothing matches.
      // For example, "PNG" stops at index 4, while null selects the first item, JPEG. The
      // selection change fires cmbImageFormat_SelectionChanged, which sets m_imageFormat to the
      // selected name. The resolution table is still empty at that point, so the resolution is
      // left alone.
      int selectedIdx = cmbImageFormat.Items.Count;
      while(selectedIdx > 0)
      {
        selectedIdx--;
        if (m_imageFormat == ((ListItem)(cmbImageFormat.Items[selectedIdx])).Name) break;
      }
      cmbImageFormat.SelectedIndex = selectedIdx;
      // A missing group field, or one not in the layer's feature class, falls back to the layer's
      // StoreIDField. This line dereferences m_featureLayer, so the layer must already be set.
      if (m_groupFieldName == null || m_featureLayer.FeatureClass.FindField(m_groupFieldName) == -1)
      {
        MetadataValues mdv = new MetadataValues(m_featureLayer);
        m_groupFieldName = mdv.StoreIDField;
      }
      tvComboField.Fields = m_featureLayer as ITableFields;
      tvComboField.SelectedName = m_groupFieldName;

      // Must run before UpdateEnabledStatus, whose result depends on how many features the combo
      // holds.
      RefillPolygonalFeaturesCombo(m_featureLayer, m_titleFieldName);
      UpdateEnabledStatus();

      foreach (ListItem itm in cmbImageFormat.Items)
      {
        string fn = itm.Name;
        m_imageFormat2Resolution[fn] = ReportFrameworkUtilities.GetFormatResolution(fn);
      }
      if (!string.IsNullOrEmpty(m_imageFormat))
      {
        // A nonzero stored resolution overrides the default for the current format; zero takes the
        // default. Setting the up-down value fires its handler, which writes the same number back
        // into the table.
        if (m_imageFormatResolution != 0d)
          m_imageFormat2Resolution[m_imageFormat] = m_imageFormatResolution;
        else
          m_imageFormatResolution = (double)m_imageFormat2Resolution[m_imageFormat];
        resolutionUpDown.Value = (decimal)m_imageFormatResolution;
      }
      return retval;
    }

    private void RefillPolygonalFeaturesCombo(IFeatureLayer fl, string displayFieldName)
    {
      // Lists up to 1000 features of the layer. It then resets options that cannot apply and
      // preselects the stored OID.
      polygonalFeatureCombo.Items.Clear();

      IFeatureClass fc = fl.FeatureClass;
      if (fc!=null)
      {
        string oidFieldName = fc.OIDFieldName;
        int oidFieldIndex = fc.Fields.FindField(oidFieldName);
        int displayFieldIndex = fc.Fields.FindField(displayFieldName);

        string subFields = oidFieldName;
        // Requests only the OID field, plus the display field when it exists and is not the OID
        // field itself.
        if (displayFieldIndex!=-1 && displayFieldName!=oidFieldName)
          subFields += "," + displayFieldName;

        IQueryFilter filter = new QueryFilterClass();
        filter.SubFields = subFields;
        // The cursor is a recycling one, so each feature's values are read before the next call to
        // NextFeature.
        IFeatureCursor featureCursorAll = fc.Search(filter, true);

        for (int i=0; i<1000; i++)
        {
          IFeature featureX = featureCursorAll.NextFeature();
          if (featureX==null)
            break;

          int oidX = (int)featureX.get_Value(oidFieldIndex);
          string strX = oidX.ToString();
          // For example, OID 12 with title "North" gives the text "12: North"; without a usable
          // title field it is just "12".
          if (displayFieldIndex != -1 && displayFieldIndex!=oidFieldIndex)
            strX += ": " + featureX.get_Value(displayFieldIndex);

          polygonalFeatureCombo.Items.Add(new ListItem(strX, oidX));
        }
      }

      // With no features there is nothing to pick, so all features is forced, and the return skips
      // preselection.
      if (polygonalFeatureCombo.Items.Count==0)
      {
        optUseAllFeatures.Checked = true;
        return;
      }

      // Falls back to all features when the layer has no current selection.
      if (optUseSelectedFeature.Checked)
      {
        IFeatureSelection fs = m_featureLayer as IFeatureSelection;
        if (fs==null || fs.SelectionSet==null || fs.SelectionSet.Count<1)
          optUseAllFeatures.Checked = true;
      }

      // Backward search for m_singleFeatureOID; when no item matches, it ends at index 0, the
      // first feature.
      int selectedIdx = polygonalFeatureCombo.Items.Count;
      while(selectedIdx>0)
      {
        selectedIdx--;
        if (((ListItem)polygonalFeatureCombo.Items[selectedIdx]).Value==m_singleFeatureOID)
          break;
      }

      polygonalFeatureCombo.SelectedIndex = selectedIdx;

    }

    /// <summary>
    /// Without listed features, only the all-features option stays usable. Otherwise the
    /// selected-feature option needs a nonempty layer selection, and each combo follows its radio
    /// button.
    /// </summary>
    private void UpdateEnabledStatus()
    {
      if (polygonalFeatureCombo.Items.Count!=0)
      {
        IFeatureSelection fs = m_featureLayer as IFeatureSelection;
        optUseSelectedFeature.Enabled = fs!=null && fs.SelectionSet!=null && fs.SelectionSet.Count>0;
        optSelectByID.Enabled = true;
        polygonalFeatureCombo.Enabled = optSelectByID.Checked;
        optGroupByField.Enabled = true;
        tvComboField.Enabled = optGroupByField.Checked;
      }
      else
      {
        optUseSelectedFeature.Enabled = false;
        optSelectByID.Enabled = false;
        polygonalFeatureCombo.Enabled = false;
        optGroupByField.Enabled = false;
        tvComboField.Enabled = false;
      }

      tbImageFilesFolder.Enabled = cbExportToImageFiles.Checked;
      btnOutputFolder.Enabled = cbExportToImageFiles.Checked;
      cmbImageFormat.Enabled = cbExportToImageFiles.Checked;
      resolutionUpDown.Enabled = cbExportToImageFiles.Checked;
      // A folder counts as valid only when it is not empty and has a root. For example, "C:\out"
      // has the root "C:\" and passes, while the relative "out" has an empty root and fails. Any
      // exception from Path leaves it false.
      bool flagIsCorrectFolderName = false;
      try
      {
        if (m_imageFilesFolder != "" && Path.GetPathRoot(m_imageFilesFolder).Length > 0)
          flagIsCorrectFolderName = true;
      }
      catch{}
      // Because && binds tighter than ||, Next is enabled when creating reports without export, or
      // when exporting to a valid folder. Finish is enabled only when no reports are created.
      Wizard.EnableNext(cbCreateReports.Checked && !cbExportToImageFiles.Checked || cbExportToImageFiles.Checked && flagIsCorrectFolderName);
      Wizard.EnableFinish(!cbCreateReports.Checked);
    }

    /// <summary>
    /// CheckedChanged fires for the button losing its check as well, so only the newly checked
    /// button records the choice.
    /// </summary>
    private void optUseAllFeatures_CheckedChanged(object sender, EventArgs e)
    {
      if (!optUseAllFeatures.Checked)
        return;

      m_boundarySelectionWay = MapSeriesSettingsPage.BoundarySelectionOptions.bsoAllFeatures;
      UpdateEnabledStatus();
    }

    private void optUseSelectedFeature_CheckedChanged(object sender, EventArgs e)
    {
      if (!optUseSelectedFeature.Checked)
        return;

      m_boundarySelectionWay = MapSeriesSettingsPage.BoundarySelectionOptions.bsoSelectedFeatures;
      UpdateEnabledStatus();
    }

    private void optSelectByID_CheckedChanged(object sender, EventArgs e)
    {
      if (!optSelectByID.Checked)
        return;

      m_boundarySelectionWay = MapSeriesSettingsPage.BoundarySelectionOptions.bsoPolygonalFeature;
      UpdateEnabledStatus();
    }

    private void optGroupByField_CheckedChanged(object sender, EventArgs e)
    {
      if (!optGroupByField.Checked)
        return;
      m_boundarySelectionWay = MapSeriesSettingsPage.BoundarySelectionOptions.bsoGroupByField;
      UpdateEnabledStatus();
    }

    /// <summary>
    /// Each checkbox or text handler copies the control into its field, then recomputes the enabled
    /// state and the wizard buttons.
    /// </summary>
    private void cbCreateReports_CheckedChanged(object sender, EventArgs e)
    {
      m_createReport = cbCreateReports.Checked;
      UpdateEnabledStatus();
    }

    private void cbExportToImageFiles_CheckedChanged(object sender, EventArgs e)
    {
      m_exportToImageFiles = cbExportToImageFiles.Checked;
      UpdateEnabledStatus();
    }

    private void tbImageFilesFolder_TextChanged(object sender, EventArgs e)
    {
      m_imageFilesFolder = tbImageFilesFolder.Text;
      UpdateEnabledStatus();
    }

    /// <summary>
    /// Starts the dialog at the current folder when one is typed. The text box takes SelectedPath
    /// whatever the dialog result, and its TextChanged handler then updates the field.
    /// </summary>
    private void btnOutputFolder_Click(object sender, EventArgs e)
    {
      if (tbImageFilesFolder.Text != "")
      {
        OutputFolderDialog.SelectedPath = tbImageFilesFolder.Text;
      }
      OutputFolderDialog.ShowDialog();
      tbImageFilesFolder.Text = OutputFolderDialog.SelectedPath;
    }

    /// <summary>
    /// Brings back the remembered resolution for the newly chosen format. The Value assignment
    /// triggers resolutionUpDown_ValueChanged, which stores the same number again.
    /// </summary>
    private void cmbImageFormat_SelectionChanged(object sender, EventArgs e)
    {
      m_imageFormat = ((ListItem)cmbImageFormat.SelectedItem).Name;
      if (m_imageFormat2Resolution.ContainsKey(m_imageFormat))
      {
        m_imageFormatResolution = (double)m_imageFormat2Resolution[m_imageFormat];
        resolutionUpDown.Value = (decimal)m_imageFormatResolution;
      }
    }

    /// <summary>
    /// Records the resolution under the current format, so switching formats and back restores it.
    /// </summary>
    private void resolutionUpDown_ValueChanged(object sender, EventArgs e)
    {
      m_imageFormatResolution = (double)resolutionUpDown.Value;
      m_imageFormat2Resolution[m_imageFormat] = m_imageFormatResolution;
    }
  }
}
