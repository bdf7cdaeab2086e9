// Stand-ins for the product's geoprocessing tools (dalraRa.GpFunctions). The engine is not rebuilt: a tool holds
// and checks its named parameters, and running it writes its output where the caller reads it — for a report
// tool, a report folder (OutputFolder/ReportName) with a report file listing the tool and its parameter values,
// one file per requested format, the rows it computed as the report's data table, and the ReportMetadata.xml the
// reports framework reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using dalraRa.Common;
using dalraRa.ReportingRuntime;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace dalraRa.GpFunctions
{
    public abstract class GPReportFunction : BaseGPFunction
    {
        protected GPReportFunction(string name, params string[] parameters) : base(name, parameters) { }

        /// <summary>The folder the last run wrote the report into.</summary>
        public string ReportFolder { get; private set; }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            // The report folder is OutputFolder/ReportName, or OutputFolder itself for a tool without a report name.
            bool named = ParamsSupport.HasParameter("ReportName");
            string name = named ? ParamsSupport.GetText("ReportName") : Path.GetFileName(ParamsSupport.GetText("OutputFolder"));
            string title = ParamsSupport.GetText("ReportTitle");
            ReportFolder = named ? Path.Combine(ParamsSupport.GetText("OutputFolder"), name) : ParamsSupport.GetText("OutputFolder");
            Directory.CreateDirectory(ReportFolder);

            ReportWriter.Write(this, ReportFolder, name, title.Length > 0 ? title : name, named ? name + ".rpt" : "report.rpt", Name, new string[0]);
            messages.AddMessage(Name + " wrote " + ReportFolder);
        }
    }

    /// <summary>Writes a report folder: the report file (the tool, its title, any lines of its own, then its parameter
    /// values), a copy per requested format, the lines as the report's data table, and the ReportMetadata.xml the
    /// reports framework reads.</summary>
    internal static class ReportWriter
    {
        /// <summary>The report's data table: the rows the tool computed for it, a file of the report folder.</summary>
        public const string DataTableFileName = "ReportData.txt";

        /// <summary>Writes the tool's report; its formats are the tool's ReportFormats unless given.</summary>
        public static ReportMetadata Write(BaseGPFunction tool, string folder, string name, string title, string fileName, string templateName, IEnumerable<string> lines, string formats = null)
        {
            string[] rows = lines.ToArray();
            StringBuilder text = new StringBuilder();
            text.AppendLine(tool.Name + " report: " + title);
            foreach (string line in rows.Concat(ParameterLines(tool)))
                text.AppendLine(line);
            return Write(tool.Name, folder, name, title, fileName, templateName, formats ?? tool.ParamsSupport.GetText("ReportFormats"), text.ToString(), rows);
        }

        /// <summary>The tool's parameter values, a "name = value" line each.</summary>
        public static IEnumerable<string> ParameterLines(BaseGPFunction tool)
        {
            for (int i = 0; i < tool.ParameterInfo.Count; i++)
            {
                IGPParameter p = (IGPParameter)tool.ParameterInfo.get_Element(i);
                yield return p.Name + " = " + (p.Value == null ? "" : p.Value.GetAsText());
            }
        }

        /// <summary>Writes the report file's text, a copy per format (a ';' or ',' list), the rows as its data table where
        /// there are any, and the metadata, for the tool or script named.</summary>
        public static ReportMetadata Write(string toolName, string folder, string name, string title, string fileName, string templateName, string formats, string text, string[] rows)
        {
            Directory.CreateDirectory(folder);
            ReportMetadata metadata = new ReportMetadata { SubTitle = toolName };
            metadata.Report.Title = title;
            metadata.Report.TemplateName = templateName;
            metadata.Report.FileName = fileName;
            File.WriteAllText(Path.Combine(folder, fileName), text);
            foreach (string format in formats.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string file = Path.Combine(folder, name + "." + format);
                File.WriteAllText(file, text);
                metadata.ExportedReports.Add(file);
            }
            if (rows.Length > 0)
            {
                File.WriteAllLines(Path.Combine(folder, DataTableFileName), rows);
                metadata.DataTables.Add(new ReportTableFile { FileName = DataTableFileName });
            }
            metadata.Serialize(folder);
            StandInLog.Add("GP tool " + toolName + " wrote " + folder);
            return metadata;
        }
    }

    /// <summary>Writes a tool's output layer from its input layer's CSV file: the header with the columns added, then the
    /// rows of the features given (by OID, which counts the file's rows from 1) with their values added.</summary>
    internal static class LayerWriter
    {
        public static void Write(IFeatureClass input, string output, string addedColumns, IEnumerable<KeyValuePair<int, string>> rows)
        {
            string[] lines = File.ReadAllLines(((FeatureClassCsv)input).Path);
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            File.WriteAllLines(output, new[] { lines[0] + addedColumns }.Concat(rows.Select(r => lines[r.Key] + r.Value)));
        }
    }

    /// <summary>The Average Drive Time report: how far the customers of each trade area drive to its store.</summary>
    public class GPAverageDTReport : GPReportFunction
    {
        public const string IN_REPORT_TITLE = "ReportTitle";

        public GPAverageDTReport()
            : base("GPAverageDTReport", "InputFeatureLayer*", "StoreIDField*", "AreaDescriptionField", "StoreLayer", "AssocStoreID",
                  "MeasureUnits", "UseSelectedFeatures", IN_REPORT_TITLE, "OutputFolder*", "ReportFormats[]")
        {
        }
    }

    /// <summary>The Geographic Customer Summary report: the customers summarized by geography, written to the report file asked for.</summary>
    public class GPCustomerGeographicSummary : BaseGPFunction
    {
        /// <summary>Where the report's template comes from: the BA data set's templates.</summary>
        public const string GetTemplateSourceFromDataset = "Dataset";

        public GPCustomerGeographicSummary()
            : base("GPCustomerGeographicSummary", "CustomerLayer*", "UseSelectedFeatures", "ReportTitle", "ReportFile*", "ReportFormats[]")
        {
        }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            string file = ParamsSupport.GetText("ReportFile");
            string folder = Path.GetDirectoryName(file);
            ReportWriter.Write(this, folder, Path.GetFileName(folder), ParamsSupport.GetText("ReportTitle"), Path.GetFileName(file), Name, new string[0]);
        }
    }

    /// <summary>The Customer Demographic Comparison report: the demographics of the chosen customers against the rest.</summary>
    public class GPCustomerDemographicComparison : GPReportFunction
    {
        public GPCustomerDemographicComparison()
            : base("GPCustomerDemographicComparison", "CustomerLayer*", "UseSelectedFeatures", "ReportName*", "ReportTitle", "OutputFolder*", "ReportFormats[]")
        {
        }
    }

    /// <summary>The Wind Rose report: customers around each store by direction sector.</summary>
    public class GPWindRose : GPReportFunction
    {
        public GPWindRose()
            : base("GPWindRose", "InputFeatureLayer*", "IDField*", "SitesFilter", "CustomerLayer*", "InCustomerStoreIDField*",
                  "CustomerWeightField", "UseSelectedFeatures", "ExcludeOutlyingCustomers", "CutoffDistance", "MeasureUnits",
                  "NumberOfSectors*", "ReportName*", "ReportTitle", "OutputFolder*", "ReportFormats[]")
        {
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>Compares two PCA results: writes one report file per requested format into the report folder.</summary>
    public class GPPCAComparisonReport : BaseGPFunction
    {
        public GPPCAComparisonReport()
            : base("GPPCAComparisonReport", "PCA_ComparisonReport_FirstVcdPath*", "PCA_ComparisonReport_SecondVcdPath*", "PCA_ComparisonReportName*",
                  "PCA_ComparisonReportTitle", "PCA_ComparisonReportFormats*", "PCAComparisonReport_Folder*")
        {
            CreatedFiles = new List<string>();
        }

        /// <summary>The files the last run wrote.</summary>
        public List<string> CreatedFiles { get; private set; }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            string name = ParamsSupport.GetText("PCA_ComparisonReportName");
            CreatedFiles.AddRange(ReportWriter.Write(this, ParamsSupport.GetText("PCAComparisonReport_Folder"), name, ParamsSupport.GetText("PCA_ComparisonReportTitle"),
                name + ".rpt", Name, new string[0], ParamsSupport.GetText("PCA_ComparisonReportFormats")).ExportedReports);
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The New Store (mean store center) tool: writes its output point feature class (the mean center of the
    /// customers, the selected ones where asked, weighted by the weight field where one is named: one for all, one per
    /// value of the link field, or one per cluster) and, when asked, its report file listing the centers, with its metadata.</summary>
    public class GPNewStore : BaseGPFunction
    {
        public const string IN_NEED_REPORT_OUTPUT = "NeedReportOutput";
        public const string IN_MEAN_POINTS_LAYER = "MeanPointsLayer";
        public const string IN_REPORT_TITLE = "ReportTitle";
        public const string OUT_REPORT_FILE = "OutputReportFile";
        public const string MEAN_STORE_REPORT_FILE = "MeanStoreCenter.rpt";
        public const string REPORT_TEMPLATE_FOLDER_NAME = "Mean Store Center";

        public GPNewStore()
            : base("GPNewStore", "CustomerLayer*", "LinkField", "CustomerWeightField", "UseSelectedFeatures", "OutputFeatureClass*",
                  IN_NEED_REPORT_OUTPUT, "InMakeClusters", "InClustersCount", IN_MEAN_POINTS_LAYER, IN_REPORT_TITLE, OUT_REPORT_FILE,
                  "InputFeatureLayer", "IDField", "MeasureUnits", "DistanceCalculateMethod", "ReportFormats[]")
        {
        }

        /// <summary>Whether the output is shown on the map when it is made.</summary>
        public bool ShowMap { get; set; }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            ESRI.ArcGIS.Carto.IFeatureLayer layer = ParamsSupport.DecodeFeatureLayer("CustomerLayer");
            int link = layer.FeatureClass.FindField(ParamsSupport.GetText("LinkField")), weight = layer.FeatureClass.FindField(ParamsSupport.GetText("CustomerWeightField"));
            List<IFeature> customers = layer.FeaturesOf(ParamsSupport.GetText("UseSelectedFeatures") == "true").ToList();
            Func<IFeature, double> w = f => weight < 0 ? 1 : Convert.ToDouble(f.get_Value(weight), System.Globalization.CultureInfo.InvariantCulture);
            Func<IEnumerable<IFeature>, ESRI.ArcGIS.Geometry.IPoint> mean = g => new ESRI.ArcGIS.Geometry.PointClass(
                g.Sum(f => w(f) * ((ESRI.ArcGIS.Geometry.IPoint)f.Shape).X) / g.Sum(w), g.Sum(f => w(f) * ((ESRI.ArcGIS.Geometry.IPoint)f.Shape).Y) / g.Sum(w));
            Func<IFeature, string> group = f => link < 0 ? "1" : Convert.ToString(f.get_Value(link));
            if (ParamsSupport.GetText("InMakeClusters") == "true")
            {
                // k-means: the first customers are the first centers; each customer joins its nearest center until none moves.
                ESRI.ArcGIS.Geometry.IPoint[] centers = customers.Take(int.Parse(ParamsSupport.GetText("InClustersCount"))).Select(f => (ESRI.ArcGIS.Geometry.IPoint)f.Shape).ToArray();
                Dictionary<IFeature, int> cluster = new Dictionary<IFeature, int>();
                for (bool moved = true; moved; centers = cluster.GroupBy(c => c.Value).OrderBy(g => g.Key).Select(g => mean(g.Select(c => c.Key))).ToArray())
                {
                    Dictionary<IFeature, int> next = customers.ToDictionary(f => f, f => Enumerable.Range(0, centers.Length).OrderBy(i => GPScriptEngine.Distance(centers[i], (ESRI.ArcGIS.Geometry.IPoint)f.Shape)).First());
                    moved = customers.Any(f => !cluster.ContainsKey(f) || cluster[f] != next[f]);
                    cluster = next;
                }
                group = f => (cluster[f] + 1).ToString();
            }
            // The header, then a row per center: its ID (the link field's value or the cluster's number), X, Y, its customers and their weight.
            string[] rows = new[] { "ID,X,Y,CUSTOMERS,WEIGHT" }.Concat(customers.GroupBy(group).Select(g => new { g.Key, at = mean(g), n = g.Count(), weight = g.Sum(w) })
                .Select(c => string.Join(",", c.Key, c.at.X.ToString(System.Globalization.CultureInfo.InvariantCulture), c.at.Y.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    c.n, c.weight.ToString(System.Globalization.CultureInfo.InvariantCulture)))).ToArray();
            string output = ParamsSupport.GetText("OutputFeatureClass");
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            File.WriteAllLines(output, rows);
            string report = ParamsSupport.GetText(OUT_REPORT_FILE);
            if (ParamsSupport.GetText(IN_NEED_REPORT_OUTPUT) == "true" && report.Length > 0)
            {
                string folder = Path.GetDirectoryName(report);
                ReportWriter.Write(this, folder, Path.GetFileName(folder), ParamsSupport.GetText(IN_REPORT_TITLE), Path.GetFileName(report), REPORT_TEMPLATE_FOLDER_NAME, rows);
            }
            StandInLog.Add("GP tool " + Name + " wrote " + output + Environment.NewLine + string.Join(Environment.NewLine, ReportWriter.ParameterLines(this)));
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The spatial overlay tool: the BA data summarized over the overlay layer's features.</summary>
    public class GPSpatialOverlay : BaseGPFunction
    {
        public const string BASE_TYPE_NONE = "NONE";
        public const string BASE_TYPE_GEOM = "GEOM";

        public GPSpatialOverlay() : this("GPSpatialOverlay") { }

        protected GPSpatialOverlay(string name)
            : base(name, "InputFeatureLayer", "SelectedSummarizations[]*", "OverlayLayer*", "SpatialOverlayAppendData", "UseSelectedFeatures", "OutputFeatureClass*")
        {
        }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            GPScriptEngine.WriteOverlay(ParamsSupport.DecodeFeatureLayer("OverlayLayer"), ParamsSupport.DecodeFeatureLayer("InputFeatureLayer"),
                ParamsSupport.GetText("SelectedSummarizations").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries),
                ParamsSupport.GetText("SpatialOverlayAppendData") == "true", ParamsSupport.GetText("UseSelectedFeatures") == "true", ParamsSupport.GetText("OutputFeatureClass"));
        }
    }

    /// <summary>The spatial overlay tool on the portal's data (never run here: nobody is signed in).</summary>
    public class GPSpatialOverlayOnline : GPSpatialOverlay
    {
        public GPSpatialOverlayOnline() : base("GPSpatialOverlayOnline") { }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>How PCA groups variables: the number of eigenvectors, the least correlation and the tolerance.</summary>
    public class ClusterParameters
    {
        public int EigenCount { get; set; }
        public double MinCorrelation { get; set; }
        public double Tolerance { get; set; }
    }

    /// <summary>The PCA tool that groups variables into classes (clusters) and keeps one variable of each. Not
    /// rebuilt: CreateClusters writes the clusters file listing the variables it was given; ProcessClusters writes
    /// the reports asked for, each listing the tool's parameter values.</summary>
    public class GPPCAClasses : BaseGPFunction
    {
        public GPPCAClasses()
            : base("GPPCAClasses", "InputGeographyUnitsTable*", "PCABdsLayer", "PCATradeAreaLayer", "FldsCollection*", "PCATolerance",
                  "PCACorrelation", "PCAEigenvectorNumber", "EditClusters", "PCA_CreateFieldsList", "FieldsListName", "PCA_SaveClustersToXmlFile",
                  "PCA_FilePathOfClustersXmlFile", "PCA_CreateStatisticalReport", "PCA_StatisticalReportName", "PCA_StatisticalReportTitle",
                  "PCA_StatisticalReportFormats", "PCAStatisticalReportFolder", "PCA_DemographicReportName", "PCA_DemographicReportTitle",
                  "PCA_DemographicReportFormats", "PCADemographicReportFolder", "PCA_CreateDemographicReportTemplate",
                  "PCA_DemographicReportTemplateName", "PCADemographicReportTemplateFolder")
        {
        }

        public string ExternalLayerName { get; set; }
        public bool EditClusters { get; set; }

        /// <summary>The clusters file the last CreateClusters wrote.</summary>
        public string ClustersXmlFile { get; private set; }

        public void CreateClusters(ITrackCancel trackCancel)
        {
            IGPMessages messages = Validate(ParameterInfo, false, null);
            GPFunctionUtilities.CheckMessages(messages);
            ClustersXmlFile = ParamsSupport.GetText("PCA_FilePathOfClustersXmlFile");
            Directory.CreateDirectory(Path.GetDirectoryName(ClustersXmlFile));
            File.WriteAllLines(ClustersXmlFile, new[] { "<Clusters layer=\"" + ExternalLayerName + "\">" }
                .Concat(ParamsSupport.GetText("FldsCollection").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => "  <Variable name=\"" + f + "\" />"))
                .Concat(new[] { "</Clusters>" }));
            StandInLog.Add("GP tool " + Name + " wrote " + ClustersXmlFile);
        }

        public void ProcessClusters(ITrackCancel trackCancel)
        {
            foreach (string kind in new[] { "Statistical", "Demographic" })
            {
                if (kind == "Statistical" && ParamsSupport.GetText("PCA_CreateStatisticalReport") != "true")
                    continue;
                string name = ParamsSupport.GetText("PCA_" + kind + "ReportName");
                ReportWriter.Write(this, ParamsSupport.GetText("PCA" + kind + "ReportFolder"), name, ParamsSupport.GetText("PCA_" + kind + "ReportTitle"),
                    name + ".rpt", Name, new string[0], ParamsSupport.GetText("PCA_" + kind + "ReportFormats"));
            }
            StandInLog.Add("GP tool " + Name + " processed the clusters of " + ClustersXmlFile);
        }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            CreateClusters(trackCancel);
            ProcessClusters(trackCancel);
        }
    }

    /// <summary>Lets the user edit the clusters before they are processed.</summary>
    public class PCAEditClustersTreeView : System.Windows.Forms.Form
    {
        private readonly System.Windows.Forms.TextBox m_text = new System.Windows.Forms.TextBox { Multiline = true, Dock = System.Windows.Forms.DockStyle.Fill, ScrollBars = System.Windows.Forms.ScrollBars.Both };

        public PCAEditClustersTreeView()
        {
            Text = "Clusters";
            ClientSize = new System.Drawing.Size(400, 300);
            Controls.Add(m_text);
            FormClosing += (s, e) => { if (ClustersFile != null) File.WriteAllText(ClustersFile, m_text.Text); };
        }

        /// <summary>The clusters file shown and saved when the window closes.</summary>
        public string ClustersFile
        {
            get { return m_file; }
            set { m_file = value; m_text.Text = File.ReadAllText(value); }
        }

        private string m_file;
    }
}

namespace dalraRa.Common
{
    /// <summary>The base of the summary report tools: a report per template and boundary layer, in OutputFolder/&lt;template&gt;_&lt;layer&gt;,
    /// listing the boundaries summarized (each feature, the whole layer, or both, as SummarizationOptions asks);
    /// ResultReports lists the report folders.</summary>
    public abstract class BaseSummReportsGPFunction : BaseGPFunction
    {
        /// <summary>The parameters every summary report tool takes; a tool adds its own.</summary>
        protected static readonly string[] CommonParameters =
        {
            "InputFeatureLayer", "IDField", "StoreIDField", "Header1Field", "Header2Field", "StoreNameField", "RingIDField",
            "UseSelectedFeatures", "ReportTemplates[]", "OutputFolder*", "InsertMap", "ReportsOutputReportType", "TERRITORY_LEVEL",
            "SummarizationOptions", "ReportFormats[]"
        };

        protected BaseSummReportsGPFunction(string name, params string[] parameters) : base(name, CommonParameters.Concat(parameters).ToArray()) { }

        public bool InvokedFromWizard { get; set; }
        public bool UseAnalysisExtent { get; set; } = true;
        public bool AddRptDataToBoundary { get; set; }
        /// <summary>The boundary field that describes an area.</summary>
        public string AreaDescField { get; set; }
        public string[] ResultReports { get; private set; } = new string[0];
        public List<ReportDataForAppending> DataForAppending { get; } = new List<ReportDataForAppending>();

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            List<string> reports = new List<string>();
            foreach (Boundary boundary in BoundaryLayers())
            {
                string[] lines = Summarized(boundary).ToArray();
                foreach (string template in ParamsSupport.GetText("ReportTemplates").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string name = template + "_" + boundary.Key;
                    string folder = Path.Combine(ParamsSupport.GetText("OutputFolder"), name);
                    dalraRa.GpFunctions.ReportWriter.Write(this, folder, name, template + " - " + boundary.Key, name + ".rpt", template, lines);
                    reports.Add(folder);
                }
            }
            ResultReports = reports.ToArray();
            messages.AddMessage(Name + " wrote " + reports.Count + " reports");
        }

        /// <summary>A boundary layer reported on: its name, the layer (where the tool can reach it), its ID field,
        /// whether only its selected features count, and how it is summarized.</summary>
        protected class Boundary
        {
            public string Key;
            public ESRI.ArcGIS.Carto.IFeatureLayer Value;
            public string IDField;
            public bool SelectedOnly;
            public string Option;
        }

        /// <summary>The boundary layers reported on: the one the tool was handed, with the tool's options.</summary>
        protected virtual IEnumerable<Boundary> BoundaryLayers()
        {
            yield return new Boundary
            {
                Key = ParamsSupport.GetText("InputFeatureLayer"), Value = ParamsSupport.DecodeFeatureLayer("InputFeatureLayer"),
                IDField = ParamsSupport.GetText("IDField"), SelectedOnly = ParamsSupport.GetText("UseSelectedFeatures") == "true",
                Option = ParamsSupport.GetText("SummarizationOptions")
            };
        }

        /// <summary>The boundaries summarized: each feature by its ID (the selected ones only, if asked), the whole layer, or both.</summary>
        private IEnumerable<string> Summarized(Boundary boundary)
        {
            ESRI.ArcGIS.Carto.IFeatureLayer layer = boundary.Value;
            string option = boundary.Option;
            if (layer != null && option != "WHOLE_LAYER")
            {
                string idField = boundary.IDField;
                int id = string.IsNullOrEmpty(idField) ? -1 : layer.FeatureClass.FindField(idField);
                bool selectedOnly = boundary.SelectedOnly;
                ISelectionSet selection = selectedOnly ? ((ESRI.ArcGIS.Carto.IFeatureSelection)layer).SelectionSet : null;
                IEnumerable<IFeature> features = layer.FeatureClass.Features;
                if (selection != null && selection.Count > 0)
                {
                    ICursor cursor;
                    selection.Search(null, false, out cursor);
                    List<IFeature> selected = new List<IFeature>();
                    for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow())
                        selected.Add((IFeature)r);
                    features = selected;
                }
                int n = 0;
                foreach (IFeature f in features)
                    yield return "Boundary " + (++n) + ": " + (id >= 0 ? Convert.ToString(f.get_Value(id)) : f.OID.ToString());
            }
            if (option != "INDIVIDUAL_FEATURES")
                yield return "Boundary: whole layer";
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The Locator report's template and the business fields it shows unless others are chosen.</summary>
    public static class GPLocatorReport
    {
        public const string DEFAULT_REPORT_FIELDS = "NAME";

        /// <summary>The report template of the orientation asked for (a folder of the repository's templates).</summary>
        public static string GetLocatorReportTemplate(bool portrait)
        {
            return Path.Combine(Utilities.GetReportTemplatesFolderPath(), portrait ? "Locator Report Portrait" : "Locator Report Landscape");
        }
    }

    /// <summary>The Quick reports: the demographic templates summarized for a boundary layer from the BA data layer.</summary>
    public class GPQuickReports : BaseSummReportsGPFunction
    {
        public GPQuickReports() : base("GPQuickReports", "BDSFeatureClass", "OutputReportsList", "ReportStyle") { }
    }

    /// <summary>The Business reports: the businesses of a business layer inside a boundary layer.</summary>
    public class GPBusinessReports : BaseSummReportsGPFunction
    {
        public GPBusinessReports() : base("GPBusinessReports", "BusinessLayer*") { }
    }

    /// <summary>The Batch reports: the templates for several boundary layers at once (the Boundaries table, a row per layer).</summary>
    public class GPBatchReports : BaseSummReportsGPFunction
    {
        public GPBatchReports() : base("GPBatchReports", "Boundaries[]", "BDSFeatureClass", "StitchReports", "ReportStyle") { }

        /// <summary>The layers the Boundaries rows name, found in the map, with each row's options (a row: layer, ID field,
        /// store ID field, ring ID field, selected only, summarization option, store name field).</summary>
        protected override IEnumerable<Boundary> BoundaryLayers()
        {
            ESRI.ArcGIS.Framework.IApplication application = UtilitiesDesktop.GetApplication();
            ESRI.ArcGIS.ArcMapUI.IMxDocument document = application == null ? null : application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
            foreach (string row in ParamsSupport.GetText("Boundaries").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                bool quoted = row.StartsWith("'");
                string name = quoted ? row.Substring(1, row.IndexOf('\'', 1) - 1) : row.Split(' ')[0];
                string[] fields = row.Substring(quoted ? name.Length + 2 : name.Length).Split(' ');
                yield return new Boundary
                {
                    Key = name,
                    Value = document == null ? null : Utilities.FindLayerInMapByName(name, document.FocusMap) as ESRI.ArcGIS.Carto.IFeatureLayer,
                    IDField = fields.Length > 1 ? fields[1] : "",
                    SelectedOnly = fields.Length > 4 && fields[4] == "true",
                    Option = fields.Length > 5 ? fields[5] : ""
                };
            }
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The Summarize Points report: for each boundary (the selected ones where asked), the points inside it (the
    /// selected ones where asked), counted, per group where a group field is given, with the sums of the fields chosen;
    /// written as the report (ReportFile/SummarizePoints.rpt) and as the boundaries' layer with those columns.</summary>
    public class GPSummarizePoints : BaseGPFunction
    {
        public GPSummarizePoints()
            : base("GPSummarizePoints", "InputPointLayer*", "UseSelectedFeatures", "GroupBy", "InputBoundaryLayer*", "UseSelectedBoundaries",
                  "IDField*", "NameField", "SummarizePointsFields", "CreateReport", "ReportTitle", "ReportFile", "CreateFeatureClass",
                  "OutputFeatureClass", "ReportFormats[]")
        {
        }

        private IEnumerable<IFeature> Features(string layerName, string selectedOnly)
        {
            return ParamsSupport.DecodeFeatureLayer(layerName).FeaturesOf(ParamsSupport.GetText(selectedOnly) == "true");
        }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            string[] fields = ParamsSupport.GetText("SummarizePointsFields").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string group = ParamsSupport.GetText("GroupBy");
            ESRI.ArcGIS.Carto.IFeatureLayer boundaryLayer = ParamsSupport.DecodeFeatureLayer("InputBoundaryLayer");
            List<ESRI.ArcGIS.Geodatabase.IFeature> points = Features("InputPointLayer", "UseSelectedFeatures").ToList();
            int id = boundaryLayer.FeatureClass.FindField(ParamsSupport.GetText("IDField"));
            List<string> lines = new List<string>();
            Dictionary<int, string> columns = new Dictionary<int, string>();
            foreach (ESRI.ArcGIS.Geodatabase.IFeature boundary in Features("InputBoundaryLayer", "UseSelectedBoundaries"))
            {
                var inside = points.Where(p => ((ESRI.ArcGIS.Geometry.IPolygon)boundary.Shape).Contains((ESRI.ArcGIS.Geometry.IPoint)p.Shape)).ToList();
                var sums = fields.Select(f => inside.Sum(p => Convert.ToDouble(p.get_Value(p.Fields.FindField(f)), System.Globalization.CultureInfo.InvariantCulture))).ToList();
                lines.Add(boundary.get_Value(id) + ": " + inside.Count + " points" + string.Concat(fields.Select((f, i) => ", " + f + " " + sums[i].ToString(System.Globalization.CultureInfo.InvariantCulture))));
                if (group.Length > 0)
                    lines.AddRange(inside.GroupBy(p => Convert.ToString(p.get_Value(p.Fields.FindField(group)))).Select(g => "  " + g.Key + ": " + g.Count()));
                columns[boundary.OID] = "," + inside.Count + string.Concat(sums.Select(s => "," + s.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
            if (ParamsSupport.GetText("CreateReport") == "true")
            {
                string folder = ParamsSupport.GetText("ReportFile");
                string title = ParamsSupport.GetText("ReportTitle");
                ReportWriter.Write(this, folder, Path.GetFileName(folder), title.Length > 0 ? title : Path.GetFileName(folder), "SummarizePoints.rpt", Name, lines);
            }
            if (ParamsSupport.GetText("CreateFeatureClass") == "true")
                LayerWriter.Write(boundaryLayer.FeatureClass, ParamsSupport.GetText("OutputFeatureClass"), ",POINT_COUNT" + string.Concat(fields.Select(f => ",SUM_" + f)), columns);
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The Map Layout report: the document's page layout as a report (the layout is not rendered).</summary>
    public class GPMapLayoutReport : GPReportFunction
    {
        public GPMapLayoutReport() : base("GPMapLayoutReport", "ReportTitle", "OutputFolder*", "ReportFormats[]") { }
    }

    /// <summary>The Map Series report: a page per boundary (all, the selected ones, one, or one per value of a field), each
    /// headed by the header fields' values; written as the report (a line per page) and, where asked, a page image file
    /// per page (blank: the layout is not rendered).</summary>
    public class GPMapSeriesReport : BaseGPFunction
    {
        public GPMapSeriesReport()
            : base("GPMapSeriesReport", "InputBoundaryLayer*", "All_Or_Single_Or_Selected", "ByID_Or_ByName", "Single_Site", "IDField",
                  "HideInactiveTAs", "CreateReport", "ReportMapSeriesHeadersAndFields[]", "ExportToImages", "ReportMapSeriesLandscapeOrientation",
                  "ReportTitle", "OutputFolder", "ImagesFormat", "ImagesFormatResolution", "OutputFolderImages", "ReportFormats[]")
        {
        }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            ESRI.ArcGIS.Carto.IFeatureLayer layer = ParamsSupport.DecodeFeatureLayer("InputBoundaryLayer");
            IFeatureClass fc = layer.FeatureClass;
            string way = ParamsSupport.GetText("All_Or_Single_Or_Selected");
            List<IFeature> features = layer.FeaturesOf(way == "SELECTED").Where(f => way != "SINGLE" || f.OID.ToString() == ParamsSupport.GetText("Single_Site")).ToList();
            // A header row is "FIELD alias" (the alias quoted where it holds a space).
            string[][] headers = ParamsSupport.GetText("ReportMapSeriesHeadersAndFields").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(h => h.Split(new[] { ' ' }, 2)).ToArray();
            List<string> pages = way == "GROUP_BY_FIELD"
                ? features.Select(f => Convert.ToString(f.get_Value(fc.FindField(ParamsSupport.GetText("ByID_Or_ByName"))))).Distinct().ToList()
                : features.Select(f => string.Join(", ", headers.Select(h => (h.Length > 1 ? h[1].Trim('\'') : h[0]) + " " + f.get_Value(fc.FindField(h[0]))))).ToList();
            if (ParamsSupport.GetText("CreateReport") == "true")
            {
                string folder = ParamsSupport.GetText("OutputFolder");
                string title = ParamsSupport.GetText("ReportTitle");
                ReportWriter.Write(this, folder, Path.GetFileName(folder), title.Length > 0 ? title : Path.GetFileName(folder), "report.rpt", Name,
                    pages.Select((p, i) => "Page " + (i + 1) + ": " + p));
            }
            if (ParamsSupport.GetText("ExportToImages") == "true")
            {
                string images = ParamsSupport.GetText("OutputFolderImages");
                Directory.CreateDirectory(images);
                for (int i = 0; i < pages.Count; i++)
                    File.WriteAllBytes(Path.Combine(images, "Page " + (i + 1) + "." + ParamsSupport.GetText("ImagesFormat").ToLowerInvariant()), new byte[0]);
            }
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The Market Ranking report: the markets (the IDs listed in the file IDsOfFeaturesForRanking, or all) ranked by
    /// each field of UseAdditionalFields (highest first; as a percentage of the percentage field where asked), in order of
    /// the sum of their ranks or of the first field's rank, the first NumberOfOutputFeatures kept; written as the report
    /// (ReportDir/ReportTemplate.rpt) and as the markets' layer with a Rank column.</summary>
    public class GPMarketRanking : BaseGPFunction
    {
        public GPMarketRanking()
            : base("GPMarketRanking", "InputFeatureLayer*", "UseSelectedFeaturesOnly", "IDField*", "NameField", "UsePercentages",
                  "PercentageFieldName", "UseAdditionalFields[]", "UseSummOfRank", "UseAllInputFeatures", "NumberOfOutputFeatures",
                  "IDsOfFeaturesForRanking", "CreateReport", "ReportTitle", "ReportDir", "CreateFeatureClass", "OutputFeatureClass", "ReportFormats[]")
        {
        }

        /// <summary>The markets chosen, as the selecting page serialized them.</summary>
        public string SelectedValuesXMLSerialized { get; set; }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            ESRI.ArcGIS.Carto.IFeatureLayer layer = ParamsSupport.DecodeFeatureLayer("InputFeatureLayer");
            IFeatureClass fc = layer.FeatureClass;
            int id = fc.FindField(ParamsSupport.GetText("IDField")), name = fc.FindField(ParamsSupport.GetText("NameField"));
            int percent = ParamsSupport.GetText("UsePercentages") == "true" ? fc.FindField(ParamsSupport.GetText("PercentageFieldName")) : -1;
            string[] chosen = File.ReadAllText(ParamsSupport.GetText("IDsOfFeaturesForRanking")).Trim().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<IFeature> markets = fc.Features.Where(f => ParamsSupport.GetText("UseAllInputFeatures") == "true" || chosen.Contains(Convert.ToString(f.get_Value(id)))).ToList();
            // A row of UseAdditionalFields is "FIELD alias included".
            string[] fields = ParamsSupport.GetText("UseAdditionalFields").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Split(' ')).Where(r => r.Last() == "true").Select(r => r[0]).ToArray();
            Func<IFeature, string, double> value = (f, field) => Convert.ToDouble(f.get_Value(fc.FindField(field)), System.Globalization.CultureInfo.InvariantCulture)
                * (percent >= 0 ? 100 / Convert.ToDouble(f.get_Value(percent), System.Globalization.CultureInfo.InvariantCulture) : 1);
            Dictionary<string, Dictionary<IFeature, int>> ranks = fields.ToDictionary(field => field, field => markets.OrderByDescending(f => value(f, field))
                .Select((f, i) => new { f, rank = i + 1 }).ToDictionary(x => x.f, x => x.rank));
            List<IFeature> ranked = markets.OrderBy(f => ParamsSupport.GetText("UseSummOfRank") == "true" ? fields.Sum(field => ranks[field][f]) : fields.Length > 0 ? ranks[fields[0]][f] : 0).ToList();
            int number = int.Parse(ParamsSupport.GetText("NumberOfOutputFeatures"));
            if (number > 0)
                ranked = ranked.Take(number).ToList();
            if (ParamsSupport.GetText("CreateReport") == "true")
            {
                string folder = ParamsSupport.GetText("ReportDir");
                string title = ParamsSupport.GetText("ReportTitle");
                ReportWriter.Write(this, folder, Path.GetFileName(folder), title.Length > 0 ? title : Path.GetFileName(folder), "ReportTemplate.rpt", Name,
                    ranked.Select((f, i) => "Rank " + (i + 1) + ": " + f.get_Value(id) + (name >= 0 ? " " + f.get_Value(name) : "")
                        + string.Concat(fields.Select(field => ", " + field + " " + value(f, field).ToString(System.Globalization.CultureInfo.InvariantCulture) + " (" + ranks[field][f] + ")"))));
            }
            if (ParamsSupport.GetText("CreateFeatureClass") == "true")
                LayerWriter.Write(fc, ParamsSupport.GetText("OutputFeatureClass"), ",Rank", ranked.Select((f, i) => new KeyValuePair<int, string>(f.OID, "," + (i + 1))));
        }
    }
}

namespace dalraRa.GpFunctions
{
    /// <summary>The simple rings tool (rings of given radii around stores), not rebuilt: the reports' part only names it
    /// (for its strings); a run is recorded.</summary>
    public class GPSimpleRing : BaseGPFunction
    {
        public GPSimpleRing() : base("GPSimpleRing", "InputFeatureLayer*", "Radii") { }

        protected override void Run(ITrackCancel trackCancel, IGPMessages messages)
        {
            StandInLog.Add("GP tool " + Name + " ran");
        }
    }
}
