// Stand-in for the geoprocessing engine's script runs (the product's Python scripts such as "FindSimilarScript").
// Not rebuilt: a run is recorded with its parameter values and reports success.
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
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
        }

        /// <summary>The scripts run, in order, with their parameter values.</summary>
        public static readonly List<ScriptRun> Runs = new List<ScriptRun>();

        public static IGeoProcessorResult Run(string script, IVariantArray parameters)
        {
            ScriptRun run = new ScriptRun { Script = script, Parameters = Enumerable.Range(0, parameters == null ? 0 : parameters.Count).Select(parameters.get_Element).ToArray() };
            Runs.Add(run);
            StandInLog.Add("GP engine ran " + script + "(" + string.Join(" | ", run.Parameters) + ")");
            return run;
        }
    }
}
