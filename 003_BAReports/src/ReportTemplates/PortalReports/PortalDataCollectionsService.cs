/*
 * Supplies the report editor's variable list for an online country and hierarchy. It fetches
 * Geoenrichment summarizations off the calling thread and converts each one into a BDS variable.
 */
using dalraRa.Common;
using dalraRa.Common.GEClient;
using dalraRa.Common.GEClient.ArcGISOnline;
using dalraRa.ReportingRuntime;
using dalraRa.ReportTemplates;
using dalraRa.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace dalraRa.Reports.ReportTemplates.PortalReports
{
    internal class PortalDataCollectionsService : IDataCollectionsService
    {
        private readonly CountryInfo _country;
        private readonly GEHierarchy _hierarchy;

        public PortalDataCollectionsService(CountryInfo country, GEHierarchy hierarchy)
        {
            _country = country;
            _hierarchy = hierarchy;
        }

        private IBDSVariable ToBDSVariable(Variable v)
        {
            // Reverses the dot-separated parts, so "Collection.Field" becomes "Field.Collection";
            // Name and FieldName both get this form.
            string name = string.Join(".", v.Name.Split('.').Reverse()); //Hack to mirror the desktop behavior
            // Variables with no field type default to Double; a variable is indexable only when
            // its index base is neither zero nor NaN.
            return new BDSVariable
            {
                Alias = v.Alias,
                Category = v.Category,
                DefaultDecimalPlaces = v.Decimals,
                Type = v.FieldType.HasValue ? TypeConvert.GetBDSType(v.FieldType.Value.GetDataType()) : BDSVariableType.Double,
                IndexBaseValue = v.IndexBase,
                IsIndexable = v.IndexBase != 0 && !double.IsNaN(v.IndexBase),
                Name = name,
                FieldName = name,
                Derivative = v.Derivative,
                PercentageField = $"{v.DataCollection}.{v.Percentage}"
            };
        }

        public async Task<IEnumerable<IBDSVariable>> GetVariablesAsync()
        {
            // Task.Run keeps the synchronous service call off the caller's thread, and
            // ConfigureAwait(false) resumes without the captured context.
            var q = await Task.Run(() => Geoenrichment.GetSummarizationsEx(_country, _hierarchy, new string[0], new ArcGISOnlineInfo(), true, false)).ConfigureAwait(false);
            // The conversion is deferred, so ToBDSVariable runs each time the result is
            // enumerated.
            return q.Select(ToBDSVariable);
        }

        public string GetDefaultCountryName()
        {
            return _country.name;
        }
    }
}
