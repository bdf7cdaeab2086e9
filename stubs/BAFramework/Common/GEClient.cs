// Stand-in for the product's online portal client (dalraRa.Common.GEClient: GeoEnrichment). The portal is not
// rebuilt: nobody is signed in, so it offers no country and no variables, and spends no credits.
using System.Collections.Generic;
using System.Linq;

namespace dalraRa.Common.GEClient
{
    /// <summary>A country whose data the portal serves.</summary>
    public class CountryInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<GEHierarchy> Hierarchies { get; } = new List<GEHierarchy>();
    }

    public static class Geoenrichment
    {
        /// <summary>The country of the signed-in account: none.</summary>
        public static CountryInfo DefaultCountryInfo { get { return null; } }

        /// <summary>The hierarchy (level of geography) of the default country: none.</summary>
        public static string GetCountryHierarchy { get { return null; } }

        /// <summary>Whether the portal shares report templates: not without signing in.</summary>
        public static bool SupportSharedTemplates { get { return false; } }

        /// <summary>The countries the portal serves: none without signing in.</summary>
        public static IEnumerable<CountryInfo> Countries { get { return Enumerable.Empty<CountryInfo>(); } }

        public static IEnumerable<Variable> GetSummarizationsEx(CountryInfo country, GEHierarchy hierarchy, string[] columns, ArcGISOnline.ArcGISOnlineInfo info, bool includeHidden, bool useCache)
        {
            return Enumerable.Empty<Variable>();
        }

        public static IEnumerable<Variable> GetAllCountrySummarizations(CountryInfo country)
        {
            return Enumerable.Empty<Variable>();
        }

        public static IEnumerable<Variable> GetAllCountrySummarizations(CountryInfo country, string[] columns, bool includeHidden, bool useCache)
        {
            return Enumerable.Empty<Variable>();
        }
    }

    /// <summary>A level of geography of a country.</summary>
    public class GEHierarchy
    {
        public string id { get; set; }
    }

    public static class GeoenrichmentReports
    {
        /// <summary>The online service's report templates: asking needs a signed-in account.</summary>
        public static dalraRa.ReportingRuntime.ReportTemplateInfo[] GetReportTemplates()
        {
            throw new System.InvalidOperationException("Not signed in to ArcGIS Online.");
        }
    }

    /// <summary>What a run would cost in credits.</summary>
    public class CreditConsumptionParameters
    {
        public int ReportCount { get; set; }
        public int VariableCount { get; set; }
        public int FeatureCount { get; set; }
    }

    public static class CreditsSlidingPopupHelper
    {
        public static void HideProgressor() { }
    }
}

namespace dalraRa.Common.GEClient.ArcGISOnline
{
    /// <summary>The ArcGIS Online account a request is made with: none is signed in.</summary>
    public class ArcGISOnlineInfo
    {
    }
}

namespace dalraRa.Reports.ReportTemplates.PortalReports.PortalConnection
{
    /// <summary>An item of the portal (a shared report template): its ID, title, owner and type keywords.</summary>
    public class UserItem
    {
        public string id { get; set; }
        public string title { get; set; }
        public string owner { get; set; }
        public string[] typeKeywords { get; set; }
    }
}
