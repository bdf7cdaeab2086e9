/*
 * Provides a wizard page where the user chooses whether a run produces a report, a saved analysis
 * or trade area item, or both, and sets their names, title, and export, print and open actions.
 * ReadFromPropertySet loads stored step values into fields, and OnLoad pushes them into the
 * controls. UpdateVariables gathers the controls back when WriteToPropertySet saves them, and
 * WriteResults then reads those fields. Wizard parameters pass through the property setters, after
 * which ReadWizardParams fills printer settings from global properties and picks the data layer
 * from the focus map. Each checkbox or text change funnels into UpdateControls, which sets enable
 * states, error marks and whether Next is allowed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using dalraRa.Common;
using dalraRa.Controls.Controls;
using dalraRa.ReportingRuntime;
using System.Runtime.InteropServices;
using System.Globalization;
using BAInterfaces;

namespace dalraRa.Reports
{
	/// <summary>
	/// Exposed to COM under a fixed GUID; the page's state lives partly in its controls
	/// (checkboxes, title text) and partly in the m_ fields, which UpdateVariables brings into step
	/// with the controls.
	/// </summary>
	[ComVisible(true), Guid("19DCE7D0-CBFF-4c4e-BA90-351E2EB27336")]
	public class OutputPage : BaseWizardPage
	{
		private System.Windows.Forms.CheckBox cbReport;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbReportName;
		private System.Windows.Forms.TextBox tbReportTitle;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbAnalysisName;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox cbAnalysis;
		private System.Windows.Forms.CheckBox chbExportReport;
		private System.Windows.Forms.Button btnOptions;
		private System.Windows.Forms.CheckBox chbPrintReport;
		private System.Windows.Forms.CheckBox chbOpenReport;
		private System.Windows.Forms.GroupBox gbReport;
		private System.Windows.Forms.GroupBox gbAnalysis;
		private System.Windows.Forms.CheckBox chkUseTitle;
		protected BACommentsEdit tbAnalysisComments;
		private System.Windows.Forms.ComboBox cbExportFormat;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Saved choices from ReadFromPropertySet; OnLoad copies them to the controls and
		/// UpdateVariables copies the controls back, so between those calls they may lag what is
		/// shown.
		/// </summary>
		private bool m_createReport = false;
		private string m_reportName = string.Empty;
		/// <summary>
		/// Custom title the user typed; empty means the title follows the report name, so name
		/// edits are copied into the title box.
		/// </summary>
		private string m_reportTitle = string.Empty;
		private bool m_createAnalysis = false;
		private string m_analysisName = string.Empty;
		private string m_analysisComments = string.Empty;

		private string m_BDSLayerName; 
		private string m_BDSLayerPath;
		private string m_ExportPath;
		/// <summary>
		/// Position in the supported-format list; -1 only arrives as the wizard default and makes
		/// the setter read the global ExportFormat instead.
		/// </summary>
		private int m_ExportFormat;
		private string m_PrinterName;
		private bool m_CollateCopies;
		private int m_NumOfCopies;
		private IFeatureLayer m_BDSLayer;

		/// <summary>
		/// Set while OpenReport is assigned so chbOpenReport_CheckedChanged skips UpdateControls.
		/// </summary>
		private bool m_Initializing;

		private bool m_supressOptions = false;

		private OutputTypeEnum m_outputType = OutputTypeEnum.Analysis;
		/// <summary>
		/// Setting either possibility to Necessary through its property forces the other to
		/// Necessary as well.
		/// </summary>
		private GroupPosibilityEnum m_DatasetPossibility = GroupPosibilityEnum.NotNecessary;
		private GroupPosibilityEnum m_ReportPossibility = GroupPosibilityEnum.NotNecessary;

		/// <summary>
		/// Raised while code writes tbReportTitle.Text so tbReportTitle_TextChanged does not treat
		/// the change as a user edit and overwrite m_reportTitle.
		/// </summary>
		private bool m_cancelEvents = false;

		[WizardParamProperty(DefaultValue = false)]
		public bool UseTitle
		{
			get
			{
				return chkUseTitle.Checked;
			}
			set
			{
				chkUseTitle.Checked = value;
			}
		}

		/// <summary>
		/// Reads and writes the text box directly; UpdateControls empties the box whenever it is
		/// disabled, so it keeps a value only while both the report and use-title boxes are
		/// checked.
		/// </summary>
		[WizardParamProperty(DefaultValue = "")]
		public string ReportTitle
		{
			get
			{
				return(tbReportTitle.Text);
			}
			set
			{
				tbReportTitle.Text=value;
			}
		}

		public OutputPage()
		{
      // Called ahead of InitializeComponent, whose ApplyResources calls read localized resources.
      Utilities.InitUICulture();
      
			InitializeComponent();

			if(cbExportFormat.Items.Count>0)
				cbExportFormat.Items.Clear();
			// Formats with an empty display name are left out, so a combo position need not equal
			// the format index; UpdateCBExportFormat therefore selects by display name.
			for(int i=0; i<ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT; i++)
			{
				ExportFormatDescription item = ReportFrameworkUtilities.IndexToFormat(i);
				if(item.DisplayName.Length>0)
					cbExportFormat.Items.Add(item);
			}
			// m_ExportFormat is still 0 here, so the first format is selected until parameters or
			// OnLoad change it.
			UpdateCBExportFormat();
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputPage));
			this.cbReport = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbReportName = new System.Windows.Forms.TextBox();
			this.tbReportTitle = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tbAnalysisName = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbAnalysis = new System.Windows.Forms.CheckBox();
			this.gbReport = new System.Windows.Forms.GroupBox();
			this.cbExportFormat = new System.Windows.Forms.ComboBox();
			this.chbOpenReport = new System.Windows.Forms.CheckBox();
			this.chbPrintReport = new System.Windows.Forms.CheckBox();
			this.btnOptions = new System.Windows.Forms.Button();
			this.chbExportReport = new System.Windows.Forms.CheckBox();
			this.chkUseTitle = new System.Windows.Forms.CheckBox();
			this.gbAnalysis = new System.Windows.Forms.GroupBox();
			this.tbAnalysisComments = new BACommentsEdit();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.gbReport.SuspendLayout();
			this.gbAnalysis.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// cbReport
			// 
			resources.ApplyResources(this.cbReport, "cbReport");
			this.cbReport.Name = "cbReport";
			this.cbReport.CheckedChanged += new System.EventHandler(this.cbReport_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tbReportName
			// 
			resources.ApplyResources(this.tbReportName, "tbReportName");
			this.tbReportName.Name = "tbReportName";
			this.tbReportName.TextChanged += new System.EventHandler(this.tbReportName_TextChanged);
			// 
			// tbReportTitle
			// 
			resources.ApplyResources(this.tbReportTitle, "tbReportTitle");
			this.tbReportTitle.Name = "tbReportTitle";
			this.tbReportTitle.TextChanged += new System.EventHandler(this.tbReportTitle_TextChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// tbAnalysisName
			// 
			resources.ApplyResources(this.tbAnalysisName, "tbAnalysisName");
			this.tbAnalysisName.Name = "tbAnalysisName";
			this.tbAnalysisName.TextChanged += new System.EventHandler(this.tbAnalysisName_TextChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cbAnalysis
			// 
			resources.ApplyResources(this.cbAnalysis, "cbAnalysis");
			this.cbAnalysis.Name = "cbAnalysis";
			this.cbAnalysis.CheckedChanged += new System.EventHandler(this.cbAnalysis_CheckedChanged);
			// 
			// gbReport
			// 
			this.gbReport.Controls.Add(this.cbExportFormat);
			this.gbReport.Controls.Add(this.chbOpenReport);
			this.gbReport.Controls.Add(this.chbPrintReport);
			this.gbReport.Controls.Add(this.btnOptions);
			this.gbReport.Controls.Add(this.chbExportReport);
			this.gbReport.Controls.Add(this.tbReportTitle);
			this.gbReport.Controls.Add(this.cbReport);
			this.gbReport.Controls.Add(this.tbReportName);
			this.gbReport.Controls.Add(this.label2);
			this.gbReport.Controls.Add(this.chkUseTitle);
			resources.ApplyResources(this.gbReport, "gbReport");
			this.gbReport.Name = "gbReport";
			this.gbReport.TabStop = false;
			// 
			// cbExportFormat
			// 
			this.cbExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbExportFormat.FormattingEnabled = true;
			resources.ApplyResources(this.cbExportFormat, "cbExportFormat");
			this.cbExportFormat.Name = "cbExportFormat";
			this.cbExportFormat.SelectedIndexChanged += new System.EventHandler(this.cbExportFormat_SelectedIndexChanged);
			// 
			// chbOpenReport
			// 
			this.chbOpenReport.Checked = true;
			this.chbOpenReport.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chbOpenReport, "chbOpenReport");
			this.chbOpenReport.Name = "chbOpenReport";
			this.chbOpenReport.CheckedChanged += new System.EventHandler(this.chbOpenReport_CheckedChanged);
			// 
			// chbPrintReport
			// 
			resources.ApplyResources(this.chbPrintReport, "chbPrintReport");
			this.chbPrintReport.Name = "chbPrintReport";
			// 
			// btnOptions
			// 
			resources.ApplyResources(this.btnOptions, "btnOptions");
			this.btnOptions.Name = "btnOptions";
			this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
			// 
			// chbExportReport
			// 
			resources.ApplyResources(this.chbExportReport, "chbExportReport");
			this.chbExportReport.Name = "chbExportReport";
			this.chbExportReport.CheckedChanged += new System.EventHandler(this.chbExportReport_CheckedChanged);
			// 
			// chkUseTitle
			// 
			resources.ApplyResources(this.chkUseTitle, "chkUseTitle");
			this.chkUseTitle.Name = "chkUseTitle";
			this.chkUseTitle.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// gbAnalysis
			// 
			this.gbAnalysis.Controls.Add(this.tbAnalysisComments);
			this.gbAnalysis.Controls.Add(this.tbAnalysisName);
			this.gbAnalysis.Controls.Add(this.cbAnalysis);
			this.gbAnalysis.Controls.Add(this.label5);
			this.gbAnalysis.Controls.Add(this.label4);
			resources.ApplyResources(this.gbAnalysis, "gbAnalysis");
			this.gbAnalysis.Name = "gbAnalysis";
			this.gbAnalysis.TabStop = false;
			// 
			// tbAnalysisComments
			// 
			this.tbAnalysisComments.AcceptsReturn = true;
			resources.ApplyResources(this.tbAnalysisComments, "tbAnalysisComments");
			this.tbAnalysisComments.Name = "tbAnalysisComments";
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// OutputPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbAnalysis);
			this.Controls.Add(this.gbReport);
			this.Name = "OutputPage";
			this.gbReport.ResumeLayout(false);
			this.gbReport.PerformLayout();
			this.gbAnalysis.ResumeLayout(false);
			this.gbAnalysis.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fetched anew from the extension on each access rather than cached.
		/// </summary>
		private IBA9PropertySet GlobalProperties
		{
			get
			{
				IBA9Properties ext = (IBA9Properties)Utilities.GetBAExtension(m_application);
				return ext.GlobalProperties;
			}
		}

		private IBA9PropertySet DatasetProperties
		{
			get
			{
				IBA9Properties ext = (IBA9Properties)Utilities.GetBAExtension(m_application);
				// Scoped to the current dataset's ID, so the defaults below follow whichever
				// dataset is current when a setter runs.
				return ext.get_DatasetProperties(DatasetUtilities.CurrentDataset.ID);
			}
		}

		[WizardParamProperty(DefaultValue="")]
		public string BDSLayerName
		{
			get
			{
				return(m_BDSLayerName);
			}
			set
			{
				// An empty or null value falls back to the dataset's DefaultBDSLayer property; the
				// field becomes null if that property is missing or not a string.
				if(value==null || value.Length==0)
				{
					m_BDSLayerName = DatasetProperties.GetProperty("DefaultBDSLayer") as string;
					return;
				}
				m_BDSLayerName = value;
			}
		}

		[WizardParamProperty(DefaultValue="")]
		public string BDSLayerPath
		{
			get
			{
				return(m_BDSLayerPath);
			}
			set
			{
				if(value==null || value.Length==0)
				{
          m_BDSLayerPath = DatasetProperties.GetProperty("DefaultBDSLayerPath") as string;
					return;
				}
				m_BDSLayerPath = value;
			}
		}

		[WizardParamProperty(DefaultValue=""),SharedResultProperty(LinkedTo="ReportExportPath")]
		public string ExportPath
		{
			get
			{
				return(m_ExportPath);
			}
			set
			{
				// Empty input reads the global ExportPath; unlike the layer setters, a missing
				// value ends up as an empty string rather than null.
				if(value==null || value.Length==0)
				{
					m_ExportPath = GlobalProperties.GetProperty("ExportPath") as string;
					if(m_ExportPath==null)
					    m_ExportPath = "";
				}
				else
					m_ExportPath = value;
			}
		}

		[WizardParamProperty(DefaultValue=-1),SharedResultProperty(LinkedTo="ReportExportFormat")]
		public int ExportFormat
		{
			get
			{
				return(m_ExportFormat);
			}
			set
			{
				// -1 means read the global ExportFormat text. A missing or non-string value (null,
				// giving ArgumentNullException), non-numeric text, or a number outside Int32 range
				// all yield format 0. The range against the format list is checked later in
				// UpdateCBExportFormat.
				if(value==-1)
				{
					try
					{
						m_ExportFormat = Int32.Parse(GlobalProperties.GetProperty("ExportFormat") as string,CultureInfo.InvariantCulture);
					}
					catch(System.ArgumentNullException)
					{
						m_ExportFormat = 0;
					}
					catch(System.FormatException)
					{
						m_ExportFormat = 0;
					}
					catch(System.OverflowException)
					{
						m_ExportFormat = 0;
					}
				}
				else
					m_ExportFormat = value;
			}
		}

		[WizardParamProperty(DefaultValue=""),SharedResultProperty(LinkedTo="PrinterName")]
		public string PrinterName
		{
			get
			{
				return(m_PrinterName);
			}
			set
			{
				m_PrinterName = value;
			}
		}

		[WizardParamProperty(DefaultValue=true),SharedResultProperty(LinkedTo="CollateCopies")]
		public bool CollateCopies
		{
			get
			{
				return(m_CollateCopies);
			}
			set
			{
				m_CollateCopies = value;
			}
		}

		[WizardParamProperty(DefaultValue=1),SharedResultProperty(LinkedTo="NumberOfCopies")]
		public int NumberOfCopies
		{
			get
			{
				return(m_NumOfCopies);
			}
			set
			{
				m_NumOfCopies = value;
			}
		}

		[SharedResultProperty(LinkedTo="DataLayer")]
		public IFeatureLayer BDSLayer
		{
			get
			{
				return m_BDSLayer;
			}
			set
			{
				m_BDSLayer = value;
			}
		}

		[WizardParamProperty(DefaultValue = false)]
		public bool ExportReport
		{
			get
			{
				return chbExportReport.Checked;
			}
			set
			{
				chbExportReport.Checked = value;
			}
		}

		[WizardParamProperty(DefaultValue = false)]
		public bool PrintReport
		{
			get
			{
				return chbPrintReport.Checked;
			}
			set
			{
				chbPrintReport.Checked = value;
			}
		}

		[WizardParamProperty(DefaultValue = true)]
		public bool OpenReport
		{
			get
			{
				return chbOpenReport.Checked;
			}
			set
			{
				// Guards the handler so that assigning this during parameter reading does not run
				// UpdateControls.
				m_Initializing = true;
				chbOpenReport.Checked = value;
				m_Initializing = false;
			}
		}

		[SharedResultProperty(LinkedTo="ReportCreationActions")]
		public int ReportActions
		{
			get
			{
				// Bit flags, each set only while the report box is checked: 0x01 open, 0x02 print,
				// 0x04 export. Example: report, open and export checked and print not gives 0x01 |
				// 0x04 = 5; with the report unchecked the result is 0 regardless of the other
				// boxes.
				int result = 0;
				if(cbReport.Checked && chbExportReport.Checked)
					result |= 0x04;
				if(cbReport.Checked && chbOpenReport.Checked)
					result |= 0x01;
				if(cbReport.Checked && chbPrintReport.Checked)
					result |= 0x02;
				return(result);
			}
		}

		/// <summary>
		/// processing OnLoad event
		/// </summary>
		/// <returns>value of base OnLoad method</returns>
		public override bool OnLoad()
		{
			bool result;
			result = base.OnLoad ();
			// Finish is enabled as soon as the page loads, independent of the name checks that
			// gate Next.
			Wizard.EnableFinish (true);

			// Restores stored choices first; an empty stored name is replaced by a generated
			// default name.
			cbReport.Checked = m_createReport;
			if (!DefaultReportNameRequired(m_reportName))
				tbReportName.Text = m_reportName;
			else
				tbReportName.Text = DefaultReportName;

			cbAnalysis.Checked = m_createAnalysis;
			if (!DefaultItemNameRequired(m_analysisName))
				tbAnalysisName.Text = m_analysisName;
			else
				tbAnalysisName.Text = DefaultItemName;
			tbAnalysisComments.Text = m_analysisComments;

			// The possibility switches run after the restore so they override stored check states:
			// Necessary checks and locks the box, and Impossible disables the whole group.
			switch(DatasetPossibility)
			{
				case GroupPosibilityEnum.Impossible:
					gbAnalysis.Enabled = false;
					break;
				case GroupPosibilityEnum.Necessary:
					cbAnalysis.Checked = true;
					cbAnalysis.Enabled = false;
					break;
				case GroupPosibilityEnum.NotNecessary:
					break;
			}
			switch(ReportPossibility)
			{
				case GroupPosibilityEnum.Impossible:
					gbReport.Enabled = false;
					break;
				case GroupPosibilityEnum.Necessary:
					cbReport.Checked = true;
					cbReport.Enabled = false;
					break;
				case GroupPosibilityEnum.NotNecessary:
					break;
			}

			// UpdateControls runs last so enable states and Next reflect the final check states;
			// UpdateCBExportFormat re-selects the format that the setters or ReadWizardParams left
			// in m_ExportFormat.
			UpdateControls ();
			UpdateCBExportFormat();
			return result;
		}

		/// <summary>
		/// processing OnNext event
		/// </summary>
		/// <returns>value of base On Next method</returns>
		public override bool OnNext()
		{
			IBAProject project = Utilities.GetActiveProject(m_application);

			// Refuses to advance when an item with the file-name-checked report name already
			// exists in the project's Reports folder.
			if (cbReport.Checked == true)
			{
				IBAFolder reportFolder = (IBAFolder)project.ReportsFolder;
				if (reportFolder.ItemExists(GetReportName(), "") == true)
				{
					MsgUtilities.ShowMessage (Handle, RMW.GetStr("IDS_REPORT_WITH_THIS_NAME2",this), MessageBoxIcon.Error);
					return false;
				}
			}

			if (cbAnalysis.Checked == true)
			{
				// For trade areas the duplicate check is skipped when MainWay is New, SaveAs or
				// Manage with an AddItems or RemoveItems action. This is the same case in which
				// CanOverwriteInputItem lets DefaultItemName offer the first managed item's own
				// name. A missing MainWay result leaves the Open action, so the check runs.
				if(m_outputType == OutputTypeEnum.TradeArea)
				{
					bool manageWithTradeAreas = false;
					ItemActions ItemAction = ItemActions.Open;
					try
					{
						ItemAction = (ItemActions)base.GetResultProperty("MainWay");
					}
					catch
					{
					}
					switch(ItemAction)
					{
						case ItemActions.New:
						case ItemActions.SaveAs:
						case ItemActions.Manage:
							DatasetActions Action = (DatasetActions)base.GetResultProperty("ManageAction");
							if ((Action == DatasetActions.AddItems) || (Action == DatasetActions.RemoveItems))
								manageWithTradeAreas = true;
							break;
					}

					if(!manageWithTradeAreas)
					{
						IBAFolder tradeAreasFolder = project.TradeAreasFolder;
						if (tradeAreasFolder.ItemExists(GetAnalysisName(),"") == true)
						{
							MsgUtilities.ShowMessage (Handle, RMW.GetStr("IDS_TRADE_AREA_WITH_THIS",this), MessageBoxIcon.Error);
							return false;
						}
					}
				}
				else
				{
					// Analyses always get the duplicate check.
					IBAFolder analysesFolder = project.AnalysesFolder;
					if (analysesFolder.ItemExists(GetAnalysisName(),"") == true)
					{
						MsgUtilities.ShowMessage (Handle, RMW.GetStr("IDS_ANALYSIS_WITH_THIS_NAME",this), MessageBoxIcon.Error);
						return false;
					}
				}
			}
			return base.OnNext ();
		}

		protected override void ReadWizardParams()
		{
			// The base call comes first because RestorePrinterSettings tests m_PrinterName and
			// RestoreBDSLayer matches against m_BDSLayerName and m_BDSLayerPath, all set through
			// the wizard parameter properties.
			base.ReadWizardParams ();

			RestorePrinterSettings();
			RestoreBDSLayer();
		}

		private void RestorePrinterSettings()
		{
			// Only when no printer name came in are the global printer, collate and copy settings
			// loaded; a given printer name keeps the parameter values for the other two.
			// CollateCopies text that is not a boolean falls back to true. Copy counts that do not
			// parse as Int16 (for example 40000) fall back to 1, while a missing value leaves the
			// field unchanged.
			if(m_PrinterName.Length == 0)
			{
				m_PrinterName = GlobalProperties.GetProperty("PrinterName") as string;
				try
				{
					string collateCopiesStr = GlobalProperties.GetProperty("CollateCopies") as string;
					if (collateCopiesStr != null)
					{
						m_CollateCopies = bool.Parse(collateCopiesStr);
					}
				}
				catch
				{
					m_CollateCopies = true;
				}
				try
				{
					string numberOfCopiesStr = GlobalProperties.GetProperty("NumOfCopies") as string;
					if (numberOfCopiesStr != null)
					{
						m_NumOfCopies = Int16.Parse(numberOfCopiesStr, CultureInfo.InvariantCulture);
					}
				}
				catch
				{
					m_NumOfCopies = 1;
				}
			}
		}

		private void RestoreBDSLayer()
		{
			// Picks a layer from the focus map; get_Layers with true also walks into group layers.
			m_BDSLayer = null;
			UID pID = new UIDClass ();
			pID.Value = "{6CA416B1-E160-11D2-9F4E-00C04F6BC78E}";	// feature layers only

			IEnumLayer enumLayer = ((IMxDocument)m_application.Document).FocusMap.get_Layers(pID,true);
			ILayer lyr;
			// The first BDS layer seen is kept as a fallback; a layer whose name and feature class
			// path both equal the stored ones replaces it and ends the search. Example: with BDS
			// layers A then B and B stored, the result is B; with no stored match, the result is
			// A.
			while((lyr = enumLayer.Next()) != null)
			{
				if (Utilities.IsLayerBDS(lyr))
				{
					if(m_BDSLayer==null)
						m_BDSLayer = lyr as IFeatureLayer;
					string lyr_path = DBUtilities.GetFeatureClassPath((lyr as IFeatureLayer).FeatureClass);
					if(lyr.Name == m_BDSLayerName && lyr_path == m_BDSLayerPath)
					{
						m_BDSLayer = lyr as IFeatureLayer;
						break;
					}
				}
			}			
			// Name and path are then rewritten from the chosen layer, or both emptied when the map
			// has no BDS layer, so later code sees values that match m_BDSLayer.
			if(m_BDSLayer != null)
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

		/// <summary>
		/// reading step information from PropertySet object
		/// </summary>
		/// <param name="propertySet">PropertySet object(data storage for collecting modeler steps information</param>
		protected override void ReadFromPropertySet (IPropertySet propertySet)
		{
			base.ReadFromPropertySet (propertySet);
			if (propertySet == null)
				return;

			// Each key is read in its own try, so a missing or wrongly typed value resets only
			// that field to its default. Keys prefixed with PageName belong to this page;
			// OutputReportName and ItemName are stored without a prefix.
			try
			{
				m_createReport = (bool)propertySet.GetProperty(PageName+".UseReport");
			}
			catch
			{
				m_createReport = false;
			}

			try
			{
				m_reportName = (string)propertySet.GetProperty("OutputReportName");
			}
			catch
			{
				m_reportName = string.Empty;
			}

			try
			{
				m_createAnalysis = (bool)propertySet.GetProperty(PageName+".CreateAnalysis");
			}
			catch
			{
				m_createAnalysis = false;
			}

			try
			{
				m_analysisName = (string)propertySet.GetProperty("ItemName");
			}
			catch
			{
				m_analysisName = string.Empty;
			}

			try
			{
				m_analysisComments = (string)propertySet.GetProperty(PageName+".AnalysisComments");
			}
			catch
			{
				m_analysisComments = string.Empty;
			}

			try
			{
				m_supressOptions = (bool)propertySet.GetProperty("REPORTS_SUPRESS_OPTIONS");
			}
			catch
			{
				m_supressOptions = false;
			}
		}

		/// <summary>
		///storing step information to PropertySet object
		/// </summary>
		/// <param name="propertySet">PropertySet object(data storage)</param>
		protected override void WriteToPropertySet (IPropertySet propertySet)
		{
			base.WriteToPropertySet (propertySet);
			if (propertySet == null)
				return;

			// Pulls the current control values into the fields before they are stored.
			UpdateVariables();
			propertySet.SetProperty(PageName+".UseReport", m_createReport);
			propertySet.SetProperty("OutputReportName", m_reportName);
			propertySet.SetProperty(PageName+".CreateAnalysis", m_createAnalysis);
			propertySet.SetProperty("ItemName", m_analysisName);
			propertySet.SetProperty(PageName+".AnalysisComments", m_analysisComments);
		}

		protected override void WriteResults(IPropertySet propertySet)
		{
			base.WriteResults (propertySet);

			if (propertySet == null)
				return;

			// Uses the fields as last set by UpdateVariables or ReadFromPropertySet, not the
			// controls, except for the title. Report name and title are written only when the
			// report is on; analysis name and comments only when the analysis is on.
			propertySet.SetProperty("OutputToReport", m_createReport);
			if(m_createReport == true)
			{
				propertySet.SetProperty("OutputReportName", m_reportName);
				// Without a custom title, the report title is the file-name-checked report name.
				if(chkUseTitle.Checked)
					propertySet.SetProperty("OutputReportTitle", tbReportTitle.Text);
				else
					propertySet.SetProperty("OutputReportTitle", GetReportName());
			}
			propertySet.SetProperty("OutputToAnalisys", m_createAnalysis);
			if(m_createAnalysis == true)
			{
				propertySet.SetProperty("OutputAnalisysName", m_analysisName);
				propertySet.SetProperty("OutputAnalisysComments", m_analysisComments);
			}
		}

		/// <summary>
		/// Names go through IOUtilities.CheckValidFileName, and that result rather than the raw
		/// text is what the duplicate checks, Next enabling and stored values use.
		/// </summary>
		private string GetReportName()
		{
			return IOUtilities.CheckValidFileName(tbReportName.Text);
		}

		private string GetAnalysisName()
		{
			return IOUtilities.CheckValidFileName(tbAnalysisName.Text);
		}

		private void UpdateVariables()
		{
			m_createReport = cbReport.Checked;
			m_reportName = GetReportName();
			m_createAnalysis = cbAnalysis.Checked;
			m_analysisName = GetAnalysisName();
			m_analysisComments = tbAnalysisComments.Text;
		}

		private void UpdateControls()
		{
			tbAnalysisName.Enabled = cbAnalysis.Checked;
			tbAnalysisComments.Enabled = cbAnalysis.Checked;
			tbReportName.Enabled = cbReport.Checked;
			chkUseTitle.Enabled = cbReport.Checked;
			tbReportTitle.Enabled = cbReport.Checked && chkUseTitle.Checked;
			chbExportReport.Enabled = cbReport.Checked;
			chbPrintReport.Enabled = cbReport.Checked;
			chbOpenReport.Enabled = cbReport.Checked;
			cbExportFormat.Enabled = cbReport.Checked && chbExportReport.Checked;
			btnOptions.Enabled = cbReport.Checked;

			// Clears the title whenever its box is disabled, with events suppressed so
			// m_reportTitle keeps the user's custom title for when the box is re-enabled.
			if(!tbReportTitle.Enabled)
			{
				m_cancelEvents = true;
				tbReportTitle.Text="";
				m_cancelEvents = false;
			}

			// Next needs at least one output checked, a nonempty name for each checked output, and
			// a nonempty title when a custom title is used. Example: with the report checked and
			// name text that checks to an empty string, Next stays disabled even if the analysis
			// name is fine.
			bool reportNameOk = !cbReport.Checked;
			if(cbReport.Checked)
			{
				reportNameOk = (GetReportName()!="");
				if(chkUseTitle.Checked)
					reportNameOk &= (this.ReportTitle!=null && this.ReportTitle.Length>0);
			}
			bool analysisNameOk = !cbAnalysis.Checked || GetAnalysisName() != "";
			
			if(!cbReport.Checked && !cbAnalysis.Checked)
			{
				Wizard.EnableNext(false);
			}
			else
			{
				Wizard.EnableNext(reportNameOk && analysisNameOk);
			}

			// Error marks come from the raw text, not the checked name, and are cleared for
			// unchecked outputs.
			if(cbReport.Checked)	// for error provider
				errorProvider1.SetError (tbReportName, IOUtilities.GetFileNameErrorProviderString(tbReportName.Text));
			else
				errorProvider1.SetError (tbReportName, "");

			if(cbAnalysis.Checked)	// for error provider
				errorProvider1.SetError(tbAnalysisName, IOUtilities.GetFileNameErrorProviderString(tbAnalysisName.Text));
			else
				errorProvider1.SetError(tbAnalysisName, "");
		}

		private void UpdateCBExportFormat()
		{
			if(cbExportFormat.Items.Count>0)
			{
				// Out-of-range indexes, including -1, reset to 0. FindStringExact gives -1 if the
				// display name is not in the list, which leaves nothing selected.
				if(m_ExportFormat<0 || m_ExportFormat>=ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT)
					m_ExportFormat=0;
				ExportFormatDescription fd = ReportFrameworkUtilities.IndexToFormat(m_ExportFormat);			
				int selectedIndex = cbExportFormat.FindStringExact(fd.DisplayName);
				cbExportFormat.SelectedIndex = selectedIndex;
			}
		}


		private void cbReport_CheckedChanged(object sender, System.EventArgs e)
		{
			// When the report is turned on with a custom title, the title box is refilled from
			// m_reportTitle, or from the name if none was typed.
			if(cbReport.Checked && chkUseTitle.Checked)
			{
				m_cancelEvents = true;
				if(m_reportTitle=="")
					tbReportTitle.Text = tbReportName.Text;
				else
					tbReportTitle.Text = m_reportTitle;
				m_cancelEvents = false;
			}
			UpdateControls ();
		}

		private void tbReportName_TextChanged(object sender, System.EventArgs e)
		{
			// While no custom title exists, the title mirrors the name even if the use-title box
			// is off; UpdateControls then clears it again in that case.
			if(m_reportTitle == "")
			{
				m_cancelEvents = true;
				tbReportTitle.Text = tbReportName.Text;
				m_cancelEvents = false;
			}
			UpdateControls ();
		}

		private void tbReportTitle_TextChanged(object sender, System.EventArgs e)
		{
			if(m_cancelEvents)
				return;
			// Typing a title equal to the name resets m_reportTitle to empty, so the title goes
			// back to following the name. Example: with name Sales, a typed title Q1 is kept as
			// custom; retyping the title to Sales resumes mirroring.
			if(tbReportTitle.Text == tbReportName.Text)
				m_reportTitle="";
			else
				m_reportTitle = tbReportTitle.Text;			
			UpdateControls ();
		}

		void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			// Toggling use-title empties the box or refills it as cbReport_CheckedChanged does,
			// all with events suppressed.
			m_cancelEvents = true;
			if(!chkUseTitle.Checked)
			{
				tbReportTitle.Text="";
			}
			else
			{
				if(m_reportTitle=="")
					tbReportTitle.Text = tbReportName.Text;
				else
					tbReportTitle.Text = m_reportTitle;
			}
			m_cancelEvents = false;
			UpdateControls ();
		}

		private void cbAnalysis_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls ();
		}

		private void tbAnalysisName_TextChanged(object sender, System.EventArgs e)
		{
			UpdateControls ();
		}

		private void chbOpenReport_CheckedChanged(object sender, System.EventArgs e)
		{
			if(m_Initializing)
				return;
			UpdateControls ();
		}

		private void btnOptions_Click(object sender, System.EventArgs e)
		{
			// Copies the current settings into the dialog; nothing changes unless it returns OK.
			AdvancedOptionsDlg dlg = new AdvancedOptionsDlg();
			dlg.Application = m_application;
			dlg.DataLayerName = m_BDSLayerName;
			dlg.ExportPath = m_ExportPath;
			dlg.ExportFormat = m_ExportFormat;
			dlg.PrinterName = m_PrinterName;
			dlg.CollateCopies = m_CollateCopies;
			dlg.NumberOfCopies = (short)m_NumOfCopies;

			DialogResult res = dlg.ShowDialog();
			if(res == DialogResult.OK)
			{
				m_ExportPath = dlg.ExportPath;
				m_ExportFormat = dlg.ExportFormat;
				// Re-selects the combo so it shows the format chosen in the dialog.
				UpdateCBExportFormat();
				m_PrinterName = dlg.PrinterName;
				m_CollateCopies = dlg.CollateCopies;
				m_NumOfCopies = dlg.NumberOfCopies;
				m_BDSLayer = dlg.DataLayer;

				// Name and path are kept in step with the returned layer. No layer blanks both; a
				// differently named layer replaces both with its name and feature class path; a
				// layer with the same name leaves them as they were.
				if(m_BDSLayer == null)
				{
					m_BDSLayerName = "";
					m_BDSLayerPath = "";
				}
				else if(m_BDSLayerName != m_BDSLayer.Name)
				{
					if(m_BDSLayerName != null)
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
		}

		private void chbExportReport_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only the combo's enable state changes here; UpdateControls is not run.
			cbExportFormat.Enabled = cbReport.Checked && chbExportReport.Checked;
		}

		private void cbExportFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ExportFormatDescription fd = (ExportFormatDescription)cbExportFormat.SelectedItem;
			// Stores the format's own number, not the combo position, since positions can differ
			// from format indexes.
			m_ExportFormat = fd.num;
		}

		public OutputTypeEnum OutputType
		{
			get
			{
				return m_outputType;
			}
			set
			{
				m_outputType = value;
				// Sets the checkbox and label texts for the type. OutputDatasetName writes the
				// same label, so whichever is set last wins. OnNext and DefaultItemName also use
				// this value to choose the target folder.
				switch(value)
				{
					case OutputTypeEnum.Analysis:
						cbAnalysis.Text= RMW.GetStr("IDS_ANALYSIS",this);
						label5.Text = RMW.GetStr("IDS_HOW_DO_YOU_WANT_TO_NAME",this);
						break;
					case OutputTypeEnum.TradeArea:
						cbAnalysis.Text = RMW.GetStr("IDS_TRADE",this);
						label5.Text = RMW.GetStr("IDS_HOW_DO_YOU_WANT_TO_NAME2",this);
						break;
				}
			}
		}

		public GroupPosibilityEnum DatasetPossibility
		{
			get
			{
				return m_DatasetPossibility;
			}
			set
			{
				m_DatasetPossibility = value;
				if(value == GroupPosibilityEnum.Necessary)
					m_ReportPossibility = GroupPosibilityEnum.Necessary;
			}
		}

		public GroupPosibilityEnum ReportPossibility
		{
			get
			{
				return m_ReportPossibility;
			}
			set
			{
				m_ReportPossibility = value;
				if(value == GroupPosibilityEnum.Necessary)
					m_DatasetPossibility = GroupPosibilityEnum.Necessary;
			}
		}

		public string OutputDatasetName
		{
			get
			{
				return label5.Text;
			}
			set
			{
				label5.Text = value;
			}
		}

		protected bool DefaultItemNameRequired(string currentName)
		{
			// Only an empty string asks for a default; null does not.
			if(currentName == "")
				return true;
			return false;
		}

		protected virtual string DefaultItemNameBase
		{
			get
			{
				// Tries sources in turn, moving on whenever the name is still an empty string: the
				// DefaultName result, the owner's subcategory and caption, CurrentOptionName,
				// CurrentCategoryName, and finally the literal item. Failed lookups are swallowed.
				// Example: an owner with an empty subcategory and caption Drive Time gives Drive
				// Time after Trim.
				string name = "";
				try
				{
					name = (string)GetResultProperty("DefaultName");
					name = name.Trim();
				}
				catch
				{
				}

				if(name == "")
				{
					if(Owner != null && Owner is BAInterfaces.IBA9ComponentInfo)
					{
						BAInterfaces.IBA9ComponentInfo bacomp = (BAInterfaces.IBA9ComponentInfo)Owner;
						name = bacomp.Subcategory + " " + bacomp.Caption;
						name = name.Trim();
					}
				}

				if(name == "")
				{
					try
					{
						name = (string)GetResultProperty("CurrentOptionName");
						name = name.Trim();
					}
					catch
					{
					}
				}

				if(name == "")
				{
					try
					{
						name = (string)GetResultProperty("CurrentCategoryName");
						name = name.Trim();
					}
					catch
					{
					}
				}

				if(name == "")
				{
					name = "item";
				}
				return name;
			}
		}

		private bool CanOverwriteInputItem()
		{
			// Mirrors the test in OnNext: true only for MainWay New, SaveAs or Manage with
			// ManageAction AddItems or RemoveItems; a missing MainWay counts as Open and gives
			// false.
			bool result = false;
			ItemActions ItemAction = ItemActions.Open;
			try
			{
				ItemAction = (ItemActions)base.GetResultProperty("MainWay");
			}
			catch
			{}
			switch(ItemAction)
			{
				case ItemActions.New:
				case ItemActions.SaveAs:
				case ItemActions.Manage:
					DatasetActions Action = (DatasetActions)base.GetResultProperty("ManageAction");
					if ((Action == DatasetActions.AddItems) || (Action == DatasetActions.RemoveItems))
						result = true;
					break;
			}
			return result;
		}

		protected string DefaultItemName
		{
			get
			{
				try
				{
					// When overwriting is allowed, the default is the first managed item's name.
					// Otherwise a name is derived from DefaultItemNameBase within the Analyses or
					// Trade Areas folder matching OutputType. Any failure, or an output type with
					// no folder, gives an empty string.
					if(CanOverwriteInputItem())
					{
						string[] ManageItems = (string[])base.GetResultProperty("ManageItems");
						return ManageItems[0];
					}
					IBAFolder folder = null;
					IBARepository repository = Repository.BARepository.Default;
					if(OutputType == OutputTypeEnum.Analysis)
					{
						folder = (repository.GetProject(Utilities.GetProjectProperty(m_application)).AnalysesFolder as IBAFolder);
					}
					else if(OutputType == OutputTypeEnum.TradeArea)
					{
						folder = (repository.GetProject(Utilities.GetProjectProperty(m_application)).TradeAreasFolder as IBAFolder);
					}

					if(folder == null)
						return "";
					return IOUtilitiesDesktop.GetDefaultName(folder, DefaultItemNameBase);
				}
				catch
				{}
				return "";
			}
		}

		protected bool DefaultReportNameRequired(string currentName)
		{
			if(currentName == "")
				return true;
			return false;
		}

		protected virtual string DefaultReportNameBase
		{
			get
			{
				// get default report name
				string name = "";
				try
				{
					// Follows the same fallback idea as DefaultItemNameBase, but this result is
					// not trimmed, the next source is the first selected report template, and the
					// last resort appends Report to the item base, e.g. item Report.
					name = (string)GetResultProperty("DefaultReportName");
				}
				catch{}

				if(name == "")
				{
					if(Owner != null && Owner is BAInterfaces.IBA9ComponentInfo)
					{
						BAInterfaces.IBA9ComponentInfo bacomp = (BAInterfaces.IBA9ComponentInfo)Owner;
						name = bacomp.Subcategory + " " + bacomp.Caption;
						name = name.Trim();
					}
				}

				if(name == "")
				{
					try
					{
						name = ((string[])GetResultProperty("SelectedReportTemplates"))[0];
					}
					catch{}
				}

				if(name == "")
				{
					name = DefaultItemNameBase + " Report";
				}
				return name;
			}
		}

		protected string DefaultReportName
		{
			get
			{
				// Derives the name within the project's Reports folder. Any failure yields an
				// empty string, which OnLoad puts in the name box and UpdateControls treats as a
				// missing name.
				try
				{
					IBAFolder folder = null;
					IBARepository repository = Repository.BARepository.Default;
					folder = (repository.GetProject(Utilities.GetProjectProperty(m_application)).ReportsFolder as IBAFolder);
					if(folder == null)
						return "";
					return IOUtilitiesDesktop.GetDefaultName(folder, DefaultReportNameBase);
				}
				catch
				{}
				return "";
			}
		}
	}
}
