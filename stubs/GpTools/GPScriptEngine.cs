// Stand-in for the geoprocessing engine's script runs (the product's Python scripts such as "FindSimilarScript").
// Not rebuilt: a run is recorded with its parameter values and reports success; the overlay and locator scripts write their outputs.
using System.Collections.Generic;
using System.Linq;
using dalraRa.Common;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace dalraRa.GpFunctions
{
    public static class GPScriptEngine
    {
        public class ScriptRun : IGeoProcessorResult
        {
            public string Script { get; set; }
            public object[] Parameters { get; set; }
            public object ReturnValue { get { return null; } }
            public esriJobStatus Status { get { return esriJobStatus.esriJobSucceeded; } }
            public IGPMessages GetResultMessages() { return new GPMessagesClass(); }
            /// <summary>The values the script wrote to its output parameters.</summary>
            public List<IGPValue> Outputs { get; } = new List<IGPValue>();
            public IGPValue GetOutput(int index) { return Outputs[index]; }
        }

        /// <summary>A script tool of the toolbox: its parameters, set by name and handed to Run in order.</summary>
        private class GPScriptTool : dalraRa.Common.BaseGPFunction, IGPTool
        {
            public GPScriptTool(string name, string[] parameters) : base(name, parameters) { }
            protected override void Run(ITrackCancel trackCancel, IGPMessages messages) { }
        }

        private static readonly Dictionary<string, string[]> Tools = new Dictionary<string, string[]>
        {
            { "DesireLinesScript", new[] { "InputFeatureLayer*", "IDField*", "NameField", "SitesFilter", "CustomerLayer*", "LinkField*",
                "UseSelectedFeatures", "ExcludeOutlyingCustomers", "CutoffDistance", "MeasureUnits", "AddDistanceToBusiness",
                "DistanceCalculateMethod", "MeasureUnitsForDistanceField", "WayToDefineDistanceField", "DesireLinesDistanceField",
                "BarrierFeatureClasses[]", "OutputFeatureClass*", "in_analysis_extent", "in_assign_type", "TradeAreaLayer",
                "TradeAreaLayerIDField", "WayToDefineLinkField" } },
            { "LocatorReportScript", new[] { "in_stores*", "stores_id_field*", "stores_name_field", "in_businesses*", "landscape",
                "report_fields", "barriers", "report_formats", "number_of_businesses_unused", "sites_filter", "sites_id_field",
                "single_site", "business_selection", "distance", "distance_units", "number_of_businesses", "distance_type",
                "add_distance_back", "create_new_field", "distance_field_name", "create_report", "report_title", "output_folder",
                "create_analysis", "output_feature_class", "in_analysis_extent" } }
        };

        public static IGPTool FindTool(string name)
        {
            return new GPScriptTool(name, Tools[name]);
        }

        /// <summary>The scripts run, in order, with their parameter values.</summary>
        public static readonly List<ScriptRun> Runs = new List<ScriptRun>();

        /// <summary>Writes an overlay's output: the overlay layer's features (all, or the selected ones), as its CSV file holds
        /// them, with a column per variable holding the BA data layer's values summed over the data features each meets (as the
        /// benchmark engine sums them); where asked to append, the overlay layer's features take those fields and values too.</summary>
        public static void WriteOverlay(ESRI.ArcGIS.Carto.IFeatureLayer overlay, ESRI.ArcGIS.Carto.IFeatureLayer bds, string[] variables, bool append, bool selectedOnly, string output)
        {
            IFeatureClass fc = overlay.FeatureClass;
            var sums = overlay.FeaturesOf(selectedOnly).ToDictionary(f => f, f => BABusinessObjectsLib.BenchmarkReportBuilderClass.Sum(bds.FeatureClass, variables, f.Shape));
            for (int i = 0; append && i < variables.Length; i++)
            {
                fc.AddField(new FieldClass { Name = variables[i], Type = esriFieldType.esriFieldTypeDouble });
                foreach (var s in sums)
                    s.Key.set_Value(fc.FindField(variables[i]), s.Value[i]);
            }
            LayerWriter.Write(fc, output, string.Concat(variables.Select(v => "," + v)),
                sums.Select(s => new KeyValuePair<int, string>(s.Key.OID, string.Concat(s.Value.Select(v => "," + v.ToString(System.Globalization.CultureInfo.InvariantCulture))))));
        }

        /// <summary>The locator script: for each store (all, the selected or one), the business locations it selects (within a
        /// distance, or the nearest ones) by straight-line distance, written as the report (output_folder/Report.rpt) and,
        /// when asked, as the analysis layer (a CSV of the store, business and distance).</summary>
        private static void WriteLocatorReport(object[] p)
        {
            var stores = (ESRI.ArcGIS.Carto.IFeatureLayer)p[0];
            var businesses = p[3] as ESRI.ArcGIS.Carto.IFeatureLayer ?? (ESRI.ArcGIS.Carto.IFeatureLayer)dalraRa.Common.DBUtilities.OpenLayerFile((string)p[3]);
            int storeID = stores.FeatureClass.FindField((string)p[1]);
            string[] fields = ((string)p[5]).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            var storeFeatures = stores.FeaturesOf((string)p[9] == "SELECTED").Where(f => (string)p[9] != "SINGLE" || System.Convert.ToString(f.get_Value(storeID)) == (string)p[11]).ToList();
            var lines = new List<string> { (string)p[21] };
            var rows = new List<string> { "STORE_ID,BUSINESS_OID,DISTANCE" + string.Concat(fields.Select(f => "," + f)) };
            foreach (IFeature store in storeFeatures)
            {
                var at = (ESRI.ArcGIS.Geometry.IPoint)store.Shape;
                var near = businesses.FeatureClass.Features.Select(b => new { b, d = Distance(at, Location(b.Shape)) }).OrderBy(x => x.d).ToList();
                if ((string)p[12] == "LIMIT_WITHIN_DISTANCE")
                    near = near.Where(x => x.d <= double.Parse((string)p[13], System.Globalization.CultureInfo.InvariantCulture)).ToList();
                else if ((string)p[12] == "LIMIT_TO_NEAREST_LOCATIONS")
                    near = near.Take(int.Parse((string)p[15])).ToList();
                lines.Add("Store " + store.get_Value(storeID) + ":");
                foreach (var x in near)
                {
                    string values = string.Concat(fields.Select(f => "," + x.b.get_Value(businesses.FeatureClass.FindField(f))));
                    lines.Add("  " + x.b.OID + "\t" + x.d.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + values.Replace(",", "\t"));
                    rows.Add(store.get_Value(storeID) + "," + x.b.OID + "," + x.d.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + values);
                }
            }
            if ((string)p[20] == "True")
                ReportWriter.Write("LocatorReportScript", (string)p[22], System.IO.Path.GetFileName((string)p[22]), (string)p[21], "Report.rpt", "LocatorReportScript",
                    (string)p[7], string.Join(System.Environment.NewLine, lines), lines.ToArray());
            if ((string)p[23] == "True")
                System.IO.File.WriteAllLines((string)p[24], rows);
        }

        internal static double Distance(ESRI.ArcGIS.Geometry.IPoint a, ESRI.ArcGIS.Geometry.IPoint b)
        {
            return System.Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        /// <summary>Where a business is: at its point, or at the centre (centroid) of its polygon.</summary>
        private static ESRI.ArcGIS.Geometry.IPoint Location(ESRI.ArcGIS.Geometry.IGeometry shape)
        {
            var polygon = shape as ESRI.ArcGIS.Geometry.IPolygon;
            if (polygon == null)
                return (ESRI.ArcGIS.Geometry.IPoint)shape;
            double area = 0, x = 0, y = 0;
            foreach (var ring in polygon.Rings)
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    double cross = ring[j][0] * ring[i][1] - ring[i][0] * ring[j][1];
                    area += cross;
                    x += (ring[j][0] + ring[i][0]) * cross;
                    y += (ring[j][1] + ring[i][1]) * cross;
                }
            return new ESRI.ArcGIS.Geometry.PointClass(x / (3 * area), y / (3 * area));
        }

        public static IGeoProcessorResult Run(string script, IVariantArray parameters)
        {
            ScriptRun run = new ScriptRun { Script = script, Parameters = Enumerable.Range(0, parameters == null ? 0 : parameters.Count).Select(parameters.get_Element).ToArray() };
            Runs.Add(run);
            // The overlay script (overlay layer, append, selected only, variables, output, extent) writes its output layer.
            // It sums the BA data layer of the map, the data set the BA extension works with.
            if (script == "SpatialOverlayScript")
                WriteOverlay((ESRI.ArcGIS.Carto.IFeatureLayer)run.Parameters[0], Utilities.GetBDSLayer(), ((string)run.Parameters[3]).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries),
                    (string)run.Parameters[1] == "True", (string)run.Parameters[2] == "True", (string)run.Parameters[4]);
            if (script == "LocatorReportScript")
                WriteLocatorReport(run.Parameters);
            StandInLog.Add("GP engine ran " + script + "(" + string.Join(" | ", run.Parameters) + ")");
            return run;
        }
    }
}

namespace esriGeoprocessing
{
    /// <summary>The map program's Add Field tool (ProgID esriGeoprocessing.GPAddField): adds a field to a table; its
    /// checks are the named parameters' (a table, a field name, a field type).</summary>
    public class GPAddField : dalraRa.Common.BaseGPFunction
    {
        public GPAddField() : base("AddField", "in_table*", "field_name*", "field_type*") { }

        protected override void Run(ESRI.ArcGIS.esriSystem.ITrackCancel trackCancel, ESRI.ArcGIS.Geodatabase.IGPMessages messages)
        {
            var layer = ParamsSupport.GetObject("in_table") as ESRI.ArcGIS.Carto.IFeatureLayer;
            if (layer != null)
                layer.FeatureClass.AddField(new ESRI.ArcGIS.Geodatabase.FieldClass { Name = ParamsSupport.GetText("field_name"), Type = ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble });
        }
    }
}
