// Stand-in for the product's native COM libraries (BAInterfaces): the BA extension object of the map program,
// its settings and the project it has active.
using dalraRa.Common;
using dalraRa.Repository;
using ESRI.ArcGIS.Geometry;

namespace BAInterfaces
{
    public class BAExtensionClass : IBAExtension, IBA9Properties, IBAComponentManager
    {
        private readonly IBAComponentProcessor m_processor = new BAComponentProcessor();

        public IBAComponentProcessor ComponentProcessor { get { return m_processor; } }

        public IGeometry AnalysisExtent { get; set; }

        public IBAProject ActiveProject
        {
            get { return BARepository.Default.GetProject(Utilities.GetProjectProperty(null)); }
        }

        public IBA9PropertySet GlobalProperties { get { return BAPropertiesUtilities.GetBAGlobalProperties(); } }

        public IBA9PropertySet get_DatasetProperties(string datasetID)
        {
            return BAPropertiesUtilities.GetDatasetProperties(datasetID);
        }
    }
}
