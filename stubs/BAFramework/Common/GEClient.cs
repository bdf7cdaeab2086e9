// Stand-in for the product's online portal client (dalraRa.Common.GEClient: GeoEnrichment). The portal is not
// rebuilt: nobody is signed in, so it offers no country and no variables, and spends no credits.
using System.Collections.Generic;
using System.Linq;

namespace dalraRa.Common.GEClient
{
    /// <summary>A country whose data the portal serves.</summary>
    public class CountryInfo
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    public static class Geoenrichment
    {
        /// <summary>The country of the signed-in account: none.</summary>
        public static CountryInfo DefaultCountryInfo { get { return null; } }

        public static IEnumerable<Variable> GetAllCountrySummarizations(CountryInfo country)
        {
            return Enumerable.Empty<Variable>();
        }

        public static IEnumerable<Variable> GetAllCountrySummarizations(CountryInfo country, string[] columns, bool includeHidden, bool useCache)
        {
            return Enumerable.Empty<Variable>();
        }
    }

    /// <summary>What a run would cost in credits.</summary>
    public class CreditConsumptionParameters
    {
        public int VariableCount { get; set; }
        public int FeatureCount { get; set; }
    }

    public static class CreditsSlidingPopupHelper
    {
        public static void HideProgressor() { }
    }
}
