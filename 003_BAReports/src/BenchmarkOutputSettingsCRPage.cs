/*
 * Provides the output-settings page of a benchmark wizard, where the user chooses whether to build
 * a report, its name, title, layout, sorting and the Excel or table outputs. OnLoad reads earlier
 * wizard results to fill the sort-field list and to learn the report template's column count.
 * OnNext uses that count to warn about too many columns, then checks the report name and that at
 * least one output is chosen. ReadFromPropertySet and WriteToPropertySet save and restore the
 * page's choices under PageName-prefixed keys, and WriteResults passes the final choices to later
 * steps. Control handlers funnel into UpdateControls, which enables controls and the Next button
 * from the current check states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using dalraRa.Common;
using dalraRa.ReportingRuntime;
using dalraRa.ReportingCoreBase;
using BABusinessObjectsLib;
using System.IO;
using BAInterfaces;
using dalraRa.CommonInterfaces;
using System.Runtime.InteropServices;
using dalraRa.GpFunctions;

namespace dalraRa.Reports
{
	/// <summary>
	/// Summary description for BenchmarkOutputSettingsCRPage.
	/// </summary>
	[ComVisible(true), Guid("11A42FA6-8415-4bad-898F-1131C0BF9053")]
	public class BenchmarkOutputSettingsCRPage : Common.BaseWizardPage
	{
		/// <summary>
		/// Column limit used by OnNext only when the template's column count could not be read, so
		/// m_reportColumnCount is still -1.
		/// </summary>
		const int MAX_REPORT_COLUMN_COUNT = 14;
		const string c_ReportBaseName = "Benchmark Report";
		/// <summary>
		/// Report name restored from the property set or fixed in OnNext; UpdateVariables refreshes
		/// it from the text box before saving.
		/// </summary>
		private string	m_reportName     = string.Empty;
		/// <summary>
		/// Custom title text; empty means the title box just follows the report name, as
		/// tbReportName_TextChanged and tbReportTitle_TextChanged keep it.
		/// </summary>
		private string	m_reportTitle    = string.Empty;
		/// <summary>
		/// Table column count of the report template found in OnLoad; -1 means unknown.
		/// </summary>
		private int	m_reportColumnCount = -1;
		/// <summary>
		/// Title-row field count, 5 with the layer-name field and 4 without, set in OnLoad.
		/// </summary>
		private int m_titleFieldsCount = -1;

		private GroupPosibilityEnum m_DatasetPossibility = GroupPosibilityEnum.NotNecessary;
		private GroupPosibilityEnum m_ReportPossibility = GroupPosibilityEnum.NotNecessary;

		[Common.WizardParamProperty(DefaultValue = false)]
		public bool UseTitle
		{
			get { return this.chkUseTitle.Checked; }
			set { this.chkUseTitle.Checked = value; }
		}

		[Common.WizardParamProperty(DefaultValue = "")]
		public string ReportTitle
		{
			get	{ return this.tbReportTitle.Text; }
			set	{ this.tbReportTitle.Text = value; }
		}

		private System.Windows.Forms.CheckBox cbReport;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbReportName;
		private System.Windows.Forms.TextBox tbReportTitle;
		private System.Windows.Forms.CheckBox chbExportReport;
		private System.Windows.Forms.Button btnOptions;
		private System.Windows.Forms.CheckBox chbPrintReport;
		private System.Windows.Forms.CheckBox chbOpenReport;
		private System.Windows.Forms.GroupBox gbReport;
		private System.Windows.Forms.CheckBox chkUseTitle;
		private System.Windows.Forms.ComboBox cbExportFormat;
		private System.Windows.Forms.ComboBox cmbSortReportFields;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbVariablesInRows;
		private System.Windows.Forms.RadioButton rbVariablesInColumns;
		private System.Windows.Forms.CheckBox chbSortTA;
		private System.Windows.Forms.CheckBox chbAddLayerNameField;
		private System.Windows.Forms.CheckBox chbGenerateDatabase;
		private System.Windows.Forms.CheckBox chbGenerateExcel;
		private System.Windows.Forms.CheckBox chbSortTADescend;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private IBAFolder m_reportsFolder;

		private bool      m_createReport = false;

		private string    m_BDSLayerName = "";
		private string    m_BDSLayerPath = "";
		private string    m_ExportPath   = "";
		private int       m_ExportFormat = 0;

		private string    m_PrinterName = "";
		private bool      m_CollateCopies = true;
		private int       m_NumOfCopies    = 1;
		private IFeatureLayer m_BDSLayer = null;

		/// <summary>
		/// Set while the OpenReport setter changes its check box, so chbOpenReport_CheckedChanged
		/// skips UpdateControls.
		/// </summary>
		private bool	  m_Initializing = false;
		private bool m_supressOptions = false;

		private string m_selSortName;
		private bool m_isBenchmarking;
		/// <summary>
		/// Set while code rewrites tbReportTitle, so tbReportTitle_TextChanged does not treat that
		/// text as a custom title.
		/// </summary>
		private bool m_cancelEvents;

		public BenchmarkOutputSettingsCRPage()
		{
			Common.Utilities.InitUICulture();
			InitializeComponent();

			// Starts from an empty list, so each entry comes only from the supported-format loop
			// below.
			if (cbExportFormat.Items.Count > 0)
				cbExportFormat.Items.Clear();

			for (int i = 0; i < ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT; i++)
			{
				ExportFormatDescription format = ReportFrameworkUtilities.IndexToFormat(i);
				// The Excel format is left out when the installed Excel version is below 9, and
				// entries with an empty display name are never listed.
				if (format.FileExtenstion == ".xls" && ReportFrameworkUtilities.GetVersionByProgID("Excel.Application") < 9)
					continue;
				if (format.DisplayName.Length > 0)
					cbExportFormat.Items.Add(format);
			}
			// Selects the entry matching m_ExportFormat once the list exists.
			UpdateCBExportFormat();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties
		/// <summary>
		/// Fetched from the extension on each access, so it reflects the current global settings.
		/// </summary>
		private IBA9PropertySet GlobalProperties
		{
			get
			{
				IBA9Properties ext = Common.Utilities.GetBAExtension(m_application) as IBA9Properties;
				return ext.GlobalProperties;
			}
		}

		private IBA9PropertySet DatasetProperties
		{
			get
			{
				IBA9Properties ext = Common.Utilities.GetBAExtension(m_application) as IBA9Properties;
				// Property set of whichever dataset is current when this runs.
				return ext.get_DatasetProperties(Common.DatasetUtilities.CurrentDataset.ID);
			}
		}

		[Common.WizardParamProperty(DefaultValue = "")]
		public string BDSLayerName
		{
			get { return m_BDSLayerName; }
			set 
			{ 
				// A null or empty value falls back to the dataset's stored default layer name.
				if (value == null || value.Length == 0)
				{
					m_BDSLayerName = DatasetProperties.GetProperty("DefaultBDSLayer") as string;
				}
				else
					m_BDSLayerName = value; 
			}
		}

		[Common.WizardParamProperty(DefaultValue = "")]
		public string BDSLayerPath
		{
			get { return m_BDSLayerPath; }
			set 
			{ 
				if (value == null || value.Length == 0)
				{
					m_BDSLayerPath = DatasetProperties.GetProperty("DefaultBDSLayerPath") as string;
				}
				else
					m_BDSLayerPath = value; 
			}
		}

		[Common.WizardParamProperty(DefaultValue = "")]
		[Common.SharedResultProperty(LinkedTo   = "ReportExportPath")]
		public string ExportPath
		{
			get { return m_ExportPath; }
			set { if (value == null || value.Length == 0) 
				  { 
					  m_ExportPath = GlobalProperties.GetProperty("ExportPath") as string;
					  if (m_ExportPath == null) 
						  m_ExportPath = "";
				  }
				  else 
					  m_ExportPath = value; 
			}
		}

		[Common.SharedResultProperty(LinkedTo   = "ReportExportFormat")]
		[Common.WizardParamProperty(DefaultValue = -1)]
		public int ExportFormat
		{
			get { return m_ExportFormat; }
			// -1 is a sentinel meaning read the global setting; a missing, non-numeric or
			// out-of-range text becomes format 0.
			set { if (value == -1)
				  {
					  string sValue = GlobalProperties.GetProperty("ExportFormat") as string;
					  try
					  {
						  m_ExportFormat = int.Parse(sValue, System.Globalization.CultureInfo.InvariantCulture);
					  }
					  catch (ArgumentNullException)
					  {
						  m_ExportFormat = 0;
					  }
					  catch (FormatException)
					  {
						  m_ExportFormat = 0;
					  }
					  catch (OverflowException)
					  {
						  m_ExportFormat = 0;
					  }
				  }
				  else m_ExportFormat = value; }
		}

		[Common.SharedResultProperty(LinkedTo = "PrinterName")]
		[Common.WizardParamProperty(DefaultValue = "")]
		public string PrinterName
		{
			get { return m_PrinterName; }
			set { m_PrinterName = value; }
		}
		[Common.SharedResultProperty(LinkedTo = "CollateCopies")]
		[Common.WizardParamProperty(DefaultValue = true)]
		public bool CollateCopies
		{
			get { return m_CollateCopies; }
			set { m_CollateCopies = value; }
		}
		[Common.WizardParamProperty(DefaultValue = 1)]
		[Common.SharedResultProperty(LinkedTo = "NumberOfCopies")]
		public int NumberOfCopies
		{
			get { return m_NumOfCopies; }
			set { m_NumOfCopies = value; }
		}

		[Common.SharedResultProperty(LinkedTo   = "DataLayer")]
		public IFeatureLayer BDSLayer
		{
			get { return m_BDSLayer; }
			set { m_BDSLayer = value; }
		}

		[Common.WizardParamProperty(DefaultValue = false)]
		public bool ExportReport
		{
			get	{ return this.chbExportReport.Checked; }
			set { this.chbExportReport.Checked = value; }
		}

		[Common.WizardParamProperty(DefaultValue = false)]
		public bool PrintReport
		{
			get	{ return this.chbPrintReport.Checked; }
			set { this.chbPrintReport.Checked = value; }
		}

		[Common.WizardParamProperty(DefaultValue = true)]
		public bool OpenReport
		{
			get	{ return this.chbOpenReport.Checked; }
			// m_Initializing guards the check-box handler so setting this parameter does not run
			// UpdateControls.
			set { m_Initializing = true; this.chbOpenReport.Checked = value; m_Initializing = false;}
		}


		[Common.SharedResultProperty(LinkedTo = "ReportCreationActions")]
		public int ReportActions
		{
			// Bit flags gathered only while cbReport is checked: open adds 1, print adds 2, export
			// adds 4; with open and print checked the value is 3.
			get 
			{
				int flags = 0;
				if (cbReport.Checked && chbExportReport.Checked)
					flags |= 4;
				if (cbReport.Checked && chbOpenReport.Checked)
					flags |= 1;
				if (cbReport.Checked && chbPrintReport.Checked)
					flags |= 2;
				return flags;
			}
		}
		#endregion Properties

		private bool GoodReportName(string name)
		{
			// Rejects blank names and names that begin with a space before asking the reports
			// folder.
			if (name.Trim() == "" ||
				name.Length > 0 && name[0] == ' ') return false;

			bool res = true;
			// The active project's reports folder is looked up once and cached for later checks.
			if (m_reportsFolder == null)
			{
				IBAProject project = Common.Utilities.GetActiveProject(m_application);
				m_reportsFolder = project.ReportsFolder as IBAFolder;
			}
			try 
			{
				// A name already in the folder, or any exception from the lookup, makes the name
				// unusable.
				if (m_reportsFolder.ItemExists(name, "")) 
					res = false;
			}
			catch 
			{
				res = false;
			}

			return res;
		}

		private bool EnableFinish
		{
			get
			{
				// At least one output, a report, Excel or a table, must be chosen, and a chosen
				// report needs a usable name.
				if (!cbReport.Checked && !chbGenerateExcel.Checked && !chbGenerateDatabase.Checked) return false;
				if (cbReport.Checked && !GoodReportName(tbReportName.Text))	return false;
				return true;
			}
		}

		public override bool OnLoad ()
		{
			bool res = base.OnLoad ();

			// Online data rules out a report for this run.
			bool useOnlineData = (bool)m_resultProperties.GetProperty("UseOnlineData");
			if (useOnlineData)
				m_ReportPossibility = GroupPosibilityEnum.Impossible;
			
			VarInfo varInfo = new VarInfo();
			varInfo.BDSFL = GetResultProperty("FindSimilarBDSID") as IFeatureLayer;
			ArrayList demoFields = new ArrayList();
			string findSimilarFields = (string)GetResultProperty("FindSimilarFields");
			// Builds a VarInfo from the earlier pages' results so the title row, and hence the
			// sort-field list, matches the columns the report will have.
			BenchmarkComponent.RestoreSelectedFieldsList(findSimilarFields, ref demoFields);
			varInfo.DemoFields = SummProps.ArrayList2Strings(demoFields);

			ArrayList fieldsTA = new ArrayList();
			if (!(bool)GetResultProperty("SkippingTAFieldsSelection"))
				fieldsTA = (ArrayList)GetResultProperty("BenchmarkTAFields");

			varInfo.TAFields = SummProps.ArrayList2Strings(fieldsTA);
			
			Array taDatas = (Array)GetResultProperty("BenchmarkTACollections");
			// The result array is copied into a typed array; elements of another type make the
			// copy throw.
			BenchmarkSelectTAImproved.TradeAreaData[] tadatasarray = new BenchmarkSelectTAImproved.TradeAreaData[taDatas.Length];
			taDatas.CopyTo(tadatasarray, 0);

			for (int i = 0; i < tadatasarray.Length; i++)
			{
				BenchmarkSelectTAImproved.TradeAreaData ind = tadatasarray[i];
				IFeatureLayer layer = ind.Layer;
				varInfo.AddTA(layer.FeatureClass);
			}

			varInfo.IsBenchmarking = (bool)GetResultProperty("BenchmarkingEnable");
			// VarInfo takes its orientation flag as the opposite of the columns radio button.
			varInfo.IsColumnsOrientation = !rbVariablesInColumns.Checked;

			string firstTAField = "";
			varInfo.GenerateTitleRow ();
			cmbSortReportFields.Items.Clear();
			List<string> currentTitleRow = new List<string>();
			for (int i = 0; i < varInfo.TitleRow.Length; i++)
			{
				// Columns marked IsWaste are left out of the sort list.
				if (varInfo.IsWaste[i]) continue;

				string caption = varInfo.TitleRow[i];
				IdLayerType fieldInfo = varInfo.GetFieldInfo(i);
				// A Number-sort column sets the trade-area field name used to build the captions
				// of the sort columns after it.
				if (fieldInfo.SortOpt == esriBABenchmarkSortOptions.esriBABenchmarkNumber)
					firstTAField = caption;
				if (fieldInfo.SortOpt != esriBABenchmarkSortOptions.esriBABenchmarkNoSort &&
					fieldInfo.SortOpt != esriBABenchmarkSortOptions.esriBABenchmarkNumber)
					caption = GpFunctions.GPBenchmarkReport.GetFieldByType(firstTAField, fieldInfo.SortOpt);
				// A caption already in the list gets a trailing space so the items stay distinct;
				// two "Total" columns appear as "Total" and "Total ".
				if (currentTitleRow.Contains(caption)) 
					caption += " ";

				currentTitleRow.Add(caption);
				cmbSortReportFields.Items.Add(caption);
			}
			// Restores the sort field saved by ReadFromPropertySet by exact caption, falling back
			// to the first entry.
			int index = cmbSortReportFields.FindStringExact(m_selSortName);
			cmbSortReportFields.SelectedIndex = (index >= 0) ? index : 0;

			Wizard.EnableFinish (true);
			// A missing or taken saved name is replaced by the next free numbered "Benchmark
			// Report" name.
			if (!GoodReportName(m_reportName))
			{
				tbReportName.Text = GetAvailableName(c_ReportBaseName);
			}
			else
			{
				tbReportName.Text = m_reportName;
			}
			// Impossible disables the report group and unchecks the report; Necessary locks the
			// report check box on.
			switch (ReportPossibility)
			{
				case GroupPosibilityEnum.Impossible:
					cbReport.Checked = false;
					gbReport.Enabled = false;
					break;
				case GroupPosibilityEnum.Necessary: 
					cbReport.Checked = true;
					cbReport.Enabled = false;
					break;
				case GroupPosibilityEnum.NotNecessary: 
					break;
			}
			// Reset so any failure below leaves the count unknown and OnNext falls back to
			// MAX_REPORT_COLUMN_COUNT.
			m_reportColumnCount = -1;
			//Count column number
			try
			{
				m_titleFieldsCount = varInfo.IsLayerNameField ? 5 : 4;
				BAInterfaces.IBARepository repository = dalraRa.Repository.BARepository.Default;
				if(repository.ReportTemplatesFolder == null)
					throw new BAGPUserInfoException(80162);

				string reportName = System.IO.Path.Combine(repository.ReportTemplatesFolder.Path, c_ReportBaseName);

				ReportTemplate template = new ReportTemplate();
				template.Load(reportName);

				Section tableSection = null;
				// The column count comes from the first section of type Normal that has a table.
				foreach (Section section in template.Sections)
				{
					if (section.Type == SectionType.Normal)
					{
						tableSection = section;
						break;
					}
				}
				if (tableSection != null && tableSection.Table != null)
					m_reportColumnCount = tableSection.Table.ColumnCount;
			}
			catch {}

			// Without a report, Excel is checked so EnableFinish still sees one output.
			if (ReportPossibility == GroupPosibilityEnum.Impossible)
				this.chbGenerateExcel.Checked = true;

            chbGenerateExcel.Enabled = ReportFrameworkUtilities.GetVersionByProgID("Excel.Application") >= 9;

			// Control states are set only after the check boxes above have their values.
			UpdateControls();
			UpdateCBExportFormat();
			return res;
		}
		
		/// <summary>
		/// Returns the base name with the lowest free number from 1 up; if "Benchmark Report 1" and
		/// "Benchmark Report 2" exist, the result is "Benchmark Report 3".
		/// </summary>
		public string GetAvailableName (string baseName)
		{

			if (m_reportsFolder == null)
			{
				IBAProject project = Common.Utilities.GetActiveProject(m_application);
				m_reportsFolder = project.ReportsFolder as IBAFolder;
			}

			int i = 1;
			while (m_reportsFolder.ItemExists(baseName + " " + i.ToString(), ""))
				i++;

			return baseName + " " + i.ToString();

		}

		private void cbReport_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void tbReportName_TextChanged(object sender, System.EventArgs e)
		{
			// While no custom title is set, the title follows the name; m_cancelEvents stops this
			// copy from being stored as a custom title.
			if (m_reportTitle == "")
			{
				m_cancelEvents = true;
				tbReportTitle.Text = tbReportName.Text;
				m_cancelEvents = false;
			}
			UpdateControls();
		}

		public override bool OnNext()
		{
			// Counts the columns the chosen layout would need and compares them with the
			// template's capacity.
			int iSelectedCount = 0;
			int iExceededCount = 0;

			if (rbVariablesInColumns.Checked)
			{
				// With variables in columns, each sort-list entry becomes a column.
				iSelectedCount = cmbSortReportFields.Items.Count;
				iExceededCount = m_titleFieldsCount;
			} 
			else
			{
				// With variables in rows, each counted trade area becomes a column, plus one more
				// when benchmarking is on.
				iSelectedCount = GetBoundaryCount();
				iExceededCount = 1;
				bool isBenchmarking = (bool)GetResultProperty("BenchmarkingEnable");
				if (isBenchmarking)
				{
					iSelectedCount += 1;
					iExceededCount += 1;
				}
			}
			string selectedWarning = string.Empty;
			// Warns when the count is above 14 with an unknown template, or above a known template
			// count; for example 12 areas against a 10-column template warns.
			if (m_reportColumnCount == -1 && iSelectedCount > MAX_REPORT_COLUMN_COUNT || 
				m_reportColumnCount > 0 && iSelectedCount > m_reportColumnCount)
			{
				selectedWarning = RMW.GetStr("IDS_NUMBER_SELECTED_FILEDS", this);
			}

			// Cancel on the warning keeps the wizard on this page; OK goes on.
			if (!String.IsNullOrEmpty(selectedWarning) && MsgUtilities.ShowMessage(this.Handle, selectedWarning, 
				(int)MessageBoxButtons.OKCancel | (int)MessageBoxIcon.Warning) == (int)DialogResult.Cancel)
				return false;
			if (cbReport.Checked)
			{
				if (!GoodReportName(tbReportName.Text))
				{
					MsgUtilities.ShowMessage(this.Handle, RMW.GetStr("IDS_REPORT_WITH_THIS_NAME2", this), 
						(int)MessageBoxButtons.OK | (int)MessageBoxIcon.Error);
					return false;
				}
			}
			else
			{
				// With no report chosen, a free default name is still stored so later steps get a
				// valid report name.
				tbReportName.Text = m_reportName = GetAvailableName(c_ReportBaseName);
			}

			if (!EnableFinish) 
			{
				MsgUtilities.ShowMessage(this.Handle, RMW.GetStr("IDS_WRONG_OUTFORMATS", this), 
					(int)MessageBoxButtons.OK | (int)MessageBoxIcon.Error);
				return false;
			}
			return base.OnNext();
		}

		private void chbOpenReport_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_Initializing) return;
			UpdateControls();
		}

		private void btnOptions_Click(object sender, System.EventArgs e)
		{
			// Current settings are copied into the dialog and copied back only when it closes with
			// OK.
			AdvancedOptionsDlg optionsDlg = new AdvancedOptionsDlg();
			optionsDlg.Application	 = m_application;
			optionsDlg.DataLayerName = m_BDSLayerName;
			optionsDlg.ExportPath    = m_ExportPath;
			optionsDlg.ExportFormat  = m_ExportFormat;
			optionsDlg.PrinterName   = m_PrinterName;
			optionsDlg.CollateCopies   = m_CollateCopies;
			optionsDlg.NumberOfCopies  = (short)m_NumOfCopies;
			if (optionsDlg.ShowDialog() == DialogResult.OK)
			{
				m_ExportPath   = optionsDlg.ExportPath;
				m_ExportFormat = optionsDlg.ExportFormat;
				UpdateCBExportFormat();
				m_PrinterName    = optionsDlg.PrinterName;
				m_CollateCopies  = optionsDlg.CollateCopies;
				m_NumOfCopies     = optionsDlg.NumberOfCopies;
				m_BDSLayer		 = optionsDlg.DataLayer;
                // With no layer chosen, the stored name and path are cleared so later lookups find
                // nothing.
                if (m_BDSLayer == null)
                {
                    m_BDSLayerName = "";
                    m_BDSLayerPath = "";
                }
                else
                {
                    // Name and path are refreshed only when the chosen layer's name differs from
                    // the stored one.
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
			}
		}

		private void chbExportReport_CheckedChanged(object sender, System.EventArgs e)
		{
			cbExportFormat.Enabled = cbReport.Checked && chbExportReport.Checked;		
		}

		protected override void ReadWizardParams ()
		{
			// Base parameters are read first so the printer and layer steps work from the restored
			// values.
			base.ReadWizardParams ();
			RestorePrinterSettings();
			RestoreBDSLayer();
		}

		private void RestorePrinterSettings()
		{
			// Global printer settings are used only when no printer name was restored; bad text
			// falls back to collating and one copy.
			if (m_PrinterName.Length == 0)
			{
				m_PrinterName = GlobalProperties.GetProperty("PrinterName") as string;

				try
				{
					string strCollateCopies = GlobalProperties.GetProperty("CollateCopies") as string;
					if(strCollateCopies != null)
						m_CollateCopies = bool.Parse(strCollateCopies);
				}
				catch
				{
					m_CollateCopies = true;
				}
				try
				{
					string strNumOfCopies = GlobalProperties.GetProperty("NumOfCopies") as string;
					if(strNumOfCopies != null)
						m_NumOfCopies = short.Parse(strNumOfCopies, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch
				{
					m_NumOfCopies = 1;
				}
			}
		}

		private void RestoreBDSLayer()
		{
			// Cleared first so that with no matching layer in the map, name and path end up empty.
			m_BDSLayer = null;
			UID filterID = new UIDClass();
			filterID.Value = "{6CA416B1-E160-11D2-9F4E-00C04F6BC78E}";
			// Walks the focus map's layers, including layers nested in groups, that match the UID
			// filter.
			IEnumLayer enumLayer = ((IMxDocument) m_application.Document).FocusMap.get_Layers(filterID, true);
			ILayer  layer ;
            while ((layer = enumLayer.Next()) != null)
            {
				if (Common.Utilities.IsLayerBDS(layer))
				{
					// The first BDS layer found is kept as a fallback in case none matches the
					// saved name and path.
					if (m_BDSLayer == null)
						m_BDSLayer = layer as IFeatureLayer;

					string layerPath = DBUtilities.GetFeatureClassPath((layer as IFeatureLayer).FeatureClass);
					// A layer matching both the saved name and its feature class path wins and
					// ends the search.
					if (layer.Name == m_BDSLayerName && layerPath == m_BDSLayerPath)
					{
						m_BDSLayer = layer as IFeatureLayer;
						break;
					}
				}
			}
			// Name and path are rewritten from the chosen layer so they always describe the layer
			// actually used.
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

		protected override void ReadFromPropertySet (IPropertySet propertySet)
		{
			base.ReadFromPropertySet (propertySet);

			// Each setting is read in its own try so a missing key keeps that setting's default.
			if (propertySet == null) return;

				m_createReport = true;
				try 
				{
					m_createReport = (bool)propertySet.GetProperty (PageName + ".UseReport");
				}
				catch {}
				m_reportName = "";
				try 
				{
					m_reportName = (string)propertySet.GetProperty (PageName + ".ReportName");
				}
				catch {}
				// These keys share one try, so a failure on one skips the keys after it in the
				// group.
				try 
				{
					chbGenerateExcel.Checked = (bool)propertySet.GetProperty (PageName + ".ExcelGenerate");
					chbGenerateDatabase.Checked = (bool)propertySet.GetProperty (PageName + ".TableGenerate");
					bool variablesInColumns = (bool)propertySet.GetProperty (PageName + ".LayoutVariablesInColumns");
					if(variablesInColumns)
						rbVariablesInColumns.Checked = true;
					else
						rbVariablesInRows.Checked = true;

					chbAddLayerNameField.Checked = (bool)propertySet.GetProperty (PageName + ".AddLayerNameField");

				}
				catch {}
				try 
				{
					chbSortTA.Checked = (bool)propertySet.GetProperty ("BenchmarkSortTA");
					// The sort field and direction are read only when sorting was saved as on.
					if (chbSortTA.Checked)
					{
						m_selSortName = (string)propertySet.GetProperty ("BenchmarkTAFieldForSort");
						chbSortTADescend.Checked = (bool)propertySet.GetProperty ("BenchmarkSortTADescend");
					}
				}
				catch {}
				try 
				{
					m_isBenchmarking = (bool)propertySet.GetProperty ("BenchmarkingEnable");
				}
				catch {}

			m_supressOptions = false;
			try 
			{
				// Read here but not used elsewhere on this page.
				m_supressOptions = (bool)propertySet.GetProperty ("REPORTS_SUPRESS_OPTIONS");
			}
			catch {}
		}

		protected override void WriteToPropertySet (IPropertySet propertySet)
		{
			base.WriteToPropertySet (propertySet);

			if (propertySet == null) return;

			// Copies the report check box and name text into the fields before they are saved.
			UpdateVariables();

			propertySet.SetProperty (PageName + ".UseReport", m_createReport);
			propertySet.SetProperty (PageName + ".ReportName", m_reportName);
			propertySet.SetProperty (PageName + ".ExcelGenerate", chbGenerateExcel.Checked);
			propertySet.SetProperty (PageName + ".TableGenerate", chbGenerateDatabase.Checked);
			propertySet.SetProperty (PageName + ".LayoutVariablesInColumns", rbVariablesInColumns.Checked);
			propertySet.SetProperty (PageName + ".AddLayerNameField", chbAddLayerNameField.Checked);

			propertySet.SetProperty ("BenchmarkSortTA", chbSortTA.Checked);
			if (chbSortTA.Checked)
			{
				// The sort field is saved by caption text, which OnLoad matches exactly against
				// the rebuilt list.
				propertySet.SetProperty("BenchmarkTAFieldForSort", cmbSortReportFields.Text);
				propertySet.SetProperty ("BenchmarkSortTADescend", chbSortTADescend.Checked);
			}
		}
		

		protected override void WriteResults (IPropertySet propertySet)
		{
			base.WriteResults (propertySet);

			if (propertySet == null) return;

			// A report is requested only when one is possible and the user chose one.
			propertySet.SetProperty ("OutputToReport", !(ReportPossibility  == GroupPosibilityEnum.Impossible) && m_createReport);

			propertySet.SetProperty("BenchmarkGenerateExcel", chbGenerateExcel.Checked);
			propertySet.SetProperty("BenchmarkGenerateDB", chbGenerateDatabase.Checked);
			propertySet.SetProperty("OutputReportName", m_reportName);
			// Without a custom title, the report name serves as the title.
			if (chkUseTitle.Checked)
				propertySet.SetProperty("OutputReportTitle", tbReportTitle.Text);
			else
				propertySet.SetProperty("OutputReportTitle", tbReportName.Text);
			// Layout code passed on: 1 for variables in columns, 2 for variables in rows.
			int layoutWay = 0;
			if (rbVariablesInColumns.Checked)
				layoutWay = 1;
			else
				layoutWay = 2;
			propertySet.SetProperty("BenchmarkLayoutWay", layoutWay);
			propertySet.SetProperty("BenchmarkAddLayerNameField", chbAddLayerNameField.Checked);
		}


		private void UpdateVariables()
		{
			m_createReport      = cbReport.Checked;

			m_reportName        = tbReportName.Text;
		}

		private void UpdateControls()
		{
			tbReportName.Enabled		= cbReport.Checked;
			chkUseTitle.Enabled = cbReport.Checked;
			tbReportTitle.Enabled       = cbReport.Checked;

			chbExportReport.Enabled     = cbReport.Checked;
			chbPrintReport.Enabled      = cbReport.Checked;
			chbOpenReport.Enabled       = cbReport.Checked;
			cbExportFormat.Enabled      = cbReport.Checked && chbExportReport.Checked;

			btnOptions.Enabled          = cbReport.Checked;
			// This later assignment decides the title box: enabled only while chkUseTitle is
			// checked.
			tbReportTitle.Enabled = chkUseTitle.Checked;
			// A disabled title box is emptied, with m_cancelEvents set so the stored custom title
			// is kept.
			if (!tbReportTitle.Enabled)
			{
				m_cancelEvents = true;
				tbReportTitle.Text = "";
				m_cancelEvents = false;
			}
			bool bEnableNext = EnableFinish;

			// With a title in use, Next also needs a non-empty title.
			if (chkUseTitle.Checked)
				bEnableNext &= ReportTitle != null && ReportTitle.Length != 0;

			Wizard.EnableNext(bEnableNext);

		}

		private void cbAnalysis_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void tbAnalysisName_TextChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void UpdateCBExportFormat()
		{
			if (cbExportFormat.Items.Count > 0)
			{
				// An out-of-range index falls back to 0 before lookup.
				if ((m_ExportFormat < 0) || (m_ExportFormat >= ReportFrameworkUtilities.SUPPORTED_FORMATS_COUNT))
					m_ExportFormat = 0;
				ExportFormatDescription format = ReportFrameworkUtilities.IndexToFormat(m_ExportFormat);
				// Selects by display name; a format not in the list gives -1, which clears the
				// selection.
				int ind = cbExportFormat.FindStringExact(format.DisplayName);
				cbExportFormat.SelectedIndex = ind;
			}
		}

		/// <summary>
		/// Counts trade-area features the report will use across all chosen layers, skipping
		/// excluded ones; OnNext uses it as the column count for the rows layout.
		/// </summary>
		private int GetBoundaryCount ()
		{
			int retVal = 0;

			Array taDatasArray = (Array)GetResultProperty("BenchmarkTACollections");
			BenchmarkSelectTAImproved.TradeAreaData[] taDatas = new BenchmarkSelectTAImproved.TradeAreaData[taDatasArray.Length];
			taDatasArray.CopyTo(taDatas, 0);

			IFeature feature = null;
            ICursor cursor = null;
            IFeatureCursor fCursor = null;  

			for (int i = 0; i < taDatas.Length; i++)
			{
				BenchmarkSelectTAImproved.TradeAreaData ind = taDatas[i];
				IFeatureLayer layer = ind.Layer;
				IFeatureClass taFeatureClass = layer.FeatureClass;
				int idIndex = taFeatureClass.Fields.FindField(ind.AreaID);
				ISpatialFilter filter = new SpatialFilterClass();

                // Adds the shared study-area geometry filter before the field list is set.
                Common.Utilities.ApplySAGeometryFilter(filter, taFeatureClass);

				// Only the OID, shape and area-ID fields are fetched.
				filter.SubFields = taFeatureClass.OIDFieldName;
				filter.AddField(taFeatureClass.ShapeFieldName);
				filter.AddField(ind.AreaID);

				ISelectionSet taSelectionSet = null;
				switch (ind.UseSelectedOption)
				{
					case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useAll:
						fCursor = taFeatureClass.Search(filter as IQueryFilter, false);
						break;
					case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSelected:
						taSelectionSet = (layer as IFeatureSelection).SelectionSet;
						taSelectionSet.Search(filter as IQueryFilter, false, out cursor); 
						fCursor = cursor as IFeatureCursor;
						break;
					case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSingle:
						string singleFeatureId = ind.SingleFeatureID;
						// String IDs are quoted with single quotes doubled, so O'Neil becomes
						// 'O''Neil'; other field types use the ID as it is.
						if (taFeatureClass.Fields.get_Field(idIndex).Type == esriFieldType.esriFieldTypeString)
							filter.WhereClause = ind.AreaID + "='" + (singleFeatureId == null ? null : singleFeatureId.Replace("'", "''")) + "'";
						else
							filter.WhereClause = ind.AreaID + "=" + singleFeatureId;
						fCursor = taFeatureClass.Search(filter as IQueryFilter, false);
						break;
				}

				string taExcludeInfo = (string)GetResultProperty("BenchmarkExcludeTA");
				List<string> taExcluded = new List<string>();
				// The excluded list is read again for each trade-area layer.
				taExcluded = Common.XMLUtilities.DeserializeFromXml(taExcludeInfo, typeof(List<string>)) as List<string>;
			   
				while ((feature = fCursor.NextFeature()) != null)
				{
					string id = feature.get_Value(feature.Fields.FindField(ind.AreaID)).ToString();
					string uniqName = GPBenchmarkReport.GetUniqueTAName(layer, id);
					// Exclusions are matched on the unique name built from the layer and the
					// feature's ID.
					if (taExcluded.Contains(uniqName)) continue;

					retVal++;
				}
			}
			return retVal;
		}

		public GroupPosibilityEnum ReportPossibility
		{
			get	{ return m_ReportPossibility; }
			set 
			{   
				m_ReportPossibility = value; 
				// Making a report impossible makes the dataset output necessary.
				if (value == GroupPosibilityEnum.Impossible)
					m_DatasetPossibility = GroupPosibilityEnum.Necessary;
			}
		}

		protected bool DefaultItemNameRequired(string currentName)
		{
			if (currentName == "")
				return true;
			return false;
		}

		/// <summary>
		/// Tries, in order, DefaultName, the owner's subcategory and caption, CurrentOptionName and
		/// CurrentCategoryName, and ends with "item"; a missing property or null text moves on to
		/// the next source.
		/// </summary>
		protected virtual string DefaultItemNameBase
		{
			get
			{
				string retStr = "";
				try
				{
					if (retStr == "")
					{
						retStr = (string)GetResultProperty("DefaultName");
						retStr = retStr.Trim();
					}
				}
				catch 
				{
				}
				if (retStr == "" && Owner != null && Owner is BAInterfaces.IBA9ComponentInfo)
				{
					BAInterfaces.IBA9ComponentInfo componentInfo = (BAInterfaces.IBA9ComponentInfo)Owner;
					retStr = componentInfo.Subcategory + " " + componentInfo.Caption;
					retStr = retStr.Trim();
				}
				try
				{
					if (retStr == "")
					{
						retStr = (string)GetResultProperty("CurrentOptionName");
						retStr = retStr.Trim();
					}
				}
				catch 
				{
				}
				try
				{
					if (retStr == "")
					{
						retStr = (string)GetResultProperty("CurrentCategoryName");
						retStr = retStr.Trim();
					}
				}
				catch 
				{
				}
				if (retStr == "")
				{
					retStr = "item";
				}
				return retStr;
			}
		}

		protected string DefaultItemName
		{
			get
			{
				try
				{
					BAInterfaces.IBAFolder folder = null;
					BAInterfaces.IBARepository repository = dalraRa.Repository.BARepository.Default;
					if (folder == null)
						return "";
					return dalraRa.Common.IOUtilitiesDesktop.GetDefaultName(folder, DefaultItemNameBase);
				}
				catch 
				{
				}
				return "";
			}
		}

		protected bool DefaultReportNameRequired(string currentName)
		{
			if (currentName == "")
				return true;
			return false;
		}

		/// <summary>
		/// Tries DefaultReportName, the owner's subcategory and caption, then the first selected
		/// report template; with none it returns DefaultItemNameBase plus " Report", such as "item
		/// Report".
		/// </summary>
		protected virtual string DefaultReportNameBase
		{
			get
			{
				string retStr = "";
				try
				{
					if (retStr == "")
					{
						retStr = (string)GetResultProperty("DefaultReportName");
					}
				}
				catch 
				{
				}
				if (retStr == "" && Owner != null && Owner is BAInterfaces.IBA9ComponentInfo)
				{
					BAInterfaces.IBA9ComponentInfo componentInfo = (BAInterfaces.IBA9ComponentInfo)Owner;
					retStr = componentInfo.Subcategory + " " + componentInfo.Caption;
					retStr = retStr.Trim();
				}
				try
				{
					if (retStr == "")
					{
						retStr = ((string[]) GetResultProperty ("SelectedReportTemplates"))[0];
					}
				}
				catch 
				{
				}
				if (retStr == "")
				{
					retStr = DefaultItemNameBase + " Report";
				}
				return retStr;
			}
		}

		protected string DefaultReportName
		{
			get
			{
				try
				{
					BAInterfaces.IBAFolder folder = null;
					BAInterfaces.IBARepository repository = dalraRa.Repository.BARepository.Default;
					// Uses the project from the application's project property and its reports
					// folder.
					BAInterfaces.IBAProject project = repository.GetProject(Common.Utilities.GetProjectProperty(m_application));
					folder = project.ReportsFolder as IBAFolder;
					if (folder == null) return "";
					// Any failure while looking up the folder or the name gives an empty string.
					return dalraRa.Common.IOUtilitiesDesktop.GetDefaultName(folder, DefaultReportNameBase);
				}
				catch 
				{
				}
				return "";
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkOutputSettingsCRPage));
			this.cbReport = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbReportName = new System.Windows.Forms.TextBox();
			this.tbReportTitle = new System.Windows.Forms.TextBox();
			this.gbReport = new System.Windows.Forms.GroupBox();
			this.chbSortTADescend = new System.Windows.Forms.CheckBox();
			this.cmbSortReportFields = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbVariablesInRows = new System.Windows.Forms.RadioButton();
			this.rbVariablesInColumns = new System.Windows.Forms.RadioButton();
			this.chbSortTA = new System.Windows.Forms.CheckBox();
			this.chbAddLayerNameField = new System.Windows.Forms.CheckBox();
			this.chbGenerateDatabase = new System.Windows.Forms.CheckBox();
			this.chbGenerateExcel = new System.Windows.Forms.CheckBox();
			this.cbExportFormat = new System.Windows.Forms.ComboBox();
			this.chbOpenReport = new System.Windows.Forms.CheckBox();
			this.chbPrintReport = new System.Windows.Forms.CheckBox();
			this.btnOptions = new System.Windows.Forms.Button();
			this.chbExportReport = new System.Windows.Forms.CheckBox();
			this.chkUseTitle = new System.Windows.Forms.CheckBox();
			this.gbReport.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbReport
			// 
			this.cbReport.Checked = true;
			this.cbReport.CheckState = System.Windows.Forms.CheckState.Checked;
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
			// gbReport
			// 
			this.gbReport.Controls.Add(this.chbSortTADescend);
			this.gbReport.Controls.Add(this.cmbSortReportFields);
			this.gbReport.Controls.Add(this.groupBox1);
			this.gbReport.Controls.Add(this.chbSortTA);
			this.gbReport.Controls.Add(this.chbAddLayerNameField);
			this.gbReport.Controls.Add(this.chbGenerateDatabase);
			this.gbReport.Controls.Add(this.chbGenerateExcel);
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
			// chbSortTADescend
			// 
			resources.ApplyResources(this.chbSortTADescend, "chbSortTADescend");
			this.chbSortTADescend.Name = "chbSortTADescend";
			this.chbSortTADescend.UseVisualStyleBackColor = true;
			// 
			// cmbSortReportFields
			// 
			this.cmbSortReportFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbSortReportFields, "cmbSortReportFields");
			this.cmbSortReportFields.FormattingEnabled = true;
			this.cmbSortReportFields.Name = "cmbSortReportFields";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbVariablesInRows);
			this.groupBox1.Controls.Add(this.rbVariablesInColumns);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// rbVariablesInRows
			// 
			resources.ApplyResources(this.rbVariablesInRows, "rbVariablesInRows");
			this.rbVariablesInRows.Name = "rbVariablesInRows";
			this.rbVariablesInRows.UseVisualStyleBackColor = true;
			// 
			// rbVariablesInColumns
			// 
			this.rbVariablesInColumns.Checked = true;
			resources.ApplyResources(this.rbVariablesInColumns, "rbVariablesInColumns");
			this.rbVariablesInColumns.Name = "rbVariablesInColumns";
			this.rbVariablesInColumns.TabStop = true;
			this.rbVariablesInColumns.UseVisualStyleBackColor = true;
			this.rbVariablesInColumns.CheckedChanged += new System.EventHandler(this.rbVariablesInColumns_CheckedChanged);
			// 
			// chbSortTA
			// 
			resources.ApplyResources(this.chbSortTA, "chbSortTA");
			this.chbSortTA.Name = "chbSortTA";
			this.chbSortTA.UseVisualStyleBackColor = true;
			this.chbSortTA.CheckedChanged += new System.EventHandler(this.chbSortTA_CheckedChanged);
			// 
			// chbAddLayerNameField
			// 
			resources.ApplyResources(this.chbAddLayerNameField, "chbAddLayerNameField");
			this.chbAddLayerNameField.Name = "chbAddLayerNameField";
			this.chbAddLayerNameField.UseVisualStyleBackColor = true;
			// 
			// chbGenerateDatabase
			// 
			resources.ApplyResources(this.chbGenerateDatabase, "chbGenerateDatabase");
			this.chbGenerateDatabase.Name = "chbGenerateDatabase";
			this.chbGenerateDatabase.UseVisualStyleBackColor = true;
			this.chbGenerateDatabase.CheckedChanged += new System.EventHandler(this.cbReport_CheckedChanged);
			// 
			// chbGenerateExcel
			// 
			resources.ApplyResources(this.chbGenerateExcel, "chbGenerateExcel");
			this.chbGenerateExcel.Name = "chbGenerateExcel";
			this.chbGenerateExcel.UseVisualStyleBackColor = true;
			this.chbGenerateExcel.CheckedChanged += new System.EventHandler(this.cbReport_CheckedChanged);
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
			// BenchmarkOutputSettingsCRPage
			// 
			this.Controls.Add(this.gbReport);
			this.Name = "BenchmarkOutputSettingsPage";
			resources.ApplyResources(this, "$this");
			this.gbReport.ResumeLayout(false);
			this.gbReport.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void tbReportTitle_TextChanged(object sender, System.EventArgs e)
		{
			// Text written by code is ignored; only the user's own edits change m_reportTitle.
			if (m_cancelEvents) return;
			// A title equal to the name counts as no custom title, so it follows later name
			// changes.
			if (tbReportTitle.Text == tbReportName.Text)
				m_reportTitle = "";
			else
				m_reportTitle = tbReportTitle.Text;
			UpdateControls();
		}

		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			// Sets the title box to empty, the stored custom title, or the name, with
			// m_cancelEvents set so the title handler does not record it.
			m_cancelEvents = true;
			if (!chkUseTitle.Checked)
			{
				tbReportTitle.Text = "";
			}
			else
			{
				if (m_reportTitle == "")
					tbReportTitle.Text = tbReportName.Text;
				else
					tbReportTitle.Text = m_reportTitle;
			}
			m_cancelEvents = false;


			UpdateControls();
		}

		private void chbSortTA_CheckedChanged(object sender, System.EventArgs e)
		{
			// The sort field and descending option are usable only while sorting is on.
			if (chbSortTA.Checked)
			{
				cmbSortReportFields.Enabled = true;
				chbSortTADescend.Enabled = true;
			}
			else
			{
				cmbSortReportFields.Enabled = false;
				chbSortTADescend.Enabled = false;
			}
		}

		private void rbVariablesInColumns_CheckedChanged(object sender, System.EventArgs e)
		{
			// Table output is allowed only with variables in columns; switching to rows also
			// unchecks it, which runs UpdateControls through its handler.
			if (rbVariablesInColumns.Checked)
			{
				chbGenerateDatabase.Enabled = true;
			}
			else
			{
				chbGenerateDatabase.Enabled = false;
				chbGenerateDatabase.Checked = false;
			}
		}

		private void cbExportFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ExportFormatDescription selectedFormat = (ExportFormatDescription)this.cbExportFormat.SelectedItem;
			// No selected item, as when the selection is cleared, leaves the stored format
			// unchanged.
			if (selectedFormat == null)
				return;
			m_ExportFormat = selectedFormat.num;
		}
	}
}
