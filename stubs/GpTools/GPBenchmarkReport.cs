// Stand-ins for the product's benchmark report engine: the business objects library's report builder
// (BABusinessObjectsLib), which sums the BA data layer's values over each trade area and sets them against a
// benchmark, and the GP tool with its table helpers (dalraRa.GpFunctions). The sums are plain: a data feature
// counts whole in each trade area it meets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;

namespace BABusinessObjectsLib
{
    public enum esriBABenchmarkType { esriBABenchmarkTypeNone = 0, esriBABenchmarkType_TradeArea = 1, esriBABenchmarkType_Average = 2, esriBABenchmarkType_Median = 3 }

    /// <summary>How a column sorts the trade areas: not at all, by its text, or by its number.</summary>
    public enum esriBABenchmarkSortOptions
    {
        esriBASortOptionsNone = 0, esriBASortOptionsName = 1, esriBABenchmarkNumber = 2,
        esriBenchmarkNotSort = esriBASortOptionsNone, esriBABenchmarkNoSort = esriBASortOptionsNone, esriBenchmarkSortByThird = esriBASortOptionsName
    }

    /// <summary>Where a column's values come from: the BA data layer, the trade area's own description, or its fields.</summary>
    public enum esriBAUsedLayers { esriBAUsedLayersNone = 0, esriBAUsedLayersBDS = 1, esriBAUsedLayersTAInput = 2, esriBAUsedLayersTAInputText = 3 }

    public enum esriBABenchmarkOptions { esriBAUseNoBenchmarks = 0, esriBAUseTA = 1, esriBAUseAverage = 2, esriBAUseMedian = 3 }

    public enum esriBADemoCalcMethods { esriBADemoCalcStdGeoLevelBasedAreas = 0 }

    public interface IBABusinessObject
    {
        void Start(ITrackCancel trackCancel);
    }

    public interface IDemoCalcSettings
    {
        IPropertySet DemoCalcSettings { get; set; }
    }

    public interface IBADemoCalcMethod
    {
    }

    public interface BAStdGeoLevelBasedAreasMethod : IBADemoCalcMethod
    {
    }

    public interface BADemoCalcDataSource
    {
        void Init(object dataset, object dataQuery, object fields, IFeatureClass bds);
    }

    public class BADemoCalcDataSourceClass : BADemoCalcDataSource
    {
        public void Init(object dataset, object dataQuery, object fields, IFeatureClass bds) { }
    }

    public interface BADemoCalcMethodSelector
    {
        void Init(BADemoCalcDataSource dataSource, object options);
        IBADemoCalcMethod GetMethod(esriBADemoCalcMethods method, bool useDefault);
    }

    /// <summary>Chooses how demographic values are summed: one way here, by whole features.</summary>
    public class BADemoCalcMethodSelectorClass : BADemoCalcMethodSelector
    {
        private class StdGeoLevelMethod : BAStdGeoLevelBasedAreasMethod { }
        public void Init(BADemoCalcDataSource dataSource, object options) { }
        public IBADemoCalcMethod GetMethod(esriBADemoCalcMethods method, bool useDefault) { return new StdGeoLevelMethod(); }
    }

    public interface IBABenchmarkReportBuilder
    {
        IFeatureLayer BDSFeatureLayer { get; set; }
        string[] SelectedTextInfoFields { get; set; }
        string[] SelectedDemographyFields { get; set; }
        string[] SelectedTradeAreaFields { get; set; }
        object CurrentDataset { get; set; }
        object BADataQuery { get; set; }
        string[] TextColumnToSort { get; set; }
        bool SortOnly { get; set; }
        object OutTradeAreaOrder { get; }
        void AddTradeArea(IFeature feature, int index);
        void AddStdGeoLevelTradeArea(IFeature feature, int index, BAStdGeoLevelBasedAreasMethod method, bool versionSupported);
        void UseBenchmark(esriBABenchmarkOptions option, int tradeAreaIndex);
        void UseSortingTradeAreas(esriBABenchmarkSortOptions sortOption, esriBAUsedLayers usedLayer, int fieldID, bool descending);
    }

    public interface IBABenchmarkReportBuilder2 : IBABenchmarkReportBuilder
    {
        /// <summary>The values of the trade area at the output position, and the benchmark, average and median values.</summary>
        void GetBenchmarkResultFromTAEx(int index, out object values, out object benchmarkValues, out object averageValues, out object medianValues);
    }

    /// <summary>Sums each demographic field of the BA data layer over each trade area added, works out the average and
    /// median of the trade areas and the benchmark asked for, and orders the trade areas as asked (an average or
    /// median benchmark is an extra area, index -1, at the end).</summary>
    public class BenchmarkReportBuilderClass : IBABenchmarkReportBuilder2, IBABusinessObject, IDemoCalcSettings
    {
        private readonly SortedDictionary<int, IGeometry> m_areas = new SortedDictionary<int, IGeometry>();
        private readonly Dictionary<int, double[]> m_values = new Dictionary<int, double[]>();
        private double[] m_average, m_median, m_benchmark;
        private esriBABenchmarkOptions m_option;
        private int m_benchmarkArea;
        private esriBABenchmarkSortOptions m_sortOption;
        private esriBAUsedLayers m_sortLayer;
        private int m_sortField;
        private bool m_descending;
        private int[] m_order = new int[0];

        public IFeatureLayer BDSFeatureLayer { get; set; }
        public string[] SelectedTextInfoFields { get; set; }
        public string[] SelectedDemographyFields { get; set; }
        public string[] SelectedTradeAreaFields { get; set; }
        public object CurrentDataset { get; set; }
        public object BADataQuery { get; set; }
        public string[] TextColumnToSort { get; set; }
        public bool SortOnly { get; set; }
        public IPropertySet DemoCalcSettings { get; set; }
        public object OutTradeAreaOrder { get { return m_order; } }

        public void AddTradeArea(IFeature feature, int index) { m_areas[index] = feature.ShapeCopy; }

        public void AddStdGeoLevelTradeArea(IFeature feature, int index, BAStdGeoLevelBasedAreasMethod method, bool versionSupported)
        {
            AddTradeArea(feature, index);
        }

        public void UseBenchmark(esriBABenchmarkOptions option, int tradeAreaIndex)
        {
            m_option = option;
            m_benchmarkArea = tradeAreaIndex;
        }

        public void UseSortingTradeAreas(esriBABenchmarkSortOptions sortOption, esriBAUsedLayers usedLayer, int fieldID, bool descending)
        {
            m_sortOption = sortOption;
            m_sortLayer = usedLayer;
            m_sortField = fieldID;
            m_descending = descending;
        }

        public void Start(ITrackCancel trackCancel)
        {
            string[] fields = SelectedDemographyFields ?? new string[0];
            m_values.Clear();
            foreach (KeyValuePair<int, IGeometry> area in m_areas)
            {
                if (trackCancel != null && !trackCancel.Continue())
                    throw new CancelException();
                m_values[area.Key] = Sum(BDSFeatureLayer.FeatureClass, fields, area.Value);
            }
            m_average = Enumerable.Range(0, fields.Length).Select(j => m_values.Count == 0 ? 0 : m_values.Values.Average(v => v[j])).ToArray();
            m_median = Enumerable.Range(0, fields.Length).Select(j => Median(m_values.Values.Select(v => v[j]))).ToArray();
            m_benchmark = m_option == esriBABenchmarkOptions.esriBAUseTA && m_values.ContainsKey(m_benchmarkArea) ? m_values[m_benchmarkArea]
                : m_option == esriBABenchmarkOptions.esriBAUseAverage ? m_average
                : m_option == esriBABenchmarkOptions.esriBAUseMedian ? m_median : null;
            m_order = Order().ToArray();
        }

        /// <summary>Each field of the BA data layer summed over the data features the area meets (a feature counts whole).
        /// A field may be named as the data layer summarizes it ("SUM:TOTPOP"): the layer's field is the part after the colon.</summary>
        public static double[] Sum(IFeatureClass bds, string[] fields, IGeometry area)
        {
            int[] index = fields.Select(f => bds.FindField(f.Substring(f.IndexOf(':') + 1))).ToArray();
            SpatialFilterClass inside = new SpatialFilterClass { Geometry = area };
            IFeature[] met = bds.Features.Where(inside.Matches).ToArray();
            return index.Select(i => i < 0 ? 0 : met.Sum(f => Convert.ToDouble(f.get_Value(i) is DBNull ? 0 : f.get_Value(i)))).ToArray();
        }

        private static double Median(IEnumerable<double> values)
        {
            double[] v = values.OrderBy(x => x).ToArray();
            return v.Length == 0 ? 0 : v.Length % 2 == 1 ? v[v.Length / 2] : (v[v.Length / 2 - 1] + v[v.Length / 2]) / 2;
        }

        private IEnumerable<int> Order()
        {
            List<int> areas = m_areas.Keys.ToList();
            if (m_sortOption != esriBABenchmarkSortOptions.esriBASortOptionsNone && m_sortLayer != esriBAUsedLayers.esriBAUsedLayersNone)
            {
                Func<int, IComparable> key;
                if (m_sortLayer == esriBAUsedLayers.esriBAUsedLayersBDS)
                    key = a => m_values[a][m_sortField];
                else
                    key = a => TextColumnToSort != null && a < TextColumnToSort.Length ? TextColumnToSort[a] : "";
                areas = (m_descending ? areas.OrderByDescending(key) : areas.OrderBy(key)).ToList();
            }
            if (m_option == esriBABenchmarkOptions.esriBAUseAverage || m_option == esriBABenchmarkOptions.esriBAUseMedian)
                areas.Add(-1);
            return areas;
        }

        public void GetBenchmarkResultFromTAEx(int index, out object values, out object benchmarkValues, out object averageValues, out object medianValues)
        {
            int area = index < m_areas.Count ? m_areas.Keys.ElementAt(index) : -1;
            double[] v = area >= 0 ? m_values[area] : m_benchmark;
            values = v.Cast<object>().ToArray();
            benchmarkValues = m_benchmark;
            averageValues = m_average;
            medianValues = m_median;
        }
    }
}

namespace dalraRa.GpFunctions
{
    using BABusinessObjectsLib;

    /// <summary>A column of the benchmark table: its index among its kind, whether it holds text, how it sorts and where its values come from.</summary>
    public class IdLayerType
    {
        public IdLayerType(int id, bool isText, esriBABenchmarkSortOptions sortOption, esriBAUsedLayers usedLayer)
        {
            ID = id;
            isTextField = isText;
            SortOpt = sortOption;
            UsedLayer = usedLayer;
        }

        public int ID { get; private set; }
        public bool isTextField { get; private set; }
        public esriBABenchmarkSortOptions SortOpt { get; private set; }
        public esriBAUsedLayers UsedLayer { get; private set; }
    }

    /// <summary>Lists of names as the benchmark pages keep them.</summary>
    public static class SummProps
    {
        public static string[] ArrayList2Strings(ArrayList list)
        {
            return list == null ? new string[0] : list.Cast<object>().Select(o => o.ToString()).ToArray();
        }
    }

    /// <summary>The columns of the benchmark table: the trade area's name, its layer's (where there are several
    /// layers), its ID, store name and description, the trade area fields chosen, then the demographic fields.</summary>
    public class VarInfo
    {
        private readonly List<IFeatureClass> m_layers = new List<IFeatureClass>();
        private readonly List<IdLayerType> m_columns = new List<IdLayerType>();

        public string[] DemoFields { get; set; } = new string[0];
        public string[] TAFields { get; set; } = new string[0];
        public string[] VarsUsedForOnlineData { get; set; }
        public IFeatureLayer BDSFL { get; set; }
        public bool IsBenchmarking { get; set; }
        public bool IsColumnsOrientation { get; set; }
        public string[] TitleRow { get; private set; }
        public bool[] IsWaste { get; private set; }

        /// <summary>Whether the table names each trade area's layer: it does when the areas come from several layers.</summary>
        public bool IsLayerNameField { get { return m_layers.Distinct().Count() > 1; } }

        public void AddTA(IFeatureClass tradeAreas) { m_layers.Add(tradeAreas); }

        public static string[] ArrayList2Strings(ArrayList list) { return SummProps.ArrayList2Strings(list); }

        public static bool IsTextField(esriFieldType type) { return type == esriFieldType.esriFieldTypeString; }

        public void GenerateTitleRow()
        {
            List<string> titles = new List<string>();
            m_columns.Clear();
            titles.Add("Trade Area");
            m_columns.Add(new IdLayerType(0, true, esriBABenchmarkSortOptions.esriBASortOptionsName, esriBAUsedLayers.esriBAUsedLayersTAInput));
            if (IsLayerNameField)
            {
                titles.Add("Layer Name");
                m_columns.Add(new IdLayerType(4, true, esriBABenchmarkSortOptions.esriBASortOptionsNone, esriBAUsedLayers.esriBAUsedLayersNone));
            }
            string[] info = { "Area ID", "Store Name", "Area Description" };
            for (int i = 0; i < info.Length; i++)
            {
                titles.Add(info[i]);
                m_columns.Add(new IdLayerType(i + 1, true, esriBABenchmarkSortOptions.esriBASortOptionsNone, esriBAUsedLayers.esriBAUsedLayersTAInput));
            }
            for (int i = 0; i < TAFields.Length; i++)
            {
                int field = m_layers.Count == 0 ? -1 : m_layers[0].FindField(TAFields[i]);
                bool text = field >= 0 && IsTextField(m_layers[0].Fields.get_Field(field).Type);
                titles.Add(TAFields[i]);
                m_columns.Add(new IdLayerType(i, text, esriBABenchmarkSortOptions.esriBASortOptionsNone,
                    text ? esriBAUsedLayers.esriBAUsedLayersTAInputText : esriBAUsedLayers.esriBAUsedLayersTAInput));
            }
            for (int i = 0; i < DemoFields.Length; i++)
            {
                titles.Add(DemoFields[i]);
                m_columns.Add(new IdLayerType(i, false, esriBABenchmarkSortOptions.esriBASortOptionsNone, esriBAUsedLayers.esriBAUsedLayersBDS));
            }
            TitleRow = titles.ToArray();
            IsWaste = new bool[TitleRow.Length];
        }

        public IdLayerType GetFieldInfo(int column) { return m_columns[column]; }
    }

    /// <summary>A trade area of the benchmark table: its place among the areas, layer, feature and the texts that describe it.</summary>
    public class TAInfo
    {
        public TAInfo(int index, IFeatureLayer layer, IFeature feature)
        {
            TAIndex = index;
            Feature = feature;
            LayerName = layer == null ? "" : layer.Name;
            Envelope = feature == null ? null : feature.Extent;
        }

        public int TAIndex { get; private set; }
        public IFeature Feature { get; private set; }
        public string LayerName { get; private set; }
        public string ID { get; set; }
        public string StoreName { get; set; }
        public string Desc { get; set; }
        public string[] TextValues { get; set; } = new string[0];
        public IEnvelope Envelope { get; set; }

        private string m_name;
        /// <summary>The area's name in the table: its layer's name and ID, unless named otherwise.</summary>
        public string TAName
        {
            get { return m_name ?? LayerName + " - " + ID; }
            set { m_name = value; }
        }

        public string UniqueName { get { return TAName; } }
    }

    /// <summary>The benchmark table the preview shows: a title row, then a row per trade area (its texts, its trade area
    /// fields, its demographic values and, when benchmarking, each value's index against the benchmark, 100 = equal).</summary>
    public class WrapperDataSupport
    {
        private readonly List<TAInfo> m_areas = new List<TAInfo>();
        private readonly List<object[]> m_values = new List<object[]>();
        private readonly List<double[]> m_benchmarks = new List<double[]>();
        private List<object[]> m_rows;
        private int m_next;

        public string[] TAFields { get; set; } = new string[0];
        public string[] DemoFields { get; set; } = new string[0];
        public IFeatureLayer BDSFL { get; set; }
        public bool IsRounding { get; set; }
        public bool IsColumnsOrientation { get; set; }
        public bool IsBenchmarking { get; set; }
        public int BenchIndex { get; set; }

        public void AddTA(TAInfo area, object[] values, double[] benchmark, double[] average, double[] median)
        {
            m_areas.Add(area);
            m_values.Add(values);
            m_benchmarks.Add(benchmark);
        }

        public TAInfo GetTAInfo(int row) { return m_areas[row]; }

        public void GenerateOutputTable()
        {
            m_rows = new List<object[]>();
            List<object> title = new List<object> { "Trade Area", "Area ID", "Store Name", "Area Description" };
            title.AddRange(TAFields);
            title.AddRange(DemoFields);
            if (IsBenchmarking)
                title.AddRange(DemoFields.Select(f => f + " Index"));
            m_rows.Add(title.ToArray());
            for (int i = 0; i < m_areas.Count; i++)
            {
                TAInfo a = m_areas[i];
                List<object> row = new List<object> { a.TAName, a.ID ?? "", a.StoreName ?? "", a.Desc ?? "" };
                row.AddRange(TAFields.Select((f, j) => (object)(j < a.TextValues.Length ? a.TextValues[j] : "")));
                double[] values = m_values[i].Select(Convert.ToDouble).ToArray();
                row.AddRange(values.Select(v => (object)(IsRounding ? Math.Round(v, 2) : v)));
                if (IsBenchmarking)
                {
                    double[] benchmark = m_benchmarks[i];
                    row.AddRange(values.Select((v, j) => (object)(benchmark == null || benchmark[j] == 0 ? 0 : Math.Round(v / benchmark[j] * 100))));
                }
                m_rows.Add(row.ToArray());
            }
            m_next = 0;
        }

        /// <summary>The title row, then each trade area's row; null after the last.</summary>
        public object[] GetNextRow()
        {
            return m_rows != null && m_next < m_rows.Count ? m_rows[m_next++] : null;
        }
    }

    /// <summary>The Benchmark report tool: the trade areas' demographic values set against a benchmark, written to
    /// OutFolder as a report and, when asked, a spreadsheet and a table.</summary>
    public class GPBenchmarkReport : BaseGPFunction
    {
        public const string NoneString = "<None>";

        public static class ColumnsValues
        {
            public const string BENCHMARK = "Benchmark";
            public const string AVERAGE = "Average";
            public const string MEDIAN = "Median";
        }

        /// <summary>The online data's name of each BA variable: the same names here (the portal is not signed in to).</summary>
        public static readonly IDictionary<string, string> GESumms = new NamedAsIs();

        private class NamedAsIs : Dictionary<string, string>, IDictionary<string, string>
        {
            string IDictionary<string, string>.this[string key] { get { return key; } set { } }
        }

        public GPBenchmarkReport()
            : base("GPBenchmarkReport", "IN_IN_BDS_FEATURE_LAYER*", "BOUNDARY_LAYERS[]", "IN_SELECTED_SUMMARIZATIONS[]", "IN_TA_FIELDS[]",
                  "IN_BENCHMARK_OPTIONS", "IN_BENCHMARK_TA", "NeedReportOutput", "BenchmarkReport", "NeedExcelOutput", "NeedTableOutput",
                  "InLayoutOptions", "InSortTA", "InSortTAField", "InSortTADescend", "UseOnlineData", "OutFolder*", "ReportFormats[]")
        {
        }

        /// <summary>The trade areas left out of the report: an XML list of their unique names.</summary>
        public string RemovedFeatures { get; set; }

        /// <summary>The files the last run wrote: the report, and the spreadsheet and table where asked for.</summary>
        public string ReportPath { get; private set; }
        public string ExcelPath { get; private set; }
        public string DbfPath { get; private set; }

        /// <summary>The values of a value table parameter: each row's first value.</summary>
        private string[] FirstValues(string parameter)
        {
            return ParamsSupport.GetText(parameter).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.StartsWith("'") ? r.Substring(1, r.IndexOf('\'', 1) - 1) : r.Split(' ')[0]).ToArray();
        }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            IFeatureLayer bds = ParamsSupport.DecodeFeatureLayer("IN_IN_BDS_FEATURE_LAYER");
            string[] demoFields = FirstValues("IN_SELECTED_SUMMARIZATIONS"), taFields = FirstValues("IN_TA_FIELDS");
            BenchmarkReportBuilderClass builder = new BenchmarkReportBuilderClass { BDSFeatureLayer = bds, SelectedDemographyFields = demoFields };
            WrapperDataSupport table = new WrapperDataSupport { DemoFields = demoFields, TAFields = taFields, BDSFL = bds, IsRounding = true };
            ESRI.ArcGIS.Framework.IApplication application = UtilitiesDesktop.GetApplication();
            ESRI.ArcGIS.ArcMapUI.IMxDocument document = application == null ? null : application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
            List<TAInfo> areas = new List<TAInfo>();
            List<string> removed = string.IsNullOrEmpty(RemovedFeatures) ? new List<string>()
                : (List<string>)XMLUtilities.DeserializeFromXml(RemovedFeatures, typeof(List<string>));
            string option = ParamsSupport.GetText("IN_BENCHMARK_OPTIONS"), benchmarkArea = ParamsSupport.GetText("IN_BENCHMARK_TA");
            int benchmarkIndex = -1;
            // A row: layer, area ID field, store name field, description field, ALL/SELECTED/SINGLE, the single area's ID.
            foreach (string row in ParamsSupport.GetText("BOUNDARY_LAYERS").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = row.Split(' ');
                IFeatureLayer layer = document == null ? null : Utilities.FindLayerInMapByName(f[0], document.FocusMap) as IFeatureLayer;
                if (layer == null)
                    continue;
                IFeatureClass fc = layer.FeatureClass;
                int id = fc.FindField(f.Length > 1 ? f[1] : ""), store = fc.FindField(f.Length > 2 ? f[2] : ""), desc = fc.FindField(f.Length > 3 ? f[3] : "");
                foreach (IFeature feature in layer.FeaturesOf(f.Length > 4 && f[4] == "SELECTED"))
                {
                    string areaID = id >= 0 ? Convert.ToString(feature.get_Value(id)) : feature.OID.ToString();
                    if ((f.Length > 5 && f[4] == "SINGLE" && areaID != f[5]) || removed.Contains(GetUniqueTAName(layer, areaID)))
                        continue;
                    TAInfo area = new TAInfo(areas.Count, layer, feature)
                    {
                        ID = areaID,
                        StoreName = store >= 0 ? Convert.ToString(feature.get_Value(store)) : "",
                        Desc = desc >= 0 ? Convert.ToString(feature.get_Value(desc)) : "",
                        TextValues = taFields.Select(t => fc.FindField(t)).Select(i => i >= 0 ? Convert.ToString(feature.get_Value(i)) : "").ToArray()
                    };
                    if (area.TAName == benchmarkArea)
                        benchmarkIndex = area.TAIndex;
                    builder.AddTradeArea(feature, area.TAIndex);
                    areas.Add(area);
                }
            }
            builder.UseBenchmark(option == "USE_TRADE_AREA" && benchmarkIndex >= 0 ? esriBABenchmarkOptions.esriBAUseTA
                : option == "USE_AVERAGE" ? esriBABenchmarkOptions.esriBAUseAverage
                : option == "USE_MEDIAN" ? esriBABenchmarkOptions.esriBAUseMedian : esriBABenchmarkOptions.esriBAUseNoBenchmarks, benchmarkIndex);
            builder.Start(trackCancel);
            table.IsBenchmarking = option != "NONE" && option != "";
            int[] order = (int[])builder.OutTradeAreaOrder;
            for (int i = 0; i < order.Length; i++)
            {
                object values, benchmark, average, median;
                builder.GetBenchmarkResultFromTAEx(order[i] < 0 ? areas.Count : order[i], out values, out benchmark, out average, out median);
                TAInfo area = order[i] < 0 ? new TAInfo(-1, null, null) { TAName = ColumnsValues.BENCHMARK + " (" + (option == "USE_MEDIAN" ? ColumnsValues.MEDIAN : ColumnsValues.AVERAGE) + ")" } : areas[order[i]];
                table.AddTA(area, (object[])values, (double[])benchmark, (double[])average, (double[])median);
            }
            table.GenerateOutputTable();
            List<string> lines = new List<string>();
            for (object[] row = table.GetNextRow(); row != null; row = table.GetNextRow())
                lines.Add(string.Join("\t", row.Select(Convert.ToString)));

            string folder = ParamsSupport.GetText("OutFolder");
            string title = ParamsSupport.GetText("BenchmarkReport");
            ReportWriter.Write(this, folder, Path.GetFileName(folder), title.Length > 0 ? title : Name, "ReportTemplate.rpt", Name, lines);
            ReportPath = Path.Combine(folder, "ReportTemplate.rpt");
            ExcelPath = ParamsSupport.GetText("NeedExcelOutput") == "true" ? Path.Combine(folder, "Report.xls") : null;
            DbfPath = ParamsSupport.GetText("NeedTableOutput") == "true" ? Path.Combine(folder, "Report.dbf") : null;
            foreach (string file in new[] { ExcelPath, DbfPath }.Where(f => f != null))
                File.WriteAllLines(file, lines);
            messages.AddMessage(Name + " wrote " + folder);
        }

        /// <summary>A trade area's name unique across layers: its layer's name and its ID.</summary>
        public static string GetUniqueTAName(IFeatureLayer layer, string areaID)
        {
            return layer.Name + " - " + areaID;
        }

        /// <summary>The title of a column sorted the given way.</summary>
        public static string GetFieldByType(string column, esriBABenchmarkSortOptions sortOption)
        {
            return sortOption == esriBABenchmarkSortOptions.esriBABenchmarkNumber ? column + " (value)" : column;
        }
    }
}
