/*
 * Provides the report editor's connection for standalone desktop work or for work against an
 * online Geoenrichment dataset. ReportEditorConnectionFactory picks the mode, prompting only when
 * the user is signed in and a dataset exists, and builds a DesktopConnection with a resolved
 * country and hierarchy. DesktopConnection fixes its repository service by mode at construction
 * and creates the other services on request, some of them only in one mode. Its temp directory is
 * shared by the repository and sharing services and is disposed in Shutdown.
 */
using dalraRa.Common;
using dalraRa.Common.GEClient;
using dalraRa.Common.GEClient.ArcGISOnline;
using dalraRa.ReportingRuntime;
using dalraRa.ReportTemplates;
using dalraRa.Reports.ReportTemplates.PortalReports;
using dalraRa.Shared;
using ESRI.ArcGIS;
using ESRI.ArcGIS.esriSystem;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace dalraRa.Reports.ReportTemplates
{
    [ComVisible(true), Guid("60B909C1-618E-4C6F-A06A-532E11FC11D9")]
    public class ReportEditorConnectionFactory : IReportEditorConnectionFactory
    {
        /// <summary>
        /// Desktop mode needs no country or hierarchy; every other mode becomes an online
        /// connection for the default country.
        /// </summary>
        public ReportEditorConnection CreateConnection(ReportEditorConnection.ReportEditorMode mode)
        {
            if (mode == ReportEditorConnection.ReportEditorMode.Desktop)
                return new DesktopConnection();
            return CreateOnlineConnection(Geoenrichment.DefaultCountryInfo.id, Geoenrichment.GetCountryHierarchy);
        }

        public ReportEditorConnection CreateOnlineConnection(string countryID, string hierarchyID)
        {
            var country = Geoenrichment.Countries.FirstOrDefault(x => x.id == countryID);
            // An unknown or null country ID falls back to the first listed country; First throws
            // if the list is empty.
            country = country ?? Geoenrichment.Countries.First();

            // Hierarchy IDs match case-insensitively, so "Census" finds "census"; no match falls
            // back to the country's first hierarchy.
            var hierarchy = country.Hierarchies.FirstOrDefault(x => String.Compare(hierarchyID, x.id, StringComparison.InvariantCultureIgnoreCase) == 0);
            hierarchy = hierarchy ?? country.Hierarchies.First();

            return new DesktopConnection(ReportEditorConnection.ReportEditorMode.ConnectedToDataset, country, hierarchy);
        }

        /// <summary>
        /// Returns the chosen mode, or null when the user cancels. Signed-out users get Desktop
        /// without a prompt, and signed-in users with no dataset get the online mode.
        /// </summary>
        public ReportEditorConnection.ReportEditorMode? ShowEditorModeUI()
        {
            if (!AGOUtilities.SignedIn)
                return ReportEditorConnection.ReportEditorMode.Desktop;
            if (!DatasetUtilities.DatasetExists)
                return ReportEditorConnection.ReportEditorMode.ConnectedToDataset;
            var dialog = new ReportEditorModeSelector
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                DataContext = new { Geoenrichment.SupportSharedTemplates }
            };
            var res = dialog.ShowDialog();
            // Only an explicit true result maps the selector's OnlineMode flag to a mode; any
            // other close yields null.
            if (res == true && res.HasValue)
                return dialog.OnlineMode ? ReportEditorConnection.ReportEditorMode.ConnectedToDataset : ReportEditorConnection.ReportEditorMode.Desktop;
            return null;
        }
    }

    [ComVisible(true), Guid("4611A350-3EA8-4B99-ADBF-6D5BBB93FCB2")]
    public class DesktopConnection : ReportEditorConnection
    {
        private readonly ReportEditorMode _mode;
        private readonly CountryInfo _country;
        private readonly GEHierarchy _hierarchy;
        private readonly IRepositoryService repositoryService;

        /// <summary>
        /// Runs once before the first DesktopConnection is used. It binds to the Desktop runtime,
        /// then initializes the first available license in the order Advanced, Standard, Basic,
        /// Engine. If none is available, nothing is initialized.
        /// </summary>
        static DesktopConnection()
        {
            RuntimeManager.Bind(ProductCode.Desktop);

            IAoInitialize init = new AoInitializeClass();
            if (init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable)
                init.Initialize(esriLicenseProductCode.esriLicenseProductCodeAdvanced);
            else if (init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable)
                init.Initialize(esriLicenseProductCode.esriLicenseProductCodeStandard);
            else if (init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable)
                init.Initialize(esriLicenseProductCode.esriLicenseProductCodeBasic);
            else if (init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngine) == esriLicenseStatus.esriLicenseAvailable)
                init.Initialize(esriLicenseProductCode.esriLicenseProductCodeEngine);
        }

        public override ReportEditorMode Mode { get { return _mode; } }
        private readonly TempDirectory _tempDir = new TempDirectory(false);
        /// <summary>
        /// Working folder shared by the server repository and the portal sharing service.
        /// </summary>
        private string TempPath { get { return Path.Combine(_tempDir.Path, "Temp"); } }

        public DesktopConnection() : this(ReportEditorMode.Desktop, null, null) { }
        public DesktopConnection(ReportEditorMode mode, CountryInfo country, GEHierarchy hierarchy) 
        {
            _country = country;
            _mode = mode;
            _hierarchy = hierarchy;
            // The repository service is fixed for the connection's lifetime; only
            // ConnectedToDataset and Desktop are supported, and any other mode throws.
            switch (mode)
            {
                case ReportEditorMode.ConnectedToDataset:
                    // Server repository files sit in their own subfolder of the same temp
                    // directory as TempPath, so one Dispose in Shutdown removes both.
                    repositoryService = new ServerRepositoryService(Path.Combine(_tempDir.Path, "Server repository"), TempPath, _country, _hierarchy);
                    break;
                case ReportEditorMode.Desktop:
                    repositoryService = new RepositoryService();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public override IRepositoryService GetRepositoryService()
        {
            return repositoryService;
        }

        public override IScriptService GetScriptService(ScriptLanguage scriptLanguage)
        {
            return new ScriptServiceDesktop(ScriptServiceDesktop.ConvertLangEnum(scriptLanguage));
        }

        public override IVariablesService GetVariablesService()
        {
            return new VariablesService();
        }

        public override IBdsService GetBdsService()
        {
            // In dataset mode this returns null, and variable lists come from
            // GetDataCollectionsService instead.
            if (Mode != ReportEditorMode.ConnectedToDataset)
                return new DesktopBdsService();
            return null;
        }

        public override IPreviewService GetPreviewService()
        {
            return new DesktopPreviewService();
        }

        /// <summary>
        /// ArcObjects licensing, set up once in the static constructor, is shut down only when the
        /// caller asks.
        /// </summary>
        public override void Shutdown(bool shutdownArcObjects)
        {
            _tempDir.Dispose();
            if (shutdownArcObjects)
            {
                var init = new AoInitializeClass();
                init.Shutdown();
            }
        }

        /// <summary>
        /// Sharing and data-collection services exist only in dataset mode and are null otherwise.
        /// </summary>
        public override ISharingService GetSharingService()
        {
            if (Mode != ReportEditorMode.ConnectedToDataset)
                return null;
            return new PortalSharingService(TempPath, _hierarchy);
        }

        public override IDataCollectionsService GetDataCollectionsService()
        {
            if (Mode != ReportEditorMode.ConnectedToDataset)
                return null;
            return new PortalDataCollectionsService(_country, _hierarchy);
        }
    }
}
