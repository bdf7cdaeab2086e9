/*
 * Returns the dataset's report variables as name and value pairs in an already completed task,
 * ignoring the cancellation token.
 */
using System.Collections.Generic;

using dalraRa.Common;
using dalraRa.ReportingRuntime;
using dalraRa.ReportTemplates;

namespace dalraRa.Reports.ReportTemplates
{
    internal class VariablesService : IVariablesService
    {
        public System.Threading.Tasks.Task<IEnumerable<KeyValuePair<string, string>>> GetReportVariables(System.Threading.CancellationToken? cancellationToken = null)
        {
            return System.Threading.Tasks.Task.FromResult(DesktopReportDataSource.DatasetReportVariables);
        }
    }
}
