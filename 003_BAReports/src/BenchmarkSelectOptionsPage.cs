/*
 * Wizard page that turns benchmarking on or off and picks how the benchmark is formed: one named
 * trade area, an average or a median. ReadFromPropertySet restores the choice from stored
 * properties. OnLoad fills the trade-area list by querying each layer passed in the
 * "BenchmarkTACollections" result property. WriteResults stores the choice back as codes 1, 2 or
 * 3. The change handlers keep the combo enabled only while the trade-area option is both enabled
 * and checked. The preview checkbox mirrors the GenerateBenchmarkPreview wizard parameter and is
 * forced off when online data is used.
 */
using System;
using System.Windows.Forms;
using dalraRa.CommonPages;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using dalraRa.GpFunctions;

using System.Drawing;
using dalraRa.Common;
using dalraRa.CommonPages.Competition;
using dalraRa.CommonPages.Util;
using ESRI.ArcGIS.ArcMapUI;

namespace dalraRa.Reports
{
  [System.Runtime.InteropServices.GuidAttribute("8F4FB441-6694-4cd0-8B64-D7EA48A3A700")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class BenchmarkSelectOptionsPage : BaseDynamicTextImagePage
	{
	
    #region  class private members	

    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Trade area name read from "BenchmarkUseTradeArea"; OnLoad selects the combo item that
    /// matches it exactly.
    /// </summary>
    string m_nameBenchField;
    
    # region Controls     
    
    private CheckBox chbEnableBenchmarking;
    private ComboBox cmbTA;
    private RadioButton rbUseTA;
    private RadioButton rbUseAverage;
    private RadioButton rbUseMedian;
    private Label label1;
    private CheckBox m_checkBoxGeneratePreview;
    #endregion
    #endregion
    // Need to declare a param for each property
    // when generating report through this Report definition
    // The name of the property is the name of the wizard page class
    // followed by the . followed by the name of the parameter
    // BenchmarkSelectOptionsPage.GenerateBenchmarkPreview indicates
    // when benchmark is enableed - has non trivial meaning 
    #region Wizard Property
    public const string GenerateBenchmarkPreviewName = "GenerateBenchmarkPreview";
    bool _generatePreview;
    
    [Common.WizardParamPropertyAttribute(CustomName = GenerateBenchmarkPreviewName, DefaultValue = true)]
    public bool GenerateBenchmarkPreview
    {
      get
      {
        return _generatePreview;
      }
      set
      {
        _generatePreview = value;
        // The checkbox handler writes back into this property, but Checked raises CheckedChanged
        // only when its value changes, so the round trip ends here.
        m_checkBoxGeneratePreview.Checked = GenerateBenchmarkPreview;
      }
    }
    
    #endregion

    public BenchmarkSelectOptionsPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

    protected override void ReadFromPropertySet(IPropertySet propertySet)
    {
      int itemSelected = -1;
      bool enableBenchmarking = false;
      // The reads run in order inside one try, so if one property is missing or has the wrong
      // type, it and every later value keep these defaults: benchmarking off, code -1, empty name.
      m_nameBenchField = "";
      try
      {
        enableBenchmarking = (bool)propertySet.GetProperty("BenchmarkingEnable");
        itemSelected = (int)propertySet.GetProperty("BenchmarkUseWay");
        m_nameBenchField = (string)propertySet.GetProperty("BenchmarkUseTradeArea");
      }
      catch
      {  }
      chbEnableBenchmarking.Checked = enableBenchmarking;
      if (!enableBenchmarking)
        return;
      // Codes match WriteResults: 1 is a single trade area, 2 is the average and 3 is the median.
      // Any other code keeps the designer default, where rbUseTA is checked.
      switch (itemSelected)
      {
        case 1: rbUseTA.Checked = true; break;
        case 2: rbUseAverage.Checked = true; break;
        case 3: rbUseMedian.Checked = true; break;
        default:
          return;
      }
    }
    protected override void WriteToPropertySet(IPropertySet propertySet)
    {
      WriteResults(propertySet);
    }
    protected override void WriteResults(IPropertySet propertySet)
    {
      propertySet.SetProperty("BenchmarkingEnable", chbEnableBenchmarking.Checked);
      if (!chbEnableBenchmarking.Checked)
        return;
      // Stays -1 if no radio button is checked.
      int itemSelected = -1;
      if (rbUseTA.Checked == true)
      {
        itemSelected = 1;
        // The name is written only while the combo is usable, so an earlier stored name survives
        // when the list is empty or disabled.
        if (cmbTA.Enabled && cmbTA.Items.Count > 0)
          propertySet.SetProperty("BenchmarkUseTradeArea", cmbTA.Items[cmbTA.SelectedIndex].ToString());
      }
      if (rbUseAverage.Checked == true)
        itemSelected = 2;
      if (rbUseMedian.Checked == true)
        itemSelected = 3;
      propertySet.SetProperty("BenchmarkUseWay", itemSelected);
    }
    public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
    {
      base.Init(application, wizardParams, resultProperties);
      AssignHintsAndImagesToRadioButtons();
    }
		public override bool OnLoad()
		{
			bool toReturn =  base.OnLoad();
			bool onlineData = false;
      try
			{
			
				// The result property must hold TradeAreaData items; it is copied into a typed
				// array for indexed access.
				Array layers = (Array)GetResultProperty("BenchmarkTACollections");
				BenchmarkSelectTAImproved.TradeAreaData [] layersN= new BenchmarkSelectTAImproved.TradeAreaData[layers.Length];
				layers.CopyTo(layersN,0);
				cmbTA.Items.Clear();
				// Read before the loop, so if this property is missing, the outer catch applies
				// the fallback.
				onlineData = (bool)m_resultProperties.GetProperty("UseOnlineData");
				for(int i=0;i<layersN.Length;i++)
				{
					// A failure on one layer skips only that layer; names from the other layers
					// are still added.
					try
					{
						IFeatureClass fcIn = layersN[i].Layer.FeatureClass;
						string fieldIn = layersN[i].AreaID;
						int fieldInInt = fcIn.FindField(fieldIn);
						// Layers whose AreaID field is not in the feature class contribute no
						// names.
						if(fieldInInt < 0)
							continue;

						ISpatialFilter sf = new SpatialFilterClass();
						Common.Utilities.ApplySAGeometryFilter(sf, fcIn); // According to preference Clustering/Partial
						IFeatureCursor fc =  null;
						ICursor cc = null;
						// Only the ID field is fetched for each feature.
						sf.SubFields = fieldIn;
						IFeature fit = null;
						switch(layersN[i].UseSelectedOption)
						{
							case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSelected:
								ISelectionSet ss = layersN[i].SelectionSet;
								ss.Search(sf, false, out cc);
								fc = cc as IFeatureCursor;
								break;
							case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSingle:
								// Quotes are doubled for the SQL literal; for example, an ID of
								// O'Neil gives field='O''Neil'.
								sf.WhereClause = fieldIn +"='" + ("" + layersN[i].SingleFeatureID).Replace("'", "''") + "'";
								fc = fcIn.Search(sf, false);
								break;
							case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useAll:
								fc = fcIn.Search(sf, false);
								break;
						}

						while((fit=fc.NextFeature())!=null)
						{
							// Each feature's ID value is turned into a display name together with
							// its layer.
							string nameTA = GPBenchmarkReport.GetUniqueTAName(layersN[i].Layer, fit.get_Value(fieldInInt).ToString());
							cmbTA.Items.Add(nameTA);
						}
					}
					catch
					{}
				}
				// With no names, the trade-area option cannot be used. Average is chosen unless
				// median is already checked.
				if(cmbTA.Items.Count == 0)
				{
          if (!rbUseMedian.Checked)
            rbUseAverage.Checked = true;
					rbUseTA.Enabled = false;
				}
				else
				{
					rbUseTA.Enabled = this.chbEnableBenchmarking.Checked;
					int selected = this.cmbTA.FindStringExact(m_nameBenchField);
					// Falls back to the first item when the stored name is not in the list.
					cmbTA.SelectedIndex = selected < 0 ? 0 : selected;
				}
			}
			catch
			{
				// Any failure in reading the collections falls back to the average and disables
				// the trade-area choice.
				cmbTA.Enabled = false;
				rbUseAverage.Checked = true;
				rbUseTA.Enabled = false;
			}

      // The handler is called directly so that GenerateBenchmarkPreview is updated even when
      // Checked was already false and no event fires.
      if (onlineData)
      {
        this.m_checkBoxGeneratePreview.Checked = false;
        this.m_checkBoxGeneratePreview_CheckedChanged(this.m_checkBoxGeneratePreview,new EventArgs());
        m_checkBoxGeneratePreview.Enabled = false;
      }

			return toReturn;

		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkSelectOptionsPage));
      this.chbEnableBenchmarking = new System.Windows.Forms.CheckBox();
      this.cmbTA = new System.Windows.Forms.ComboBox();
      this.rbUseTA = new System.Windows.Forms.RadioButton();
      this.rbUseAverage = new System.Windows.Forms.RadioButton();
      this.rbUseMedian = new System.Windows.Forms.RadioButton();
      this.label1 = new System.Windows.Forms.Label();
      this.m_checkBoxGeneratePreview = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // chbEnableBenchmarking
      // 
      resources.ApplyResources(this.chbEnableBenchmarking, "chbEnableBenchmarking");
      this.chbEnableBenchmarking.Checked = true;
      this.chbEnableBenchmarking.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chbEnableBenchmarking.Name = "chbEnableBenchmarking";
      this.chbEnableBenchmarking.UseVisualStyleBackColor = true;
      this.chbEnableBenchmarking.CheckedChanged += new System.EventHandler(this.chbEnableBenchmarking_CheckedChanged);
      // 
      // cmbTA
      // 
      this.cmbTA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbTA.FormattingEnabled = true;
      resources.ApplyResources(this.cmbTA, "cmbTA");
      this.cmbTA.Name = "cmbTA";
      // 
      // rbUseTA
      // 
      resources.ApplyResources(this.rbUseTA, "rbUseTA");
      this.rbUseTA.Checked = true;
      this.rbUseTA.Name = "rbUseTA";
      this.rbUseTA.TabStop = true;
      this.rbUseTA.UseVisualStyleBackColor = true;
      this.rbUseTA.CheckedChanged += new System.EventHandler(this.rbUseTA_CheckedChanged);
      // 
      // rbUseAverage
      // 
      resources.ApplyResources(this.rbUseAverage, "rbUseAverage");
      this.rbUseAverage.Name = "rbUseAverage";
      this.rbUseAverage.TabStop = true;
      this.rbUseAverage.UseVisualStyleBackColor = true;
      // 
      // rbUseMedian
      // 
      resources.ApplyResources(this.rbUseMedian, "rbUseMedian");
      this.rbUseMedian.Name = "rbUseMedian";
      this.rbUseMedian.TabStop = true;
      this.rbUseMedian.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_checkBoxGeneratePreview
      // 
      resources.ApplyResources(this.m_checkBoxGeneratePreview, "m_checkBoxGeneratePreview");
      this.m_checkBoxGeneratePreview.Checked = true;
      this.m_checkBoxGeneratePreview.CheckState = System.Windows.Forms.CheckState.Checked;
      this.m_checkBoxGeneratePreview.Name = "m_checkBoxGeneratePreview";
      this.m_checkBoxGeneratePreview.UseVisualStyleBackColor = true;
      this.m_checkBoxGeneratePreview.CheckedChanged += new System.EventHandler(this.m_checkBoxGeneratePreview_CheckedChanged);
      // 
      // BenchmarkSelectOptionsPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_checkBoxGeneratePreview);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.rbUseTA);
      this.Controls.Add(this.rbUseMedian);
      this.Controls.Add(this.chbEnableBenchmarking);
      this.Controls.Add(this.rbUseAverage);
      this.Controls.Add(this.cmbTA);
      this.Name = "BenchmarkSelectOptionsPage";
      this.Controls.SetChildIndex(this.cmbTA, 0);
      this.Controls.SetChildIndex(this.rbUseAverage, 0);
      this.Controls.SetChildIndex(this.chbEnableBenchmarking, 0);
      this.Controls.SetChildIndex(this.rbUseMedian, 0);
      this.Controls.SetChildIndex(this.rbUseTA, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.m_checkBoxGeneratePreview, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Average and median follow the master checkbox. The trade-area option also needs at least
		/// one listed name, and the combo additionally needs that option checked.
		/// </summary>
		private void chbEnableBenchmarking_CheckedChanged(object sender, System.EventArgs e)
		{
			this.rbUseAverage.Enabled = chbEnableBenchmarking.Checked;
			this.rbUseMedian.Enabled = chbEnableBenchmarking.Checked;
			this.rbUseTA.Enabled = chbEnableBenchmarking.Checked && cmbTA.Items.Count > 0;
			this.cmbTA.Enabled = this.rbUseTA.Enabled && this.rbUseTA.Checked;
		}
		private void rbUseTA_CheckedChanged(object sender, System.EventArgs e)
		{
		
			// Keeps the combo usable only while the trade-area option is the active choice.
			this.cmbTA.Enabled = this.rbUseTA.Enabled && this.rbUseTA.Checked;
		}
		private void AssignHintsAndImagesToRadioButtons()
		{
			Bitmap imgToUse = dalraRa.Common.UtilitiesDesktop.GetWizardPageImage(this);
			// Falls back to a named embedded bitmap when the page has no image of its own.
			if(imgToUse == null)
				imgToUse = dalraRa.Common.UtilitiesDesktop.GetWizardPageImage(this, @"dalraRa.Analysis.res.Reports_Benchmark_Report.bmp");
			SubmitRadioButtonToImage(rbUseTA, "", RMW.GetStr("IDS_BENCHMARK_USE_TA_HINT", this), imgToUse);
			SubmitRadioButtonToImage(rbUseAverage, "", RMW.GetStr("IDS_BENCHMARK_AVG_HINT", this), imgToUse);
			SubmitRadioButtonToImage(rbUseMedian, "", RMW.GetStr("IDS_BENCHMARK_MED_HINT", this), imgToUse);
		} 

    private void m_checkBoxGeneratePreview_CheckedChanged(object sender, EventArgs e)
    {
      // Routes user changes through the property so the wizard parameter and the checkbox stay
      // equal.
      GenerateBenchmarkPreview = m_checkBoxGeneratePreview.Checked;
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
	}
}
