/*
 * Builds the benchmark preview table on a wizard page. It restores the user's earlier choices from
 * the property set: demographic fields, trade area fields, benchmark mode, sort column and
 * excluded areas. It then gathers the chosen trade-area features into a benchmark report builder,
 * runs the builder under a cancellable progress dialog and loads the resulting rows into a list
 * view. PrepareToFullProcessing and CalculateValues rely on fields set by OnLoad and
 * ReadFromPropertySet. The list view's context menu zooms, pans, selects on the map, excludes rows
 * or resets them, and every exclusion triggers a full recalculation. Column widths, scroll
 * position, sort and exclusions are written back so the page restores them when revisited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.GeoDatabaseUI;

using BACommonInterfacesLib;
using BABusinessObjectsLib;

using dalraRa.Common;
using static dalraRa.Common.MetadataValues;
using dalraRa.GpFunctions;
using dalraRa.Repository;
using dalraRa.ReportingRuntime;


namespace dalraRa.Reports
{
    [ComVisible(true)]
    [Guid("8494DC0A-8DEE-440C-BCA3-2348D4248C68")]
    public partial class BenchmarkPreviewPage : BaseWizardPage
    {
        #region Constructor
        /// <summary>
        /// Only builds the designer controls; all data state is filled in later by OnLoad and
        /// ReadFromPropertySet.
        /// </summary>
        public BenchmarkPreviewPage()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// When true, CalculateValues inserts a layer-name column after the trade area name, giving
        /// five text info columns instead of four.
        /// </summary>
        private bool m_addLayerNameField;
        /// <summary>
        /// Trade-area selections from an earlier page, read in OnLoad; each element is cast to
        /// BenchmarkSelectTAImproved.TradeAreaData wherever it is used.
        /// </summary>
        private object[] m_selectedTAObjects;
        /// <summary>
        /// Demographic field names restored from BenchmarkSelectedBDSFields; passed to VarInfo, to
        /// the builder as SelectedDemographyFields and to the local BDS lookup.
        /// </summary>
        private ArrayList m_selDemoFields;
        /// <summary>
        /// Trade area field names to report; an empty list when the TA field selection was skipped
        /// or the property was missing.
        /// </summary>
        private ArrayList m_selTAFields;
        /// <summary>
        /// Layer read from FindSimilarBDSID; it becomes the builder's BDSFeatureLayer and the
        /// source of its demo calc settings.
        /// </summary>
        private IFeatureLayer m_bdsFL; // bds

        /// <summary>
        /// esriBABenchmarkType stored as an int; it stays None unless BenchmarkingEnable is true,
        /// and any nonzero value sets VarInfo.IsBenchmarking.
        /// </summary>
        int m_benchmarkType;
        /// <summary>
        /// Option string chosen by UseBenchmark during the last calculation (NONE, USE_TRADE_AREA,
        /// USE_AVERAGE or USE_MEDIAN); mRemove_Click uses it to protect the benchmark row.
        /// </summary>
        string m_benchOpt;
        /// <summary>
        /// Unique name of the benchmark trade area, compared with taDict keys in UseBenchmark and
        /// with row UniqueName in mRemove_Click.
        /// </summary>
        string m_benchTA;

        /// <summary>
        /// Sort state: whether a column sort is active, its key in m_string2fieldId and its
        /// direction; written to and read from the property set.
        /// </summary>
        bool m_sortTA;
        string m_selSortName;
        bool m_sortDescend;

        /// <summary>
        /// Unique trade area names from GPBenchmarkReport.GetUniqueTAName that the user removed;
        /// FillTradeAreasInfo skips features whose name is listed here.
        /// </summary>
        List<string> m_removedFeatures = new List<string>();

        /// <summary>
        /// Map document and the extent it had when the page first loaded; mRefresh_Click restores
        /// this extent.
        /// </summary>
        private IMxDocument m_mxDoc;
        private IEnvelope m_initialEnvelope;

        /// <summary>
        /// Pixel width per list view column index, persisted through ColumnsWidth; FilListView
        /// computes any entry beyond the current count.
        /// </summary>
        List<int> m_column2width = new List<int>();
        /// <summary>
        /// Set while code adds or renames columns, so lvPreview_ColumnWidthChanged does not
        /// overwrite the saved widths with temporary ones.
        /// </summary>
        bool m_ignoreColumnWidthChange;

        /// <summary>
        /// Maps each displayed column name to its field descriptor; UseSorting turns m_selSortName
        /// into builder sort options through it.
        /// </summary>
        private Dictionary<string, IdLayerType> m_string2fieldId; // from table column name strings to
        IBABenchmarkReportBuilder m_builder;

        /// <summary>
        /// Rows from the last calculation; the menu handlers pass list view row indices to its
        /// GetTAInfo.
        /// </summary>
        private WrapperDataSupport m_support;
        /// <summary>
        /// Column names in display order, so a clicked column index maps back to a key of
        /// m_string2fieldId.
        /// </summary>
        List<string> m_string2column;

        /// <summary>
        /// Scroll position reapplied after the list view is refilled.
        /// </summary>
        Point m_lvScrollOffset;
        #endregion
        
        #region IsSizable
        /// <summary>
        /// IBaseWizard2 implementation.
        /// Determines if page's window will be sizable by user
        /// By default returns false.
        /// </summary>
        public override bool IsSizeable { get { return true; } }
        #endregion

        #region Parameters

        /// <summary>
        /// Persists column widths as an XML-serialized List&lt;int&gt;; when deserialization yields
        /// null, an empty list is used, so FilListView recomputes every width.
        /// </summary>
        [WizardParamProperty(DefaultValue="")]
        public string ColumnsWidth
        {
            get { return XMLUtilities.SerializeToXml(m_column2width, typeof(List<int>)); }
            set
            {
                m_column2width = XMLUtilities.DeserializeFromXml(value, typeof(List<int>)) as List<int>;
                if (m_column2width == null)
                {
                    m_column2width = new List<int>();
                }
            }
        }
        #endregion

        #region Wizard Methods
        // After the page is activated
        public override bool OnActivate()
        {
            bool result = true;
            // Recalculates only when moving forward; going back leaves the current table in place.
            // Any exception, including one from the base, is swallowed and the last value of
            // result is returned.
            try
            {
                result = base.OnActivate();
                if (!GoPreviousPage)
                {
                    RecalculateAndRefillPage();
                }
            }
            catch
            { }
            return result;
        }

        // the first time the page is displayed
        public override bool OnLoad()
        {
            // Inputs from earlier pages are re-read on every load, unlike the map state below.
            m_selectedTAObjects = (object[])GetResultProperty("BenchmarkTACollections");
            m_bdsFL = (IFeatureLayer)GetResultProperty("FindSimilarBDSID");

            bool result = base.OnLoad();

            // Map document and initial extent are captured once; while both are set, later loads
            // keep the user's column widths and exclusions.
            if (m_mxDoc == null || m_initialEnvelope == null)
            {
                m_column2width.Clear();
                m_removedFeatures.Clear();

                m_mxDoc = UtilitiesDesktop.GetDocument();
                m_initialEnvelope = ((IActiveView)m_mxDoc.FocusMap).Extent;
            }
            // Next is enabled here; FillTradeAreasInfo disables it again when no rows are
            // collected or a duplicate area is found.
            Wizard.EnableNext(true);
            return result;
        }

        /// Writes page values into IPropertySet for the next time the page is called.
        protected override void WriteToPropertySet(IPropertySet propertySet)
        {
            base.WriteToPropertySet(propertySet );
            if (propertySet == null) return;

            // The scroll offset is stored under page-prefixed keys so ReadFromPropertySet can
            // restore it into m_lvScrollOffset.
            Point loc = lvPreview.ScrollPosXY;
            propertySet.SetProperty(PageName + ".ScrollOffsetX", loc.X);
            propertySet.SetProperty(PageName + ".ScrollOffsetY", loc.Y);
            
                   
            propertySet.SetProperty("BenchmarkSortTA", m_sortTA);
            // Sort column and direction are written only while a sort is active, matching
            // ReadFromPropertySet, which reads them only when BenchmarkSortTA is true.
            if (m_sortTA)
            {
                propertySet.SetProperty("BenchmarkTAFieldForSort", m_selSortName);
                propertySet.SetProperty("BenchmarkSortTADescend", m_sortDescend);
            }

            // Exclusions are stored as XML text in the same format ReadFromPropertySet
            // deserializes.
            string removeFeaturesString = XMLUtilities.SerializeToXml(m_removedFeatures, typeof(List<string>));
            propertySet.SetProperty("BenchmarkExcludeTA", removeFeaturesString);
        }

        /// Read values from a PropertySet when the page is shown on 'back/preview'.
        protected override void ReadFromPropertySet(IPropertySet propertySet)
        {
            base.ReadFromPropertySet(propertySet);
            if (propertySet == null)
            {
                return;
            }

            // read variables values
            m_selDemoFields = new ArrayList();
            // RestoreSelectedFieldsList fills m_selDemoFields from the serialized string.
            string serializedBenchmarkFields = (string)propertySet.GetProperty("BenchmarkSelectedBDSFields");
            BenchmarkComponent.RestoreSelectedFieldsList(serializedBenchmarkFields, ref m_selDemoFields);
            
            // TA Fields
            m_selTAFields = null;
            // When the TA field selection was skipped, no TA fields are read; a null from
            // TryGetProperty also ends as an empty list below.
            if (!((bool)propertySet.GetProperty("SkippingTAFieldsSelection")))
            {
                propertySet.TryGetProperty("BenchmarkTAFields", out m_selTAFields);
            }
            if (m_selTAFields == null)
            {
                m_selTAFields = new ArrayList();
            }

            // The type stays None unless benchmarking is enabled, and the benchmark trade area
            // name is read only for the TradeArea type, so m_benchTA otherwise keeps its previous
            // value.
            m_benchmarkType = (int)esriBABenchmarkType.esriBABenchmarkTypeNone;
            if ((bool)propertySet.GetProperty("BenchmarkingEnable"))
            {
                m_benchmarkType = (int)propertySet.GetProperty("BenchmarkUseWay");
                if (m_benchmarkType == (int)esriBABenchmarkType.esriBABenchmarkType_TradeArea)
                {
                    m_benchTA = (string)propertySet.GetProperty("BenchmarkUseTradeArea");
                }
            }

            // Offset defaults to (0, 0) when the keys are missing or not ints, because the
            // exception is ignored.
            int x = 0, y = 0;
            try 
            {
                x = (int)propertySet.GetProperty(PageName + ".ScrollOffsetX");
                y = (int)propertySet.GetProperty(PageName + ".ScrollOffsetY");
            }
            catch{ }
            m_lvScrollOffset = new Point(x, y);

            try
            {
                // If reading or deserializing throws, m_removedFeatures keeps its current list.
                string serializedRemovedFeatures = (string)propertySet.GetProperty("BenchmarkExcludeTA");
                m_removedFeatures = XMLUtilities.DeserializeFromXml(serializedRemovedFeatures, typeof(List<string>)) as List<string>;
            }
            catch { }

            // A missing BenchmarkSortTA leaves sorting off, so the sort name and direction are not
            // read.
            m_sortTA = false; // by default
            try
            {
                m_sortTA = (bool)propertySet.GetProperty("BenchmarkSortTA");
            }
            catch
            { } // if BenchmarkSortTA doesn't exist in the property set
            if (m_sortTA)
            {
                m_selSortName = (string)propertySet.GetProperty("BenchmarkTAFieldForSort");
                m_sortDescend = (bool)propertySet.GetProperty("BenchmarkSortTADescend");
            }
        }

        #endregion


        #region Benchmark logic
        /// <summary>
        /// Builds the column map and a fresh report builder before CalculateValues runs. VarInfo
        /// generates the title row from the chosen demo fields, TA fields and trade area classes,
        /// and columns flagged in IsWaste are skipped. A column whose sort option is neither None
        /// nor Name takes its name from GPBenchmarkReport.GetFieldByType, based on the most recent
        /// Name-type column.
        /// </summary>
        void PrepareToFullProcessing()
        {
            IFeatureLayer bds = m_bdsFL; // bds

            VarInfo varInfo = new VarInfo();
            varInfo.DemoFields = VarInfo.ArrayList2Strings(m_selDemoFields); // calculation
            varInfo.TAFields = VarInfo.ArrayList2Strings(m_selTAFields);       // calculation
            varInfo.BDSFL = bds;
            var tradeAreasFolder = dalraRa.Repository.BARepository.Default.GetProject(Utilities.GetProjectProperty(m_application)).TradeAreasFolder;

            for (int i = 0; i < m_selectedTAObjects.Length; i++)
            {
                BenchmarkSelectTAImproved.TradeAreaData td = (BenchmarkSelectTAImproved.TradeAreaData)m_selectedTAObjects[i];
                IFeatureLayer taFL = td.Layer;

                varInfo.AddTA(taFL.FeatureClass);
            }
            varInfo.IsBenchmarking = (m_benchmarkType != 0);

            // Holds the last Name-type column seen while walking the title row; stays empty if
            // none has appeared yet.
            string sortTableColumn = ""; // if m_sortField
            varInfo.GenerateTitleRow();
            m_string2column = new List<string>();
            m_string2fieldId = new Dictionary<string, IdLayerType>();
            for (int i = 0; i < varInfo.TitleRow.Length; i++ )
            {
                if (!varInfo.IsWaste[i])
                {
                    string colName = varInfo.TitleRow[i];
                    IdLayerType ii = varInfo.GetFieldInfo(i);
                    if (ii.SortOpt == esriBABenchmarkSortOptions.esriBASortOptionsName)
                    {
                        sortTableColumn = colName;
                    }
                    if (ii.SortOpt != esriBABenchmarkSortOptions.esriBASortOptionsNone &&
                        ii.SortOpt != esriBABenchmarkSortOptions.esriBASortOptionsName)
                    {
                        colName = GPBenchmarkReport.GetFieldByType(sortTableColumn, ii.SortOpt);
                    }
                    // A name already present gets one trailing space so Add does not throw; two
                    // columns titled 'Pop' become keys 'Pop' and 'Pop '.
                    if (m_string2fieldId.ContainsKey(colName))
                    {
                        colName += " ";
                    }
                    m_string2column.Add(colName);
                    m_string2fieldId.Add(colName, ii);
                }
            }
            // A stored sort name that is not among the current keys is replaced by the first key
            // in enumeration order; with no keys it is left unchanged.
            if (m_selSortName != null && !m_string2fieldId.ContainsKey(m_selSortName))
            {// serialized sort name isn't correct for current ArcGIS version
                foreach (string colName in m_string2fieldId.Keys)
                {
                    m_selSortName = colName;
                    break;
                }
            }
            // A new builder per calculation; CalculateValues configures and starts it.
            m_builder = new BenchmarkReportBuilderClass();               // logic
        }

        #region calc values
        void CalculateValues()// full process could be applied - writes data into table
        {
            // Runs the builder under a cancellable progress dialog in phases: gathering trade
            // areas (10 units), attaching demo settings (10), setting fields, dataset, benchmark
            // and sorting, then the builder's Start (80). Results are copied into a
            // WrapperDataSupport and shown. A cancel surfaces as an exception from CheckCancel
            // that RecalculateAndRefillPage handles, and the finally block hides the progressor
            // either way.
            ITrackCancel trackCancel = new CancelTrackerClass();

            ProgressDialogFactoryClass progDialogFactory = new ProgressDialogFactoryClass();
            IStepProgressor progressor = progDialogFactory.Create(trackCancel, Handle.ToInt32());

            IProgressDialog2 progressDialog2 = (IProgressDialog2)progressor;
            progressDialog2.Title = RMW.GetStr("IDS_PROCESSING", typeof(BaseComponent));
            progressDialog2.Animation = esriProgressAnimationTypes.esriProgressSpiral;
            progressDialog2.CancelEnabled = true;

            ProgressorUtilities.ShowProgressor(trackCancel);
            ProgressorUtilities.SetMessage(trackCancel, RMW.GetStr("IDS_GENERATING_PREVIEW", this));
            IStepProgressor stepProg = trackCancel.Progressor;

            // The partial progressor maps each phase into a slice of the master range;
            // MasterMaxRange starts at 0 so the first phase begins at 0.
            IPartialProgressor partProgressor = new PartialProgressorClass();
            partProgressor.Init(trackCancel);
            ((IStepProgressor)partProgressor).MinRange = 0;
            ((IStepProgressor)partProgressor).MaxRange = 100;
            partProgressor.MasterMaxRange = 0;
            ITrackCancel tc = (ITrackCancel)partProgressor;

            // Each call opens the next slice of newRange units: calls with 10, 10 and 80 give
            // master ranges 0-10, 10-20 and 20-100. Each call also checks for cancel.
            Action<int, string> NewRangeWithCap = ((newRange, caption) =>
            {
                if (!String.IsNullOrEmpty(caption))
                {
                    ProgressorUtilities.SetMessage(tc, caption);
                }
                partProgressor.MasterMinRange = partProgressor.MasterMaxRange;
                partProgressor.MasterMaxRange += newRange;
                partProgressor.StartPhase();
                ProgressorUtilities.CheckCancel(tc);
            });

            try
            {
                List<string> selFieldsList = new List<string>(m_selTAFields.Cast<string>());

                NewRangeWithCap(10, "");
                Dictionary<string, TAInfo> taDict; // AreaID to TAInfo
                Dictionary<int, string> index2feature; // tradeAreaIndex to AreaID
                Dictionary<string, int> txtTaFields;
                IGeometryBag gb;
                FillTradeAreasInfo(selFieldsList, out taDict, out index2feature, out txtTaFields, out gb);
                // Moves the step progressor to its maximum to mark the phase as finished.
                progressor.OffsetPosition(progressor.MaxRange);

                NewRangeWithCap(10, "");
                IFeatureLayer bds = m_bdsFL; // bds
                m_builder.BDSFeatureLayer = bds;

                IPropertySet demoCalcSettings =
                    Utilities.GetDemoCalcSettings(bds.FeatureClass);

                ((IDemoCalcSettings)m_builder).DemoCalcSettings = demoCalcSettings;
                progressor.OffsetPosition(progressor.MaxRange);

                // Text info headers in order: TA name, optional layer name, area ID, store name,
                // description; the array has 5 slots with the layer name and 4 without.
                int selIndex = 0;
                bool includeLayerName = m_addLayerNameField;
                string[] textInfoFields = new string[includeLayerName ? 5 : 4];
                textInfoFields[selIndex++] = RMW.GetStr("IDS_BM_COL_TA_NAME", this);
                if (includeLayerName)
                {
                    textInfoFields[selIndex++] = RMW.GetStr("IDS_BM_COL_LAYER_NAME", this);
                }
                textInfoFields[selIndex++] = RMW.GetStr("IDS_BM_COL_AREA_ID", this);
                textInfoFields[selIndex++] = RMW.GetStr("IDS_BM_COL_STORE_NAME", this);
                textInfoFields[selIndex++] = RMW.GetStr("IDS_BM_COL_AREA_DESC", this);

                m_builder.SelectedTextInfoFields = textInfoFields;
                ProgressorUtilities.CheckCancel(trackCancel);

                string[] demoFields = m_selDemoFields.Cast<string>().ToArray();
                m_builder.SelectedDemographyFields = demoFields;
                ProgressorUtilities.CheckCancel(trackCancel);

                // Trade area fields are passed only when some are selected; otherwise the
                // builder's property is not set.
                if (selFieldsList.Count > 0)
                {
                    m_builder.SelectedTradeAreaFields = selFieldsList.ToArray();
                }
                ProgressorUtilities.CheckCancel(trackCancel);

                IDSDataset ds;
                IDataQuery dq;
                DatasetUtilities.GetDSDQObjects(out ds, out dq);
                m_builder.CurrentDataset = ds;
                m_builder.BADataQuery = dq;
                ProgressorUtilities.CheckCancel(trackCancel);

                // UseBenchmark may fall back to NONE and may rename the benchmark TAInfo;
                // UseSorting needs the final benchOpt to size its text array.
                string benchOpt; int taBenchIndex;
                UseBenchmark(taDict, out benchOpt, out taBenchIndex);

                m_benchOpt = benchOpt;
                ProgressorUtilities.CheckCancel(trackCancel);

                UseSorting(taDict, index2feature, txtTaFields, benchOpt);
                ProgressorUtilities.CheckCancel(trackCancel);

                // The builder's main work fills the remaining 80 units of the master range.
                NewRangeWithCap(80, "");
                ((IBABusinessObject)m_builder).Start(tc);    // main logic

                WrapperDataSupport support = new WrapperDataSupport();
                support.TAFields = selFieldsList.ToArray();
                support.DemoFields = demoFields;
                support.BDSFL = bds;
                // FillWrapperSupport also stores support in m_support, so the menu handlers can
                // map rows back to trade areas.
                FillWrapperSupport(support, taDict, index2feature, gb, benchOpt, taBenchIndex);

                FilListView(support);
            }
            finally
            {
                ProgressorUtilities.HideProgressor(tc);
                progressDialog2.HideDialog();
            }
        }
        #endregion

        private void FilListView(WrapperDataSupport support)
        {
            // Rebuilds the table from support. The first GetNextRow result holds the headers and
            // each later row becomes one item. Widths come from m_column2width, and missing
            // entries are added: 120 pixels for column 0 and the measured header text plus 8
            // pixels for the others. Items are added in one batch, then the saved scroll position
            // is applied.
            lvPreview.Items.Clear();
            lvPreview.Columns.Clear();
            support.IsRounding = true;
            support.GenerateOutputTable();
            object[] nextRow = support.GetNextRow();
            Graphics g = CreateGraphics();
            g.PageUnit = GraphicsUnit.Pixel;
            List<ListViewItem> lvItems = new List<ListViewItem>();
            for (int i = 0; i < nextRow.Length; i++)
            {
                if (i >= m_column2width.Count)
                {
                    int colWidth;
                    if (i == 0) colWidth = 120;
                    else colWidth = (int)g.MeasureString(nextRow[i].ToString(), lvPreview.Font).Width + 8;
                    m_column2width.Add(colWidth);
                }
                // The guard is held around each Add so the width event does not rebuild
                // m_column2width while columns are still being created.
                m_ignoreColumnWidthChange = true;
                lvPreview.Columns.Add(nextRow[i].ToString(), m_column2width[i], HorizontalAlignment.Right);
                m_ignoreColumnWidthChange = false;
            }
            while ((nextRow = ((object[])support.GetNextRow())) != null)
            {
                // The first value becomes the item text and the rest become subitems, whose Tag
                // keeps the raw object next to its text.
                ListViewItem lvItem = new ListViewItem(nextRow[0].ToString());
                for (int i = 1; i < nextRow.Length; i++)
                {
                    ListViewItem.ListViewSubItem lvSubItem =
                         new ListViewItem.ListViewSubItem() { Text = nextRow[i].ToString(), Tag = nextRow[i] };
                    lvItem.SubItems.Add(lvSubItem);
                }
                lvItems.Add(lvItem);
            }
            ListViewItem[] items = lvItems.ToArray();
            lvPreview.BeginUpdate();
            lvPreview.Items.AddRange(items);
            lvPreview.EndUpdate();
            lvPreview.ScrollPosXY = m_lvScrollOffset;
        }

        private void FillWrapperSupport(WrapperDataSupport support,
             Dictionary<string, TAInfo> taDict, Dictionary<int, string> index2feature,
             IGeometryBag geometryBag,
             string benchOpt, int taBenchIndex)
        {
            // Copies builder results into support in output order. IsBenchmarking is false only
            // for NONE, and BenchIndex -1 means no benchmark row until a branch below sets it.
            support.IsBenchmarking = (benchOpt != "NONE");
            support.IsColumnsOrientation = false;
            support.BenchIndex = -1;

            m_support = support; // uses GetTAInfo(ListView.SelectedIndices) in UI events
            // OutTradeAreaOrder maps each output position to an input line index; for average and
            // median the extra benchmark row appears as -1.
            int[] out2in = (int[])m_builder.OutTradeAreaOrder;

            object taoCollection;
            object benchmarkValues;
            object averageValues;
            object medianValues;
            List<object[]> taoCollList = new List<object[]>();
            List<double[]> benValList = new List<double[]>();
            List<double[]> averValList = new List<double[]>();
            List<double[]> medValList = new List<double[]>();
            IBABenchmarkReportBuilder2 bb = m_builder as IBABenchmarkReportBuilder2;
            // Results are fetched for positions 0 to n-1 before any row is added, so each branch
            // can look them up by index.
            for (int i = 0; i < out2in.Length; i++)
            {
                bb.GetBenchmarkResultFromTAEx(i,
                    out taoCollection, out benchmarkValues, out averageValues, out medianValues);

                taoCollList.Add((object[])taoCollection);
                benValList.Add((double[])benchmarkValues);
                averValList.Add((double[])averageValues);
                medValList.Add((double[])medianValues);
            }
            if (benchOpt == "NONE")
            {
                // NONE adds every area without benchmark, average or median values.
                for (int i = 0; i < out2in.Length; i++)
                {
                    int inter = out2in[i];
                    support.AddTA(taDict[index2feature[inter]],
                        taoCollList[inter], null /* ben */, null, null);
                }
            }
            if (benchOpt == "USE_TRADE_AREA")
            {
                // BenchIndex records the output position of the benchmark area: with out2in = {2,
                // 0, 1} and taBenchIndex 0, BenchIndex becomes 1.
                for (int i = 0; i < out2in.Length; i++)
                {
                    int inter = out2in[i];
                    support.AddTA(taDict[index2feature[inter]],
                        taoCollList[inter], benValList[inter], averValList[inter], medValList[inter]);
                    if (inter == taBenchIndex)
                    {
                        support.BenchIndex = i;
                    }
                }
            }
            if (benchOpt == "USE_AVERAGE" ||
                benchOpt == "USE_MEDIAN")
            {
                // add extra benchmark area at the end of the collection
                for (int i = 0; i < out2in.Length; i++)
                {
                    int inter = out2in[i];
                    if (inter != -1)
                    {
                        support.AddTA(taDict[index2feature[inter]],
                            taoCollList[inter], benValList[inter],
                            averValList[inter], medValList[inter]);
                    }
                    else
                    {
                        inter = out2in.Length - 1;
                        support.BenchIndex = i;
                        string strBenchOpt = (benchOpt == "USE_MEDIAN") ?
                            GPBenchmarkReport.ColumnsValues.MEDIAN : GPBenchmarkReport.ColumnsValues.AVERAGE;

                        TAInfo osd = new TAInfo(-1, null, null);
                        osd.TAName = GPBenchmarkReport.ColumnsValues.BENCHMARK + " (" + strBenchOpt + ")";
                        // Its envelope covers all collected trade areas, so zooming to this row
                        // frames them all.
                        osd.Envelope = geometryBag.Envelope;

                        support.AddTA(osd,
                            taoCollList[inter], benValList[inter],
                            averValList[inter], medValList[inter]);
                    }
                }
            }
        }

        /// taBenchIndex line index
        private void UseSorting(Dictionary<string, TAInfo> taDict, Dictionary<int, string> index2feature,
            Dictionary<string, int> txtTaFields, string benchOpt)
        {
            // Tells the builder how to sort trade areas. Without an active sort, a descriptor with
            // ID 0 and None options is used. For text columns of the trade area layer, or for
            // trade area text fields, the builder gets one string per trade area in input line
            // order. BDS columns, numeric columns and an empty taDict set TextColumnToSort to
            // null.
            bool isDescending = m_sortDescend;

            IdLayerType idUL = new IdLayerType(0, false,
                esriBABenchmarkSortOptions.esriBASortOptionsNone, 
                esriBAUsedLayers.esriBAUsedLayersNone);
            if (m_sortTA)
            {
                // m_selSortName was matched against the current keys in PrepareToFullProcessing.
                idUL = m_string2fieldId[m_selSortName];
            }
            m_builder.UseSortingTradeAreas(idUL.SortOpt, idUL.UsedLayer,
                (int)idUL.ID, isDescending);

            if (idUL.UsedLayer == esriBAUsedLayers.esriBAUsedLayersBDS ||
                (!idUL.isTextField) ||
                taDict.Count == 0) // then unsorted
            {
                m_builder.TextColumnToSort = null; // any text items but TADemoBDSMergeJobWrapper is waiting for text fields values
            }
            else
            {
                // Add 1 more item (empty) to use sort operation
                // only for Use Average or USE Median
                int add = 0; // we add 1 empty item in the end for Result Collection sorting
                // Average and median add a synthetic benchmark row to the result collection, so
                // the text array gets one extra slot for it.
                if (benchOpt == "USE_MEDIAN" ||
                    benchOpt == "USE_AVERAGE")
                {
                    add = 1;
                }
                // With 3 trade areas and USE_MEDIAN the array has 4 slots, and the last one is set
                // to an empty string.
                string[] textTAFields = new string[taDict.Count + add];
                // trade area
                if (idUL.UsedLayer == esriBAUsedLayers.esriBAUsedLayersTAInput)
                {
                    // For trade area layer columns, ID 0 to 3 selects the name, area ID, store
                    // name or description of each TAInfo.
                    if (idUL.ID == 0)
                    {
                        for (int i = 0; i < taDict.Count; i++)
                        {
                            textTAFields[i] = taDict[index2feature[i]].TAName;
                        }
                    }
                    if (idUL.ID == 1)
                    {
                        for (int i = 0; i < taDict.Count; i++)
                        {
                            textTAFields[i] = taDict[index2feature[i]].ID;
                        }
                    }
                    if (idUL.ID == 2)
                    {
                        for (int i = 0; i < taDict.Count; i++)
                        {
                            textTAFields[i] = taDict[index2feature[i]].StoreName;
                        }
                    }
                    if (idUL.ID == 3)
                    {
                        for (int i = 0; i < taDict.Count; i++)
                        {
                            textTAFields[i] = taDict[index2feature[i]].Desc;
                        }
                    }
                }
                // trade area fields
                if (idUL.UsedLayer == esriBAUsedLayers.esriBAUsedLayersTAInputText &&
                    txtTaFields.ContainsValue(idUL.ID))
                {
                    // Finds the field's position among the txtTaFields keys, which matches
                    // TextValues because both come from enumerating the same dictionary's keys;
                    // keys {A:0, C:2} with ID 2 give index 1. ContainsValue above guarantees a
                    // match.
                    int index = 0;
                    foreach(string key in txtTaFields.Keys)
                    {
                        if (txtTaFields[key] == idUL.ID)
                        {
                            break;
                        }
                        index++;
                    }
                    for (int i = 0; i < taDict.Count; i++)
                    {
                        textTAFields[i] = taDict[index2feature[i]].TextValues[index];
                    }
                }
                if (add != 0)
                {
                    textTAFields[taDict.Count] = "";
                }
                m_builder.TextColumnToSort = textTAFields;
            }
            m_builder.SortOnly = false;

        }

        /// taBenchIndex line index
        private void UseBenchmark(Dictionary<string, TAInfo> taDict, out string benchOpt, out int taBenchIndex)
        {
            // Maps m_benchmarkType to an option string and configures the builder. Trade area
            // benchmarking falls back to NONE when m_benchTA is not a key of taDict, for example
            // when that area was not collected. For a found benchmark, its TAInfo gets the
            // BENCHMARK prefix and its input line index is returned as taBenchIndex; otherwise
            // taBenchIndex stays -1.
            string taBenchName = "";
            taBenchIndex = -1;
            // use benchmarking
            benchOpt = "NONE";
            if (m_benchmarkType == (int)esriBABenchmarkType.esriBABenchmarkType_TradeArea)
            {
                benchOpt = "USE_TRADE_AREA";
            }
            if (m_benchmarkType == (int)esriBABenchmarkType.esriBABenchmarkType_Average)
            {
                benchOpt = "USE_AVERAGE";
            }
            if (m_benchmarkType == (int)esriBABenchmarkType.esriBABenchmarkType_Median)
            {
                benchOpt = "USE_MEDIAN";
            }

            if (benchOpt == "USE_TRADE_AREA")
            {
                taBenchName = m_benchTA;
                if (!taDict.ContainsKey(taBenchName))
                {
                    benchOpt = "NONE";
                }
            }

            switch (benchOpt)
            {
                case "USE_TRADE_AREA":
                    {// trade area
                        TAInfo stdTA = taDict[taBenchName];
                        // Renaming the shared TAInfo changes the name shown for that row in the
                        // table.
                        stdTA.TAName = GPBenchmarkReport.ColumnsValues.BENCHMARK + " (" + stdTA.TAName + ")";
                        taBenchIndex = stdTA.TAIndex;
                        m_builder.UseBenchmark(esriBABenchmarkOptions.esriBAUseTA, taBenchIndex);
                    }
                    break;
                case "NONE":
                    m_builder.UseBenchmark(esriBABenchmarkOptions.esriBAUseNoBenchmarks, 0);
                    break;
                case "USE_AVERAGE":
                    m_builder.UseBenchmark(esriBABenchmarkOptions.esriBAUseAverage, 0);
                    break;
                case "USE_MEDIAN":
                    m_builder.UseBenchmark(esriBABenchmarkOptions.esriBAUseMedian, 0);
                    break;
            }
        }

        #region Supporting Methods

        private void FillTradeAreasInfo(List<string> selFields,
            out Dictionary<string, TAInfo> taDict, out Dictionary<int, string> index2feature,
            out Dictionary<string, int> txtTaFields, out IGeometryBag geometryBag)
        {
            // Collects features from every selected trade area into the builder and returns
            // lookups keyed by unique name and by line index. The first pass records which
            // selected TA fields are text fields. The second pass queries each layer, skips
            // excluded names and adds each feature either as a standard geography area or as a
            // plain area. It returns early with Next disabled on a duplicate name, and disables
            // Next with a message when nothing was collected.
            int taCount = m_selectedTAObjects.Length;
            txtTaFields = new Dictionary<string, int>();
            // Fields of loading layers - check

            List<IFeatureLayer> fls = new List<IFeatureLayer>();
            for (int i = 0; i < taCount; i++)
            {
                BenchmarkSelectTAImproved.TradeAreaData td = (BenchmarkSelectTAImproved.TradeAreaData)m_selectedTAObjects[i];
                IFeatureLayer taFL = td.Layer;
                IFields taFields = taFL.FeatureClass.Fields;

                fls.Add(taFL);
                for (int j = 0; j < selFields.Count; j++)
                {
                    string fieldName = selFields[j];
                    if (!txtTaFields.ContainsKey(fieldName))
                    {
                        // add, check type
                        int fi = taFields.FindField(fieldName);
                        IField fld = taFields.get_Field(fi);
                        esriFieldType ft = fld.Type;
                        if (VarInfo.IsTextField(ft))
                        {
                            // The value is the field's position in selFields, which UseSorting
                            // compares with IdLayerType.ID.
                            txtTaFields.Add(fieldName, j);
                        }
                    }
                }
            }
            // fill collection
            int resLineIndex = 0;
            // By-ref arguments required by AddGeometry.
            object before = 0;
            object optional = Type.Missing;
            geometryBag = new GeometryBagClass();
            int[] txtIndices = new int[txtTaFields.Count];
            IGeometryCollection geoColl = (IGeometryCollection)geometryBag;
            // fill Trade Area data for report data merger - slow but better then file stream reading
            taDict = new Dictionary<string, TAInfo>();
            index2feature = new Dictionary<int, string>();
            for (int i = 0; i < taCount; i++)
            {
                BenchmarkSelectTAImproved.TradeAreaData td = (BenchmarkSelectTAImproved.TradeAreaData)m_selectedTAObjects[i];
                IFeatureLayer taFL = fls[i];
                IFeatureClass fc = taFL.FeatureClass;
                BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures useSelectedOption
                    = td.UseSelectedOption;

                // The filter requests only the OID, shape, area ID, the store name and description
                // when present, and the selected TA fields; Utilities.ApplySAGeometryFilter
                // prepares it for fc first.
                ISpatialFilter spFilter = new SpatialFilterClass();
                Utilities.ApplySAGeometryFilter(spFilter, fc);
                spFilter.SubFields = fc.OIDFieldName;
                spFilter.AddField(fc.ShapeFieldName);
                string areaId = td.AreaID;
                // Falls back to the OID field when the configured area ID field is absent.
                if (fc.FindField(areaId) == -1)
                {
                    areaId = fc.OIDFieldName;
                }
                int areaIdIndex = fc.FindField(areaId);
                spFilter.AddField(areaId);
                string storeNm = td.StoreName;
                int storeNmIyndex = fc.FindField(storeNm);
                // Missing store name or description fields are not requested; rows then show an
                // empty store name or the lowercase none string.
                if (storeNmIyndex == -1)
                {
                    storeNm = ""; // dynamical field
                }
                else
                {
                    spFilter.AddField(storeNm);
                }
                string areaDesc = td.AreaDesc;
                int areaDescIndex = fc.FindField(areaDesc);
                if (areaDescIndex == -1)
                {
                    areaDesc = GPBenchmarkReport.NoneString;// dynamical field
                }
                else
                {
                    spFilter.AddField(areaDesc);
                }
                IFeature feat = null;
                ICursor cursor = null;
                IFeatureCursor fCursor = null;
                selFields.ForEach(x => spFilter.AddField(x));

                StdGeoLevelsMd mdStdGL = ReportFrameworkUtilities.GetStdGeoMetadata(fc);
                bool needLocalBds = false;
                bool versionSupported = false;
                IBADemoCalcMethod aggrMethod = null;
                IFeatureClass bdsFC = null;
                // Areas with local standard geography metadata look up a compatible standard BDS
                // for the selected demo fields, and a failing lookup is ignored so the area is
                // added as plain. A layer that is itself a standard BDS uses its own class.
                if (mdStdGL != null && mdStdGL.IsLocal)
                {
                    IDataQuery bdq = DatasetUtilities.GetBADataQuery();
                    try
                    {
                        bdsFC = Utilities.GetStandardBdsOrCompatible(
                            bdq, mdStdGL.DSLayerID,
                            DatasetUtilities.CurrentDatasetID, m_selDemoFields);
                        if (bdsFC != null)
                        {
                            needLocalBds = true;
                        }
                    }
                    catch
                    { }
                }
                else if (ReportFrameworkUtilities.FeatureClassIsStandardBDS(fc))
                {
                    bdsFC = fc;
                    needLocalBds = true;
                }
                if (needLocalBds && bdsFC != null)
                {
                    // what method
                    BABusinessObjectsLib.BADemoCalcDataSource dataSource =
                        new BABusinessObjectsLib.BADemoCalcDataSourceClass();
                    dataSource.Init(DatasetUtilities.CurrentDataset,
                        DatasetUtilities.GetBADataQuery(),
                        ReportFrameworkUtilities.FieldNames2Fields( // only names
                            new ArrayList(m_selDemoFields)), // from interface BM
                        bdsFC);
                    // The selector picks the standard geography level based areas method;
                    // aggrMethod stays null when no local BDS applies.
                    BADemoCalcMethodSelector selector = new BADemoCalcMethodSelectorClass();
                    selector.Init((BADemoCalcDataSource)dataSource, null);
                    // same as in the FillTradeAreasSupport()
                    aggrMethod = selector.GetMethod(esriBADemoCalcMethods.esriBADemoCalcStdGeoLevelBasedAreas, true);

                    // versionSupported is true only when metadata exists with version 9.2 or
                    // later: '10.1' passes and '9.1' does not.
                    if (mdStdGL != null && !String.IsNullOrEmpty(mdStdGL.MetadataVersion))
                    {
                        if (needLocalBds &&
                            (new Version(mdStdGL.MetadataVersion) >= new Version("9.2")))
                        {
                            versionSupported = true;
                        }
                    }
                }
                // useSelected searches the layer's selection set. useSingle filters on the area
                // ID, quoting string IDs and doubling single quotes (a'b becomes 'a''b'), while
                // numeric IDs are inserted as they are. useAll searches the whole class.
                switch (useSelectedOption)
                {
                    case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSelected:
                        ISelectionSet selSet = td.SelectionSet as ISelectionSet;
                        selSet.Search(spFilter, false, out cursor);
                        fCursor = cursor as IFeatureCursor;
                        break;
                    case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useSingle:
                        string singleID = td.SingleFeatureID;
                        if (fc.Fields.get_Field(areaIdIndex).Type == esriFieldType.esriFieldTypeString)
                        {
                            spFilter.WhereClause = areaId + "='" + (singleID ?? "").Replace("'", "''") + "'";
                        }
                        else
                        {
                            spFilter.WhereClause = areaId + "=" + singleID;
                        }
                        fCursor = fc.Search(spFilter, false);
                        break;
                    case BenchmarkSelectTAImproved.TradeAreaData.SelectFeatures.useAll:
                        fCursor = fc.Search(spFilter, false);
                        break;
                }

                // Defaults are set once per layer, so a feature keeps the previous feature's value
                // when its field index is missing.
                string areaIdField = "";
                string storeNmField = "";
                string areaDescField = WizardUtilities.NoneStringLowercased;
                // Column indices of the text TA fields in this layer, in txtTaFields key order, so
                // TextValues lines up with the index UseSorting computes.
                txtIndices = (from fieldName in txtTaFields.Keys
                              select fc.FindField(fieldName)).ToArray();
                while ((feat = fCursor.NextFeature()) != null)
                {
                    areaIdField = feat.get_Value(areaIdIndex).ToString();
                    // The unique name combines the layer and the area ID; it keys the exclusion
                    // list, the duplicate check and taDict.
                    string uniqueID = GPBenchmarkReport.GetUniqueTAName(taFL, areaIdField);
                    if (!m_removedFeatures.Contains(uniqueID))
                    {
                        if (aggrMethod != null)
                        {
                            m_builder.AddStdGeoLevelTradeArea(feat, (int)resLineIndex,
                                aggrMethod as BAStdGeoLevelBasedAreasMethod, versionSupported);
                        }
                        else
                        {
                            m_builder.AddTradeArea(feat, resLineIndex);
                        }
                        if (storeNmIyndex > -1)
                        {
                            storeNmField = feat.get_Value(storeNmIyndex).ToString();
                        }
                        if (areaDescIndex > -1)
                        {
                            areaDescField = feat.get_Value(areaDescIndex).ToString();
                        }
                        TAInfo ta = new TAInfo(resLineIndex, taFL, feat);
                        string[] textFields = new string[txtTaFields.Count];
                        ta.StoreName = storeNmField;
                        ta.Desc = areaDescField;
                        ta.ID = areaIdField;
                        ta.TextValues = (from index in txtIndices
                                         select feat.get_Value(index).ToString()).ToArray();
                        // A second feature with the same unique name stops collection: Next is
                        // disabled, a message is shown and column 1's header, the progress text,
                        // is cleared.
                        if (taDict.ContainsKey(uniqueID))
                        {
                            Wizard.EnableNext(false);
                            Win32.MessageBox(Handle, RMW.GetStr("IDS_ERR_DUBLICATED_AREAID", this),
                                RMW.GetStr("IDS_BM_NAME", this), (uint)Win32.MbStyle.OK | (uint)Win32.MbIcon.Exclamation);
                            m_ignoreColumnWidthChange = true;
                            lvPreview.Columns[1].Text = "";
                            m_ignoreColumnWidthChange = false;
                            return;
                        }
                        taDict.Add(uniqueID, ta);

                        // resLineIndex grows only for kept features, so line indices run 0 to n-1
                        // without gaps and the builder, taDict and index2feature agree.
                        index2feature[resLineIndex++] = uniqueID;

                        // Cloned extents go into the bag whose envelope later frames the synthetic
                        // average or median row.
                        object envClone = ((IClone)feat.Extent).Clone();
                        geoColl.AddGeometry((IGeometry)envClone, ref before, ref optional);
                    }
                }
            }
            // resLineIndex counts collected trade areas; zero means there is nothing to report.
            if (resLineIndex != 0)
            {
                Wizard.EnableNext(true);
                return;
            }
            Wizard.EnableNext(false);
            Win32.MessageBox(Handle, RMW.GetStr("IDS_ERR_NO_BM_OUTPUT", this),
                RMW.GetStr("IDS_BM_NAME", this), (uint)Win32.MbStyle.OK | (uint)Win32.MbIcon.Exclamation);
            m_ignoreColumnWidthChange = true;
            lvPreview.Columns[1].Text = "";
            m_ignoreColumnWidthChange = false;
        }
        #endregion

        private void RecalculateAndRefillPage()
        {
            // Shows a two-column placeholder header with a progress message, then rebuilds
            // everything: PrepareToFullProcessing, Refresh to paint the message, then
            // CalculateValues. On error the second header shows a cancel or error message; a
            // cancel ends here, while other errors are rethrown as BAException.
            try
            {
                lvPreview.Items.Clear();
                lvPreview.Columns.Clear();

                m_ignoreColumnWidthChange = true;
                lvPreview.Columns.Add("", 50, HorizontalAlignment.Center);
                lvPreview.Columns.Add(RMW.GetStr("IDS_MSG_CALC_DEMO_VALUES", typeof(ReportFrameworkUtilities)), lvPreview.Width - 100, HorizontalAlignment.Center);
                m_ignoreColumnWidthChange = false;

                PrepareToFullProcessing();
                Refresh();
                CalculateValues();
            }
            catch (Exception ex)
            {
                bool isCancelException = BaseGPFunction.ExceptionIsCancel(ex);
                string mesg = RMW.GetStr((isCancelException) ? "IDS_PREVIEW_CANCELED" : "IDS_ERR_WHILE_CALCULATE_VALUES", this);
                lvPreview.Items.Clear();
                lvPreview.Columns.Clear();
                m_ignoreColumnWidthChange = true;
                lvPreview.Columns.Add("", 50, HorizontalAlignment.Center);
                lvPreview.Columns.Add(mesg, lvPreview.Width - 100, HorizontalAlignment.Center);
                m_ignoreColumnWidthChange = false;
                if (!isCancelException)
                {
                    throw new BAException(RMW.GetStr("IDS_ERR_WHILE_CALCULATE_VALUES", this), ex);
                }
            }
        }
        #endregion

        private IEnvelope GetEnvelopeOfSelected()
        {
            // Returns null when no row is selected. Otherwise it unions cloned envelopes of the
            // selected rows in the focus map's spatial reference, skipping rows without one, and
            // enlarges the result by 10 percent about its center, so a 100 by 50 envelope becomes
            // 110 by 55.
            if (lvPreview.SelectedIndices.Count == 0)
            {
                return null;
            }
            object before = 0;
            object optional = Type.Missing;
            IGeometryBag geoBag = new GeometryBagClass();
            geoBag.SpatialReference = m_mxDoc.FocusMap.SpatialReference;
            IGeometryCollection geoColl = (IGeometryCollection)geoBag;
            foreach (int index in lvPreview.SelectedIndices)
            {
                TAInfo tai = m_support.GetTAInfo(index);
                IEnvelope env = tai.Envelope;
                if (env != null)
                {
                    geoColl.AddGeometry((IGeometry)((IClone)env).Clone(), ref before, ref optional);
                }
            }
            IEnvelope env2 = geoBag.Envelope;
            env2.Expand(1.1, 1.1, true);
            return env2;
        }

        #region Event Routines

        private void lvPreview_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Once a sort is active, every click flips the direction, including a click on a
            // different column; the first click sorts ascending.
            m_sortDescend = m_sortTA ? !m_sortDescend : false;
            m_sortTA = true;
            // Records the column key so the next recalculation passes this sort to the builder;
            // the immediate reorder is done locally by ListViewColumnSorter.
            m_selSortName = m_string2column[e.Column];
            m_lvScrollOffset = lvPreview.ScrollPosXY; // after sorting scrolling will be lost!

            SortOrder order = m_sortDescend ? SortOrder.Descending : SortOrder.Ascending;
            lvPreview.ListViewItemSorter = new ListViewColumnSorter()
            {
                Column = e.Column,
                Order = order
            };
            lvPreview.Sort();
        }

        private void lvPreview_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Skipped during code-driven column changes; otherwise all widths are re-read from the
            // current columns so ColumnsWidth saves the user's layout.
            if (m_ignoreColumnWidthChange)
            {
                return;
            }
            m_column2width.Clear();
            foreach (ColumnHeader lvCol in lvPreview.Columns)
            {
                m_column2width.Add(lvCol.Width);
            }
        }

        private void mZoomTo_Click(object sender, EventArgs e)
        {
            // Sets the map extent to the enlarged envelope of the selected rows; nothing happens
            // when no row is selected.
            IEnvelope env = GetEnvelopeOfSelected();
            if (env == null)
            {
                return;
            }
            ((IActiveView)m_mxDoc.FocusMap).Extent = env;
            m_mxDoc.ActiveView.Refresh();
        }

        private void mSelect_Click(object sender, EventArgs e)
        {
            if (lvPreview.SelectedIndices.Count == 0)
            {
                return;
            }
            // Adds each selected row's feature to the selection of the map layer with the same
            // name; rows whose LayerName is null and layers not found in the map are skipped.
            foreach (int index in lvPreview.SelectedIndices)
            {
                TAInfo tai = m_support.GetTAInfo(index);

                string layName = tai.LayerName;
                if (layName == null)
                {
                    // new implementation - support trade area field, layer = null
                    continue;
                }

                IFeatureSelection fls = Utilities.FindLayerInMapByName(layName, m_mxDoc.FocusMap) as IFeatureSelection;
                if (fls != null)
                {
                    fls.CombinationMethod = esriSelectionResultEnum.esriSelectionResultAdd;
                    fls.Add(tai.Feature);
                    fls.SelectionChanged();
                }
            }
            m_mxDoc.ActiveView.Refresh();
        }

        private void mRemove_Click(object sender, EventArgs e)
        {
            // Adds the selected rows' unique names to m_removedFeatures and refuses, with a
            // message, the benchmark row: the benchmark trade area, or the null-named average or
            // median row. A removal that would leave no ordinary trade area draws a warning, and
            // the name added last is taken back.
            int count = lvPreview.SelectedIndices.Count;
            if (count == 0)
            {
                return;
            }
            bool cantRem = false;
            bool notSafe = false;
            string uniqueID = "";
            foreach (int index in lvPreview.SelectedIndices)
            {
                TAInfo tai = m_support.GetTAInfo(index);
                uniqueID = tai.UniqueName;
                // last row selected - Warning
                // cannot remove benchmark line
                if ((m_benchOpt == "USE_TRADE_AREA" && uniqueID == m_benchTA) ||
                    (m_benchOpt == "USE_AVERAGE" && uniqueID == null) ||
                    (m_benchOpt == "USE_MEDIAN" && uniqueID == null))
                {
                    Win32.MessageBox(Handle, RMW.GetStr("IDS_BM_MASTER_CANT_REMOVE", this),
                       RMW.GetStr("IDS_BM_NAME", this), (uint)Win32.MbStyle.OK | (uint)Win32.MbIcon.Exclamation);
                    cantRem = true;
                }
                else
                {
                    m_removedFeatures.Add(uniqueID);
                }
            }
            // With USE_AVERAGE and 4 rows (3 areas plus the benchmark), selecting the 3 areas
            // gives count + 1 == 4, so this warning is shown.
            if (// trade area, results collection
                (m_benchOpt == "NONE" &&
                    count >= lvPreview.Items.Count) ||
                (m_benchOpt == "USE_AVERAGE" && !cantRem &&
                    count + 1 == lvPreview.Items.Count) ||
                (m_benchOpt == "USE_MEDIAN" && !cantRem &&
                    count + 1 == lvPreview.Items.Count))
            {
                Win32.MessageBox(Handle, RMW.GetStr("IDS_BM_LAST_CANT_REMOVE", this), 
                    RMW.GetStr("IDS_BM_NAME", this), (uint)Win32.MbStyle.OK | (uint)Win32.MbIcon.Exclamation);
                notSafe = true;
            }
            // Only the name from the last loop pass is withdrawn.
            if (m_benchOpt == "USE_AVERAGE" && count >= lvPreview.Items.Count ||
                m_benchOpt == "USE_MEDIAN" && count >= lvPreview.Items.Count ||
                notSafe)
            {
                m_removedFeatures.Remove(uniqueID);
            }
            // Recalculation is skipped only when the single selected row was the refused benchmark
            // row.
            if (!cantRem || count > 1)
            {
                RecalculateAndRefillPage();
            }
        }

        private void mRefresh_Click(object sender, EventArgs e)
        {
            // Clears all exclusions and restores the extent captured in OnLoad before
            // recalculating.
            m_removedFeatures.Clear();
            ((IActiveView)m_mxDoc.FocusMap).Extent = m_initialEnvelope;
            m_mxDoc.ActiveView.Refresh();
            RecalculateAndRefillPage();
        }

        private void mPanTo_Click(object sender, EventArgs e)
        {
            // Keeps the current map scale and recenters the current extent on the middle of the
            // selected rows' envelope: a selection spanning X 10-30 and Y 0-20 gives center (20,
            // 10).
            IEnvelope env = GetEnvelopeOfSelected();
            if (env == null)
            {
                return;
            }
            IPoint center = new PointClass();
            center.Project(((IActiveView)m_mxDoc.FocusMap).FocusMap.SpatialReference);
            env.Project(((IActiveView)m_mxDoc.FocusMap).FocusMap.SpatialReference);
            center.PutCoords((env.XMax + env.XMin) / 2, (env.YMax + env.YMin) / 2);
            env = ((IActiveView)m_mxDoc.FocusMap).Extent;
            env.CenterAt(center);
            ((IActiveView)m_mxDoc.FocusMap).Extent = env;
            m_mxDoc.ActiveView.Refresh();
        }
        #endregion
    }
}
