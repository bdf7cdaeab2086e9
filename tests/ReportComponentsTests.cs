/*
 * Runs the report components' pages in order, then calls each component's Execute and reads the
 * .rpt it wrote into the project's reports folder. Walk shows a page and leaves it forward, and
 * After follows a page's single branch. ChooseTemplates writes the templates page's results and
 * returns the page after it. Each report folder is the template name joined to the boundary layer
 * name, as in "Demographics_trade_areas".
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Reports;
using ESRI.ArcGIS.esriSystem;
using Xunit;
using LayersCombo = dalraRa.Controls.Controls.LayersComboboxCtrl;

namespace BATests
{
    /// <summary>Quick, Batch and Business reports: their template page holds a WPF control, which Mono cannot create;
    /// the components' own pages run in the wizard's order on shared property sets, the test supplies the templates
    /// that page would, and the component's Execute runs. Mono loads a class naming that page once per process (a
    /// second method naming it fails to load), so each test runs in a process of its own (trait "Process").</summary>
    public class ReportComponentsTests
    {
        private readonly MapFixture m_map = new MapFixture();
        private readonly dalraRa.Repository.BAProject m_project;
        private readonly PropertySetClass m_wizardParams = new PropertySetClass(), m_results = new PropertySetClass();
        /// <summary>
        /// The folder is created in the constructor, and the export test looks here for the .pdf
        /// and .csv files.
        /// </summary>
        private readonly string m_exports = Path.Combine(Path.GetTempPath(), "ba-exports-" + System.Guid.NewGuid().ToString("N"));

        public ReportComponentsTests()
        {
            m_project = m_map.OpenProject();
            // "Demographics" is the one template name later written to SelectedReportTemplates, so
            // the reports are named after it.
            string template = Path.Combine(Utilities.GetReportTemplatesFolderPath(), "Demographics");
            Directory.CreateDirectory(template);
            Directory.CreateDirectory(m_exports);
            File.WriteAllText(Path.Combine(template, "template.xml"), "<ReportTemplateMetadata><Title>Demographics</Title></ReportTemplateMetadata>");
        }

        /// <summary>The page the component's tree leads to from the page given (its one branch).</summary>
        private static IBA9WizardPage After(IBA9WizardPage page)
        {
            // A plain page fails the as-cast and is cast to BaseWizardPage instead, so any other
            // page type throws InvalidCastException. Single throws unless there is exactly one
            // branch.
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            return (d != null ? d.Branches : ((BaseWizardPage)page).Branches).Single().Page;
        }

        /// <summary>Shows the page and leaves it forward, as the wizard does.</summary>
        private T Walk<T>(IBA9WizardPage page) where T : BaseWizardPage
        {
            BaseWizardPage.LightWeightPageDelegate d = page as BaseWizardPage.LightWeightPageDelegate;
            // A delegate's Page gives the real page. The cast to T throws if the tree yields a
            // page other than the one the test expects, and a refused Next fails the test.
            T shown = m_map.Show((T)(d != null ? d.Page : page), m_wizardParams, m_results);
            Assert.True(m_map.Next(shown));
            return shown;
        }

        /// <summary>The template page's part (a page the wizard makes when it is reached): the templates and output options chosen.</summary>
        private IBA9WizardPage ChooseTemplates(IBA9WizardPage templatesPage)
        {
            m_results.SetProperty("SelectedReportTemplates", new[] { "Demographics" });
            m_results.SetProperty("ReportStyle", "Default");
            // The data layer path is the block_groups feature class; the Quick test expects the
            // report's BDSFeatureClass line to repeat it.
            m_results.SetProperty("DataLayerPath", DBUtilities.GetFeatureClassPath(m_map.Layer("block_groups").FeatureClass));
            m_results.SetProperty("ReportExportPath", m_exports);
            // Format index 0 is the one the Quick test expects to come out as .pdf and .csv.
            m_results.SetProperty("ReportExportFormat", 0);
            m_results.SetProperty("ReportExportDataFormat", 0);
            // Only the templates page's branch is read; neither that page nor a delegate's Page is
            // touched.
            return After(templatesPage);
        }

        private string Report(string name)
        {
            return File.ReadAllText(Path.Combine(m_project.ReportsFolder.Path, name, name + ".rpt"));
        }

        [Fact, Trait("Process", "BusinessReports")]
        public void BusinessReportsListTheBusinessLayerInsideTheBoundariesChosen()
        {
            BusinessReportsComponent business = new BusinessReportsComponent();
            business.Init(m_map.Application, new PropertySetClass());
            BoundaryLayerPage boundary = (BoundaryLayerPage)business.StartPages.Single();
            m_map.Show(boundary, m_wizardParams, m_results);
            MapFixture.Find<LayersCombo>(boundary, "cmbBoundaryLayer").SelectedName = "trade_areas";
            Assert.True(m_map.Next(boundary));
            ReportSummarizationOptionsPage options = Walk<ReportSummarizationOptionsPage>(After(boundary));
            // By this point a page has handed on the stores layer as the business layer, without
            // the test choosing it.
            Assert.Same(m_map.Layer("stores"), m_results.GetProperty("BusinessLayer"));
            Walk<QuickReportActionsPageCR>(ChooseTemplates(After(options)));

            // Execute takes the results first and the wizard parameters second.
            business.Execute(m_results, m_wizardParams);

            string report = Report("Demographics_trade_areas");
            Assert.Contains("BusinessLayer = stores", report);
            Assert.Contains("InputFeatureLayer = trade_areas", report);
            Assert.Contains("ReportTemplates = Demographics", report);
        }

        [Fact, Trait("Process", "QuickReports")]
        public void QuickReportsSummarizeTheTradeAreaAsAskedAndExportTheReports()
        {
            // The trade area page runs alone first to put the boundary choice into m_results; with
            // the single trade area layer, it is expected to mark one boundary selected.
            Walk<SelectTradeAreasPage>(new SelectTradeAreasPage());
            Assert.Equal(1, m_results.GetProperty("OneBoundarySelected"));
            QuickReportsComponent quick = new QuickReportsComponent();
            quick.Init(m_map.Application, new PropertySetClass());
            IBA9WizardPage first = quick.StartPages.Single();
            // Quick reports start at a delegate whose Page is the summarization options page. The
            // page is shown directly rather than through Walk so that a radio button can be set
            // before leaving.
            ReportSummarizationOptionsPage options = m_map.Show((ReportSummarizationOptionsPage)((BaseWizardPage.LightWeightPageDelegate)first).Page, m_wizardParams, m_results);
            // Both summarizes each feature and also the whole layer, so the report holds a
            // per-boundary line and a whole-layer line.
            MapFixture.Find<RadioButton>(options, "m_radioButtonBoth").Checked = true;
            Assert.True(m_map.Next(options));
            QuickReportActionsPageCR actions = m_map.Show((QuickReportActionsPageCR)ChooseTemplates(After(first)), m_wizardParams, m_results);
            // Export writes both the report file and the data file into m_exports under the
            // report's name.
            MapFixture.Find<CheckBox>(actions, "chkExport").Checked = true;
            Assert.True(m_map.Next(actions));

            quick.Execute(m_results, m_wizardParams);

            string report = Report("Demographics_trade_areas");
            Assert.Contains("SummarizationOptions = BOTH_FEATURES_AND_LAYER", report);
            Assert.Contains("Boundary 3: 3", report);
            Assert.Contains("Boundary: whole layer", report);
            Assert.Contains("BDSFeatureClass = " + m_results.GetProperty("DataLayerPath"), report);
            Assert.True(File.Exists(Path.Combine(m_exports, "Demographics_trade_areas.pdf")));
            Assert.True(File.Exists(Path.Combine(m_exports, "Demographics_trade_areas.csv")));
        }

        [Fact, Trait("Process", "BatchReports")]
        public void BatchReportsMakeAReportForEachBoundaryLayerChosen()
        {
            // Marking block_groups as a trade area gives the page two layers, so it picks none and
            // Next stays off until Put all moves both over.
            m_map.Layer("block_groups").Metadata.SetProperty(MetadataValues.PREFIX + "LayerType", "Trade_Area");
            SelectTradeAreasPage areas = m_map.Show(new SelectTradeAreasPage(), m_wizardParams, m_results);
            Assert.False(m_map.NextEnabled);
            MapFixture.Find<Button>(areas, "btnPutAll").PerformClick();
            Assert.True(m_map.Next(areas));
            // 0 is written once more than one layer is chosen, whereas the Quick test saw 1 for
            // the single layer.
            Assert.Equal(0, m_results.GetProperty("OneBoundarySelected"));
            BatchReportsComponent batch = new BatchReportsComponent();
            batch.Init(m_map.Application, new PropertySetClass());
            // Batch reports start at the templates page itself.
            Walk<QuickReportActionsPageCR>(ChooseTemplates(batch.StartPages.Single()));

            batch.Execute(m_results, m_wizardParams);

            // There is one report per boundary layer, and no whole-layer summary.
            string report = Report("Demographics_trade_areas");
            Assert.Contains("Boundary 3: 3", report);
            Assert.DoesNotContain("whole layer", report);
            Assert.Contains("Boundaries = trade_areas  STORE_ID RING false INDIVIDUAL_FEATURES", report);
            Assert.Contains("Boundary 6: 6", Report("Demographics_block_groups"));
        }
    }
}
