// Stand-in for the geoprocessing engine's script runs (the product's Python scripts such as "FindSimilarScript").
// Not rebuilt: a run is recorded with its parameter values and reports success.
using System.Collections.Generic;
using System.Linq;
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
                "TradeAreaLayerIDField", "WayToDefineLinkField" } }
        };

        public static IGPTool FindTool(string name)
        {
            return new GPScriptTool(name, Tools[name]);
        }

        /// <summary>The scripts run, in order, with their parameter values.</summary>
        public static readonly List<ScriptRun> Runs = new List<ScriptRun>();

        /// <summary>Writes an overlay's output: the overlay layer's features (as its CSV file holds them), with a column
        /// for each summarized variable (left blank: the summarizing engine is not rebuilt).</summary>
        public static void WriteOverlay(ESRI.ArcGIS.Carto.IFeatureLayer overlay, string[] variables, string output)
        {
            string[] lines = System.IO.File.ReadAllLines(((ESRI.ArcGIS.Geodatabase.FeatureClassCsv)overlay.FeatureClass).Path);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(output));
            System.IO.File.WriteAllLines(output, lines.Select((l, i) => l + string.Concat(variables.Select(v => "," + (i == 0 ? v : "")))));
        }

        public static IGeoProcessorResult Run(string script, IVariantArray parameters)
        {
            ScriptRun run = new ScriptRun { Script = script, Parameters = Enumerable.Range(0, parameters == null ? 0 : parameters.Count).Select(parameters.get_Element).ToArray() };
            Runs.Add(run);
            // The overlay script (overlay layer, append, selected only, variables, output, extent) writes its output layer.
            if (script == "SpatialOverlayScript")
                WriteOverlay((ESRI.ArcGIS.Carto.IFeatureLayer)run.Parameters[0], ((string)run.Parameters[3]).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries), (string)run.Parameters[4]);
            StandInLog.Add("GP engine ran " + script + "(" + string.Join(" | ", run.Parameters) + ")");
            return run;
        }
    }
}
