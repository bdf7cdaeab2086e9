/*
 * Wizard page that collects how benchmark output is produced: whether to build a report and under
 * what name, title and formats, whether to also write Excel or a DBF table, the table layout and
 * the sort field. On load it reads earlier pages' results, such as trade area collections,
 * selected fields and the benchmarking flag. It uses them to fill the sort list and to learn the
 * report template's table width, which OnNext uses to warn when too many columns would result.
 * ReadFromPropertySet and WriteToPropertySet persist the page's choices under page-prefixed and
 * shared keys. WriteResults turns them into the flags later steps read, and the control events all
 * funnel into UpdateControls, which enables dependent controls and the wizard's Next button.
 */
namespace dalraRa.Reports 
{
    #region "using"
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Linq;

    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.ArcMapUI;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geometry;

    using BAInterfaces;
    using BABusinessObjectsLib;

    using dalraRa.Common;
    using dalraRa.CommonPages;
    using dalraRa.Controls.Controls;
    using dalraRa.GpFunctions;
    using dalraRa.Repository;
    using dalraRa.ReportingCoreBase;
    using dalraRa.ReportingRuntime;
    #endregion
    
    /// <summary>
    /// The fixed GUID together with ComVisible gives the page a stable COM class identity, so it
    /// can be created through COM.
    /// </summary>
    [System.Runtime.InteropServices.Guid("9125A474-E357-4829-97D3-435BCA287F6F")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class BenchmarkOutputSettingsPage : BaseStaticTextImagePage 
    {
        #region Predefined constants
        /// <summary>
        /// Column limit used by OnNext only when the report template's table column count could not
        /// be read (m_reportColumnCount still -1).
        /// </summary>
        private const int MAX_REPORT_COLUMN_COUNT = 14;
        /// <summary>
        /// Serves both as the template name loaded from the report templates folder in OnLoad and
        /// as the prefix for generated report names such as "Benchmark Report 1".
        /// </summary>
        private const string c_ReportBaseName = "Benchmark Report";
        #endregion

        #region Custom wizard result prop
        /// <summary>
        /// Reports folder of the active project, fetched lazily and then cached by
        /// ValidateReportName or GetAvailableName, whichever runs first.
        /// </summary>
        private IBAFolder m_reportsFolder = null;
        private string m_reportName = string.Empty;
        private string m_reportTitle = string.Empty;
        private bool m_createReport = false;
        private string m_BDSLayerName = null;
        private string m_BDSLayerPath = null;
        private IFeatureLayer m_BDSLayer = null;
        /// <summary>
        /// Column count of the first table section in the report template; -1 means unknown, which
        /// makes OnNext fall back to MAX_REPORT_COLUMN_COUNT.
        /// </summary>
        private int m_reportColumnCount = -1;
        /// <summary>
        /// Set in OnLoad to 5 when the variable info has a layer name field and 4 otherwise; stays
        /// -1 if that step throws first.
        /// </summary>
        private int m_titleFieldsCount = -1;
        /// <summary>
        /// Drives the switch in OnLoad: Impossible disables every report control, Necessary forces
        /// the report on and locks its checkbox, NotNecessary leaves the controls alone.
        /// </summary>
        private GroupPosibilityEnum m_ReportPossibility = GroupPosibilityEnum.NotNecessary;
        /// <summary>
        /// Filled from the shared REPORTS_SUPRESS_OPTIONS key in ReadFromPropertySet and reset to
        /// false before each read.
        /// </summary>
        private bool m_supressOptions = false;
        /// <summary>
        /// Sort field name restored from BenchmarkTAFieldForSort; OnLoad looks it up by exact text
        /// in the sort combo after rebuilding the list.
        /// </summary>
        private string m_selSortName = null;
        private bool m_isBenchmarking = false;
        #endregion

        #region Wizard Params
        [WizardParamProperty(DefaultValue = false)]
        public bool UseTitle
        {
            // Backed directly by the checkbox, so reading it reflects the current UI state rather
            // than a stored copy.
            get { return chkUseTitle.Checked; }
            set { chkUseTitle.Checked = value; }
        }
        [WizardParamProperty(DefaultValue = "")]
        public string ReportTitle
        {
            get { return tbReportTitle.Text; }
            set { tbReportTitle.Text = value; }
        }
        private IBA9PropertySet GlobalProperties
        {
            get { return ((IBA9Properties)dalraRa.Common.Utilities.GetBAExtension(m_application)).GlobalProperties; }
        }
        /// <summary>
        /// Returns null when no dataset is available; otherwise returns the property set of the
        /// current dataset, looked up by its ID through the extension.
        /// </summary>
        private IBA9PropertySet DatasetProperties
        {
            get
            {
                if (!dalraRa.Common.DatasetUtilities.IsDatasetAvailable)
                    return null;
                return ((IBA9Properties)dalraRa.Common.Utilities.GetBAExtension(m_application)).get_DatasetProperties(dalraRa.Common.DatasetUtilities.CurrentDataset.ID);
            }
        }
        [WizardParamProperty(DefaultValue = "")]
        public string BDSLayerName
        {
            get { return m_BDSLayerName; }
            // An empty or null value is replaced by the dataset's DefaultBDSLayer property when a
            // dataset is available, or by null when none is; RestoreBDSLayer later matches layers
            // against the resulting name.
            set
            {
                if ((value == null) || (value.Length == 0))
                    m_BDSLayerName = dalraRa.Common.DatasetUtilities.IsDatasetAvailable ? 
                        DatasetProperties.GetProperty("DefaultBDSLayer") as string : 
                        null;
                else
                    m_BDSLayerName = value;
            }
        }
        [WizardParamProperty(DefaultValue = "")]
        public string BDSLayerPath
        {
            get { return m_BDSLayerPath; }
            // Same fallback as BDSLayerName, using the dataset's DefaultBDSLayerPath property.
            set
            {
                if ((value == null) || (value.Length == 0))
                    m_BDSLayerPath = dalraRa.Common.DatasetUtilities.IsDatasetAvailable ?
                        DatasetProperties.GetProperty("DefaultBDSLayerPath") as string :
                        null;
                else
                    m_BDSLayerPath = value;
            }
        }
        [SharedResultProperty(LinkedTo = "ReportFormats")]
        [WizardParamProperty()]
        public string[] ReportFormats
        {
            // Passes straight through to the formats control, so WriteResults assigning this
            // property also changes what the control shows.
            get { return reportFormats.Formats; }
            set { reportFormats.Formats = value; }
        }
        [SharedResultProperty(LinkedTo = "DataLayer")]
        public IFeatureLayer BDSLayer
        {
            get { return m_BDSLayer; }
            set { m_BDSLayer = value; }
        }
        [WizardParamProperty(DefaultValue = true)]
        public bool OpenReport
        {
            get { return chbOpenReport.Checked; }
            // m_Initializing is raised around the assignment so chbOpenReport_CheckedChanged skips
            // UpdateControls while the value is restored from parameters.
            set
            {
                m_Initializing = true;
                chbOpenReport.Checked = value;
                m_Initializing = false;
            }
        }
        [SharedResultProperty(LinkedTo = "ReportCreationActions")]
        public int ReportActions
        {
            get
            {
                // Bit flags; bit 1 is set only when a report is being created and the open-report
                // option is checked, so both checked gives 1 and anything else gives 0.
                int result = 0;

                if (cbReport.Checked && chbOpenReport.Checked)
                    result |= 1;
                return result;
            }
        }
        #endregion

        #region Initialization
        private bool ValidateReportName(string name, bool showErrorProvider)
        {
            // Rejects a name that is empty, all whitespace or starts with a space, e.g. " Report"
            // fails even though it has text.
            if (name.Trim() == "" || name.StartsWith(" "))
            {
                errorProvider.SetError(tbReportName, dalraRa.Common.RMW.GetStrAsIs("IDS_INVALID_REPORT_NAME", this));
                return false;
            }

            bool result = true;

            // Caches the active project's reports folder on first use; later calls reuse it.
            if (m_reportsFolder == null)
            {
                IBAProject activeProject = dalraRa.Common.Utilities.GetActiveProject(m_application);
                m_reportsFolder = (IBAFolder)activeProject.ReportsFolder;
            }
            // Any exception from the existence check is treated as the name being unusable, so the
            // same already-exists message is shown.
            try
            {
                if (m_reportsFolder.ItemExists(name, ""))
                    result = false;
            }
            catch
            {
                result = false;
            }
            if (!result)
                errorProvider.SetError(tbReportName, String.Format(dalraRa.Common.RMW.GetStrAsIs("IDS_REPORT_NAMED_ALREADY_EXISTS", this), name));

            return result;
        }
        /// <summary>
        /// Finish needs at least one output, either a report or Excel; when a report is requested
        /// its name must also pass ValidateReportName, which may set an error on the name box.
        /// </summary>
        private bool EnableFinish(bool showErrorProvider)
        {
            if (!cbReport.Checked && !chbGenerateExcel.Checked)
                return false;
            if ((cbReport.Checked) && !ValidateReportName(tbReportName.Text, showErrorProvider))
                return false;
            return true;
        }
        #endregion

        #region BaseWizardPage overrides
        public BenchmarkOutputSettingsPage() 
        {
            InitializeComponent();
        }
        public override void Init(object application, IPropertySet wizardParams, IPropertySet resultProperties) 
        {
            // The base initialization runs first, so the base page is set up before the formats
            // control gets its extra entry.
            base.Init(application, wizardParams, resultProperties);

            // Adds a DBF choice alongside the standard report formats; Index -1 and no stitching
            // mark it as an extra entry that WriteResults later removes from the report format
            // list.
            FormatDescription dbfFormatDesc = new FormatDescription();
            dbfFormatDesc.Description = dalraRa.Common.RMW.GetStr("IDS_DBF_FORMAT", this);
            dbfFormatDesc.DisplayName = dalraRa.Common.RMW.GetStr("IDS_DBF_FORMAT_DISPLAYNAME", this);
            dbfFormatDesc.HtmlExtType = "dbf";
            dbfFormatDesc.Index = -1;
            dbfFormatDesc.SupportStitching = false;
            reportFormats.AdditionalFormats = new FormatDescription[] { dbfFormatDesc };
        }
        public override bool OnLoad() 
        {
            // The base OnLoad result is returned unchanged at the end; everything below only fills
            // the controls.
            bool result = base.OnLoad();

            // Запись всех необходимых переменных для формирования отчетов
            bool useOnlineData = (bool)m_resultProperties.GetProperty("UseOnlineData");
            // Builds the variable description from earlier wizard results: the BDS layer, the
            // demographic fields restored from their serialized string, the trade area fields and
            // one feature class per selected trade area.
            VarInfo var = new VarInfo();
            var.BDSFL = GetResultProperty("FindSimilarBDSID") as IFeatureLayer;
            ArrayList demoFields = new ArrayList();
            string tmp = (string)GetResultProperty("FindSimilarFields");
            BenchmarkComponent.RestoreSelectedFieldsList(tmp, ref demoFields);
            var.DemoFields = SummProps.ArrayList2Strings(demoFields);
            if (useOnlineData)
            {
                // For online data each demographic field is mapped through
                // GPBenchmarkReport.GESumms, keeping the same order as DemoFields.
                var.VarsUsedForOnlineData
                    = var.DemoFields
                        .Select(x => GPBenchmarkReport.GESumms[x]).ToArray();
            }

            // TA fields
            ArrayList fields = new ArrayList();
            // When the trade area field selection was skipped, the empty list created above is
            // used, so TAFields ends up empty.
            if (!(bool)GetResultProperty("SkippingTAFieldsSelection"))
            {
                fields = (ArrayList)GetResultProperty("BenchmarkTAFields");
            }
            var.TAFields = SummProps.ArrayList2Strings(fields);
            // Layers
            Array TAs = (Array)GetResultProperty("BenchmarkTACollections");
            // The result property comes back as an untyped Array; copying it into a typed array
            // gives access to each entry's Layer.
            BenchmarkSelectTAImproved.TradeAreaData[] TAsLayers = new BenchmarkSelectTAImproved.TradeAreaData[TAs.Length];
            TAs.CopyTo(TAsLayers, 0);
            for (int i = 0; i < TAsLayers.Length; i++)
            {
                BenchmarkSelectTAImproved.TradeAreaData TA = TAsLayers[i];
                IFeatureLayer TAFL = TA.Layer;
                var.AddTA(TAFL.FeatureClass);
            }

            var.IsBenchmarking = (bool)GetResultProperty("BenchmarkingEnable");
            var.IsColumnsOrientation = !rbVariablesInColumns.Checked;

            // Sorting fields
            string sortName = "";
            // GenerateTitleRow must run before TitleRow, IsWaste and GetFieldInfo are read in the
            // loop below.
            var.GenerateTitleRow();
            cmbSortReportFields.Items.Clear();
            List<string> usedTitles = new List<string>();
            for (int i = 0; i < var.TitleRow.Length; i++)
            {
                // Columns flagged as waste get no entry in the sort list, so combo indexes do not
                // match TitleRow indexes.
                if (var.IsWaste[i])
                    continue;
                string title = var.TitleRow[i];
                GpFunctions.IdLayerType mapLayer = var.GetFieldInfo(i);

                // A column sorted by esriBenchmarkSortByThird supplies the base name; later
                // columns with another sort option take their title from GetFieldByType applied to
                // that remembered name, while unsorted columns keep their own title.
                if (mapLayer.SortOpt == esriBABenchmarkSortOptions.esriBenchmarkSortByThird)
                {
                    sortName = title;
                }
                if ((mapLayer.SortOpt != esriBABenchmarkSortOptions.esriBenchmarkNotSort)
                    && (mapLayer.SortOpt != esriBABenchmarkSortOptions.esriBenchmarkSortByThird))
                {
                    title = GPBenchmarkReport.GetFieldByType(sortName, mapLayer.SortOpt);
                }

                // A title already in the list gets one trailing space so the combo holds
                // distinguishable strings; e.g. a second "Population" becomes "Population ".
                if (usedTitles.Contains(title))
                    title += " ";
                usedTitles.Add(title);

                cmbSortReportFields.Items.Add(title);
            }

            //now try to find the previoisly selected field
            int selIndex = cmbSortReportFields.FindStringExact(m_selSortName);
            cmbSortReportFields.SelectedIndex = (selIndex < 0) ? 0 : selIndex;

            Wizard.EnableFinish(true);
            // The report checkbox is restored from the saved flag; the switch below may override
            // it.
            cbReport.Checked = m_createReport;
            // A saved name is kept only if it is still valid and unused in the reports folder;
            // otherwise the next free numbered name is generated, e.g. "Benchmark Report 3" when 1
            // and 2 exist.
            if (!ValidateReportName(m_reportName, false))
                tbReportName.Text = GetAvailableName(c_ReportBaseName);
            else
                tbReportName.Text = m_reportName;


            switch (m_ReportPossibility)
            {
                case GroupPosibilityEnum.Impossible:
                    cbReport.Enabled = false;
                    reportFormats.Enabled = false;
                    tbReportName.Enabled = false;
                    chkUseTitle.Enabled = false;
                    tbReportTitle.Enabled = false;
                    chbOpenReport.Enabled = false;
                    break;
                case GroupPosibilityEnum.Necessary:
                    cbReport.Checked = true;
                    cbReport.Enabled = false;
                    break;
                case GroupPosibilityEnum.NotNecessary:
                    break;
            }

            #region Populate values for reprt table columns count
            // Reset first, so a failure anywhere in the try block, including the thrown
            // BAGPUserInfoException that the empty catch swallows, leaves the count at -1.
            m_reportColumnCount = -1;
            try
            {
                m_titleFieldsCount = var.IsLayerNameField ? 5 : 4;

                IBARepository rep = BARepository.Default;
                if (rep.ReportTemplatesFolder == null)
                    throw new BAGPUserInfoException(80162);

                // The template is loaded from a path built from the report templates folder plus
                // the base name, and the column count of its first table section is taken.
                string reportPath = System.IO.Path.Combine(rep.ReportTemplatesFolder.Path, c_ReportBaseName);

                ReportTemplate bm = new ReportTemplate();

                bm.Load(reportPath);

                //Benchmark report
                Section s = null;
                foreach (Section ss in bm.Sections)
                {
                    if (ss.Type == SectionType.SecTable)
                    {
                        s = ss;
                        break;
                    }
                }
                if ((s != null) && (s.Table != null))
                    m_reportColumnCount = s.Table.ColumnCount;
            }
            catch 
            {
            }
            #endregion

            #region check Excel probability and initialize controls
            // Excel output can be chosen only when the Excel.Application ProgID reports a version
            // of 9 or higher.
            chbGenerateExcel.Enabled = ReportFrameworkUtilities.GetVersionByProgID("Excel.Application") >= 9;
            // UpdateControls runs last so that enabled states and the Next button reflect every
            // value restored above.
            UpdateControls();
            #endregion

            return result;
        }
        #endregion

        /// <summary>
        /// Probes "&lt;base&gt; 1", "&lt;base&gt; 2", … in the reports folder and returns the first
        /// name not present; for example, with only "Benchmark Report 1" taken it returns
        /// "Benchmark Report 2".
        /// </summary>
        public string GetAvailableName(string baseName)
        {
            if (m_reportsFolder == null)
            {
                IBAProject activeProject = dalraRa.Common.Utilities.GetActiveProject(m_application);
                m_reportsFolder = (IBAFolder)activeProject.ReportsFolder;
            }
            int number = 1;
            while (m_reportsFolder.ItemExists(baseName + " " + number.ToString(), ""))
                number++;
            return baseName + " " + number.ToString();

        }

        /// <summary>
        /// The column count checked depends on the layout. With variables in columns it is the
        /// number of sort-list entries. With variables in rows it is the number of trade area
        /// features, plus one when benchmarking is on.
        /// </summary>
        public override bool OnNext() 
        {
            int num = 0;
            int titleFields = 0;
            //check, if title is too long
            if (this.rbVariablesInColumns.Checked)
            {
                num = this.cmbSortReportFields.Items.Count;
                titleFields = this.m_titleFieldsCount;
            }
            else
            {
                num = GetBoundaryCount();
                titleFields = 1;
                bool benchmarkingEnable = (bool)GetResultProperty("BenchmarkingEnable");
                if (benchmarkingEnable)
                {
                    num++;
                    titleFields++;
                }
            }
            
            string str = "";

            // The warning applies when the template width is unknown and the count exceeds 14, or
            // when it is known and the count exceeds it. For example, 16 entries with an unknown
            // width triggers it, and it is only shown when a report is being created.
            if ((m_reportColumnCount == -1) && (num > MAX_REPORT_COLUMN_COUNT)
                || ((m_reportColumnCount > 0) && (num > m_reportColumnCount)))
            {
                if (this.cbReport.Checked)
                    str = dalraRa.Common.RMW.GetStr("IDS_NUMBER_SELECTED_FILEDS", this);
            }

            if (!string.IsNullOrEmpty(str))
            {
                // Cancel keeps the user on this page; OK continues despite the width warning.
                if (dalraRa.Common.MsgUtilities.ShowMessage(base.Handle, str, (int)MessageBoxButtons.OKCancel | (int)MessageBoxIcon.Warning) == (int)System.Windows.Forms.DialogResult.Cancel)
                    return false;
            }

            // Checked after the width warning, so a user who accepts the warning can still be
            // stopped here when no output is selected or the report name is invalid.
            if (!EnableFinish(false))
            {
                dalraRa.Common.MsgUtilities.ShowMessage(this.Handle, dalraRa.Common.RMW.GetStr("IDS_WRONG_OUTFORMATS", this), (int)MessageBoxButtons.OK | (int)MessageBoxIcon.Hand);
                return false;
            }

            return base.OnNext();
        }

        #region Utility methods
        /// <summary>
        /// Restoring the BDS layer needs the name and path that the base call has just assigned
        /// through the BDSLayerName and BDSLayerPath setters.
        /// </summary>
        protected override void ReadWizardParams()
        {
            base.ReadWizardParams();
            RestoreBDSLayer();
        }
        /// <summary>
        /// Scans the focus map's layers for those matching the UID set below, searching
        /// recursively. The first BDS layer found becomes the fallback, and a layer matching both
        /// the stored name and feature class path replaces it and ends the search.
        /// </summary>
        private void RestoreBDSLayer()
        {
            m_BDSLayer = null;
            UID uid = new UIDClass() as UID;
            uid.Value = "{6CA416B1-E160-11D2-9F4E-00C04F6BC78E}";

            IEnumLayer layers = ((IMxDocument)m_application.Document).FocusMap.get_Layers(uid, true);
            ILayer layer;
            while ((layer = layers.Next()) != null)
            {
                if (dalraRa.Common.Utilities.IsLayerBDS(layer))
                {
                    if (m_BDSLayer == null)
                        m_BDSLayer = layer as IFeatureLayer;

                    string layerPath = dalraRa.Common.DBUtilities.GetFeatureClassPath((layer as IFeatureLayer).FeatureClass);

                    //Looks like we found a match based on the path and the layer name
                    if (layer.Name == m_BDSLayerName && layerPath == m_BDSLayerPath)
                    {
                        m_BDSLayer = layer as IFeatureLayer;
                        break;
                    }
                }
            }
            //Some matches were found. Use those Udpate the path and the layer name
            if (m_BDSLayer != null)
            {
                m_BDSLayerName = m_BDSLayer.Name;
                m_BDSLayerPath = dalraRa.Common.DBUtilities.GetFeatureClassPath(m_BDSLayer.FeatureClass);
            }
            else
            {
                m_BDSLayerName = "";
                m_BDSLayerPath = "";
            }
        }
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            base.ReadFromPropertySet(propertySet);
            if (propertySet == null)
                return;

            // The report defaults to on when UseReport is missing; each read below has its own try
            // so a missing key keeps that field's default.
            m_createReport = true;
            try
            {
                m_createReport = (bool)propertySet.GetProperty(PageName + ".UseReport");
            }
            catch
            {
            }
            m_reportName = @"";
            try
            {
                m_reportName = (string)propertySet.GetProperty(PageName + ".ReportName");
            }
            catch
            {
            }

            try
            {
                // Excel and layout share one try, so if ExcelGenerate is absent the layout radio
                // buttons keep their designer default of variables in columns.
                chbGenerateExcel.Checked = (bool)propertySet.GetProperty(PageName + ".ExcelGenerate");
                bool landscape = (bool)propertySet.GetProperty(PageName + ".LayoutVariablesInColumns"); 
                if (landscape)
                    this.rbVariablesInColumns.Checked = true;
                else
                    this.rbVariablesInRows.Checked = true;
                
            }
            catch
            {
            }
            try
            {
                // The sort field and the descending flag are read only when sorting was enabled,
                // mirroring WriteToPropertySet, which writes them only in that case.
                this.chbSortTA.Checked = (bool)propertySet.GetProperty("BenchmarkSortTA");
                if (this.chbSortTA.Checked == true)
                {
                    this.m_selSortName = (string)propertySet.GetProperty("BenchmarkTAFieldForSort");
                    this.chbSortTADescend.Checked = (bool)propertySet.GetProperty("BenchmarkSortTADescend");
                }
            }
            catch
            {
            }
            try
            {
                m_isBenchmarking = (bool)propertySet.GetProperty("BenchmarkingEnable");
            }
            catch
            {
            }

            m_supressOptions = false;
            try
            { m_supressOptions = (bool)propertySet.GetProperty("REPORTS_SUPRESS_OPTIONS");}
            catch
            { ;}
        }
        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            base.WriteToPropertySet(propertySet);

            if (propertySet == null)
                return;
            // Copies the report checkbox and name box into m_createReport and m_reportName before
            // they are saved; WriteResults also reads these fields.
            UpdateVariables();

            // Page-specific settings are prefixed with PageName, while the sort settings use
            // unprefixed keys shared with other benchmark pages.
            propertySet.SetProperty(PageName + ".UseReport", m_createReport);
            propertySet.SetProperty(PageName + ".ReportName", m_reportName);
            propertySet.SetProperty(PageName + ".ExcelGenerate", chbGenerateExcel.Checked);
            propertySet.SetProperty(PageName + ".LayoutVariablesInColumns", rbVariablesInColumns.Checked);
            propertySet.SetProperty("BenchmarkSortTA", chbSortTA.Checked);
            if (this.chbSortTA.Checked == true)
            {
                // The combo text is saved as shown, including any trailing space added for
                // duplicate titles, which is what OnLoad's exact-text lookup expects.
                propertySet.SetProperty("BenchmarkTAFieldForSort", cmbSortReportFields.Text);
                propertySet.SetProperty("BenchmarkSortTADescend", chbSortTADescend.Checked);
            }
        }
        protected override void WriteResults(IPropertySet propertySet)
        {
            base.WriteResults(propertySet);
            if (propertySet == null)
                return;

            propertySet.SetProperty("BenchmarkGenerateExcel", chbGenerateExcel.Checked);

            // Splits "dbf" out of the chosen formats. For example, {"pdf","dbf"} gives
            // BenchmarkGenerateDB true, and the report formats become {"pdf"}.
            bool bGenerateDBF = false;
            string[] outFormats = this.ReportFormats;
            List<string> outFormatsList = new List<string>(outFormats.Length);
            
            foreach (string format in outFormats)
            {
                if (format == "dbf")
                {
                    bGenerateDBF = true;
                }
                else
                {
                    outFormatsList.Add(format);
                }
            }
            if (bGenerateDBF)
            {
                // Reassigning the property writes the filtered list back into the formats control,
                // so the control no longer lists dbf afterwards.
                this.ReportFormats = outFormatsList.ToArray();
            }

            //store flags
            propertySet.SetProperty("OutputToReport", (m_createReport && outFormatsList.Count >0));
            propertySet.SetProperty("BenchmarkGenerateDB", bGenerateDBF);
            propertySet.SetProperty("OutputReportName", m_reportName);
            // Without a custom title the report name text doubles as the title.
            if (chkUseTitle.Checked)
                propertySet.SetProperty("OutputReportTitle", tbReportTitle.Text);
            else
                propertySet.SetProperty("OutputReportTitle", tbReportName.Text);

           
            {
                // The layout is encoded as 1 for variables in columns and 2 for variables in rows.
                int LayoutWay = 0;
                if (rbVariablesInColumns.Checked)
                    LayoutWay = 1;
                else
                    LayoutWay = 2;
                propertySet.SetProperty("BenchmarkLayoutWay", LayoutWay);
            }
        }
        #endregion

        #region Page events
        private void cbReport_CheckedChanged(object sender, System.EventArgs e) 
        {
            UpdateControls();
        }
        /// <summary>
        /// Raised while code changes tbReportTitle so that tbReportTitle_TextChanged does not treat
        /// the change as user input.
        /// </summary>
        bool m_cancelEvents = false;
        private void tbReportName_TextChanged(object sender, System.EventArgs e) 
        {
            // An empty m_reportTitle means the title mirrors the name, so each name edit is copied
            // into the title box.
            if (m_reportTitle == "")
            {
                m_cancelEvents = true;
                tbReportTitle.Text = tbReportName.Text;
                m_cancelEvents = false;
            }
            UpdateControls();
        }
        private void tbReportTitle_TextChanged(object sender, System.EventArgs e) 
        {
            if (m_cancelEvents)
                return;

            // Typing a title equal to the name returns to mirroring mode. For example, name "A"
            // and title "B" stores "B", and retyping "A" clears it.
            if (tbReportTitle.Text == tbReportName.Text)
                m_reportTitle = "";
            else
                m_reportTitle = tbReportTitle.Text;
            UpdateControls();
        }
        /// <summary>
        /// Unchecking clears the title box. Checking restores the custom title, or the report name
        /// when the title is mirroring it.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
        {
            m_cancelEvents = true;
            if (!chkUseTitle.Checked)
                tbReportTitle.Text = "";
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
        private void cbAnalysis_CheckedChanged(object sender, System.EventArgs e) 
        {
            UpdateControls();
        }
        private void tbAnalysisName_TextChanged(object sender, System.EventArgs e) 
        {
            UpdateControls();
        }
        private bool m_Initializing = false;
        private void chbOpenReport_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_Initializing)
                return;

            UpdateControls();
        }
        /// <summary>
        /// The sort field and descending option can be edited only while sorting is enabled.
        /// </summary>
        private void chbSortTA_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chbSortTA.Checked == true)
            {
                this.cmbSortReportFields.Enabled = true;
                this.chbSortTADescend.Enabled = true;
            }
            else
            {
                this.cmbSortReportFields.Enabled = false;
                this.chbSortTADescend.Enabled = false;
            }
        }
        private void rbVariablesInColumns_CheckedChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region Updating controls
        private void UpdateVariables()
        {
            m_createReport = cbReport.Checked;
            m_reportName = tbReportName.Text;
        }
        /// <summary>
        /// Report-related controls follow cbReport, and the title box's enabled state is then set
        /// again from chkUseTitle alone, because the later assignment replaces the earlier one.
        /// </summary>
        private void UpdateControls()
        {
            tbReportName.Enabled = cbReport.Checked;
            chkUseTitle.Enabled = cbReport.Checked;
            tbReportTitle.Enabled = cbReport.Checked;
            chbOpenReport.Enabled = cbReport.Checked;
            reportFormats.Enabled = cbReport.Checked;

            tbReportTitle.Enabled = chkUseTitle.Checked;
            // Clearing the text with m_cancelEvents set keeps tbReportTitle_TextChanged from
            // resetting m_reportTitle, so a custom title survives being hidden.
            if (!tbReportTitle.Enabled)
            {
                m_cancelEvents = true;
                tbReportTitle.Text = "";
                m_cancelEvents = false;
            }

            bool finishAvail = EnableFinish(true);

            // With a custom title enabled, Next also requires non-empty title text.
            if (chkUseTitle.Checked)
                finishAvail &= (ReportTitle != null) && (ReportTitle.Length > 0);

            // if at least one output is turned ON, enable Finish button
            Wizard.EnableNext(finishAvail);

            // Errors are cleared only once every check passes, so a message set by
            // ValidateReportName stays visible until the input becomes valid.
            if (finishAvail)
                errorProvider.Clear(); 
        }
        #endregion

        #region Utility
        /// <summary>
        /// Counts the trade area features that would become report rows, across every selected
        /// trade area collection. For example, layers with 3 and 2 features and one excluded name
        /// give 4.
        /// </summary>
        private int GetBoundaryCount()
        {
            int res = 0;
            Array arr = (Array)GetResultProperty("BenchmarkTACollections");
            BenchmarkSelectTAImproved.TradeAreaData[] TAsLayers = new BenchmarkSelectTAImproved.TradeAreaData[arr.Length];
            arr.CopyTo(TAsLayers, 0);

            IFeature feature = null;
            ICursor cursor = null;
            IFeatureCursor cursorF = null;

            for (int i = 0; i < TAsLayers.Length; i++)
            {
                BenchmarkSelectTAImproved.TradeAreaData TA = TAsLayers[i];
                IFeatureLayer TALayer = TA.Layer;
                IFeatureClass TAFC = TALayer.FeatureClass;
                int TAIdField = TAFC.Fields.FindField(TA.AreaID);
                ISpatialFilter spFilter = new SpatialFilterClass();
                // Each query reads only the OID, shape and area ID fields through a spatial filter
                // set up by ApplySAGeometryFilter.
                dalraRa.Common.Utilities.ApplySAGeometryFilter(spFilter, TAFC);
                spFilter.SubFields = TAFC.OIDFieldName;
                spFilter.AddField(TAFC.ShapeFieldName);		// For point-based layers to allow KPI over points
                spFilter.AddField(TA.AreaID);

                // All features, the layer's current selection, or a single feature matched on the
                // area ID field are queried, depending on the trade area's option.
                switch (TA.UseSelectedOption)
                {
                    case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useAll:
                        cursorF = TAFC.Search(spFilter, false);
                        break;
                    case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSelected:
                        ISelectionSet selSet = ((IFeatureSelection)TALayer).SelectionSet;
                        selSet.Search(spFilter, false, out cursor);
                        cursorF = cursor as IFeatureCursor;
                        break;
                    case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSingle:
                        // query only required feature
                        string strValue = TA.SingleFeatureID;

                        IField idField = TAFC.Fields.get_Field(TAIdField);

                        if (idField.Type == esriFieldType.esriFieldTypeString)
                            spFilter.WhereClause = TA.AreaID + "='" + (strValue ?? string.Empty).Replace("'", "''") + "'";
                        else
                            spFilter.WhereClause = TA.AreaID + "=" + strValue;
                        cursorF = TAFC.Search(spFilter, false);
                        break;
                }



                // The exclusion list comes from BenchmarkExcludeTA as XML; if the property is
                // missing or empty, no features are excluded.
                List<string> excludedTA = new List<string>();
                string xmlTA = string.Empty;
                try
                {
                    xmlTA = (string)GetResultProperty("BenchmarkExcludeTA");
                }
                catch { }
                if (!string.IsNullOrEmpty(xmlTA))
                {
                    excludedTA = dalraRa.Common.XMLUtilities.DeserializeFromXml(xmlTA, typeof(List<string>)) as List<string>;
                }

                while ((feature = cursorF.NextFeature()) != null)
                {
                    string taName = feature.get_Value(feature.Fields.FindField(TA.AreaID)).ToString();
                    // Exclusion compares the unique name built from the layer and area ID value,
                    // not the raw value, so the same ID in two layers can be excluded separately.
                    string uniqueTAName = GPBenchmarkReport.GetUniqueTAName(TALayer, taName);
                    if (excludedTA.Contains(uniqueTAName))
                        continue;
                    res++;
                }
            }

            return res;
        }
        protected bool DefaultItemNameRequired(string currentName)
        {
            // True only for an exact empty string; whitespace-only names do not count as empty
            // here.
            if (currentName == "")
                return true;
            return false;
        }
        /// <summary>
        /// Tries each source in turn until one yields non-empty text: DefaultName, then the owner's
        /// subcategory and caption, then CurrentOptionName, then CurrentCategoryName, and finally
        /// "item". A failing read or cast simply moves on to the next source.
        /// </summary>
        protected virtual string DefaultItemNameBase
        {
            get
            {
                string result = "";
                try
                {
                    if (result == "")
                    {
                        result = (string)GetResultProperty("DefaultName");
                        result = result.Trim();
                    }
                }
                catch
                {
                }
                if ((result == "") && (Owner != null) && (Owner is IBA9ComponentInfo))
                {
                    IBA9ComponentInfo cpt = (IBA9ComponentInfo)Owner;
                    result = cpt.Subcategory + " " + cpt.Caption;
                    result = result.Trim();
                }
                try
                {
                    if (result == "")
                    {
                        result = (string)GetResultProperty("CurrentOptionName");
                        result = result.Trim();
                    }
                }
                catch
                {
                }
                try
                {
                    if (result == "")
                    {
                        result = (string)GetResultProperty("CurrentCategoryName");
                        result = result.Trim();
                    }
                }
                catch
                {
                }
                if (result == "")
                    result = "item";
                return result;
            }
        }
        protected string DefaultItemName
        {
            get
            {
                try
                {
                    IBAFolder parentFolder = null;
                    IBARepository rep = BARepository.Default;
                    if (parentFolder == null)
                        return "";
                    return dalraRa.Common.IOUtilitiesDesktop.GetDefaultName(parentFolder, DefaultItemNameBase);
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
        /// Name bases tried in order: DefaultReportName, the owner's subcategory and caption, the
        /// first of SelectedReportTemplates, then DefaultItemNameBase with " Report" appended.
        /// </summary>
        protected virtual string DefaultReportNameBase
        {
            get
            {
                string result = "";
                try
                {
                    if (result == "")
                    {
                        result = (string)GetResultProperty("DefaultReportName");
                    }
                }
                catch
                {
                }
                if ((result == "") && (Owner != null) && (Owner is IBA9ComponentInfo))
                {
                    IBA9ComponentInfo cpt = (IBA9ComponentInfo)Owner;
                    result = cpt.Subcategory + " " + cpt.Caption;
                    result = result.Trim();
                }
                try
                {
                    if (result == "")
                        result = ((string[])GetResultProperty("SelectedReportTemplates"))[0];
                }
                catch
                {
                }
                if (result == "")
                    result = DefaultItemNameBase + " Report";
                return result;
            }
        }
        /// <summary>
        /// Asks IOUtilitiesDesktop.GetDefaultName for a name in the current project's reports
        /// folder; any failure along the way yields an empty string.
        /// </summary>
        protected string DefaultReportName
        {
            get
            {
                try
                {
                    IBAFolder parentFolder = null;
                    IBARepository rep = BARepository.Default;
                    parentFolder = (IBAFolder)rep.GetProject(dalraRa.Common.Utilities.GetProjectProperty(m_application)).ReportsFolder;
                    if (parentFolder == null)
                        return "";
                    return dalraRa.Common.IOUtilitiesDesktop.GetDefaultName(parentFolder, DefaultReportNameBase);
                }
                catch
                {
                }
                return "";
            }
        }
        #endregion

        #region Component Designer generated code
        /// <SUMMARY> 
        /// Required designer variable.
        /// </SUMMARY>
        private System.ComponentModel.IContainer components = null;
        /// <SUMMARY> 
        /// Clean up any resources being used.
        /// </SUMMARY>
        protected override void Dispose(bool disposing) 
        {
            // Designer components are released only on explicit disposal, before the base class
            // disposes the control itself.
            if (disposing) 
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private CheckBox chbSortTADescend;
        private ComboBox cmbSortReportFields;
        private GroupBox layoutAndSortOptionsGB;
        private RadioButton rbVariablesInRows;
        private RadioButton rbVariablesInColumns;
        private CheckBox chbSortTA;
        private CheckBox chbGenerateExcel;
        private CheckBox chbOpenReport;
        private TextBox tbReportTitle;
        private CheckBox cbReport;
        private TextBox tbReportName;
        private Label label2;
        private CheckBox chkUseTitle;
        private ReportFormatsControl reportFormats;
        private ErrorProvider errorProvider;
        /// <summary>
        /// Designer defaults include the report, Excel and open-report options checked,
        /// variables-in-columns layout, and the formats control preset with its four standard
        /// formats; chbGenerateExcel shares cbReport's handler so it also refreshes the Next state.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarkOutputSettingsPage));
            this.chbSortTADescend = new System.Windows.Forms.CheckBox();
            this.cmbSortReportFields = new System.Windows.Forms.ComboBox();
            this.layoutAndSortOptionsGB = new System.Windows.Forms.GroupBox();
            this.rbVariablesInRows = new System.Windows.Forms.RadioButton();
            this.rbVariablesInColumns = new System.Windows.Forms.RadioButton();
            this.chbSortTA = new System.Windows.Forms.CheckBox();
            this.chbGenerateExcel = new System.Windows.Forms.CheckBox();
            this.chbOpenReport = new System.Windows.Forms.CheckBox();
            this.tbReportTitle = new System.Windows.Forms.TextBox();
            this.cbReport = new System.Windows.Forms.CheckBox();
            this.tbReportName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chkUseTitle = new System.Windows.Forms.CheckBox();
            this.reportFormats = new dalraRa.Controls.Controls.ReportFormatsControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.layoutAndSortOptionsGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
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
            // layoutAndSortOptionsGB
            // 
            this.layoutAndSortOptionsGB.Controls.Add(this.chbSortTADescend);
            this.layoutAndSortOptionsGB.Controls.Add(this.rbVariablesInRows);
            this.layoutAndSortOptionsGB.Controls.Add(this.cmbSortReportFields);
            this.layoutAndSortOptionsGB.Controls.Add(this.rbVariablesInColumns);
            this.layoutAndSortOptionsGB.Controls.Add(this.chbSortTA);
            resources.ApplyResources(this.layoutAndSortOptionsGB, "groupBox1");
            this.layoutAndSortOptionsGB.Name = "groupBox1";
            this.layoutAndSortOptionsGB.TabStop = false;
            // 
            // rbVariablesInRows
            // 
            resources.ApplyResources(this.rbVariablesInRows, "rbVariablesInRows");
            this.rbVariablesInRows.Name = "rbVariablesInRows";
            this.rbVariablesInRows.UseVisualStyleBackColor = true;
            // 
            // rbVariablesInColumns
            // 
            resources.ApplyResources(this.rbVariablesInColumns, "rbVariablesInColumns");
            this.rbVariablesInColumns.Checked = true;
            this.rbVariablesInColumns.Name = "rbVariablesInColumns";
            this.rbVariablesInColumns.TabStop = true;
            this.rbVariablesInColumns.UseVisualStyleBackColor = true;
            // 
            // chbSortTA
            // 
            resources.ApplyResources(this.chbSortTA, "chbSortTA");
            this.chbSortTA.Name = "chbSortTA";
            this.chbSortTA.UseVisualStyleBackColor = true;
            this.chbSortTA.CheckedChanged += new System.EventHandler(this.chbSortTA_CheckedChanged);
            // 
            // chbGenerateExcel
            // 
            resources.ApplyResources(this.chbGenerateExcel, "chbGenerateExcel");
            this.chbGenerateExcel.Checked = true;
            this.chbGenerateExcel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbGenerateExcel.Name = "chbGenerateExcel";
            this.chbGenerateExcel.UseVisualStyleBackColor = true;
            this.chbGenerateExcel.CheckedChanged += new System.EventHandler(this.cbReport_CheckedChanged);
            // 
            // chbOpenReport
            // 
            resources.ApplyResources(this.chbOpenReport, "chbOpenReport");
            this.chbOpenReport.Checked = true;
            this.chbOpenReport.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbOpenReport.Name = "chbOpenReport";
            // 
            // tbReportTitle
            // 
            resources.ApplyResources(this.tbReportTitle, "tbReportTitle");
            this.tbReportTitle.Name = "tbReportTitle";
            this.tbReportTitle.TextChanged += new System.EventHandler(this.tbReportTitle_TextChanged);
            // 
            // cbReport
            // 
            resources.ApplyResources(this.cbReport, "cbReport");
            this.cbReport.Checked = true;
            this.cbReport.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbReport.Name = "cbReport";
            this.cbReport.CheckedChanged += new System.EventHandler(this.cbReport_CheckedChanged);
            // 
            // tbReportName
            // 
            resources.ApplyResources(this.tbReportName, "tbReportName");
            this.tbReportName.Name = "tbReportName";
            this.tbReportName.TextChanged += new System.EventHandler(this.tbReportName_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // chkUseTitle
            // 
            resources.ApplyResources(this.chkUseTitle, "chkUseTitle");
            this.chkUseTitle.Name = "chkUseTitle";
            this.chkUseTitle.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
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
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            //
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.reportFormats);
            this.Controls.Add(this.chbOpenReport);
            this.Controls.Add(this.tbReportTitle);
            this.Controls.Add(this.cbReport);
            this.Controls.Add(this.tbReportName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkUseTitle);
            this.Controls.Add(this.layoutAndSortOptionsGB);
            this.Controls.Add(this.chbGenerateExcel);
            this.Name = "BenchmarkOutputSettingsPage";
            this.Controls.SetChildIndex(this.chbGenerateExcel, 0);
            this.Controls.SetChildIndex(this.layoutAndSortOptionsGB, 0);
            this.Controls.SetChildIndex(this.chkUseTitle, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.tbReportName, 0);
            this.Controls.SetChildIndex(this.cbReport, 0);
            this.Controls.SetChildIndex(this.tbReportTitle, 0);
            this.Controls.SetChildIndex(this.chbOpenReport, 0);
            this.Controls.SetChildIndex(this.reportFormats, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.layoutAndSortOptionsGB.ResumeLayout(false);
            this.layoutAndSortOptionsGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
